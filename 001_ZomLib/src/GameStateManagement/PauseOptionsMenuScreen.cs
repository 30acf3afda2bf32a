using System;
using System.Collections.Generic;
using System.Linq;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

using ZomLib;
using ZomLib.Audio;
using ZomLib.Screens;

using Core;

namespace GameStateManagement
{
    public class PauseOptionsMenuScreen : ZomMenuScreen
    {
        #region Fields

        protected static float VERT_PADDING = 22;

        protected HUD.HUDStackContainer entryContainer;
        protected ZomLib.Screens.ZomMenuEntry backEntry;
        protected ZomLib.Screens.ZomMenuEntry controlsEntry;
        protected ZomLib.Screens.ZomMenuEntry musicVolumeEntry;
        protected ZomLib.Screens.ZomMenuEntry sfxVolumeEntry;
        protected ZomLib.Screens.ZomMenuEntry rumbleEntry;

        protected bool settingsChanged = false;

        #endregion

        #region Initialization




        public PauseOptionsMenuScreen()
        {
            //Set this as false for main menu
            IsPopup = false;
            StealsFocus = true;
        }

        public override void LoadContent()
        {
            base.LoadContent();

            //console and ascension stuff
            bool showRumble = false;
            bool showControls = true;

#if CONVERT_PLATFORM
            showControls = false;
#endif

#if CONSOLE || ATTRACT_MODE
            showRumble = true;
#endif


            controlsEntry = ZomLib.HUD.HUDUtil.CreateZomMenuEntry(ScreenManager.FontNormal, "Controls", 1, this);
            musicVolumeEntry = ZomLib.HUD.HUDUtil.CreateZomMenuEntry(ScreenManager.FontNormal, "<   Music Volume: 100%   >", 5, this);
            sfxVolumeEntry = ZomLib.HUD.HUDUtil.CreateZomMenuEntry(ScreenManager.FontNormal, "<   SFX Volume: 100%   >", 6, this);
            rumbleEntry = ZomLib.HUD.HUDUtil.CreateZomMenuEntry(ScreenManager.FontNormal, "<   Vibration: Enabled   >", 7, this);
            backEntry = ZomLib.HUD.HUDUtil.CreateZomMenuEntry(ScreenManager.FontNormal, "Back", 11, this);

            // Hook up menu event handlers.
            backEntry.Selected += new EventHandler<PlayerIndexEventArgs>(BackEntrySelected);
            controlsEntry.Selected += ControlsMenuEntrySelected;
            musicVolumeEntry.OnRight += MusicVolumeUp;
            musicVolumeEntry.OnLeft += MusicVolumeDown;
            sfxVolumeEntry.OnRight += SFXVolumeUp;
            sfxVolumeEntry.OnLeft += SFXVolumeDown;
            rumbleEntry.OnRight += RumbleToggle;
            rumbleEntry.OnLeft += RumbleToggle;
            
            if (showControls) { zomMenuEntries.Add(controlsEntry); }
            zomMenuEntries.Add(musicVolumeEntry);
            zomMenuEntries.Add(sfxVolumeEntry);
            if (showRumble) { zomMenuEntries.Add(rumbleEntry); }

            zomMenuEntries.Add(backEntry);

            UpdateMenuText();
            SortEntries();
            MenuInput select = new MenuInput(new List<Buttons>() { Buttons.A, Buttons.Start }, new List<Keys>() { Keys.Space, Keys.Enter }, "Select", EntrySelected);
            EnableInput(select, null, new MenuInput(new List<Buttons>() { Buttons.B, Buttons.Back }, new List<Keys>() { Keys.Escape }, "Back", BackSelected));

            inputPanel.Visible = false;//For a main menu, the options should not display.

            //Create HUD and connect it to the menu for input handling.
            entryContainer = new HUD.HUDStackContainer(new Vector2(800,300), true);
            AddElement(entryContainer, new HUD.AlignmentConstraints() { AlignmentType = HUD.Alignment.TopCenter, VerticalMargin = .1f });
            if (showControls) { entryContainer.AddElement(controlsEntry, new HUD.AlignmentConstraints() { AlignmentType = HUD.Alignment.Center, VerticalPad = VERT_PADDING, AllowOutsideSafeArea = true }); }
            entryContainer.AddElement(musicVolumeEntry, new HUD.AlignmentConstraints() { AlignmentType = HUD.Alignment.Center, VerticalPad = VERT_PADDING, AllowOutsideSafeArea = true });
            entryContainer.AddElement(sfxVolumeEntry, new HUD.AlignmentConstraints() { AlignmentType = HUD.Alignment.Center, VerticalPad = VERT_PADDING, AllowOutsideSafeArea = true });
            if (showRumble) { entryContainer.AddElement(rumbleEntry, new HUD.AlignmentConstraints() { AlignmentType = HUD.Alignment.Center, VerticalPad = VERT_PADDING, AllowOutsideSafeArea = true }); }
            entryContainer.AddElement(backEntry, new HUD.AlignmentConstraints() { AlignmentType = HUD.Alignment.Center, VerticalPad = VERT_PADDING, AllowOutsideSafeArea = true });
            container.Layout();


            

        }
        #endregion

