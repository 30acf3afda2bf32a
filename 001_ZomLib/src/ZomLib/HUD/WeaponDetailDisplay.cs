/*
 * Shows a weapon's stats in a bordered panel, with a small hint label at the panel's bottom that
 * tells the player which input cycles or swaps weapons. LoadContent builds the element tree once,
 * and every other method reaches into the panels it creates, so it must run first. Weapon data
 * calls pass straight through to the WeaponStatsPanel. SetMode rebuilds the hint label for the
 * chosen mode and input device, then lays the whole display out again.
 */
using Core;
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using GameStateManagement;
using ZomLib.Stats;
using ZomLib.Weapons;
using ZomLib.Input;
using HUD;

namespace ZomLib.HUD
{
    public class WeaponDetailDisplay : HUDComponent
    {

       #region Fields

        protected HUDContainer mainPanel;
        protected WeaponStatsPanel statsPanel;
        protected HUDContainer instructionOuterContainer;
        protected HUDStackContainer instructionInnerContainer;
        protected HUDButton instructionButton;
        protected HUDText instructionText;

       #endregion

       #region Constructors

        /// <summary>
        /// Fixes the component at 450 by 520 and leaves it disabled until a caller turns it on.
        /// </summary>
        public WeaponDetailDisplay(HUDManager hudManager)
            : base(hudManager, new Vector2(450.0f, 520.0f), false)
        {
            this.Enabled = false;
        }

       #endregion

       #region Methods

        public override void LoadContent(ContentManager content)
        {
            mainPanel = new HUDContainer(this.GetSize());
            mainPanel.BackgroundColor = ColorUtil.BackgroundColor;
            mainPanel.HasBorder = true;
            mainPanel.BorderColor = ColorUtil.BorderColor;
            mainPanel.BorderThickness = 2.0f;
            mainPanel.HasDropShadow = true;
            mainPanel.DropShadowColor = ColorUtil.DropShadowColor;
            mainPanel.DropShadowOffset = new Vector2(4.0f, 4.0f);

            statsPanel = new WeaponStatsPanel();

            // The hint label is a bordered 275 by 40 box around a narrower horizontal stack; the
            // stack starts empty and only SetMode fills it.
            instructionOuterContainer = new HUDContainer(new Vector2(275, 40.0f));
            instructionOuterContainer.BackgroundColor = ColorUtil.LabelBackgroundColor;
            instructionOuterContainer.HasBorder = true;
            instructionOuterContainer.BorderColor = ColorUtil.BorderColor;
            instructionOuterContainer.BorderThickness = 2.0f;
            instructionOuterContainer.HasDropShadow = true;
            instructionOuterContainer.DropShadowColor = ColorUtil.DropShadowColor;
            instructionOuterContainer.DropShadowOffset = new Vector2(4.0f, 4.0f);
            instructionInnerContainer = new HUDStackContainer(new Vector2(220, 40.0f), false);
            instructionOuterContainer.AddElement(instructionInnerContainer, new AlignmentConstraints() { AlignmentType = Alignment.Center });
            // The button starts on the Y-button sprite and the text starts empty; SetMode sets
            // both per mode.
            instructionButton = HUDUtil.CreateButton(new Vector2(32.0f), "xboxControllerButtonY");
            instructionText = HUDUtil.CreateText(ScreenManager.Instance.HudManager.HudFont18, 10);
            instructionText.TextAlignment = HUDText.TextAlignmentEnum.Left;
            instructionText.Tint = ColorUtil.TextColor;
            instructionText.TextDropShadowColor = ColorUtil.TextDropShadowColor;

            AddElement(mainPanel, new AlignmentConstraints() { AlignmentType = Alignment.Center });
            mainPanel.AddElement(statsPanel, new AlignmentConstraints() { AlignmentType = Alignment.Center });
            // The label is anchored to the bottom centre of the main panel with a negative
            // vertical margin. AllowOutsideSafeArea stops that placement being pulled back inside
            // the safe area.
            mainPanel.AddElement(instructionOuterContainer, new AlignmentConstraints() { AlignmentType = Alignment.BottomCenter, AllowOutsideSafeArea = true, VerticalMargin = -0.05f });
        }
        public void SetWeapons(Weapon primary, Weapon secondary, Weapon melee, Weapon current)
        {
            statsPanel.SetWeapons(primary, secondary, melee, current);
        }

