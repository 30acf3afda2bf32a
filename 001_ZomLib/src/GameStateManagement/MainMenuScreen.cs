/*
 * Builds the title menu. LoadContent loads scene and HUD content, creates the version label and
 * the fixed entries, sets up Select input, then hands layout to SetupMenuEntries. SetupMenuEntries
 * clears the entry list and both containers and rebuilds them from the current trial state, so it
 * can run again when TrialManager raises TrialModeDisabled. In trial mode the play entry goes to
 * character creation and an extra entry opens the marketplace; in the full game it opens game
 * selection. Update keeps the background's doctor and title logo visible whenever nothing covers
 * this menu.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using ZomLib;
using ZomLib.HUD;
using ZomLib.Screens;
using HUD;
using GameStateManagement;
using Core;
using ZomLib.Audio;
using System.Reflection;
using Microsoft.Xna.Framework.Input;

namespace GameStateManagement
{
    /// <summary>
    /// The main menu screen is the first thing displayed when the game starts.
    /// </summary>
    public class MainMenuScreen : ZomMenuScreen
    {
        #region Fields
        protected static float VERT_PADDING = 22.0f;

        protected HUD.HUDStackContainer entryContainer;
        protected HUD.HUDText versionText;

        protected ZomMenuEntry playGameEntry;
        protected ZomMenuEntry optionsEntry;
        protected ZomMenuEntry purchaseEntry;
        protected ZomMenuEntry exitEntry;
        protected bool playMusic;
        #endregion

        #region Initialization

        /// <summary>
        /// playMusic decides whether LoadContent starts the title music; the pause menu's quit path
        /// passes true.
        /// </summary>
        public MainMenuScreen(bool playMusic)
        {
            this.playMusic = playMusic;
        }
        /// <summary>
        /// Load graphics content for the menu.
        /// </summary>
        public override void LoadContent()
        {
            base.LoadContent();


            // Scene content is loaded here with false; the trial play path loads it again with
            // true before opening character creation.
            SceneManager.Instance.LoadContent(ScreenManager.Game.Content, false);

            versionText = ZomLib.HUD.HUDUtil.CreateText(ScreenManager.FontSmall, 16);
            // Shows the version of the assembly that called LoadContent, as read through
            // reflection, prefixed with "v. ".
            versionText.Append("v. " + Assembly.GetCallingAssembly().GetName().Version.ToString());

            ScreenManager.HudManager.CurrentMode = ZomLib.HUD.ZomHUDManager.Mode.Menu;
            ScreenManager.HudManager.LoadContent(ScreenManager.Game.Content);


            // Create our menu entries.
            if (TrialManager.Instance.IsTrial)
            {
                // SetupMenuEntries builds the play entry again when it runs, so the entry made
                // here is replaced before it is added to the menu.
                playGameEntry = HUDUtil.CreateZomMenuEntry(ScreenManager.FontNormal, "Play Trial Game", 0, this);
                playGameEntry.Selected += PlayTrialGameMenuEntrySelected;
            }
            else
            {
                playGameEntry = HUDUtil.CreateZomMenuEntry(ScreenManager.FontNormal, "Play Game", 0, this);
                playGameEntry.Selected += PlayGameMenuEntrySelected;
            }


            optionsEntry = HUDUtil.CreateZomMenuEntry(ScreenManager.FontNormal, "Options", 5, this);
            optionsEntry.Selected += OptionsMenuEntrySelected;

            purchaseEntry = HUDUtil.CreateZomMenuEntry(ScreenManager.FontNormal, "Unlock Full Game", 6, this);
            purchaseEntry.Selected += PurchaseMenuEntrySelected;

            exitEntry = HUDUtil.CreateZomMenuEntry(ScreenManager.FontNormal, "Exit", 10, this);
            exitEntry.Selected += ExitGameMenuEntrySelected;

            // Create an inner container for the entries
            entryContainer = new HUD.HUDStackContainer(new Vector2(800, 300), true);

            // enable menu navigation input
            List<Buttons> buttons = new List<Buttons>() { Buttons.A, Buttons.Start };
            // Only a Select mapping is passed to EnableInput; no Back input is mapped from this
            // screen.
            List<Keys> keys = new List<Keys>() { Keys.Space, Keys.Enter };
            MenuInput selectInput = new MenuInput(buttons, keys, "Select", EntrySelected);

            
            EnableInput(selectInput, null, null);
            inputPanel.Visible = false;

            // Layout is left to SetupMenuEntries so that the first build and later rebuilds go
            // through the same code.
            SetupMenuEntries();

            // The handler reruns SetupMenuEntries, so the menu switches from trial to full layout
            // while it is open.
            TrialManager.Instance.TrialModeDisabled += new TrialModeDisabledHandler(HandleTrialModeDisabled);

            // The music is started only when the caller asked for it, so a menu built with false
            // leaves the current music alone.
            if (playMusic == true)
            {
                AudioManager.Instance.PlayMusic("music_title", false);
            }

            ScreenManager.SetMouseVisibility(true);
        }

        /// <summary>
        /// Runs when TrialManager raises TrialModeDisabled; by then IsTrial is false, so the
        /// rebuild shows Play Game and drops the purchase entry.
        /// </summary>
        public void HandleTrialModeDisabled()
        {
            SetupMenuEntries();
        }

        /// <summary>
        /// Safe to call more than once, because it clears the entry list and both containers before
        /// adding anything. The entry list and the visual stack are filled in the same order and
        /// under the same trial check, so selection and layout stay matched.
        /// </summary>
        protected void SetupMenuEntries()
        {
            // The play entry depends on whether the game is in trial mode,
            // so it is recreated whenever the menu is set up

            // Create our menu entries.
            if (TrialManager.Instance.IsTrial)
            {
                playGameEntry = HUDUtil.CreateZomMenuEntry(ScreenManager.FontNormal, "Play Trial Game", 0, this);
                playGameEntry.Selected += PlayTrialGameMenuEntrySelected;
            }
            else
            {
                playGameEntry = HUDUtil.CreateZomMenuEntry(ScreenManager.FontNormal, "Play Game", 0, this);
                playGameEntry.Selected += PlayGameMenuEntrySelected;
            }

            // Add entries to the menu.
            zomMenuEntries.Clear();
            // For example, in trial mode the list is play, options, purchase, exit (four entries);
            // in the full game it is play, options, exit.
            zomMenuEntries.Add(playGameEntry);
            zomMenuEntries.Add(optionsEntry);

            if (TrialManager.Instance.IsTrial)
            {
                zomMenuEntries.Add(purchaseEntry);
            }
            zomMenuEntries.Add(exitEntry);
            SortEntries();

            // The version label was cleared along with everything else, so it has to be added back
            // below with its bottom-right constraint.
            container.ClearElements();
            entryContainer.ClearElements();

            // The version text sits bottom-right and the entry stack bottom-centre, both 10% up
            // from the bottom.
            AddElement(versionText, new AlignmentConstraints()
            {
                AlignmentType = HUD.Alignment.BottomRight,
                VerticalMargin = 0.1f
            });
            AddElement(entryContainer, new AlignmentConstraints()
                                                        {
                                                            AlignmentType = Alignment.BottomCenter,
                                                            VerticalMargin = 0.1f,
                                                        });

            AddEntry(playGameEntry);
            AddEntry(optionsEntry);
            if (TrialManager.Instance.IsTrial)
            {
                AddEntry(purchaseEntry);
            }
            AddEntry(exitEntry);

            // The stack is resized to the three or four entries it now holds before layout, so its
            // bottom-centre placement follows its real height.
            entryContainer.StretchToFitContents();

            // Layout runs last, after every element is back in place.
            container.Layout();
        }

        /// <summary>
        /// Every entry is centred in the stack with the same vertical padding, and
        /// AllowOutsideSafeArea is set on each one.
        /// </summary>
        protected void AddEntry(ZomMenuEntry entry)
        {
            entryContainer.AddElement(entry, new AlignmentConstraints()
            {
                AlignmentType = Alignment.Center,
                VerticalPad = VERT_PADDING,
                AllowOutsideSafeArea = true,
            });

        }

		#endregion Initilization

        #region Handle Input

        /// <summary>
        /// Opens a PressStartScreen on top of this menu; this screen does not exit.
        /// </summary>
        protected void BackSelected(PlayerIndex playerIndex)
        {
            ScreenManager.AddScreen(new PressStartScreen(), null);
        }
		/// <summary>
		/// Event handler for when the Play Game menu entry is selected.
		/// </summary>
		void PlayGameMenuEntrySelected(object sender, PlayerIndexEventArgs e)
		{
            // Full game: the player chooses a game on the next screen; this menu stays underneath.
            ScreenManager.AddScreen(new SelectGameScreen(), e.PlayerIndex);
		}

        void PlayTrialGameMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            // Scene content is reloaded with true before character creation opens in trial mode.
            SceneManager.Instance.LoadContent(ScreenManager.Game.Content, true);
            ScreenManager.AddScreen(new CreateNewCharacterScreen(true), e.PlayerIndex);
        }

		/// <summary>
		/// Event handler for when the Options menu entry is selected.
		/// </summary>
		void OptionsMenuEntrySelected(object sender, PlayerIndexEventArgs e)
		{
			ScreenManager.AddScreen(new OptionsMenuScreen(), e.PlayerIndex);
		}

        void PurchaseMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            // TrialManager opens the marketplace; a successful purchase raises TrialModeDisabled,
            // which rebuilds this menu.
            TrialManager.Instance.ShowMarketPlace(e.PlayerIndex);
        }

		/// <summary>
		/// Event handler for when the Exit menu entry is selected.
		/// </summary>
		void ExitGameMenuEntrySelected(object sender, PlayerIndexEventArgs e)
		{
			// Ends the whole game process at once; no save happens on this path.
			ScreenManager.Game.Exit();
		}

		#endregion

        #region Update/Draw

		public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
		{
			base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);

            // Set every frame while uncovered, so the doctor and logo come back once a covering
            // screen closes; while covered, the flags are left as they are.
            if (!coveredByOtherScreen)
            {
                BackgroundScreen.DoctorVisible = true;
                BackgroundScreen.TitleLogoVisible = true;
            }
		}

        #endregion
	}
}
