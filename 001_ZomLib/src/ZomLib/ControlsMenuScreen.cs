/*
 * A menu for choosing keyboard/mouse or gamepad input, toggling vibration, stepping mouse
 * sensitivity and opening the bindings screen for the current mode. Every change is written
 * straight to the SaveManager's user settings and then goes through UpdateChanges, which relabels
 * the entries, rebuilds the visible list for the current mode and marks the settings as changed.
 * Leaving by the back input or the Back entry saves once if anything changed, then exits.
 * LoadContent must create every entry before UpdateMenuText and RebuildMenu run, since both use
 * all the entries.
 */
using System.Collections.Generic;
using System.Linq;
using Core;
using ZomLib.Screens;
using GameStateManagement;
using Microsoft.Xna.Framework.Input;
using HUD;
using Microsoft.Xna.Framework;
using ZomLib.Input;
using ZomLib.HUD;

namespace ZomLib
{
    public class ControlsMenuScreen : ZomMenuScreen
    {
        /// <summary>
        /// A vertical stack holding only the entries the current mode shows; RebuildMenu empties
        /// and refills it.
        /// </summary>
        protected HUDStackContainer entryContainer;

        protected ZomMenuEntry controlsTypeEntry;
        protected ZomMenuEntry viewControlsEntry;
        protected ZomMenuEntry sensitivityEntry;
        protected ZomMenuEntry rumbleEntry;
        protected ZomMenuEntry backEntry;

        /// <summary>
        /// The vertical pad given to each entry as it is added to the stack.
        /// </summary>
        protected static float VERT_PADDING = 22;

        /// <summary>
        /// Set when a setting is changed in this menu, so that the settings are saved when leaving this screen.
        /// </summary>
        protected bool settingsChanged;

        protected Alignment alignmentType;
        /// <summary>
        /// Sensitivity stays between 0.1 and 5; at the limit, a further input in that direction
        /// leaves the value unchanged.
        /// </summary>
        protected static float MOUSE_SENSITIVITY_MIN = 0.1f;
        protected static float MOUSE_SENSITIVITY_MAX = 5f;
        protected static float MOUSE_SENSITIVITY_DELTA = 0.1f; //amount of change per left/right input

        public ControlsMenuScreen(Alignment alignmentType)
        {
            this.alignmentType = alignmentType;
        }

        public override void LoadContent()
        {
            base.LoadContent();
            
            // Space, Enter, A or Start go to the base EntrySelected; Escape, B or Back run
            // BackSelected, so this path also saves changed settings.
            MenuInput enterInput = new MenuInput(
                new List<Buttons>()
                {
                    Buttons.A,
                    Buttons.Start
                },
                new List<Keys>()
                {
                    Keys.Space,
                    Keys.Enter
                },
                "Select",
                EntrySelected);

            MenuInput backInput = new MenuInput(
                new List<Buttons>()
                {
                    Buttons.B,
                    Buttons.Back
                },
                new List<Keys>()
                {
                    Keys.Escape
                },
                "Back",
                BackSelected);

            EnableInput(enterInput, null, backInput);

            inputPanel.Visible = false;

            #region Create menu entries
           

            // These starting labels are replaced by UpdateMenuText before the menu is shown.
            controlsTypeEntry = ZomLib.HUD.HUDUtil.CreateZomMenuEntry(
                ScreenManager.FontNormal, "< Input: Keyboard/Mouse >", 0, this);
            controlsTypeEntry.OnRight += controlsTypeEntry_OnRight;
            controlsTypeEntry.OnLeft += controlsTypeEntry_OnLeft;

            viewControlsEntry = ZomLib.HUD.HUDUtil.CreateZomMenuEntry(
                ScreenManager.FontNormal, "View/Change Bindings", 1, this);
            viewControlsEntry.Selected += ViewControlsMenuEntrySelected;

            rumbleEntry = ZomLib.HUD.HUDUtil.CreateZomMenuEntry(
                ScreenManager.FontNormal, "< Vibration: Enabled >", 5, this);
            // Both directions flip the same flag, so left and right behave the same.
            rumbleEntry.OnRight += RumbleToggle;
            rumbleEntry.OnLeft += RumbleToggle;

            sensitivityEntry = ZomLib.HUD.HUDUtil.CreateZomMenuEntry(
                ScreenManager.FontNormal, "< Sensitivity: 1.000 >", 5, this);
            sensitivityEntry.OnRight += sensitivityEntry_OnRight;
            sensitivityEntry.OnLeft += sensitivityEntry_OnLeft;

            backEntry = ZomLib.HUD.HUDUtil.CreateZomMenuEntry(
                ScreenManager.FontNormal, "Back", 11, this);
            backEntry.Selected += BackMenuEntrySelected;

            // Must run after all five entries exist, because it writes to every label.
            UpdateMenuText();

            entryContainer = new HUDStackContainer(new Vector2(800, 300),
                true); //we need the size of our container to be set according to its contents
            AddElement(entryContainer, new AlignmentConstraints()
            {
                AlignmentType = alignmentType,
                VerticalMargin = ScreenManager.USE_XBOX_SAFE_AREA ? 0.0f : 0.1f
            });


            // Fills entryContainer with the entries for the saved mode and lays out the screen.
            RebuildMenu();

            container.Layout();

            #endregion
        }

