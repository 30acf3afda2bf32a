/*
 * Keeps a current and a previous snapshot of the keyboard, the gamepad for each of four players,
 * and the mouse. Update moves current into previous and then reads new states, so it must run
 * exactly once per frame before any query. If it ran twice in one frame, previous would equal
 * current and every "new press" check would return false. IsKeyPress and IsButtonPress check one
 * player, or, when the player is null, players One to Four in turn. The menu and game action
 * queries OR together fixed keys, gamepad buttons, and keys the player has bound in the
 * InputManager singleton. When any player is allowed, the out playerIndex gives the first player
 * in order who matched.
 */
#region Using Statements
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

using Core;
using ZomLib.Input;
using Extensions;
#endregion

namespace GameStateManagement
{
    /// <summary>
    /// Helper for reading input from keyboard and gamepad. This class tracks both
    /// the current and previous state of both input devices, and implements query
    /// methods for high level input actions such as "move up through the menu"
    /// or "pause the game".
    /// </summary>
    public class InputState
    {
        #region Fields

        /// <summary>
        /// This matches PlayerIndex One to Four; the arrays are sized with it and the loops cast
        /// each slot number to PlayerIndex.
        /// </summary>
        public const int MaxInputs = 4;

        /// <summary>
        /// Indexed by (int)PlayerIndex. These stay at their default state until the first Update.
        /// </summary>
        public readonly KeyboardState[] CurrentKeyboardStates;
        public readonly GamePadState[] CurrentGamePadStates;

        //record mouse state too.
        public MouseState CurrentMouseState;

        public readonly KeyboardState[] LastKeyboardStates;
        public readonly GamePadState[] LastGamePadStates;

        //last mouse state.
        public MouseState LastMouseState;

        /// <summary>
        /// Becomes true the first time a pad is seen connected and is never reset here.
        /// </summary>
        public readonly bool[] GamePadWasConnected;

        public Vector2 LastScaledMousePosition = new Vector2(640, 360);

        /// <summary>
        /// Used as the threshold for the two-argument IsButtonDown in IsButtonPress.
        /// </summary>
        public static readonly float ANALOG_TOLERANCE = .8f;
        #endregion

        #region Initialization
        /// <summary>
        /// Constructs a new input state.
        /// </summary>
        public InputState()
        {
            // Default keyboard states have every key up and default pad states are not connected,
            // so anything already held at the first Update counts as a new press.
            CurrentKeyboardStates = new KeyboardState[MaxInputs];
            CurrentGamePadStates = new GamePadState[MaxInputs];
            CurrentMouseState = new MouseState();


            LastKeyboardStates = new KeyboardState[MaxInputs];
            LastGamePadStates = new GamePadState[MaxInputs];
            LastMouseState = new MouseState();

            GamePadWasConnected = new bool[MaxInputs];
        }

        #endregion

        #region Public Methods


        /// <summary>
        /// Reads the latest state of the keyboard and gamepad.
        /// </summary>
        public void Update(GamePadDeadZone deadZone)
        {
            // The mouse has one shared state rather than one per player; it is moved into last
            // before the new read, just like the arrays below.
            LastMouseState = CurrentMouseState;
            CurrentMouseState = Mouse.GetState();

            for (int i = 0; i < MaxInputs; i++)
            {
                // Copying before reading matters: with the order reversed, last would equal
                // current and no new presses would ever be seen.
                LastKeyboardStates[i] = CurrentKeyboardStates[i];
                LastGamePadStates[i] = CurrentGamePadStates[i];

                CurrentKeyboardStates[i] = Keyboard.GetState((PlayerIndex)i);
                CurrentGamePadStates[i] = GamePad.GetState((PlayerIndex)i, deadZone);

                // Keep track of whether a gamepad has ever been
                // connected, so we can detect if it is unplugged.
                if (CurrentGamePadStates[i].IsConnected)
                {
                    // Only ever set to true, so a pad that is later unplugged still shows as
                    // having been connected.
                    GamePadWasConnected[i] = true;
                }
            }
        }


        /// <summary>
        /// Helper for checking if a key was newly pressed during this update. The
        /// controllingPlayer parameter specifies which player to read input for.
        /// If this is null, it will accept input from any player. When a keypress
        /// is detected, the output playerIndex reports which player pressed it.
        /// </summary>
        public bool IsNewKeyPress(Keys key, PlayerIndex? controllingPlayer,
                                         out PlayerIndex playerIndex)
        {
            // True only on the first frame the key is down.
            return IsKeyPress(key, controllingPlayer, /*newKeyPressOnly*/ true, out playerIndex);
        }

