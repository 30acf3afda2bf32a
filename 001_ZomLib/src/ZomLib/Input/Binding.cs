/*
 * Describes one input binding as a keyboard key plus flags for mouse buttons and wheel directions.
 * ToString gives a label to display, and Equals compares all six fields.
 */
#region using statements


using Microsoft.Xna.Framework.Input;

#endregion

namespace ZomLib.Input
{
    public class Binding
    {
        public Keys Key;
        public bool LeftMouse;
        public bool RightMouse;
        public bool MiddleMouse;
        public bool MouseWheelUp;
        public bool MouseWheelDown;


        public override string ToString()
        {
            // Punctuation keys and the generic modifier keys get short labels. Mouse flags are
            // checked only when Key falls through to the default branch.
            switch (Key)
            {
                //brackets
                case (Keys.OemOpenBrackets):
                    return "[";
                case (Keys.OemCloseBrackets):
                    return "]";
                case (Keys.OemSemicolon):
                    return ";";
                case (Keys.OemBackslash):
                    return @"\";
                case (Keys.OemComma):
                    return ",";
                case (Keys.OemMinus):
                    return "-";
                case (Keys.OemPeriod):
                    return ".";
                case (Keys.OemPipe):
                    return @"|";
                case (Keys.OemPlus):
                    return "+";
                case (Keys.OemQuestion):
                    return "?";
                case (Keys.OemQuotes):
                    return "\"";
                case (Keys.OemTilde):
                    return "~";
                // The Windows Forms values are cast into the XNA enum, so these cases match a Key
                // holding the same numeric code as the generic Shift, Control and Alt keys.
                case ((Keys)System.Windows.Forms.Keys.ShiftKey):
                    return "Shift";
                case ((Keys)System.Windows.Forms.Keys.ControlKey):
                    return "Ctrl";
                case ((Keys)System.Windows.Forms.Keys.Menu):
                    return "Alt";
                default:
                    // Checked in order, so the first set flag wins: left, right, middle, wheel up,
                    // then wheel down.
                    if (LeftMouse)
                        return "Left Mouse";
                    else if (RightMouse)
                        return "Right Mouse";
                    else if (MiddleMouse)
                        return "Middle Mouse";
                    else if (MouseWheelUp)
                        return "Mouse Wheel Up";
                    else if (MouseWheelDown)
                        return "Mouse Wheel Down";
                    // Used when no mouse flag is set; for example, Keys.A gives "A".
                    return Key.ToString();

            
            }
        }

        public override bool Equals(object obj)
        {
            if (obj is Binding)
            {
                Binding other = (Binding)obj;
                // Two bindings are equal only when the key and all five mouse flags match.
                return this.Key == other.Key 
                    && this.LeftMouse == other.LeftMouse
                    && this.MiddleMouse == other.MiddleMouse
                    && this.MouseWheelDown == other.MouseWheelDown
                    && this.MouseWheelUp == other.MouseWheelUp
                    && this.RightMouse == other.RightMouse;
            }
            return false;
        }
    }
}