        public void SetWeapon(Weapon weapon)
        {            
            statsPanel.SetWeapon(weapon);
        }

        /// <summary>
        /// With a gamepad the button icon is shown and the text is only the action, as in "Cycle
        /// Weapons". Without one the icon is hidden and the text starts with the bound key's
        /// friendly name, as in "&lt;key&gt; - Cycle Weapons".
        /// </summary>
        public void SetMode(WeaponStatsPanel.DisplayModeEnum displayMode)
        {
            var isUsingGamepad = InputManager.Instance.IsUsingGamepad();
            statsPanel.DisplayMode = displayMode;
            instructionButton.Visible = isUsingGamepad;

            // Each case clears the stack and re-adds only what its mode needs, so elements from
            // the previous mode never linger. A mode matched by no case keeps the old hint, though
            // DisplayMode and button visibility still change.
            switch (displayMode)
            {
                case WeaponStatsPanel.DisplayModeEnum.CharacterScreen:
                    var cycleWeaponsStr = isUsingGamepad ? "Cycle Weapons" : String.Format("{0} - Cycle Weapons", InputUtil.GetFriendlyButtonName(InputAction.CycleWeapon));
                    instructionText.ClearString();
                    instructionText.Append(cycleWeaponsStr);
                    // The text is sized to its measured string before it is added, so
                    // StretchToFitContents sees its real width.
                    instructionText.SetSize(instructionText.MeasureString());
                    instructionButton.SourceRectangle = ScreenManager.Instance.HudManager.SpriteSheet.SourceRectangle("xboxControllerButtonY");
                    instructionInnerContainer.ClearElements();
                    instructionInnerContainer.AddElement(instructionButton, new AlignmentConstraints() { AlignmentType = Alignment.Center });
                    instructionInnerContainer.AddElement(instructionText, new AlignmentConstraints() { AlignmentType = Alignment.Center });
                    instructionInnerContainer.StretchToFitContents();
                    break;
                // The equipped-weapon mode adds only the text, so after the clear the button is
                // not in the stack whatever its Visible flag says.
                case WeaponStatsPanel.DisplayModeEnum.CompareYourWeapon:
                    instructionText.ClearString();
                    instructionText.Append("Currently Equipped");
                    instructionText.SetSize(instructionText.MeasureString());
                    instructionInnerContainer.ClearElements();
                    instructionInnerContainer.AddElement(instructionText, new AlignmentConstraints() { AlignmentType = Alignment.Center });
                    instructionInnerContainer.StretchToFitContents();
                    break;
                case WeaponStatsPanel.DisplayModeEnum.CompareOtherWeapon:
                    instructionText.ClearString();
                    var swapWeaponsStr = isUsingGamepad ? "Swap Weapons" : String.Format("{0} - Swap Weapons", InputUtil.GetFriendlyButtonName(InputAction.PickupWeapon));
                    instructionText.Append(swapWeaponsStr);
                    instructionText.SetSize(instructionText.MeasureString());
                    instructionButton.SourceRectangle = ScreenManager.Instance.HudManager.SpriteSheet.SourceRectangle("xboxControllerButtonX");
                    instructionInnerContainer.ClearElements();
                    instructionInnerContainer.AddElement(instructionButton, new AlignmentConstraints() { AlignmentType = Alignment.Center });
                    instructionInnerContainer.AddElement(instructionText, new AlignmentConstraints() { AlignmentType = Alignment.Center });
                    instructionInnerContainer.StretchToFitContents();
                    break;
            }

            // Layout runs after the stack has changed size, so the label and its parents are
            // placed for the new contents.
            this.Layout();
        }

        public Weapon GetWeapon()
        {
            return statsPanel.GetWeapon();
        }

        /// <summary>
        /// A null weapon leaves nothing to compare against, so the stats panel's comparison colours
        /// are reset instead.
        /// </summary>
        public void CompareTo(Weapon weapon)
        {
            if (weapon == null)
            {
                statsPanel.ResetColors();
                return;
            }

            statsPanel.CompareTo(weapon);
        }

        internal void Refresh()
        {
            statsPanel.Refresh();
        }

       #endregion

    }
}
