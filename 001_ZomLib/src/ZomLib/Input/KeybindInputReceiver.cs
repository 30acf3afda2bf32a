/*
 * Turns raw key, mouse-button and wheel input into a single Binding for control rebinding. Each
 * accepted input replaces the stored binding and immediately raises BindingReceived with it, so
 * listeners see one binding per accepted press or wheel movement. Releases and typed characters
 * are ignored.
 */
using System;
using Microsoft.Xna.Framework.Input;
using GameStateManagement;
using Core.Input;

namespace ZomLib.Input
{
    public class KeybindInputReceiver : IInputReceiver
    {
        public event BindingReceived BindingReceived;

        protected Binding binding;
        protected Keys[] keyEnumArray;

        public KeybindInputReceiver()
        {
            // All defined Keys values are read once here so that each key press can be checked
            // against them.
            keyEnumArray = (Keys[])Enum.GetValues(typeof(Keys));
        }

        public void InjectKeyPress(Keys key)
        {
            bool pass = false;
            // Only a key equal to one of the enum's defined values passes; an integer cast to Keys
            // that matches no member is dropped.
            foreach (Keys k in keyEnumArray)
            {
                if (key == k) 
                { 
                    pass = true;
                    break; 
                }
            }
            // Escape is rejected even though it is a defined key, so it can never become a
            // binding.
            if (key == Keys.Escape) { pass = false; }

            if (pass)
            {
                binding = new Binding { Key = key };
                ProcessEvent();
            }
        }

        public void InjectKeyRelease(Keys key)
        {
        }

        public void InjectCharacter(char character)
        {
        }

        public void InjectMousePress(MouseButtons mouseButtons)
        {
            // Each flag is set only when the argument equals that exact button, so a value
            // matching none of the three produces a binding with every flag false and Key set to
            // None.
            binding = new Binding
            {
                Key = Keys.None,
                LeftMouse = (mouseButtons == MouseButtons.Left),
                RightMouse = (mouseButtons == MouseButtons.Right),
                MiddleMouse = (mouseButtons == MouseButtons.Middle)
            };

            ProcessEvent();
        }

        public void InjectMouseRelease(MouseButtons mouseButtons)
        {
        }

        public void InjectMouseWheel(float ticks)
        {
            // Zero ticks produce nothing, and the sign picks the direction: for example 120 sets
            // MouseWheelUp and -120 sets MouseWheelDown.
            if (ticks != 0)
            {
                binding = new Binding
                {
                    Key = Keys.None,
                    MouseWheelUp = ticks > 0,
                    MouseWheelDown = ticks < 0
                };
                ProcessEvent();
            }
        }

        protected void ProcessEvent()
        {
            // Without the null check, an input arriving before anything subscribes would throw.
            if (BindingReceived != null)
                BindingReceived(binding);
        }
    }
}