        /// <summary>
        /// Helper for checking if a key was pressed by the specified player
        /// </summary>
        public bool IsAnyKeyPress(Keys key, PlayerIndex? controllingPlayer,
                                         out PlayerIndex playerIndex)
        {
            // True on every frame the key is held.
            return IsKeyPress(key, controllingPlayer, /*newKeyPressOnly*/ false, out playerIndex);
        }

        /// <summary>
        /// Helper for checking if a key was pressed during this update. The
        /// controllingPlayer parameter specifies which player to read input for.
        /// If this is null, it will accept input from any player. When a keypress
        /// is detected, the output playerIndex reports which player pressed it.
        /// </summary>
        public bool IsKeyPress(Keys key, PlayerIndex? controllingPlayer, bool newKeyPressOnly, out PlayerIndex playerIndex)
        {
            // With a null player, players One to Four are tried in order and the check stops at
            // the first match. The out value is then that player, or Four if nobody matched.
            if (controllingPlayer.HasValue)
            {
                // Read input from the specified player.
                playerIndex = controllingPlayer.Value;

                int i = (int)playerIndex;

                // Example with newKeyPressOnly true and the key held on frames 1 to 3: frame 1
                // returns true, and frames 2 and 3 return false because the last state shows the
                // key down.
                return (CurrentKeyboardStates[i].IsKeyDown(key) &&
                       (!newKeyPressOnly || (LastKeyboardStates[i].IsKeyUp(key))));
            }
            else
            {
                // Accept input from any player.
                return (IsKeyPress(key, PlayerIndex.One, newKeyPressOnly, out playerIndex) ||
                        IsKeyPress(key, PlayerIndex.Two, newKeyPressOnly, out playerIndex) ||
                        IsKeyPress(key, PlayerIndex.Three, newKeyPressOnly, out playerIndex) ||
                        IsKeyPress(key, PlayerIndex.Four, newKeyPressOnly, out playerIndex));
            }
        }

        public bool IsNewButtonPress(Buttons button, PlayerIndex? controllingPlayer, out PlayerIndex playerIndex)
        {
            return IsButtonPress(button, controllingPlayer, true, out playerIndex);
        }

        public bool IsAnyButtonPress(Buttons button, PlayerIndex? controllingPlayer, out PlayerIndex playerIndex)
        {
            return IsButtonPress(button, controllingPlayer, false, out playerIndex);
        }

        /// <summary>
        /// The button version of IsKeyPress; the analog tolerance decides when a stick or trigger
        /// counts as pressed.
        /// </summary>
        public bool IsButtonPress(Buttons button, PlayerIndex? controllingPlayer, bool newButtonPressOnly, out PlayerIndex playerIndex)
        {
            if (controllingPlayer.HasValue)
            {
                playerIndex = controllingPlayer.Value;
                int i = (int)playerIndex;

                // The last state is checked with the same tolerance, so a stick pushed just past
                // 0.8 counts once until it drops back below the threshold.
                return CurrentGamePadStates[i].IsButtonDown(button, ANALOG_TOLERANCE) && (!newButtonPressOnly || !LastGamePadStates[i].IsButtonDown(button, ANALOG_TOLERANCE));
            }
            else
            {
                // As for keys, the out value ends as the first matching player, or Four when no
                // player matched.
                return (IsButtonPress(button, PlayerIndex.One, newButtonPressOnly, out playerIndex) ||
                        IsButtonPress(button, PlayerIndex.Two, newButtonPressOnly, out playerIndex) ||
                        IsButtonPress(button, PlayerIndex.Three, newButtonPressOnly, out playerIndex) ||
                        IsButtonPress(button, PlayerIndex.Four, newButtonPressOnly, out playerIndex));
            }
        }

        //mouse input
        public bool IsNewLeftMouseClick()
        {
            // A new click means pressed now and released on the last frame. Mouse checks take no
            // player argument.
            return (CurrentMouseState.LeftButton == ButtonState.Pressed && LastMouseState.LeftButton == ButtonState.Released);
        }
        
        public bool IsNewRightMouseClick()
        {
            return (CurrentMouseState.RightButton == ButtonState.Pressed && LastMouseState.RightButton == ButtonState.Released);
        }