        private void sensitivityEntry_OnLeft(object sender, PlayerIndexEventArgs e)
        {
            // Example: at 0.2, one left input gives 0.1, and a second left input clamps and stays
            // at 0.1.
            Singleton<SaveManager>.Instance.UserSettings.MouseSensitivity = 
                MathHelper.Clamp(Singleton<SaveManager>.Instance.UserSettings.MouseSensitivity - MOUSE_SENSITIVITY_DELTA,
                MOUSE_SENSITIVITY_MIN, MOUSE_SENSITIVITY_MAX);
            UpdateChanges();
        }

        private void sensitivityEntry_OnRight(object sender, PlayerIndexEventArgs e)
        {
            Singleton<SaveManager>.Instance.UserSettings.MouseSensitivity = 
                MathHelper.Clamp(Singleton<SaveManager>.Instance.UserSettings.MouseSensitivity + MOUSE_SENSITIVITY_DELTA,
                MOUSE_SENSITIVITY_MIN, MOUSE_SENSITIVITY_MAX);
            UpdateChanges();
        }

        

        /// <summary>
        /// Rebuilds the menu entries based on user settings.
        /// </summary>
        protected void RebuildMenu()
        {
            // Two separate checks: a mode that is neither value shows only the input, bindings and
            // back entries.
            bool isControllerMode = Singleton<SaveManager>.Instance.UserSettings.ControlsMode
                == ControlsModeEnum.Gamepad;
            bool isKeyboardMode = Singleton<SaveManager>.Instance.UserSettings.ControlsMode ==
                ControlsModeEnum.Keyboard;

            //Clear list of zom menu entries
            zomMenuEntries.Clear();
            zomMenuEntries.Add(controlsTypeEntry);
            zomMenuEntries.Add(viewControlsEntry);
            if (isControllerMode)
            {
                zomMenuEntries.Add(rumbleEntry);
            }
            if (isKeyboardMode)
            {
                zomMenuEntries.Add(sensitivityEntry);
            }
            zomMenuEntries.Add(backEntry);

            //Rebuild the entire stack container
            entryContainer.ClearElements();
            AddEntry(controlsTypeEntry, VERT_PADDING);
            AddEntry(viewControlsEntry, VERT_PADDING);
            if (isControllerMode)
            {
                AddEntry(rumbleEntry, VERT_PADDING);
                AddEntry(backEntry, VERT_PADDING);
            }
            else if (isKeyboardMode)
            {
                AddEntry(sensitivityEntry, VERT_PADDING);
                AddEntry(backEntry, VERT_PADDING);
            }
            else
            {
                // With neither mode, the back entry gets extra padding of one more gap plus the
                // rumble entry's height, so it sits where it would below a third entry.
                AddEntry(backEntry, VERT_PADDING * 2 + rumbleEntry.GetSize().Y);
            }
            SortEntries();
            // Stretched after every entry is added, so the container fits the current set of
            // entries.
            entryContainer.StretchToFitContents();

            container.Layout();
        }

