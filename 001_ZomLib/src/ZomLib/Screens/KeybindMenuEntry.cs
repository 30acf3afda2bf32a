/*
 * A menu row that shows an input action's label next to the key or button currently bound to it,
 * and raises Deleted when told the row was removed. The constructor builds the borderless text
 * field, centres it in the row and fills it through UpdateText; the shown binding is read only at
 * that point, so UpdateText must be called again after the action is rebound.
 */
using System;
using System.Linq;
using ZomLib.Input;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using ZomLib.HUD;
using HUD;
using GameStateManagement;

namespace ZomLib.Screens
{
    public class KeybindMenuEntry : ZomMenuEntry
    {
        protected HUDTextField TextField;
        protected InputAction action;
        public InputAction Action { get { return action; } }

        public event EventHandler<PlayerIndexEventArgs> Deleted;

        public KeybindMenuEntry(SpriteFont font, int menuOrder, InputAction action)
            : base(new Vector2(360, 35), menuOrder)
        {
            this.action = action;

            TextField = HUDUtil.CreateField(InputUtil.GetInputActionString(action), new Vector2(175, 30), new Vector2(175, 30), ScreenManager.Instance.FontSmall);
            TextField.LabelText.HasBorder = false;
            TextField.LabelText.HasDropShadow = false;
            TextField.LabelText.BackgroundColor = Color.Transparent;

            AddElement(TextField, new AlignmentConstraints() { AlignmentType = Alignment.Center, AllowOutsideSafeArea =  true});

            UpdateText();
        }

        public void UpdateText()
        {
            TextField.FieldText.ClearString();
            // Reads the current binding from the input manager and lays the row out again, since
            // the new text can have a different width.
            TextField.FieldText.Append(Core.Singleton<InputManager>.Instance.GetBinding(action).ToString());
            Layout();
        }
        
        public void OnDeleted(PlayerIndex playerIndex)
        {
            if (Deleted != null)
                Deleted(this, new PlayerIndexEventArgs(playerIndex));
        }
    }
}
