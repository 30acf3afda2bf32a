/*
 * Shows a panel with up to three prompt buttons, each an icon plus a label, placed at the left,
 * center and right. The constructor swaps in an alignment layout, builds placeholder buttons and
 * styles the panel. SetInputs then clears the container, rebuilds a button for each non-null
 * MenuInput, re-adds all three with alignment constraints and calls Layout. Each icon comes from
 * GetButtonIcon, which reads the saved controls mode, so prompts switch between controller and
 * keyboard art. DisableInputs only changes visibility and leaves the elements in place.
 */
using System.Collections.Generic;
using GameStateManagement;
using HUD;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using ZomLib.Screens;
using Microsoft.Xna.Framework.Input;
using Core;

namespace ZomLib.HUD
{
    /// <summary> A HUD container that has a number of buttons laid out on it, representing possible inputs (like "SELECT", "EXIT" etc) to a Generic Screen.</summary>
    public class MenuInputPanel : HUDContainer
    {
        protected MenuInput menuInputLeft;
        protected MenuInput menuInputCenter;
        protected MenuInput menuInputRight;
        
        /// <summary>
        /// Current button for each slot. SetInputs replaces the object when its slot has an input,
        /// and otherwise keeps the previous object and only hides it.
        /// </summary>
        protected HUDButton buttonLeft;
        protected HUDButton buttonCenter;
        protected HUDButton buttonRight;

        /// <summary>
        /// Icon size passed to every CreateButton call, 48 in both axes.
        /// </summary>
        protected Vector2 BUTTON_SIZE = new Vector2(48);
        /// <summary>
        /// Gap from the panel edge for the side buttons. The right button gets the negated value,
        /// so it also moves inward, away from the right edge.
        /// </summary>
        protected float HORIZONTAL_PAD = 20f;

        public MenuInputPanel(Vector2 size) : base(size)
        {
            // Replaces the default layout manager with an alignment-based one over the same client
            // and safe areas, so the AlignmentConstraints passed in SetInputs take effect.
            layoutManager = new AlignmentLayoutManager(layoutManager.ClientArea, layoutManager.SafeArea);

            // Create the default HUD elements that this is going to display.   Use SAMPLE TEXT LABEL to get the right size.
            buttonLeft = HUDUtil.CreateButton(BUTTON_SIZE, GetButtonIcon(new List<Buttons> { Buttons.A }), "SAMPLE TEXT LABEL", ScreenManager.Instance.FontNormal, ScreenManager.Instance.ScreenSpriteSheet);
            buttonCenter = HUDUtil.CreateButton(BUTTON_SIZE, GetButtonIcon(new List<Buttons> { Buttons.A }), "SAMPLE TEXT LABEL", ScreenManager.Instance.FontNormal, ScreenManager.Instance.ScreenSpriteSheet);
            buttonRight = HUDUtil.CreateButton(BUTTON_SIZE, GetButtonIcon(new List<Buttons> { Buttons.A }), "SAMPLE TEXT LABEL", ScreenManager.Instance.FontNormal, ScreenManager.Instance.ScreenSpriteSheet);

            // Menu Input panel properties
            BackgroundColor = ColorUtil.InputPanelBackgroundColor;
            Tint = ColorUtil.InputPanelTextColor;
            HasBorder = true;
            BorderThickness = 3.0f;

            HasDropShadow = true;
            DropShadowColor = ColorUtil.FieldTextDropShadowColor;
            // A positive offset on both axes puts the shadow below and to the right.
            DropShadowOffset = new Vector2(10.0f);
        }

