/*
 * Base type for stacked screens. Each frame the owning ScreenManager calls Update, which moves
 * TransitionPosition between 1 (fully off) and 0 (fully shown) and sets ScreenState, depending on
 * whether the screen is exiting, covered or uncovered. Subclasses override LoadContent,
 * HandleInput and Draw, and read TransitionAlpha to fade their drawing. ExitScreen either removes
 * the screen at once through ScreenManager.RemoveScreen, or sets the exiting flag so that later
 * Update calls fade the screen out and remove it when the fade ends. ScreenManager must be
 * assigned before Update or ExitScreen runs, because both may call it.
 */
using System;
using Microsoft.Xna.Framework;
using ZomLib.Audio;

namespace GameStateManagement
{
    /// <summary>
    /// Widely based off the game state management from Microsoft. However, this implementation also allows for the
    /// wrapping state to keep going while a new state fades in on top of it. For example, in the HUD wrapping state
    /// it's possible to pause the game, and have the HUD continue going.
    /// </summary>
    public abstract class GameScreen
    {
        private bool isPopup = false;

        public bool IsPopup
        {
            get { return isPopup; }
            protected set { isPopup = value; }
        }

        private bool stealsFocus = true;

        public bool StealsFocus
        {
            get { return stealsFocus; }
            protected set { stealsFocus = value; }
        }

        private TimeSpan transitionOnTime = TimeSpan.Zero;

        public TimeSpan TransitionOnTime
        {
            get { return transitionOnTime; }
            protected set { transitionOnTime = value; }
        }

        private TimeSpan transitionOffTime = TimeSpan.Zero;

        public TimeSpan TransitionOffTime
        {
            get { return transitionOffTime; }
            protected set { transitionOffTime = value; }
        }

        //ranges from 1 (not active) to 0 (fully active)
        private float transitionPosition = 1.0f;

        /// <summary>
        /// Starts at 1, so a new screen begins fully off and fades in over TransitionOnTime during
        /// its first Updates.
        /// </summary>
        public float TransitionPosition
        {
            get { return transitionPosition; }
            protected set { transitionPosition = value; }
        }

        public float TransitionAlpha
        {
            // Opacity for drawing: a position of 0.25 gives an alpha of 0.75, and a hidden screen
            // gives 0.
            get { return 1.0f - TransitionPosition; }
        }

        private bool isExiting;

        /// <summary>
        /// Starts Hidden; the first Update on a screen that is neither exiting nor covered moves it
        /// to TransitionOn, or straight to Active when the on time is zero.
        /// </summary>
        private ScreenState screenState = ScreenState.Hidden;

        public ScreenState ScreenState
        {
            get { return screenState; }
            protected set { screenState = value; }
        }

        public bool IsExiting
        {
            get { return isExiting; }

            /// <summary>
            /// according to MS shouldn't set IsExiting directly
            /// </summary>
            protected internal set { isExiting = value; }
        }

        private bool otherScreenHasFocus;

        public bool IsActive
        {
            get
            {
                // otherScreenHasFocus holds the value passed to the latest Update, so a screen
                // that is shown still reports inactive while another screen has focus, and a
                // fading-off or hidden screen is never active.
                return !otherScreenHasFocus &&
                    (screenState == ScreenState.TransitionOn ||
                     screenState == ScreenState.Active);
            }
        }

        private ScreenManager screenManager;

        public ScreenManager ScreenManager
        {
            get { return screenManager; }
            // Set by the manager; Update and ExitScreen call RemoveScreen through it, so it must
            // be set before either of them runs.
            internal set { screenManager = value; }
        }

        private PlayerIndex? controllingPlayer;

        public PlayerIndex? ControllingPlayer
        {
            get { return controllingPlayer; }
            internal set { controllingPlayer = value; }
        }

        public virtual void LoadContent()
        {
        }

        public virtual void UnloadContent()
        {
        }

