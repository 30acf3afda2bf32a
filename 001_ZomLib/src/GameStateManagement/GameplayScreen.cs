/*
 * Runs the game world. LoadContent sets up the floor through SceneManager, and updating, input and
 * drawing are handed to SceneManager.Instance. Update advances the scene only while the screen is
 * active, and sets pauseAlpha when another screen covers this one. HandleInput opens
 * PauseMenuScreen on a pause input, a lost gamepad or an inactive game window, and otherwise gives
 * the input to the scene. Draw renders the scene, then darkens it by a mix of the transition fade
 * and pauseAlpha.
 */
#region Using Statements
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
#endregion

namespace GameStateManagement
{
    /// <summary>
    /// This screen implements the actual game logic.
    /// </summary>
    public class GameplayScreen : GameScreen
    {
        #region Fields
        /// <summary>
        /// Created on the first LoadContent and unloaded in UnloadContent, so content loaded
        /// through it lives for the life of this screen.
        /// </summary>
        ContentManager content;

        /// <summary>
        /// Either 0 or 1, set on each update from coveredByOtherScreen; Draw halves it into the
        /// fade amount.
        /// </summary>
        float pauseAlpha;
        #endregion

        #region Initialization


        /// <summary>
        /// Constructor.
        /// </summary>
        public GameplayScreen()
        {
            TransitionOnTime = TimeSpan.FromSeconds(1.5);
            TransitionOffTime = TimeSpan.FromSeconds(0.5);
        }


        /// <summary>
        /// Load graphics content for the game.
        /// </summary>
        public override void LoadContent()
        {
            // Created only once, so a second LoadContent call reuses the same manager.
            if (content == null)
            {
                content = new ContentManager(ScreenManager.Game.Services, "Content");
            }

            ZomLib.SceneManager.Instance.LoadFloor(content);
            ScreenManager.HudManager.ShowHUD = true;


            //force a .NET garbage collection to minimize the likelihood of randomized in-game garbage collection and any performance hiccups
            GC.Collect();
            // once the load has finished, we use ResetElapsedTime to tell the game's
            // timing mechanism that we have just finished a very long frame, and that
            // it should not try to catch up.
            ScreenManager.Game.ResetElapsedTime();

            //only show if keyboard and mouse are used
            ScreenManager.SetMouseVisibility(false);

            //center mouse
            if (ZomLib.Input.InputManager.Instance.IsUsingMouse())
                Mouse.SetPosition(540, 360);
        }


        /// <summary>
        /// Unload graphics content used by the game.
        /// </summary>
        public override void UnloadContent()
        {
            // Content is unloaded, the scene is dropped and rumble is cleared, so no controller
            // keeps vibrating after gameplay ends.
            content.Unload();
            ZomLib.SceneManager.Instance.UnloadCurrentScene();
            ZomLib.RumbleManager.Instance.ClearAllRumbling();
        }
        #endregion

        #region Update and Draw


        /// <summary>
        /// Updates the state of the game. This method checks the GameScreen.IsActive
        /// property, so the game will stop updating when the pause menu is active,
        /// or if you tab away to a different application.
        /// </summary>
        public override void Update(GameTime gameTime, bool otherScreenHasFocus, 
                                                       bool coveredByOtherScreen)
        {
            base.Update(gameTime, otherScreenHasFocus, false); //Don't care about if it's covered for now; it covers everything with black opaque mush

            // pauseAlpha follows coverage directly, with no gradual fade, so the dimming switches
            // fully on or off in one update.
            if (coveredByOtherScreen)
            {
                pauseAlpha = 1f;
            }
            else
            {
                pauseAlpha = 0f;
            }

            // The scene is frozen whenever the screen is not active, so an open pause menu stops
            // all game updates.
            if (IsActive)
            {
                ZomLib.SceneManager.Instance.Update(gameTime);
            }
        }


        /// <summary>
        /// Lets the game respond to player input. Unlike the Update method,
        /// this will only be called when the gameplay screen is active.
        /// </summary>
        public override void HandleInput(InputState input)
        {
            if (input == null)
                throw new ArgumentNullException("input");

            // ControllingPlayer must be set; its index picks the keyboard and gamepad state slots
            // to read.
            int playerIndex = (int)ControllingPlayer.Value;

            KeyboardState keyboardState = input.CurrentKeyboardStates[playerIndex];
            GamePadState currentGamePadState = input.CurrentGamePadStates[playerIndex];

            // A pad that was connected earlier and is now disconnected counts as a pause request.
            bool gamePadDisconnected = !currentGamePadState.IsConnected && input.GamePadWasConnected[playerIndex];
            bool inactiveApplication = false;
            // Any of these conditions opens the pause menu, and the game window losing focus also
            // pauses.
            if (input.IsPauseGame(ControllingPlayer) || gamePadDisconnected || inactiveApplication || !ScreenManager.Game.IsActive)
            {
                ScreenManager.AddScreen(new PauseMenuScreen(), ControllingPlayer);
            }
            else if (input.IsTweakerMenu(ControllingPlayer))
            {
                // The tweaker toggle opens the tweaker and is not passed to the scene.
                ScreenManager.AddScreen(new TweakerScreen(), ControllingPlayer);
            }else
            {
                ZomLib.SceneManager.Instance.HandleInput(input, playerIndex);
            }
        }
        

        /// <summary>
        /// Draws the gameplay screen.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            ZomLib.SceneManager.Instance.Draw(gameTime, ScreenManager.SpriteBatch);

            // If the game is transitioning on or off, fade it out to black.
            if (TransitionPosition > 0 || pauseAlpha > 0)
            {
                // Lerps from the transition fade toward full black by half of pauseAlpha. Fully
                // transitioned on and paused gives Lerp(0, 1, 0.5) = 0.5, which is half black;
                // transitioning with TransitionAlpha 0.4 and not paused gives 0.6.
                float alpha = MathHelper.Lerp(1f - TransitionAlpha, 1f, pauseAlpha / 2);

                ScreenManager.FadeBackBufferToBlack(alpha, ScreenManager.SpriteBatch);
            }
        }

        #endregion
    }
}
