/*
 * Shows a semi-transparent pause overlay with Resume, Options and Quit entries stacked near the
 * top and a talking head in the bottom-right corner that repeats the last message set through
 * SetLastMessage. LoadContent builds the entries, wires their Selected events, lays everything
 * out, then hides the HUD, pauses rumble and shows the mouse. Resuming goes through BackSelected,
 * which undoes those three steps before the screen exits. Quitting saves the current player, ends
 * the game and loads a fresh background and main menu through the loading screen. When
 * SHOW_PLAYTEST_INFO is true, Draw also prints the seed and floor numbers over the menu.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using ZomLib;
using ZomLib.HUD;
using ZomLib.Screens;
using HUD;
using Core;
using ZomLib.Input;
using GameStateManagement;

namespace GameStateManagement
{
	/// <summary>
	/// The pause menu comes up over the top of the game,
	/// giving the player options to resume or quit.
	/// </summary>
	public class PauseMenuScreen : ZomMenuScreen
	{
        #region Constants

        /// <summary>
        /// Global switch read by DrawPlaytestInfo; because it is static, turning it on affects
        /// every caller of that method, not one screen.
        /// </summary>
        public static bool SHOW_PLAYTEST_INFO = false;

        #endregion
		#region Fields

        /// <summary>
        /// Vertical gap given to each stacked entry in entryContainer; shared by all pause menus
        /// since it is static.
        /// </summary>
        protected static float VERT_PADDING = 22.0f;
        protected HUD.HUDStackContainer entryContainer;
        protected ZomLib.HUD.TalkingHeadPanel talkingHead;
        protected SpriteSheetAnimation doctorTalkAnim;

        /// <summary>
        /// Static, so the message survives after a pause menu closes and is shown again by the next
        /// one; SetLastMessage changes it for all later instances.
        /// </summary>
        protected static string lastMessage;

		#endregion

		#region Initialization

		/// <summary>
		/// Constructor.
		/// </summary>
		public PauseMenuScreen()
		{
			// As a popup, the screens beneath keep drawing, which is what lets Draw darken the
			// game behind this menu instead of replacing it.
			IsPopup = true;
            StealsFocus = true;
		}


		/// <summary>
		/// Load graphics content for the menu.
		/// </summary>
        public override void LoadContent()
		{
			base.LoadContent();
            // Both places that add the View Controls entry, to the selectable list and to the
            // layout, test this one local, so the two always agree; while it is false the entry is
            // built and hooked up but can never be reached.
            bool SHOW_HELP_MENU = false;

            // Create our menu entries.
            ZomMenuEntry resumeGameMenuEntry = HUDUtil.CreateZomMenuEntry(ScreenManager.FontNormal, "Resume Game", 0, this);
            ZomMenuEntry optionsMenuEntry = HUDUtil.CreateZomMenuEntry(ScreenManager.FontNormal, "Options", 7, this);
            ZomMenuEntry viewControlsMenuEntry = HUDUtil.CreateZomMenuEntry(ScreenManager.FontNormal, "View Controls", 8, this);
            ZomMenuEntry quitGameMenuEntry = HUDUtil.CreateZomMenuEntry(ScreenManager.FontNormal, GetQuitText(), 10, this);


            // Hook up menu event handlers.
            resumeGameMenuEntry.Selected += ResumeGameMenuEntrySelected;
            optionsMenuEntry.Selected += OptionsMenuEntrySelected;
            viewControlsMenuEntry.Selected += ViewControlsMenuEntrySelected;
            quitGameMenuEntry.Selected += QuitGameMenuEntrySelected;

            // Add entries to the menu.
            zomMenuEntries.Add(resumeGameMenuEntry);
            zomMenuEntries.Add(optionsMenuEntry);

            if (SHOW_HELP_MENU)
            {
                zomMenuEntries.Add(viewControlsMenuEntry);
            }
            zomMenuEntries.Add(quitGameMenuEntry);
            // Sorting runs after every entry has been added, so the order of the Add calls above
            // doesn't have to match the navigation order.
            SortEntries();

            // enable menu navigation input
            List<Buttons> buttons = new List<Buttons>() { Buttons.A, Buttons.Start };
            List<Keys> keys = new List<Keys>() { Keys.Space, Keys.Enter };
            MenuInput selectInput = new MenuInput(buttons, keys, "Select", EntrySelected);
            
            buttons = new List<Buttons>() { Buttons.B, Buttons.Back };
            keys = new List<Keys>() { Keys.Escape };
            MenuInput backInput = new MenuInput(buttons, keys, "Back", BackSelected);

            
            // Select accepts A or Start and Space or Enter, Back accepts B or Back and Escape, and
            // both lead to EntrySelected and BackSelected.
            EnableInput(selectInput, null, backInput);
            inputPanel.Visible = false;

            // One-frame looping animation taken from the HUD sprite sheet, with a 0.3 frame time,
            // played by the talking head.
            doctorTalkAnim = new SpriteSheetAnimation(ScreenManager.Instance.HudManager.SpriteSheet, new List<string>() { "dr_odious_head_1" }, 0.3f, true);

            // add a talking head
            talkingHead = new ZomLib.HUD.TalkingHeadPanel(new Vector2(700, 175));
            talkingHead.PlayAnimation(doctorTalkAnim);
            // The head shows only when a message has real text; null, "" or "   " hide it, and all
            // of the message appears at once instead of being typed out.
            if ((lastMessage != null) && (!lastMessage.Trim().Equals(string.Empty)))
            {
                talkingHead.SetText(lastMessage);
                talkingHead.PlayAllTextImmediately();
            }
            else
            {
                talkingHead.Visible = false;
            }

            // Entries are centred in an 800 by 300 stack that sits at the top centre, pushed down
            // by 10% of the height.
            entryContainer = new HUD.HUDStackContainer(new Vector2(800, 300), true);
            AddElement(entryContainer, new AlignmentConstraints()
                                                        {
                                                            AlignmentType = Alignment.TopCenter,
                                                            VerticalMargin = 0.1f,
                                                        });
            entryContainer.AddElement(resumeGameMenuEntry, new AlignmentConstraints()
                                                        {
                                                            AlignmentType = Alignment.Center,
                                                            VerticalPad = VERT_PADDING,
                                                            AllowOutsideSafeArea = true,
                                                        } );
            entryContainer.AddElement(optionsMenuEntry, new AlignmentConstraints()
                                                        {
                                                            AlignmentType = Alignment.Center,
                                                            VerticalPad = VERT_PADDING,
                                                            AllowOutsideSafeArea = true,
                                                        });
            if (SHOW_HELP_MENU)
            {
                entryContainer.AddElement(viewControlsMenuEntry, new AlignmentConstraints()
                {
                    AlignmentType = Alignment.Center,
                    VerticalPad = VERT_PADDING,
                    AllowOutsideSafeArea = true,
                });
            }
            entryContainer.AddElement(quitGameMenuEntry, new AlignmentConstraints()
                                                        {
                                                            AlignmentType = Alignment.Center,
                                                            VerticalPad = VERT_PADDING,
                                                            AllowOutsideSafeArea = true,
                                                        });
            // The head is anchored bottom-right with a 5% margin, away from the entry stack at the
            // top.
            AddElement(talkingHead, new AlignmentConstraints()
            {
                AlignmentType = Alignment.BottomRight,
                VerticalMargin = 0.05f,
            });


            // Layout runs once, after every element has been added; adding elements later would
            // leave them unplaced until Layout is called again.
            container.Layout();


            // These three changes last while the menu is open and are undone in BackSelected, so
            // every way of resuming has to go through that method.
            ScreenManager.HudManager.ShowHUD = false;
            RumbleManager.Instance.PauseRumble();
            ScreenManager.SetMouseVisibility(true);

            

		}
        private string GetQuitText()
        {
            // For example, with SavingEnabled false the entry reads "Quit", otherwise "Save and
            // Quit".
            return (!SaveManager.Instance.SavingEnabled) ?
                "Quit" :
                "Save and Quit";
        }
		#endregion

		#region Handle Input

		/// <summary>
		/// Event handler for when the Quit Game menu entry is selected.
		/// </summary>
        void QuitGameMenuEntrySelected(object sender, PlayerIndexEventArgs e)
		{
            // The save runs before EndGame tears down the scene, so the current player is written
            // while the game still holds it; it is called whatever label GetQuitText chose.
            SaveManager.Instance.SaveCurrentPlayer();
            ConfirmQuitMessageBoxAccepted(sender, e);
		}

        void ResumeGameMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            // Setting this flag before the screen exits lets the input manager know the game has
            // just unpaused.
            InputManager.Instance.JustUnpaused = true;
            BackSelected(e.PlayerIndex);
        }

        void OptionsMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            ScreenManager.AddScreen(new PauseOptionsMenuScreen());
        }

        void ViewControlsMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            ScreenManager.AddScreen(new ControlsMenuScreen(Alignment.TopCenter), e.PlayerIndex);
        }

		#endregion

        #region Public methods

        /// <summary>
        /// Undoes the changes LoadContent made: hides the mouse, shows the HUD and resumes rumble,
        /// then exits this screen; the flag passed to ExitScreen is false.
        /// </summary>
        protected void BackSelected(PlayerIndex playerIndex)
        {
            ScreenManager.SetMouseVisibility(false);
            ScreenManager.HudManager.ShowHUD = true;
            RumbleManager.Instance.UnpauseRumble();
            ExitScreen(false);
        }

		/// <summary>
		/// Ends the current game. This uses the loading screen to
		/// transition from the game back to the main menu screen.
		/// </summary>
		void ConfirmQuitMessageBoxAccepted(object sender, PlayerIndexEventArgs e)
		{
			// Rumble is unpaused here too, because this path never reaches BackSelected and would
			// otherwise leave rumble paused after the game ends.
			SceneManager.Instance.EndGame();
			RumbleManager.Instance.UnpauseRumble();

			// Passing true to MainMenuScreen makes the menu start the title music once loading
			// finishes.
			LoadingScreen.Load(ScreenManager, false, false, ControllingPlayer,
							   new BackgroundScreen(),
							   new MainMenuScreen(true));
		}

        public static void SetLastMessage(string msg)
        {
            // Later pause menus read this in LoadContent; an empty or blank message hides the
            // talking head.
            lastMessage = msg;
        }

        #endregion

        #region Update / Draw

		public override void Update(GameTime gameTime, bool otherScreenHasFocus,
													   bool coveredByOtherScreen)
		{
			base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);

            // The head has to be updated every frame to run its animation and text; base.Update
            // only handles the menu.
            talkingHead.Update(gameTime);
		}


		public override void Draw(GameTime gameTime)
		{
            // A fixed 0.5 darkening, so the game behind stays half visible and the fade doesn't
            // follow the screen's transition.
            float alpha = 0.5f;
            ScreenManager.FadeBackBufferToBlack(alpha, ScreenManager.SpriteBatch);

			base.Draw(gameTime);
            DrawPlaytestInfo();
		}

        /// <summary>
        /// Static and self-contained: it opens and closes its own SpriteBatch, so it can be called
        /// after other drawing has ended.
        /// </summary>
        public static void DrawPlaytestInfo()
        {
            if (SHOW_PLAYTEST_INFO == true)
            {
                // Position and offsets are in the coordinate space set by RenderManager's
                // ScaleMatrix, not raw back-buffer pixels.
                Vector2 pos = new Vector2(100, 100);
                Color backColor = Color.Black;
                Color frontColor = Color.White;
                float scale = 0.5f;
                string text = "Problem with the level?\nPost these numbers\nin the forum thread:\n\n" +
                "Master seed: " + SceneManager.Instance.MasterSeed + "\n" +
                "Floor: " + SceneManager.Instance.ConvertFloorForDisplay(SceneManager.Instance.FloorNumber) + "\n" +
                "Floor Seed: " + SceneManager.Instance.CurrentFloorSeed;
                // Using the scale matrix keeps the text in the same place whatever the output
                // resolution is.
                ScreenManager.Instance.SpriteBatch.Begin(SpriteSortMode.Deferred,
                                 BlendState.AlphaBlend, null, null, null, null, RenderManager.Instance.ScaleMatrix);
                // The black copy is drawn first, 3 pixels right and down, and the white copy goes
                // on top, which gives the text a drop shadow at half scale.
                ScreenManager.Instance.SpriteBatch.DrawString(ScreenManager.Instance.FontNormal, text, pos + new Vector2(3, 3),
                                                        backColor, 0, Vector2.Zero, scale, SpriteEffects.None, 0);
                ScreenManager.Instance.SpriteBatch.DrawString(ScreenManager.Instance.FontNormal, text, pos,
                                                        frontColor, 0, Vector2.Zero, scale, SpriteEffects.None, 0);
                ScreenManager.Instance.SpriteBatch.End();
            }
        }

		#endregion
	}
}
