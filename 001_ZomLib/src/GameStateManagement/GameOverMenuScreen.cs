/*
 * Shows a popup after death that offers to restart the current floor or quit to the main menu.
 * LoadContent builds a red title and two entries, wires their Selected events to the handlers
 * below and stacks all three in a centred container before laying out the screen. Restarting hides
 * the mouse and asks the scene manager to reload the floor. Quitting ends the game and loads the
 * main menu behind a loading screen. Draw dims whatever lies beneath in step with the popup's
 * transition.
 */
using Core;
using HUD;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using ZomLib;
using ZomLib.HUD;
using ZomLib.Screens;

namespace GameStateManagement
{
    public class GameOverMenuScreen : ZomMenuScreen
    {
        #region Static data

        /// <summary>
        /// Base vertical gap between stacked items. The restart entry uses five times this, 110, to
        /// separate it from the title, and the quit entry uses it once, 22.
        /// </summary>
        protected static float VERT_PADDING = 22;
        #endregion


        #region Member data

        protected HUDStackContainer entryContainer;
        
        #endregion

        public GameOverMenuScreen()
        {
            // Marked as a popup that doesn't steal focus, so it is layered over the screens
            // beneath it, which Draw then darkens.
            IsPopup = true;
            StealsFocus = false;
        }

        public override void LoadContent()
        {
            base.LoadContent();

            HUDText youHaveDiedText = HUDUtil.CreateText(ScreenManager.HudManager.HudFont48, 10);
            youHaveDiedText.Append("Game Over");
            youHaveDiedText.Tint = Color.Red;

            ZomMenuEntry restartFloorEntry = HUDUtil.CreateZomMenuEntry(ScreenManager.FontNormal, "Restart Floor", 5, this);
            ZomMenuEntry quitEntry = HUDUtil.CreateZomMenuEntry(ScreenManager.FontNormal, "Quit to Main Menu", 10, this);

            restartFloorEntry.Selected += new System.EventHandler<PlayerIndexEventArgs>(RestartGameMenuEntrySelected);
            quitEntry.Selected += new System.EventHandler<PlayerIndexEventArgs>(QuitGameMenuEntrySelected);

            zomMenuEntries.Add(restartFloorEntry);
            zomMenuEntries.Add(quitEntry);

            SortEntries();
            
            // A, Start, Space and Enter all trigger the base screen's EntrySelected.
            MenuInput menuInput = new MenuInput(new System.Collections.Generic.List<Buttons>()
                                                {
                                                    Buttons.A,
                                                    Buttons.Start
                                                },
                                                new System.Collections.Generic.List<Keys>()
                                                {
                                                    Keys.Space,
                                                    Keys.Enter
                                                },
                                                "Select",
                                                EntrySelected);
            EnableInput(menuInput);

            // The input prompt panel is hidden, so this mapping works without a visible prompt.
            inputPanel.Visible = false;

            this.entryContainer = new HUD.HUDStackContainer(new Vector2(800, 300), true);
            AddElement(entryContainer, new AlignmentConstraints
            {
                AlignmentType = Alignment.TopCenter
            });

            this.entryContainer.AddElement(youHaveDiedText, new HUD.AlignmentConstraints
            {
                AlignmentType = Alignment.Center,
                AllowOutsideSafeArea = true,
            });
            this.entryContainer.AddElement(restartFloorEntry, new HUD.AlignmentConstraints
            {
                AlignmentType = Alignment.Center,
                VerticalPad = VERT_PADDING * 5,
                AllowOutsideSafeArea = true,
            });
            this.entryContainer.AddElement(quitEntry, new HUD.AlignmentConstraints
            {
                AlignmentType = Alignment.Center,
                VerticalPad = VERT_PADDING,
                AllowOutsideSafeArea = true,
            });

            // Layout is called only after every element has been added to both the screen and the
            // stack.
            container.Layout();

            // Make the mouse visible
            ScreenManager.SetMouseVisibility(true);
        }


        #region Event responses
        void QuitGameMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            // Quitting goes straight to the accept path, with no confirmation box shown first.
            ConfirmQuitMessageBoxAccepted(sender, e);
        }
        
        /// <summary>
        /// Event handler for when the Restart Floor menu entry is selected.
        /// </summary>
        void RestartGameMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            ScreenManager.SetMouseVisibility(false);

            // The mouse is hidden again before the floor reloads, reversing the call at the end of
            // LoadContent.
            SceneManager.Instance.LoadSameFloor();
        }

        /// <summary>
        /// Event handler for when the user selects ok on the "are you sure
        /// you want to quit" message box. This uses the loading screen to
        /// transition from the game back to the main menu screen.
        /// </summary>
        void ConfirmQuitMessageBoxAccepted(object sender, PlayerIndexEventArgs e)
        {


            // The game is ended before the loading screen swaps in the background and main menu
            // screens.
            Core.Singleton<SceneManager>.Instance.EndGame();

            LoadingScreen.Load(ScreenManager, false, false, ControllingPlayer,
                               new BackgroundScreen(), new MainMenuScreen(true));
        }

        #endregion

        #region Draw

        /// <summary>
        /// Draws the menu.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            // Darken down any other screens that were drawn beneath the popup.
            float MAX_FADE_AMOUNT = 0.5f;
            // TransitionAlpha runs from 0 to 1 as the popup appears, so the backdrop darkens by up
            // to half. At an alpha of 0.6 the fade is 0.3.
            float fadeAmount = MathHelper.Lerp(0, MAX_FADE_AMOUNT, this.TransitionAlpha);
            ScreenManager.FadeBackBufferToBlack(fadeAmount, ScreenManager.SpriteBatch);

            base.Draw(gameTime);
        }
        #endregion
    }
}
