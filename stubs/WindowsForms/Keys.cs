/*
 * Stand-in for System.Windows.Forms.Keys (Windows Forms is not available here): only the generic
 * Shift, Control and Alt keys the input code names, with their Windows virtual-key codes.
 */
namespace System.Windows.Forms
{
    public enum Keys
    {
        ShiftKey = 16,
        ControlKey = 17,
        Menu = 18
    }
}