        /// <summary>
        /// Checks for a "menu select with A pressed" input action.
        /// The controllingPlayer parameter specifies which player to read
        /// input for. If this is null, it will accept input from any player.
        /// </summary>
        public bool IsMenuSelectWithA(PlayerIndex? controllingPlayer,
                                      out PlayerIndex playerIndex)
        {
            // The singleton is read through MovementController so that the key the player bound to
            // Activate also selects.
            ZomLib.Input.InputManager mc = Core.Singleton<ZomLib.Input.InputManager>.Instance;
            // Any of five inputs selects; Start counts as a select here and also as a pause in
            // IsPauseGame.
            return IsNewKeyPress(Keys.Space /*key*/, controllingPlayer,
                                                     out playerIndex) ||
                   IsNewKeyPress(Keys.Enter /*key*/, controllingPlayer,
                                                     out playerIndex) || 
                   IsNewKeyPress(mc.GetBinding(InputAction.Activate).Key, controllingPlayer,
                                                     out playerIndex) ||
                   IsNewButtonPress(Buttons.A, controllingPlayer,
                                                     out playerIndex) ||
                   IsNewButtonPress(Buttons.Start, controllingPlayer,
                                                     out playerIndex);
        }

        /// <summary>
        /// Checks for a "menu select with X pressed" input action.
        /// The controllingPlayer parameter specifies which player to read
        /// input for. If this is null, it will accept input from any player.
        /// </summary>
        public bool IsMenuSelectWithX(PlayerIndex? controllingPlayer,
                                      out PlayerIndex playerIndex)
        {
            // A new press of the X key or the X button.
            return IsNewKeyPress(Keys.X /*key*/, controllingPlayer,
                                                out playerIndex) ||
                   IsNewButtonPress(Buttons.X, controllingPlayer,
                                                out playerIndex);
        }

        /// <summary>
        /// Checks for a "menu select with Y pressed" input action.
        /// The controllingPlayer parameter specifies which player to read
        /// input for. If this is null, it will accept input from any player.
        /// </summary>
        public bool IsMenuSelectWithY(PlayerIndex? controllingPlayer,
                                      out PlayerIndex playerIndex)
        {
            // A new press of the Y key or the Y button.
            return IsNewKeyPress(Keys.Y /*key*/, controllingPlayer,
                                                out playerIndex) ||
                   IsNewButtonPress(Buttons.Y, controllingPlayer,
                                                out playerIndex);
        }

        /// <summary>
        /// Checks for a "menu cancel" input action, either a key (like escape) or
        /// a button (like B). The controllingPlayer parameter specifies which
        /// player to read input for. If this is null, it will accept input from
        /// any player.
        /// </summary>
        public bool IsMenuCancel(PlayerIndex? controllingPlayer,
                                      out PlayerIndex playerIndex)
        {
            // Escape and B are also tested by IsPauseGame and IsTweakerMenu, so one press can
            // satisfy several queries; the caller's order decides which action wins.
            return IsNewKeyPress(Keys.Escape /*key*/, controllingPlayer,
                                                     out playerIndex) ||
                   IsNewButtonPress(Buttons.B, controllingPlayer,
                                                     out playerIndex);
        }

        /// <summary>
        /// Checks for a "menu up" input action.
        /// The controllingPlayer parameter specifies which player to read input for.
        /// If this is null, it will accept input from any player.
        /// </summary>
        public bool IsMenuUp(PlayerIndex? controllingPlayer)
        {
            // The matching player is not needed here, so the out value is thrown away.
            PlayerIndex playerIndex;

            ZomLib.Input.InputManager mc = Core.Singleton<ZomLib.Input.InputManager>.Instance;

            // Only new presses count, so holding the stick or arrow moves the menu one step and
            // does not repeat.
            return IsNewKeyPress(Keys.Up /*key*/, controllingPlayer, out playerIndex) ||
                   IsNewKeyPress(mc.GetBinding(InputAction.MoveUp).Key, controllingPlayer, out playerIndex) ||
                   IsNewButtonPress(Buttons.DPadUp, controllingPlayer, out playerIndex) ||
                   IsNewButtonPress(Buttons.LeftThumbstickUp, controllingPlayer, out playerIndex);
        }

        /// <summary>
        /// Checks for a "menu right" input action.
        /// The controllingPlayer parameter specifies which player to read input for.
        /// If this is null, it will accept input from any player.
        /// </summary>
        public bool IsMenuRight(PlayerIndex? controllingPlayer, bool newPressOnly,
                                out PlayerIndex playerIndex)
        {
            ZomLib.Input.InputManager mc = Core.Singleton<ZomLib.Input.InputManager>.Instance;

            // newPressOnly applies to the arrow key, the DPad and the stick, but the bound
            // MoveRight key is always checked as a new press. With newPressOnly false and the
            // Right arrow held, the result is true on every frame.
            return IsKeyPress(Keys.Right /*key*/, controllingPlayer, newPressOnly, out playerIndex) ||
                   IsNewKeyPress(mc.GetBinding(InputAction.MoveRight).Key, controllingPlayer, out playerIndex) ||
                   IsButtonPress(Buttons.DPadRight, controllingPlayer, newPressOnly, out playerIndex) ||
                   IsButtonPress(Buttons.LeftThumbstickRight, controllingPlayer, newPressOnly, out playerIndex);
        }