        protected void ControlsMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            ScreenManager.AddScreen(new ControlsMenuScreen(HUD.Alignment.TopCenter), e.PlayerIndex);
        }

        protected void BackEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            BackSelected(e.PlayerIndex);
        }

        protected void BackSelected(PlayerIndex playerIndex)
        {
            SaveChanges();

            ExitScreen();
        }

        protected void UpdateMenuText()
        {
            musicVolumeEntry.Label.ClearString();
            musicVolumeEntry.Label.Append(string.Format("<   Music Volume: {0}   >", (SaveManager.Instance.UserSettings.MusicVolume).ToString("0%")));
            sfxVolumeEntry.Label.ClearString();
            sfxVolumeEntry.Label.Append(string.Format("<   SFX Volume: {0}   >", (SaveManager.Instance.UserSettings.SfxVolume).ToString("0%")));
            rumbleEntry.Label.ClearString();
            rumbleEntry.Label.Append(string.Format("<   Vibration: {0}   >", (SaveManager.Instance.UserSettings.RumbleEnabled ? "Enabled" : "Disabled")));
        }

        protected void MusicVolumeUp(object sender, PlayerIndexEventArgs e)
        {
            SaveManager.Instance.UserSettings.MusicVolume = Math.Min(1, SaveManager.Instance.UserSettings.MusicVolume + .1f);
            UpdateChanges();
        }

        protected void MusicVolumeDown(object sender, PlayerIndexEventArgs e)
        {
            SaveManager.Instance.UserSettings.MusicVolume = Math.Max(0, SaveManager.Instance.UserSettings.MusicVolume - .1f);
            UpdateChanges();
        }

        protected void SFXVolumeUp(object sender, PlayerIndexEventArgs e)
        {
            SaveManager.Instance.UserSettings.SfxVolume = Math.Min(1, SaveManager.Instance.UserSettings.SfxVolume + .1f);
            UpdateChanges();
        }

        protected void SFXVolumeDown(object sender, PlayerIndexEventArgs e)
        {
            SaveManager.Instance.UserSettings.SfxVolume = Math.Max(0, SaveManager.Instance.UserSettings.SfxVolume - .1f);
            UpdateChanges();
        }

        protected void RumbleToggle(object sender, PlayerIndexEventArgs e)
        {
            SaveManager.Instance.UserSettings.RumbleEnabled = !SaveManager.Instance.UserSettings.RumbleEnabled;
            UpdateChanges();
        }

        private void UpdateChanges()
        {
            UpdateMenuText();
            AudioManager.Instance.UpdateVolume();
            settingsChanged = true;
        }

        private void SaveChanges()
        {
            //save the screen's settings
            if (settingsChanged)
            {
                settingsChanged = false;
                //save changes to settings
                SaveManager.Instance.SaveSettings();
            }
        }
    }
}
