/*
 * Holds the action-to-binding map and the shared InputState, and answers whether a named action is
 * active in the current frame. Bindings can be reset to defaults, replaced through the Bindings
 * property, or changed one at a time with BindAction, which moves a binding off the first other
 * action that holds it. Update must run each frame before actions are checked, since it refreshes
 * the current and last states that CheckAction compares. JustUnpaused is set from outside, and
 * Update clears it once the shoot input is no longer active.
 */
using System;
using Microsoft.Xna.Framework;
using ZomDataTypes;
using Core;
using GameStateManagement;

namespace ZomLib.Input
{
    public class InputManager : Core.Singleton<InputManager>
    {
        /// <summary>
        /// Maps each action to its binding. Through GetBinding, an action missing from the map
        /// reads as an empty Binding.
        /// </summary>
        protected SerializableDictionary<InputAction, Binding> actionMap;

        public SerializableDictionary<InputAction, Binding> Bindings 
        {
            get { return actionMap; }
            set { actionMap = value; }
        }

        public InputState InputState { get { return input; }}

        private InputState input = new InputState();

        // Block shooting for a single update frame after an unpause
        public bool JustUnpaused = false;

        public InputManager() { }

        /// <summary>
        /// Reads the saved controls setting on every call, so a settings change takes effect at
        /// once.
        /// </summary>
        public bool IsUsingGamepad()
        {
            var useGamepad = true;
            useGamepad = Singleton<SaveManager>.Instance.UserSettings.ControlsMode == ControlsModeEnum.Gamepad;
            return useGamepad;
        }

        /// <summary>
        /// True only in keyboard mode.
        /// </summary>
        public bool IsUsingMouse()
        {
            var useKeyboardMouse = false;
            useKeyboardMouse = Singleton<SaveManager>.Instance.UserSettings.ControlsMode == ControlsModeEnum.Keyboard;
            return useKeyboardMouse;
        }

        public bool DidMouseMoveThisFrame()
        {
            var mouseMovedThisFrame = false;
            // Compares pointer X and Y between the last and current mouse states captured by
            // InputState.Update.
            mouseMovedThisFrame = input.LastMouseState.X != input.CurrentMouseState.X || input.LastMouseState.Y != input.CurrentMouseState.Y;
            return mouseMovedThisFrame;
        }

        public void ResetBindings()
        {
            actionMap = CreateDefaultBindings();
        }

        /// <summary>
        /// Matches use Binding.Equals. Only the first other action found with the same binding is
        /// reset to an empty Binding, and leaving the loop at once means enumeration does not
        /// continue over a map it has just changed. If this action already held the binding, it is
        /// cleared and then set again below.
        /// </summary>
        public void BindAction(InputAction action, Binding binding)
        {
            // If another action has this binding, clear it
            foreach (var kp in actionMap)
            {
                if (kp.Value.Equals(binding))
                {
                    actionMap[kp.Key] = new Binding();
                    break;
                }
            }

            // Bind it
            if (actionMap.ContainsKey(action))
            {
                actionMap[action] = binding;
            }
            else
            {
                actionMap.Add(action, binding);
            }
        }

        /// <summary>
        /// Never returns null: a missing action yields a new empty Binding.
        /// </summary>
        public Binding GetBinding( InputAction action )
        {
            Binding ret;
            actionMap.TryGetValue(action, out ret);

            if( ret == null ) { ret = new Binding(); }

            return ret;
        }

        public bool CheckAction( InputAction action, InputState inputState )
        {
            return CheckAction(action, inputState, true);
        }

