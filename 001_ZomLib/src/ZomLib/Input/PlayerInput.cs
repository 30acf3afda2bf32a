using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Core;
using GameStateManagement;
using ZomLib;

namespace ZomLib.Input
{
    /// <summary>
    /// These are the various actions a player can take
    /// </summary>
    public struct PlayerInput
    {
        /// <summary>
        /// Not used
        /// </summary>
        public Vector2 MovementVector;
        /// <summary>
        /// The direction the heroes are aiming, based on mouse or right stick location
        /// </summary>
        public Vector2 AimingVector;
        /// <summary>
        /// Used to show mouse position
        /// </summary>
        public Vector2 MousePosition;
        /// <summary>
        /// Player wants to jump
        /// </summary>
        public bool Jump;
        /// <summary>
        /// Hero should shoot the currently selected weapon
        /// </summary>
        public bool Shoot;
        /// <summary>
        /// Requests a reload
        /// </summary>
        public bool Reload;
        /// <summary>
        /// Requests the next weapon, is cycled in order
        /// </summary>
        public bool CycleWeapon;
        /// <summary>
        /// Hero should melee
        /// </summary>
        public bool MeleeAttack;
        /// <summary>
        /// Hero should pickup a weapon if any are nearby
        /// </summary>
        public bool PickupWeapon;
        /// <summary>
        /// Should highlight items in the scene
        /// </summary>
        public bool HighlightItems;
        /// <summary>
        /// Hero should attempt to show the 'preview' shaders on any equipment - for comparison
        /// </summary>
        public bool ItemPreview;
        /// <summary>
        /// Hero activates something in the world (like a door)
        /// </summary>
        public bool Activate;
        /// <summary>
        /// Minimap zooms in
        /// </summary>
        public bool MinimapZoomIn;
        /// <summary>
        /// Minimap zooms out
        /// </summary>
        public bool MinimapZoomOut;

