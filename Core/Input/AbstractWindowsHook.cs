/*
 * Base of a window hook that receives the game window's input as Windows messages in WndProc.
 * The window here is SDL's (MonoGame DesktopGL passes its SDL_Window* as the handle), so the hook
 * watches SDL's event queue and turns that window's key, text, mouse-button and wheel events into
 * the messages Windows would send: WM_KEYDOWN/WM_KEYUP with the virtual-key code (generic Shift,
 * Control and Alt; bit 24 of LParam marks the right-hand Control and Alt, and right Shift carries
 * its scan code 0x36 in bits 16-23 as on Windows), WM_CHAR per typed UTF-16 unit
 * (plus the control characters Windows makes from Backspace, Tab, Enter and Escape), button
 * down/up messages (the X button number in the high word of WParam) and WM_MOUSEWHEEL (120 per
 * notch in the high word of WParam).
 */
using System;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Forms;

namespace Core.Input
{
    public abstract class AbstractWindowsHook
    {
        // SDL_EventType values.
        private const int SDL_KEYDOWN = 0x300;
        private const int SDL_KEYUP = 0x301;
        private const int SDL_TEXTINPUT = 0x303;
        private const int SDL_MOUSEBUTTONDOWN = 0x401;
        private const int SDL_MOUSEBUTTONUP = 0x402;
        private const int SDL_MOUSEWHEEL = 0x403;

        // Offsets in the SDL_Event union; every event used starts with type, timestamp, windowID.
        private const int WindowIdOffset = 8;
        private const int KeyScancodeOffset = 16;    // SDL_KeyboardEvent.keysym.scancode
        private const int KeySymOffset = 20;         // SDL_KeyboardEvent.keysym.sym
        private const int TextOffset = 12;           // SDL_TextInputEvent.text[32]
        private const int TextSize = 32;
        private const int ButtonOffset = 16;         // SDL_MouseButtonEvent.button
        private const int WheelYOffset = 20;         // SDL_MouseWheelEvent.y
        private const int WheelDirectionOffset = 24; // SDL_MouseWheelEvent.direction
        private const int SDL_MOUSEWHEEL_FLIPPED = 1;
        private const int SDLK_SCANCODE_MASK = 1 << 30;

        private const int WM_KEYDOWN = 0x0100;
        private const int WM_KEYUP = 0x0101;
        private const int WM_CHAR = 0x0102;
        private const int WM_MOUSEWHEEL = 0x020A;
        private const int WHEEL_DELTA = 120;
        private const int ExtendedKeyFlag = 1 << 24;
        private const int RightShiftScanCode = 0x36 << 16;

        // Static, so the native side's pointer to it stays valid for the life of the process.
        private static readonly Sdl.EventFilter eventWatch = OnSdlEvent;

        private readonly uint windowId;

        protected AbstractWindowsHook(IntPtr hWnd)
        {
            windowId = Sdl.GetWindowID(hWnd);
            Sdl.AddEventWatch(eventWatch, GCHandle.ToIntPtr(GCHandle.Alloc(this)));
        }

        protected virtual void WndProc(ref Message m)
        {
        }

        private static int OnSdlEvent(IntPtr userdata, IntPtr sdlEvent)
        {
            AbstractWindowsHook hook = (AbstractWindowsHook)GCHandle.FromIntPtr(userdata).Target;
            if ((uint)Marshal.ReadInt32(sdlEvent, WindowIdOffset) == hook.windowId)
                hook.Translate(sdlEvent);
            return 0;
        }