        public virtual void Update(GameTime gameTime, bool otherScreenHasFocus,
                                                      bool coveredByOtherScreen)
        {
            // Cached here because IsActive is read outside Update.
            this.otherScreenHasFocus = otherScreenHasFocus;

            if (isExiting)
            {
                // If the screen is going away to die, it should transition off.
                screenState = ScreenState.TransitionOff;

                // Moves the position toward 1 at the off-time rate; RemoveScreen runs on the frame
                // the position reaches 1, and the state stays TransitionOff until then.
                if (!UpdateTransition(gameTime, transitionOffTime, 1))
                {
                    // When the transition finishes, remove the screen.
                    ScreenManager.RemoveScreen(this);
                }
            }
            else if (coveredByOtherScreen)
            {
                // Covered screens fade off in the same way as exiting ones, but they stay in the
                // manager as Hidden and fade back on once they are uncovered.
                if (UpdateTransition(gameTime, transitionOffTime, 1))
                {
                    // Still busy transitioning.
                    screenState = ScreenState.TransitionOff;
                }
                else
                {
                    // Transition finished!
                    screenState = ScreenState.Hidden;
                }
            }
            else
            {
                // Otherwise the screen should transition on and become active.
                if (UpdateTransition(gameTime, transitionOnTime, -1))
                {
                    // Still busy transitioning.
                    screenState = ScreenState.TransitionOn;
                }
                else
                {
                    // Transition finished!
                    screenState = ScreenState.Active;
                }
            }
        }

        /// <summary>
        /// Helper for updating the screen transition position.
        /// </summary>
        bool UpdateTransition(GameTime gameTime, TimeSpan time, int direction)
        {
            // How much should we move by?
            float transitionDelta;

            // A zero duration gives a step of 1, which ends any transition in one frame. Otherwise
            // the step is this frame's share of the duration: 16.7 ms of a 500 ms fade moves the
            // position about 0.033, so the position takes roughly 30 frames to go from 1 to 0.
            if (time == TimeSpan.Zero)
                transitionDelta = 1;
            else
                transitionDelta = (float)(gameTime.ElapsedGameTime.TotalMilliseconds /
                                          time.TotalMilliseconds);

            // Update the transition position.
            transitionPosition += transitionDelta * direction;

            // Did we reach the end of the transition?
            if (((direction < 0) && (transitionPosition <= 0)) ||
                ((direction > 0) && (transitionPosition >= 1)))
            {
                // Clamps any overshoot, so -0.02 after the last step becomes 0; returning false
                // tells Update that the transition is done.
                transitionPosition = MathHelper.Clamp(transitionPosition, 0, 1);
                return false;
            }

            // Otherwise we are still busy transitioning.
            return true;
        }

        public virtual void HandleInput(InputState input)
        {
        }

        public virtual void Draw(GameTime gameTime)
        {
        }

        /// <summary>
        /// Exits the screen and plays the back sound. The screen is removed immediately unless it
        /// has a transition off time, in which case it transitions off first.
        /// </summary>
        public void ExitScreen()
        {
            ExitScreen(true);
        }

        /// <summary>
        /// Can be called to prematurely exit a screen, and you can play a sound. If the screen has a
        /// transition off time, it will smoothly transition out. Otherwise the screen
        /// will immediately be removed.
        /// </summary>
        public void ExitScreen(bool makeSound)
        {
            if (makeSound)
            {
                // The sound plays even when the screen is then removed at once.
                AudioManager.Instance.PlayCue("menu_back");
            }

            // If we aren't using a transition, exit immediately.
            if (TransitionOffTime == TimeSpan.Zero)
            {
                // With no off time there is nothing to fade, so the screen is removed here;
                // otherwise Update removes it once its fade-out reaches 1.
                ScreenManager.RemoveScreen(this);
            }
            else
            {
                // Otherwise flag that we are exiting and let the transition play.
                isExiting = true;
            }
        }
    }
}
