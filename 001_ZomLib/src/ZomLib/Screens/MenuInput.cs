/*
 * Bundles the gamepad buttons and keys that trigger one menu action with its prompt label and the
 * callback, which receives the pressing player's index.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using System;
using System.Collections.Generic;

namespace ZomLib.Screens
{
    public class MenuInput
    {
        public MenuInput(List<Buttons> buttons, List<Keys> keys, String label, Action<PlayerIndex> onPressMethod)
        {
            Buttons = buttons;
            Keys = keys;
            Label = label;
            OnButtonPress = onPressMethod;
        }

        public List<Buttons> Buttons;

        public List<Keys> Keys;

        public String Label;

        public Action<PlayerIndex> OnButtonPress;
    }
}