        /// <summary> Set the texts of the 3 input buttons.  If any of them is not specified (null), then its button is hidden. </summary>
        public void SetInputs(MenuInput menuInputLeft, MenuInput menuInputCenter, MenuInput menuInputRight)
        {
            // For now, easiest just to clear, but we could update them individually in a smarter manner
            ClearElements();

            // Left: Text and visibility
            if (menuInputLeft == null)
            {
                buttonLeft.Visible = false;
            }
            else
            {
                // A new button is built instead of relabeling the old one, so the label size and
                // icon follow the new input. Black text with a gray shadow is then set on it.
                buttonLeft = HUDUtil.CreateButton(BUTTON_SIZE, GetButtonIcon(menuInputLeft.Buttons), menuInputLeft.Label, ScreenManager.Instance.FontNormal, ScreenManager.Instance.ScreenSpriteSheet);
                buttonLeft.HUDText.Tint = Color.Black;
                buttonLeft.HUDText.TextDropShadowColor = Color.Gray;
                buttonLeft.Visible = true;
            }

            // Center
            if (menuInputCenter == null)
            {
                buttonCenter.Visible = false;
            }
            else
            {
                buttonCenter = HUDUtil.CreateButton(BUTTON_SIZE, GetButtonIcon(menuInputCenter.Buttons), menuInputCenter.Label, ScreenManager.Instance.FontNormal, ScreenManager.Instance.ScreenSpriteSheet);
                buttonCenter.HUDText.Tint = Color.Black;
                buttonCenter.HUDText.TextDropShadowColor = Color.Gray;
                buttonCenter.Visible = true;
            }

            // Right
            if (menuInputRight == null)
            {
                buttonRight.Visible = false;
            }
            else
            {
                buttonRight = HUDUtil.CreateButton(BUTTON_SIZE, GetButtonIcon(menuInputRight.Buttons), menuInputRight.Label, ScreenManager.Instance.FontNormal, ScreenManager.Instance.ScreenSpriteSheet);
                buttonRight.HUDText.Tint = Color.Black;
                buttonRight.HUDText.TextDropShadowColor = Color.Gray;
                buttonRight.Visible = true;
            }

            // All three buttons are added back even when hidden, so each slot keeps its alignment.
            // Layout has to run after the adds to position them.
            AddElement(buttonLeft, new AlignmentConstraints { AlignmentType = Alignment.CenterLeft, HorizontalPad = HORIZONTAL_PAD }); 
            AddElement(buttonCenter, new AlignmentConstraints { AlignmentType = Alignment.Center });
            AddElement(buttonRight, new AlignmentConstraints { AlignmentType = Alignment.CenterRight, HorizontalPad = -HORIZONTAL_PAD });
            Layout();
        }

        /// <summary> Disables all inputs (aka: hide al buttons).  Used during certain screen transitions. </summary>
        public void DisableInputs()
        {
            // The buttons stay in the container, and the next SetInputs call shows them again for
            // non-null inputs.
            buttonLeft.Visible = false;
            buttonCenter.Visible = false;
            buttonRight.Visible = false;
        }

        /// <summary>
        /// Picks a sprite name for the prompt icon from only the first entry of buttonList, so the
        /// list must hold at least one element. In gamepad mode A, B and X map to controller icons,
        /// and otherwise to the Enter, Escape and Delete key icons. Any unlisted button falls back
        /// to the A controller icon. Example: Buttons.B in keyboard mode returns "keyboardEscape".
        /// </summary>
        private string GetButtonIcon(List<Buttons> buttonList ) 
        {
            bool useGamepad = true;
            useGamepad = Singleton<SaveManager>.Instance.UserSettings.ControlsMode == Input.ControlsModeEnum.Gamepad;

            string ret = "xboxControllerButtonA";
            switch (buttonList[0])
            {
                case Buttons.A:
                    ret = (useGamepad) ? "xboxControllerButtonA" : "keyboardEnter";
                    break;
                case Buttons.B:
                    ret = (useGamepad) ? "xboxControllerButtonB" : "keyboardEscape";
                    break;
                case Buttons.X:
                    ret = (useGamepad) ? "xboxControllerButtonX" : "keyboardDelete";
                    break;
                case Buttons.Y:
                    ret = "xboxControllerButtonY";
                    break;
                default:
                    break;
            }

            return ret;
        }
    }
}