        /// <summary>
        /// The action must be in the map, since binding is used without a null check. A key counts
        /// through IsKeyPress, mouse buttons count while held down, and the wheel counts when
        /// ScrollWheelValue rose (up) or fell (down) since the last frame. The first matching
        /// source returns true. Example: Shoot defaults to the left mouse button, so holding it
        /// returns true every frame unless the unpause guard blocks it.
        /// </summary>
        public bool CheckAction( InputAction action, InputState inputState, bool preventShootingOnUnpause )
        {
            PlayerIndex playerIndex;
            Binding binding;
            actionMap.TryGetValue( action, out binding );

            // No shooting for the first update frame after unpausing the game
            if( preventShootingOnUnpause && action == InputAction.Shoot && JustUnpaused == true ) { return false; }

            if( inputState.IsKeyPress( binding.Key, PlayerIndex.One, false, out playerIndex ))
            {
                return true;
            }
            if( binding.LeftMouse && inputState.CurrentMouseState.LeftButton == Microsoft.Xna.Framework.Input.ButtonState.Pressed )
            {
                return true;
            }
            if( binding.RightMouse && inputState.CurrentMouseState.RightButton == Microsoft.Xna.Framework.Input.ButtonState.Pressed )
            {
                return true;
            }
            if( binding.MiddleMouse && inputState.CurrentMouseState.MiddleButton == Microsoft.Xna.Framework.Input.ButtonState.Pressed )
            {
                return true;
            }
            if( binding.MouseWheelUp && inputState.CurrentMouseState.ScrollWheelValue > inputState.LastMouseState.ScrollWheelValue )
            {
                return true;
            }
            if( binding.MouseWheelDown && inputState.CurrentMouseState.ScrollWheelValue < inputState.LastMouseState.ScrollWheelValue )
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Builds a fresh map on each call: WASD for movement, Shoot and Melee on the left and
        /// right mouse buttons with Key set to None, and single keys for the rest.
        /// </summary>
        public static SerializableDictionary<InputAction, Binding> CreateDefaultBindings()
        {
            var metaDict = new SerializableDictionary<InputAction, Binding>();
            metaDict.Add(InputAction.MoveUp, new Binding{ Key = Microsoft.Xna.Framework.Input.Keys.W });
            metaDict.Add(InputAction.MoveLeft, new Binding{ Key = Microsoft.Xna.Framework.Input.Keys.A });
            metaDict.Add(InputAction.MoveDown, new Binding{ Key = Microsoft.Xna.Framework.Input.Keys.S });
            metaDict.Add(InputAction.MoveRight, new Binding{ Key = Microsoft.Xna.Framework.Input.Keys.D });
            metaDict.Add(InputAction.Shoot, new Binding{Key = Microsoft.Xna.Framework.Input.Keys.None, LeftMouse=true });
            metaDict.Add(InputAction.Reload, new Binding{ Key = Microsoft.Xna.Framework.Input.Keys.R });
            metaDict.Add(InputAction.CycleWeapon, new Binding{ Key = Microsoft.Xna.Framework.Input.Keys.Q});
            metaDict.Add(InputAction.Melee, new Binding{ Key = Microsoft.Xna.Framework.Input.Keys.None, RightMouse=true });
            metaDict.Add(InputAction.PickupWeapon, new Binding{ Key = Microsoft.Xna.Framework.Input.Keys.F});
            metaDict.Add(InputAction.ItemHighlight, new Binding{ Key = Microsoft.Xna.Framework.Input.Keys.Space});
            metaDict.Add(InputAction.ItemCompare, new Binding{ Key = Microsoft.Xna.Framework.Input.Keys.Tab});
            metaDict.Add(InputAction.Activate, new Binding{ Key = Microsoft.Xna.Framework.Input.Keys.E});
            metaDict.Add(InputAction.MinimapZoomIn, new Binding{ Key = Microsoft.Xna.Framework.Input.Keys.OemCloseBrackets});
            metaDict.Add(InputAction.MinimapZoomOut, new Binding{ Key = Microsoft.Xna.Framework.Input.Keys.OemOpenBrackets});
            metaDict.Add(InputAction.OpenStatScreen, new Binding{ Key = Microsoft.Xna.Framework.Input.Keys.C});
            return metaDict;
        }

        internal void Update(GameTime gameTime, Microsoft.Xna.Framework.Input.GamePadDeadZone deadZoneType)
        {
            // Refreshes the shared state first, so the check below and later CheckAction calls see
            // this frame's input.
            input.Update( deadZoneType );

            // Disable shooting for the rest of the frame, to fix an issue that has an unpause click also shoot
            if( JustUnpaused == true )
            {
                // Passing false skips the guard, so the flag does not block its own test. The flag
                // stays true while the shoot input is still active, so shooting stays blocked
                // until the unpause click is released.
                JustUnpaused = CheckAction(InputAction.Shoot, input, false);
            }
        }
    }
}