        private static PlayerInput empty = new PlayerInput(Vector2.Zero, Vector2.Zero, Vector2.Zero, false, false, false, false, false, false, false, false, false, false, false);
        public static PlayerInput Empty
        {
            get { return empty; }
        }
        /// <summary>
        /// Creates a PlayerInput by reading the input manager
        /// </summary>
        /// <param name="input">the current state of the input manager</param>
        /// <param name="playerIndex">the player to read input from</param>
        public PlayerInput(InputState input, int playerIndex)
        {
            bool using_gamepad = Singleton<InputManager>.Instance.IsUsingGamepad();

            KeyboardState key = input.CurrentKeyboardStates[playerIndex];
            GamePadState gamepad = input.CurrentGamePadStates[playerIndex];
            MouseState mouse = input.CurrentMouseState;
            MouseState lastMouse = input.LastMouseState;
            bool actionFound = false;
            
            // Determine the player movement
            // Gamepad overrides keyboard, because movement vector will always be (0,0) if gamepad not in use
            // This is not a change to the action state system, just the way we read the keyboard movement vector...
            MovementVector = Vector2.Zero;
            if (Singleton<InputManager>.Instance.CheckAction(InputAction.MoveLeft, input) == true)
            {
                MovementVector = MovementVector + (Vector2.UnitX * -1);
                actionFound = true;
            }
            if (Singleton<InputManager>.Instance.CheckAction(InputAction.MoveRight, input) == true)
            {
                MovementVector = MovementVector + Vector2.UnitX;
                actionFound = true;
            }
            if (Singleton<InputManager>.Instance.CheckAction(InputAction.MoveUp, input) == true)
            {
                MovementVector = MovementVector + (Vector2.UnitY * -1);
                actionFound = true;
            }
            if (Singleton<InputManager>.Instance.CheckAction(InputAction.MoveDown, input) == true)
            {
                MovementVector = MovementVector + Vector2.UnitY;
                actionFound = true;
            }
            
            if (actionFound == true)
            {
                // Avoid a divide by zero
                if ((MovementVector.LengthSquared() > 0))
                    MovementVector.Normalize();
            }
            else
            {
                // If gamepad is being used, we will now override the keyboard movement vector
                MovementVector = new Vector2(gamepad.ThumbSticks.Left.X, -gamepad.ThumbSticks.Left.Y);
            }


            // Determine aiming vector based on input type

            MousePosition = Vector2.Zero;
            if (using_gamepad)
            {
                AimingVector = new Vector2(gamepad.ThumbSticks.Right.X, -gamepad.ThumbSticks.Right.Y);
            }
            else
            {
                // Convert mouse delta's into game space
                Vector2 scale = Singleton<RenderManager>.Instance.ScaleVector;
                Vector2 center_pos = new Vector2(Singleton<RenderManager>.Instance.GetCurrentResolution().X / 2, Singleton<RenderManager>.Instance.GetCurrentResolution().Y / 2);

                // Get the mouse sensitivity from the player's saved profile
                float mouse_sensitivity = Singleton<SaveManager>.Instance.UserSettings.MouseSensitivity;
                // Grab mouse sensitivity from save data
                MousePosition = input.LastScaledMousePosition + new Vector2(mouse.X - center_pos.X, mouse.Y - center_pos.Y) / scale * mouse_sensitivity;

                // Clamp to screen resolution
                MousePosition.X = MathHelper.Clamp(MousePosition.X, 0, 1280);
                MousePosition.Y = MathHelper.Clamp(MousePosition.Y, 0, 720);

                // Save scaled position for next call
                input.LastScaledMousePosition = MousePosition;

                // Reset mouse
                Microsoft.Xna.Framework.Input.Mouse.SetPosition((int)center_pos.X, (int)center_pos.Y);

                // Get aiming vector from mouse position
                Vector2 mouse_delta = new Vector2(MousePosition.X - 640, MousePosition.Y - 360);

                AimingVector = new Vector2(mouse_delta.X, mouse_delta.Y);
            }

            // Determine jump state
            actionFound = false;
            Jump = false;
            if (key.IsKeyDown(Keys.Up))
            {
                Jump = true;
                actionFound = true;
            }
            // If lookup failed, attempt to get gamepad jump value
            if (actionFound == false)
            {
                Jump = gamepad.IsButtonDown(Buttons.A);
            }
            
            // Determine shoot state
            actionFound = false;
            Shoot = false;
            if (Singleton<InputManager>.Instance.CheckAction(InputAction.Shoot, input) == true)
            {
                Shoot = true;
                actionFound = true;
            }
            // If lookup failed, attempt to get gamepad shoot value
            if (actionFound == false)
            {
                Shoot = gamepad.IsButtonDown(Buttons.RightTrigger);
            }

            // Determine reload state
            actionFound = false;
            Reload = false;
            if (Singleton<InputManager>.Instance.CheckAction(InputAction.Reload, input) == true)
            {
                Reload = true;
                actionFound = true;
            }
            // If lookup failed, attempt to get gamepad reload value
            if (actionFound == false)
            {
                Reload = gamepad.IsButtonDown(Buttons.X);
            }

            // Determine pickup state
            actionFound = false;
            PickupWeapon = false;
            if (Singleton<InputManager>.Instance.CheckAction(InputAction.PickupWeapon, input) == true)
            {
                PickupWeapon = true;
                actionFound = true;
            }
            // If lookup failed, attempt to get gamepad pickup value
            if (actionFound == false)
            {
                PickupWeapon = gamepad.IsButtonDown(Buttons.X);
            }
            
            // Determine switch weapon state
            actionFound = false;
            CycleWeapon = false;
            if (Singleton<InputManager>.Instance.CheckAction(InputAction.CycleWeapon, input) == true)
            {
                CycleWeapon = true;
                actionFound = true;
            }
            // If lookup failed, attempt to get gamepad switch weapon value
            if (actionFound == false)
            {
                CycleWeapon = gamepad.IsButtonDown(Buttons.Y);
            }
            
            // Determine melee attack state
            actionFound = false;
            MeleeAttack = false;
            if (Singleton<InputManager>.Instance.CheckAction(InputAction.Melee, input) == true)
            {
                MeleeAttack = true;
                actionFound = true;
            }
            // If lookup failed, attempt to get gamepad melee value
            if (actionFound == false)
            {
                MeleeAttack = gamepad.IsButtonDown(Buttons.RightShoulder);
            }
            
            // Highlight items
            actionFound = false;
            HighlightItems = false;
            if (Singleton<InputManager>.Instance.CheckAction(InputAction.ItemHighlight, input) == true)
            {
                HighlightItems = true;
                actionFound = true;
            }
            // If lookup failed, attempt to get gamepad highlight value
            if (actionFound == false)
            {
                HighlightItems = gamepad.IsButtonDown(Buttons.LeftShoulder);
            }

            // Show item preview
            actionFound = false;
            ItemPreview = false;
            if (Singleton<InputManager>.Instance.CheckAction(InputAction.ItemCompare, input) == true)
            {
                ItemPreview = true;
                actionFound = true;
            }
            // If lookup failed, attempt to get gamepad preview value
            if (actionFound == false)
            {
                ItemPreview = gamepad.IsButtonDown(Buttons.LeftTrigger);
            }

            // Activate
            actionFound = false;
            Activate = false;
            if (Singleton<InputManager>.Instance.CheckAction(InputAction.Activate, input) == true)
            {
                Activate = true;
                actionFound = true;
            }
            // If lookup failed, attempt to get gamepad activate value
            if (actionFound == false)
            {
                Activate = gamepad.IsButtonDown(Buttons.A);
            }

            // Minimap Zoom In
            actionFound = false;
            MinimapZoomIn = false;
            if (Singleton<InputManager>.Instance.CheckAction(InputAction.MinimapZoomIn, input) == true)
            {
                MinimapZoomIn = true;
                actionFound = true;
            }
            if (actionFound == false)
            {
                MinimapZoomIn = gamepad.IsButtonDown(Buttons.DPadUp);
            }

            // Minimap Zoom Out
            actionFound = false;
            MinimapZoomOut = false;
            if (Singleton<InputManager>.Instance.CheckAction(InputAction.MinimapZoomOut, input) == true)
            {
                MinimapZoomOut = true;
                actionFound = true;
            }
            if (actionFound == false)
            {
                MinimapZoomOut = gamepad.IsButtonDown(Buttons.DPadDown);
            }
        }

        public PlayerInput(Vector2 leftStick, Vector2 aimingVector, Vector2 mousePosition, bool jump, bool shoot, bool reload, bool switchWeapon, bool meleeAttack, bool pickupWeapon, bool highlightItems, bool itemPreview, bool activate, bool minimapZoomIn, bool minimapZoomOut)
        {
            this.MovementVector = leftStick;
            this.AimingVector = aimingVector;
            this.MousePosition = mousePosition;
            this.Jump = jump;
            this.Shoot = shoot;
            this.Reload = reload;
            this.CycleWeapon = switchWeapon;
            this.MeleeAttack = meleeAttack;
            this.PickupWeapon = pickupWeapon;
            this.HighlightItems = highlightItems;
            this.ItemPreview = itemPreview;
            this.Activate = activate;
            this.MinimapZoomIn = minimapZoomIn;
            this.MinimapZoomOut = minimapZoomOut;
        }
    }
}