        protected void UpdateMenuText()
        {
            // Every label is cleared and rebuilt, including hidden ones, so the rumble and
            // sensitivity text is already current when the mode switches.
            controlsTypeEntry.Label.ClearString();
            viewControlsEntry.Label.ClearString();
            rumbleEntry.Label.ClearString();
            rumbleEntry.Label.Append(string.Format("< Vibration: {0} >",
                Singleton<SaveManager>.Instance.UserSettings.RumbleEnabled ? "Enabled" : "Disabled"));
            sensitivityEntry.Label.ClearString();
            // Shows two decimals; for example, 1.25 reads "< Sensitivity: 1.25 >".
            sensitivityEntry.Label.Append(string.Format("< Sensitivity: {0} >", string.Format("{0:0.00}",
                Singleton<SaveManager>.Instance.UserSettings.MouseSensitivity)));
            // For any other mode, the input and bindings labels stay empty.
            switch (Singleton<SaveManager>.Instance.UserSettings.ControlsMode)
            {
                case ControlsModeEnum.Keyboard :
                    controlsTypeEntry.Label.Append("< Input: Keyboard/Mouse >");
                    viewControlsEntry.Label.Append("View/Change Bindings");
                    break;
                case ControlsModeEnum.Gamepad :
                    controlsTypeEntry.Label.Append("< Input: Gamepad >");
                    viewControlsEntry.Label.Append("View Controls");
                    break;
            }
        }

        protected void RumbleToggle(object sender, PlayerIndexEventArgs e)
        {
            Singleton<SaveManager>.Instance.UserSettings.RumbleEnabled = !Singleton<SaveManager>.Instance.UserSettings.RumbleEnabled;
            UpdateChanges();
        }

        /// <summary>
        /// User decides to view/change controls.
        /// </summary>
        protected void ViewControlsMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            // Opens the keybind screen for keyboard or the controller view for gamepad; any other
            // mode opens nothing.
            switch (Singleton<SaveManager>.Instance.UserSettings.ControlsMode)
            {
                case ControlsModeEnum.Keyboard :
                    ScreenManager.AddScreen(new KeybindMenuScreen(), e.PlayerIndex);
                    break;
                case ControlsModeEnum.Gamepad :
                    ScreenManager.AddScreen(new ViewXboxControlsMenuScreen(), e.PlayerIndex);
                    break;
            }
        }

        protected void BackMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            // The Back entry uses the same path as the back input, so it also saves changed
            // settings.
            BackSelected(e.PlayerIndex);
        }

        void controlsTypeEntry_OnLeft(object sender, PlayerIndexEventArgs e)
        {
            // With only two modes, left and right both switch to the other one.
            switch (Singleton<SaveManager>.Instance.UserSettings.ControlsMode)
            {
                case ControlsModeEnum.Keyboard :
                    Singleton<SaveManager>.Instance.UserSettings.ControlsMode = ControlsModeEnum.Gamepad;
                    break;
                case ControlsModeEnum.Gamepad :
                    Singleton<SaveManager>.Instance.UserSettings.ControlsMode = ControlsModeEnum.Keyboard;
                    break;
            }
            UpdateChanges();
        }

        void controlsTypeEntry_OnRight(object sender, PlayerIndexEventArgs e)
        {
            switch (Singleton<SaveManager>.Instance.UserSettings.ControlsMode)
            {
                case ControlsModeEnum.Keyboard:
                    Singleton<SaveManager>.Instance.UserSettings.ControlsMode = ControlsModeEnum.Gamepad;
                    break;
                case ControlsModeEnum.Gamepad:
                    Singleton<SaveManager>.Instance.UserSettings.ControlsMode = ControlsModeEnum.Keyboard;
                    break;
            }
            UpdateChanges();
        }

        protected void AddEntry(ZomMenuEntry entry, float verticalPad)
        {
            // Every entry is centered, may extend outside the safe area, and gets the given
            // vertical pad.
            entryContainer.AddElement(entry, new AlignmentConstraints()
            {
                AlignmentType = Alignment.Center,
                VerticalPad = verticalPad,
                AllowOutsideSafeArea = true
            });
        }

        protected void BackEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            BackSelected(e.PlayerIndex);
        }

        protected void BackSelected(PlayerIndex playerIndex)
        {
            // Saves only after a change; the flag is cleared first so the same changes are not
            // saved twice. With nothing changed, the screen just exits.
            if (settingsChanged)
            {
                settingsChanged = false;

                Singleton<SaveManager>.Instance.SaveSettings();
            }

            ExitScreen();
        }

        /// <summary>
        /// Anytime something in this menu changes, call this function.
        /// It will update the text and rearrange the displayed menu entries as necessary.
        /// </summary>
        private void UpdateChanges()
        {
            // Text is updated before the rebuild, because RebuildMenu measures the rumble entry
            // and stretches the container to fit the entries' current labels.
            UpdateMenuText();
            RebuildMenu();
            settingsChanged = true;
        }
    }
}
