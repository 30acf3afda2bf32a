/*
 * Filters injected characters and raises CharReceived for the ones that should reach text entry,
 * ignoring key and mouse events.
 */
using Core.Input;
using Microsoft.Xna.Framework.Input;

namespace ZomLib.Input
{
    public class TextInputReceiver : IInputReceiver
    {
        public void InjectKeyPress(Keys key) { }
        public void InjectKeyRelease(Keys key) { }

        public void InjectCharacter(char character)
        {
            var key = (int)character;
            // Tab, line feed, carriage return and escape are dropped. Backspace, vertical tab and
            // form feed break out of the switch and are raised like any other character.
            switch (key)
            {
                case 8:  break; // backspace
                case 9:  return; // tab
                case 10: return; // linefeed
                case 11: break; // vertical tab
                case 12: break; // form feed
                case 13: return; // carriage return
                case 27: return; // escape             
            }

            if( CharReceived != null )
            {
                CharReceived( character );
            }
        }

        public void InjectMousePress(MouseButtons mouseButtons) { }
        public void InjectMouseRelease(MouseButtons mouseButtons) { }
        public void InjectMouseWheel(float ticks) { }

        public event CharReceived CharReceived;
    }
}