        /// <summary>
        /// Checks for a "menu left" input action.
        /// The controllingPlayer parameter specifies which player to read input for.
        /// If this is null, it will accept input from any player.
        /// </summary>
        public bool IsMenuLeft(PlayerIndex? controllingPlayer, bool newPressOnly,
                                out PlayerIndex playerIndex)
        {
            ZomLib.Input.InputManager mc = Core.Singleton<ZomLib.Input.InputManager>.Instance;

            // Same rules as IsMenuRight, using the Left arrow, the bound MoveLeft key, DPadLeft
            // and the left stick pushed left.
            return IsKeyPress(Keys.Left /*key*/, controllingPlayer, newPressOnly, out playerIndex) ||
                   IsNewKeyPress(mc.GetBinding(InputAction.MoveLeft).Key, controllingPlayer, out playerIndex) ||
                   IsButtonPress(Buttons.DPadLeft, controllingPlayer, newPressOnly, out playerIndex) ||
                   IsButtonPress(Buttons.LeftThumbstickLeft, controllingPlayer, newPressOnly, out playerIndex);
        }

        /// <summary>
        /// Checks for a "menu down" input action.
        /// The controllingPlayer parameter specifies which player to read input for.
        /// If this is null, it will accept input from any player.
        /// </summary>
        public bool IsMenuDown(PlayerIndex? controllingPlayer)
        {
            PlayerIndex playerIndex;

            ZomLib.Input.InputManager mc = Core.Singleton<ZomLib.Input.InputManager>.Instance;

            // Same pattern as IsMenuUp, using Down, the bound MoveDown key, DPadDown and the left
            // stick pushed down.
            return IsNewKeyPress(Keys.Down /*key*/, controllingPlayer, out playerIndex) ||
                   IsNewKeyPress(mc.GetBinding(InputAction.MoveDown).Key, controllingPlayer, out playerIndex) ||
                   IsNewButtonPress(Buttons.DPadDown, controllingPlayer, out playerIndex) ||
                   IsNewButtonPress(Buttons.LeftThumbstickDown, controllingPlayer, out playerIndex);
        }

        /// <summary>
        /// Checks for a "pause the game" input action.
        /// The controllingPlayer parameter specifies which player to read input for.
        /// If this is null, it will accept input from any player.
        /// </summary>
        public bool IsPauseGame(PlayerIndex? controllingPlayer)
        {
            PlayerIndex playerIndex;

            // Escape or Start; both also take part in cancel and select checks.
            return IsNewKeyPress(Keys.Escape /*key*/, controllingPlayer, out playerIndex) ||
                   IsNewButtonPress(Buttons.Start, controllingPlayer, out playerIndex);
        }

        /// <summary>
        /// Checks for a "tweaker menu" input action.
        /// The controllingPlayer parameter specifies which player to read input for.
        /// If this is null, it will accept input from any player.
        /// </summary>
        public bool IsTweakerMenu(PlayerIndex? controllingPlayer)
        {
            PlayerIndex playerIndex;

            // The tilde key or the B button.
            return IsNewKeyPress(Keys.OemTilde /*key*/, controllingPlayer, out playerIndex) ||
                   IsNewButtonPress(Buttons.B, controllingPlayer, out playerIndex);
        }

        /// <summary>
        /// Checks for a "stat menu" input action.
        /// The controllingPlayer parameter specifies which player to read input for.
        /// If this is null, it will accept input from any player.
        /// </summary>
        public bool IsStatMenu(PlayerIndex? controllingPlayer)
        {
            PlayerIndex playerIndex;

            // The Back button, or the key bound to OpenStatScreen, which is read directly from
            // InputManager.Instance.
            return IsNewButtonPress(Buttons.Back, controllingPlayer, out playerIndex) ||
                   IsNewKeyPress(InputManager.Instance.GetBinding(InputAction.OpenStatScreen).Key, controllingPlayer, out playerIndex);
        }

        /// <summary>
        /// Checks for a "edit mode" input action.
        /// The controllingPlayer parameter specifies which player to read input for.
        /// If this is null, it will accept input from any player.
        /// </summary>
        public bool IsEditMode(PlayerIndex? controllingPlayer)
        {
            PlayerIndex playerIndex;

            // The Tab key or the right shoulder button.
            return IsNewKeyPress(Keys.Tab /*key*/, controllingPlayer, out playerIndex) ||
                   IsNewButtonPress(Buttons.RightShoulder, controllingPlayer, out playerIndex);
        }

        #endregion
    }
}
