/*
 * Turns input actions into text for on-screen prompts: a readable action name, the name of the
 * control bound to the action, and how the player aims. The control name comes from the live key
 * or mouse binding when no gamepad is in use, and from a fixed gamepad layout otherwise. Any
 * action without its own case falls back to its enum name.
 */
namespace ZomLib.Input
{
	public class InputUtil
	{
		public static string GetInputActionString(InputAction action)
		{
			switch (action)
			{
				case InputAction.Activate:
					return "Activate";
				case InputAction.CycleWeapon:
					return "Cycle Weapon";
				case InputAction.ItemCompare:
					return "Compare Weapons";
				case InputAction.ItemHighlight:
					return "Highlight Items";
				case InputAction.Melee:
					return "Melee";
				case InputAction.PickupWeapon:
					return "Pickup Weapon";
				case InputAction.MinimapZoomIn:
					return "Minimap Zoom In";
				case InputAction.MinimapZoomOut:
					return "Minimap Zoom Out";
				case InputAction.MoveDown:
					return "Move Down";
				case InputAction.MoveLeft:
					return "Move Left";
				case InputAction.MoveRight:
					return "Move Right";
				case InputAction.MoveUp:
					return "Move Up";
				case InputAction.OpenStatScreen:
					return "Character Screen";
				case InputAction.Reload:
					return "Reload";
				case InputAction.Shoot:
					return "Shoot";
				default:
					return action.ToString();
			}
		}

		public static string GetFriendlyButtonName(InputAction action)
		{
			bool gamePad = InputManager.Instance.IsUsingGamepad();
			// Keyboard and mouse names come from the player's current binding, so they follow any
			// rebinding.
			if (!gamePad)
			{
				Binding binding = InputManager.Instance.GetBinding(action);
				// A binding with no key, no mouse button and no wheel direction counts as unbound.
				if (binding.Key == Microsoft.Xna.Framework.Input.Keys.None && !binding.LeftMouse && !binding.MiddleMouse && !binding.MouseWheelDown && !binding.MouseWheelUp && !binding.RightMouse)
				{
					return "(None)";
				}
				return binding.ToString();
			}

			// The gamepad names are fixed here and do not read bindings, so they must match the
			// gamepad checks made elsewhere, such as Y for cycling weapons on the character
			// screen.
			switch (action)
			{
				case InputAction.Activate:
					return "A";
				case InputAction.CycleWeapon:
					return "Y";
				case InputAction.ItemCompare:
					return "LT";
				case InputAction.ItemHighlight:
					return "LB";
				case InputAction.Melee:
					return "RB";
				case InputAction.PickupWeapon:
					return "X";
				case InputAction.MinimapZoomIn:
					return "DPad Up";
				case InputAction.MinimapZoomOut:
					return "DPad Down";
				// All four movement actions share the left stick.
				case InputAction.MoveLeft:
				case InputAction.MoveRight:
				case InputAction.MoveUp:
				case InputAction.MoveDown:
					return "LS";
				case InputAction.OpenStatScreen:
					return "Back";
				case InputAction.Reload:
					return "X";
				case InputAction.Shoot:
					return "RT";
				default:
					return action.ToString();
			}
		}

		public static string GetFriendlyAimingName()
		{
			if (InputManager.Instance.IsUsingMouse())
			{
				return "the mouse";
			}
			return "RS";
		}
	}
}
