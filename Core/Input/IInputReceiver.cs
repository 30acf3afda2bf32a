/*
 * Something that takes raw input handed over by the window hook: typed characters, key presses
 * and releases, mouse button presses and releases, and wheel movement in notches.
 */
using Microsoft.Xna.Framework.Input;

namespace Core.Input
{
    public interface IInputReceiver
    {
        void InjectCharacter(char character);
        void InjectKeyPress(Keys key);
        void InjectKeyRelease(Keys key);
        void InjectMousePress(MouseButtons mouseButtons);
        void InjectMouseRelease(MouseButtons mouseButtons);
        void InjectMouseWheel(float ticks);
    }
}