        private void Translate(IntPtr sdlEvent)
        {
            switch (Marshal.ReadInt32(sdlEvent))
            {
                case SDL_KEYDOWN:
                case SDL_KEYUP:
                    bool down = Marshal.ReadInt32(sdlEvent) == SDL_KEYDOWN;
                    bool rightHand;
                    int vk = ToVirtualKey(Marshal.ReadInt32(sdlEvent, KeySymOffset),
                        Marshal.ReadInt32(sdlEvent, KeyScancodeOffset), out rightHand);
                    if (vk == 0)
                        break;
                    Send(down ? WM_KEYDOWN : WM_KEYUP, vk, !rightHand ? 0 : vk == 0x10 ? RightShiftScanCode : ExtendedKeyFlag);
                    // Windows' TranslateMessage turns these keys into control characters.
                    if (down && (vk == 0x08 || vk == 0x09 || vk == 0x0D || vk == 0x1B))
                        Send(WM_CHAR, vk, 0);
                    break;

                case SDL_TEXTINPUT:
                    byte[] utf8 = new byte[TextSize];
                    Marshal.Copy(sdlEvent + TextOffset, utf8, 0, TextSize);
                    int length = Array.IndexOf(utf8, (byte)0);
                    foreach (char c in Encoding.UTF8.GetString(utf8, 0, length < 0 ? TextSize : length))
                        Send(WM_CHAR, c, 0);
                    break;

                case SDL_MOUSEBUTTONDOWN:
                case SDL_MOUSEBUTTONUP:
                    bool pressed = Marshal.ReadInt32(sdlEvent) == SDL_MOUSEBUTTONDOWN;
                    switch (Marshal.ReadByte(sdlEvent, ButtonOffset))
                    {
                        case 1: Send(pressed ? 0x0201 : 0x0202, 0, 0); break; // WM_LBUTTONDOWN/UP
                        case 2: Send(pressed ? 0x0207 : 0x0208, 0, 0); break; // WM_MBUTTONDOWN/UP
                        case 3: Send(pressed ? 0x0204 : 0x0205, 0, 0); break; // WM_RBUTTONDOWN/UP
                        case 4: Send(pressed ? 0x020B : 0x020C, 1 << 16, 0); break; // WM_XBUTTONDOWN/UP, XBUTTON1
                        case 5: Send(pressed ? 0x020B : 0x020C, 2 << 16, 0); break; // XBUTTON2
                    }
                    break;

                case SDL_MOUSEWHEEL:
                    int notches = Marshal.ReadInt32(sdlEvent, WheelYOffset);
                    if (Marshal.ReadInt32(sdlEvent, WheelDirectionOffset) == SDL_MOUSEWHEEL_FLIPPED)
                        notches = -notches;
                    if (notches != 0)
                        Send(WM_MOUSEWHEEL, (notches * WHEEL_DELTA) << 16, 0);
                    break;
            }
        }

        private void Send(int msg, int wParam, int lParam)
        {
            Message message = new Message { Msg = msg, WParam = (IntPtr)wParam, LParam = (IntPtr)lParam };
            WndProc(ref message);
        }

        /// <summary>
        /// The Windows virtual-key code for an SDL key (0 when there is none). Letters, digits
        /// and punctuation come from the layout-dependent key symbol, as Windows' codes do; other
        /// keys from the scancode.
        /// </summary>
        private static int ToVirtualKey(int sym, int scancode, out bool rightHand)
        {
            rightHand = false;
            if ((sym & SDLK_SCANCODE_MASK) == 0)
            {
                if (sym >= 'a' && sym <= 'z')
                    return sym - 'a' + 'A';
                if (sym >= '0' && sym <= '9')
                    return sym;
                switch (sym)
                {
                    case 8: return 0x08;    // Backspace
                    case 9: return 0x09;    // Tab
                    case 13: return 0x0D;   // Return
                    case 27: return 0x1B;   // Escape
                    case ' ': return 0x20;
                    case 127: return 0x2E;  // Delete
                    case ';': return 0xBA;
                    case '=': return 0xBB;
                    case ',': return 0xBC;
                    case '-': return 0xBD;
                    case '.': return 0xBE;
                    case '/': return 0xBF;
                    case '`': return 0xC0;
                    case '[': return 0xDB;
                    case '\\': return 0xDC;
                    case ']': return 0xDD;
                    case '\'': return 0xDE;
                }
                // The key left of Z on ISO keyboards (SDL_SCANCODE_NONUSBACKSLASH) is VK_OEM_102.
                return scancode == 100 ? 0xE2 : 0;
            }

            if (scancode >= 58 && scancode <= 69)   // F1..F12
                return 0x70 + scancode - 58;
            if (scancode >= 104 && scancode <= 115) // F13..F24
                return 0x7C + scancode - 104;
            if (scancode >= 89 && scancode <= 97)   // keypad 1..9
                return 0x61 + scancode - 89;
            switch (scancode)
            {
                case 57: return 0x14;   // Caps Lock
                case 70: return 0x2C;   // Print Screen
                case 71: return 0x91;   // Scroll Lock
                case 72: return 0x13;   // Pause
                case 73: return 0x2D;   // Insert
                case 74: return 0x24;   // Home
                case 75: return 0x21;   // Page Up
                case 77: return 0x23;   // End
                case 78: return 0x22;   // Page Down
                case 79: return 0x27;   // Right
                case 80: return 0x25;   // Left
                case 81: return 0x28;   // Down
                case 82: return 0x26;   // Up
                case 83: return 0x90;   // Num Lock
                case 84: return 0x6F;   // keypad /
                case 85: return 0x6A;   // keypad *
                case 86: return 0x6D;   // keypad -
                case 87: return 0x6B;   // keypad +
                case 88: return 0x0D;   // keypad Enter
                case 98: return 0x60;   // keypad 0
                case 99: return 0x6E;   // keypad .
                case 101: return 0x5D;  // Application (menu) key
                case 224: return 0x11;  // left Ctrl
                case 225: return 0x10;  // left Shift
                case 226: return 0x12;  // left Alt
                case 227: return 0x5B;  // left Windows key
                case 228: rightHand = true; return 0x11;
                case 229: rightHand = true; return 0x10;
                case 230: rightHand = true; return 0x12;
                case 231: return 0x5C;  // right Windows key
            }
            return 0;
        }
    }
}
