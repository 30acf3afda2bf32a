/*
 * A singleton window-procedure hook that turns raw Windows keyboard and mouse messages into calls
 * on an IInputReceiver. Initialize must be called with the window handle before Instance is used;
 * until then Instance is null. Every message first gets its dialog code widened so the window
 * receives character and all key input. If a receiver is set, key, character, button and wheel
 * messages are then translated and injected, and other messages are left alone.
 */
using System;
using Core.Input;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework;

namespace ZomLib.Input
{
    public class InputWindowHook : AbstractWindowsHook
    {
        /// <summary>
        /// Flags OR-ed into the result of WM_GETDLGCODE.
        /// </summary>
        const int DLGC_WANTCHARS = 0x80;
        const int DLGC_WANTALLKEYS = 0x0004;

        /// <summary>
        /// Windows virtual-key codes for the generic Shift, Control and Alt keys, which don't tell
        /// left from right.
        /// </summary>
        const int VK_SHIFT = 0x10;
        const int VK_CONTROL = 0x11;
        const int VK_MENU = 0x12;

        #region Singleton
        protected static InputWindowHook instance = null;


        public static InputWindowHook Instance
        {
            get { return instance; }
        }
        #endregion

        public IInputReceiver InputReceiver { get; set; }

        /// <summary>
        /// Protected, so outside subclasses the only way to create the hook is Initialize.
        /// </summary>
        protected InputWindowHook(IntPtr hWnd) : base(hWnd)
        {
        }

        /// <summary>
        /// Calling this again replaces the instance with a new hook on the given handle.
        /// InputReceiver then has to be set again, because it isn't carried over.
        /// </summary>
        public static void Initialize(IntPtr hWnd)
        {
            instance = new InputWindowHook(hWnd);
        }

        protected override void WndProc(ref System.Windows.Forms.Message message)
        {
            if (message.Msg == 0x0087) // WM_GETDLGCODE
            {
                // Keeps whatever code is already in Result and adds both flags.
                int dlgcCode = message.Result.ToInt32();

                // Tell the window that we want to handle character and key input
                dlgcCode |= DLGC_WANTCHARS | DLGC_WANTALLKEYS;
                message.Result = (IntPtr)dlgcCode;
            }

            // The dialog-code step runs before this check, so it applies even when no receiver is
            // attached.
            if (this.InputReceiver == null)
                return;

            switch (message.Msg)
            {

                case 0x0100: // WM_KEYDOWN
                case 0x0104: // WM_SYSKEYDOWN
                    // Generic modifier codes are replaced by their left or right XNA key. Other
                    // codes are cast straight to Keys, which works because XNA's Keys values match
                    // Windows virtual-key codes.
                    int wParam = message.WParam.ToInt32();
                    if (wParam == VK_MENU)
                    {
                        // When bit 24 of lParam, the extended-key flag, is set, the right-hand key
                        // is reported; otherwise the left. The same test is used for Control
                        // below.
                        if ((message.LParam.ToInt32() & 1 << 24) != 0)
                            wParam = (int)Keys.RightAlt;
                        else
                            wParam = (int)Keys.LeftAlt;
                    }
                    if (wParam == VK_CONTROL)
                    {
                        if ((message.LParam.ToInt32() & 1 << 24) != 0)
                            wParam = (int)Keys.RightControl;
                        else
                            wParam = (int)Keys.LeftControl;
                    }
                    if (wParam == VK_SHIFT)
                    {
                        // Shift carries no extended flag; the right-hand key has scan code 0x36.
                        if (((message.LParam.ToInt32() >> 16) & 0xFF) == 0x36)
                            wParam = (int)Keys.RightShift;
                        else
                            wParam = (int)Keys.LeftShift;
                    }
                    InputReceiver.InjectKeyPress((Keys)wParam);
                    break;
                case 0x0101: // WM_KEYUP
                case 0x0105: // WM_SYSKEYUP
                    int wParam2 = message.WParam.ToInt32();
                    if (wParam2 == VK_MENU)
                        wParam2 = (message.LParam.ToInt32() & 1 << 24) != 0 ? (int)Keys.RightAlt : (int)Keys.LeftAlt;
                    if (wParam2 == VK_CONTROL)
                        wParam2 = (message.LParam.ToInt32() & 1 << 24) != 0 ? (int)Keys.RightControl : (int)Keys.LeftControl;
                    if (wParam2 == VK_SHIFT)
                        wParam2 = ((message.LParam.ToInt32() >> 16) & 0xFF) == 0x36 ? (int)Keys.RightShift : (int)Keys.LeftShift;
                    InputReceiver.InjectKeyRelease((Keys)wParam2);
                    break;
                case 0x0102: // WM_CHAR
                    // The character code arrives in wParam and is cast to char.
                    char character = (char)message.WParam.ToInt32();
                    InputReceiver.InjectCharacter(character);
                    break;

                case 0x0201: // WM_LBUTTONDOWN
                // Double-click messages are injected as ordinary presses, so a double click reads
                // as two presses.
                case 0x0203: // WM_LBUTTONDBLCLK
                    InputReceiver.InjectMousePress(MouseButtons.Left);
                    break;
                case 0x0202: // WM_LBUTTONUP
                    InputReceiver.InjectMouseRelease(MouseButtons.Left);
                    break;

                case 0x0204: // WM_RBUTTONDOWN
                case 0x0206: // WM_RBUTTONDBLCLK
                    InputReceiver.InjectMousePress(MouseButtons.Right);
                    break;
                case 0x0205: // WM_RBUTTONUP
                    InputReceiver.InjectMouseRelease(MouseButtons.Right);
                    break;

                case 0x0207: // WM_MBUTTONDOWN
                case 0x0209: // WM_MBUTTONDBLCLK
                    InputReceiver.InjectMousePress(MouseButtons.Middle);
                    break;
                case 0x0208: // WM_MBUTTONUP
                    InputReceiver.InjectMouseRelease(MouseButtons.Middle);
                    break;

                case 0x020B: // WM_XBUTTONDOWN
                case 0x020D: // WM_XBUTTONDBLCLK
                    // The X button number is in the high word of wParam. 1 gives XButton1, 2 gives
                    // XButton2, and any other value injects nothing.
                    short xButton = (short)(message.WParam.ToInt32() >> 16);
                    if (xButton == 1)
                        InputReceiver.InjectMousePress(MouseButtons.XButton1);
                    if (xButton == 2)
                        InputReceiver.InjectMousePress(MouseButtons.XButton2);
                    break;
                case 0x020C: // WM_XBUTTONUP
                    short xButton2 = (short)(message.WParam.ToInt32() >> 16);
                    if (xButton2 == 1)
                        InputReceiver.InjectMouseRelease(MouseButtons.XButton1);
                    if (xButton2 == 2)
                        InputReceiver.InjectMouseRelease(MouseButtons.XButton2);
                    break;

                case 0x020A: // WM_MOUSEWHEEL
                    // The signed wheel delta is in the high word of wParam and is divided by 120.
                    // Example: a raw 240 gives 2, and -120 gives -1.
                    short delta = (short)(message.WParam.ToInt32() >> 16);
                    InputReceiver.InjectMouseWheel((float)delta / 120);
                    break;
            }
        }
    }
}
