/*
 * Builds the options menu: entries that open the controls, graphics and credits screens,
 * left/right entries that step the saved music and effects volumes, and a back entry. Each setting
 * change goes straight into SaveManager's user settings, refreshes the labels and reapplies volume
 * through AudioManager, but is written out only when the screen is left through BackSelected, and
 * only if something changed. LoadContent registers the entries in zomMenuEntries and separately
 * stacks them in a container placed at the bottom centre of the screen.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Input;
using SpriteSheetRuntime;
using Core;
using ZomLib;
using ZomLib.HUD;
using ZomLib.Screens;
using HUD;
using ZomLib.Audio;

namespace GameStateManagement
{
    public class OptionsMenuScreen : ZomMenuScreen
    {

        /// <summary>
        /// Vertical pad passed with every entry added to the stack.
        /// </summary>
        protected static float VERT_PADDING = 22f;

        protected HUDStackContainer entryContainer;

        protected ZomMenuEntry controlsEntry;
        protected ZomMenuEntry graphicsEntry;

        protected ZomMenuEntry musicVolumeEntry;
        protected ZomMenuEntry sfxVolumeEntry;
        protected ZomMenuEntry rumbleEntry;

        protected ZomMenuEntry creditsEntry;
        protected ZomMenuEntry backEntry;

        /// <summary>
        /// Set by every setting change and cleared by BackSelected, so leaving the menu without
        /// changes skips the save.
        /// </summary>
        protected bool settingsChanged;

        public OptionsMenuScreen()
        {
        }

        public override void LoadContent()
        {
            base.LoadContent();

            bool rumbleEnabled = false;

            controlsEntry = HUDUtil.CreateZomMenuEntry(this.ScreenManager.FontNormal, "Controls", 0, this);
            controlsEntry.Selected += ControlsMenuEntrySelected;

            graphicsEntry = HUDUtil.CreateZomMenuEntry(this.ScreenManager.FontNormal, "Graphics", 1, this);
            graphicsEntry.Selected += GraphicsMenuEntrySelected;

            // This label is a placeholder; UpdateMenuText replaces it with the saved value.
            musicVolumeEntry = HUDUtil.CreateZomMenuEntry(this.ScreenManager.FontNormal, "<   Music Volume: 100%   >", 5, this);
            musicVolumeEntry.OnRight += MusicVolumeUp;
            musicVolumeEntry.OnLeft += MusicVolumeDown;

            sfxVolumeEntry = HUDUtil.CreateZomMenuEntry(this.ScreenManager.FontNormal, "<   SFX Volume: 100%   >", 6, this);
            sfxVolumeEntry.OnRight += SFXVolumeUp;
            sfxVolumeEntry.OnLeft += SFXVolumeDown;

            // Both directions run the same toggle, since vibration has only two states.
            rumbleEntry = HUDUtil.CreateZomMenuEntry(this.ScreenManager.FontNormal, "<   Vibration: Enabled   >", 7, this);
            rumbleEntry.OnRight += RumbleToggle;
            rumbleEntry.OnLeft += RumbleToggle;

            // Must run after the music, effects and vibration entries exist, because it rewrites
            // all three labels; the credits and back labels never change.
            UpdateMenuText();
            
            creditsEntry = HUDUtil.CreateZomMenuEntry(this.ScreenManager.FontNormal, "Credits", 10, this );
            creditsEntry.Selected += CreditsMenuEntrySelected;

            backEntry = HUDUtil.CreateZomMenuEntry(this.ScreenManager.FontNormal, "Back", 11, this);
            backEntry.Selected += BackMenuEntrySelected;

            // The same entries are placed in entryContainer below, in the same order as in this
            // list.
            zomMenuEntries.Add(controlsEntry);
            zomMenuEntries.Add(graphicsEntry);

            zomMenuEntries.Add(musicVolumeEntry);
            zomMenuEntries.Add(sfxVolumeEntry);
            if (rumbleEnabled)
                zomMenuEntries.Add(rumbleEntry);

            zomMenuEntries.Add(creditsEntry);
            zomMenuEntries.Add(backEntry);

            SortEntries();

            // A or Start on a gamepad, or Space or Enter on the keyboard, select the highlighted
            // entry; B, Back or Escape run BackSelected, the same path as the Back entry.
            MenuInput selectInput = new MenuInput(
                new List<Buttons> { Buttons.A, Buttons.Start }, new List<Keys> { Keys.Space, Keys.Enter }, "Select", EntrySelected);
            MenuInput backInput = new MenuInput(
                new List<Buttons> { Buttons.B, Buttons.Back }, new List<Keys> { Keys.Escape }, "Back", BackSelected);

            EnableInput(selectInput, null, backInput);

            // Hide the extra input panel.
            inputPanel.Visible = false;

            // The stack starts at 800x300 and is stretched to fit its entries once they are all
            // added.
            entryContainer = new HUDStackContainer(new Vector2(800.0f, 300.0f), true);
            // Under the alignment rules a bottom margin of 0.1 lifts the stack by a tenth of the
            // client height, 72 pixels on a 720-line screen.
            AddElement(entryContainer, new AlignmentConstraints()
            {
                AlignmentType = Alignment.BottomCenter,
                VerticalMargin = ScreenManager.USE_XBOX_SAFE_AREA ? 0f : 0.1f
            });

            AddEntry(controlsEntry);
            AddEntry(graphicsEntry);

            
            AddEntry(musicVolumeEntry);
            AddEntry(sfxVolumeEntry);
            if (rumbleEnabled)
                AddEntry(rumbleEntry);
            
            AddEntry(creditsEntry);
            AddEntry(backEntry);
            
            

            // Stretching must come before the screen's layout pass, so the bottom alignment uses
            // the stack's final height.
            entryContainer.StretchToFitContents();

            // Refresh the layout.
            container.Layout();
        }

        /// <summary>
        /// Updates the strings in the menu based on the current user settings,
        /// such as the volume levels and vibration.
        /// </summary>
        protected void UpdateMenuText()
        {
            musicVolumeEntry.Label.ClearString();
            // The 0% format multiplies by 100 and rounds, so a stored 0.7 shows as 70%.
            musicVolumeEntry.Label.Append(string.Format("<   Music Volume: {0:0%}   >", Singleton<SaveManager>.Instance.UserSettings.MusicVolume));
            sfxVolumeEntry.Label.ClearString();
            sfxVolumeEntry.Label.Append(string.Format("<   SFX Volume: {0:0%}   >", Singleton<SaveManager>.Instance.UserSettings.SfxVolume));
            rumbleEntry.Label.ClearString();
            rumbleEntry.Label.Append(string.Format("<   Vibration: {0}   >", (Singleton<SaveManager>.Instance.UserSettings.RumbleEnabled ? "Enabled" : "Disabled")));
        }

        protected void AddEntry(ZomMenuEntry entry)
        {
            // AllowOutsideSafeArea keeps an entry from being clamped into the stack's safe area.
            entryContainer.AddElement(entry, new AlignmentConstraints()
            {
                AlignmentType = Alignment.Center,
                VerticalPad = VERT_PADDING,
                AllowOutsideSafeArea = true
            });
        }

        protected void ControlsMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            // Each sub-screen is added for the selecting player's index; this screen is not
            // exited.
            ScreenManager.AddScreen(new ControlsMenuScreen(Alignment.BottomCenter), e.PlayerIndex);
        }

        protected void GraphicsMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            ScreenManager.AddScreen(new GraphicsMenuScreen(Alignment.BottomCenter), e.PlayerIndex);
        }

        protected void CreditsMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            ScreenManager.AddScreen(new CreditsScreen(true), e.PlayerIndex);
        }

        #region Handle Input

        protected void BackMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            BackSelected(e.PlayerIndex);
        }
        
        protected void MusicVolumeUp(object sender, PlayerIndexEventArgs e)
        {
            // Steps of 0.1 are clamped to 0..1: from 0.95 up gives 1.0, from 0.05 down gives 0.
            // Float steps can land slightly off a tenth, which the rounding format hides.
            Singleton<SaveManager>.Instance.UserSettings.MusicVolume = Math.Min(1.0f, Singleton<SaveManager>.Instance.UserSettings.MusicVolume + 0.1f);
            UpdateChanges();
        }

        protected void MusicVolumeDown(object sender, PlayerIndexEventArgs e)
        {
            Singleton<SaveManager>.Instance.UserSettings.MusicVolume = Math.Max(0.0f, Singleton<SaveManager>.Instance.UserSettings.MusicVolume - 0.1f);
            UpdateChanges();
        }

        protected void SFXVolumeUp(object sender, PlayerIndexEventArgs e)
        {
            Singleton<SaveManager>.Instance.UserSettings.SfxVolume = Math.Min(1.0f, Singleton<SaveManager>.Instance.UserSettings.SfxVolume + 0.1f);
            UpdateChanges();
        }

        protected void SFXVolumeDown(object sender, PlayerIndexEventArgs e)
        {
            Singleton<SaveManager>.Instance.UserSettings.SfxVolume = Math.Max(0.0f, Singleton<SaveManager>.Instance.UserSettings.SfxVolume - 0.1f);
            UpdateChanges();
        }

        protected void RumbleToggle(object sender, PlayerIndexEventArgs e)
        {
            Singleton<SaveManager>.Instance.UserSettings.RumbleEnabled = !Singleton<SaveManager>.Instance.UserSettings.RumbleEnabled;
            UpdateChanges();
        }

        private void UpdateChanges()
        {
            UpdateMenuText();
            // Volumes are applied at once so the player hears each step; writing the settings
            // waits for BackSelected.
            Singleton<AudioManager>.Instance.UpdateVolume();

            settingsChanged = true;
        }

        #endregion

        protected void BackSelected(PlayerIndex playerIndex)
        {
            if (settingsChanged)
            {
                settingsChanged = false;
                Singleton<SaveManager>.Instance.SaveSettings();
            }

            ExitScreen();
        }

        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);

            // While no other screen covers this one, the BackgroundScreen doctor and title logo
            // flags are set again every frame, after the base update has run.
            if (!coveredByOtherScreen)
            {
                BackgroundScreen.DoctorVisible = true;
                BackgroundScreen.TitleLogoVisible = true;
            }
        }
    }
}
