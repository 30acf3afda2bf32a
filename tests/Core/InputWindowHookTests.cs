/*
 * The window hook end to end: real SDL events pushed through SDL's event queue pass the
 * AbstractWindowsHook base (as Windows messages) and InputWindowHook (which decodes them) and reach
 * the IInputReceiver as key, character, mouse-button and wheel calls; events of another window
 * are left out.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Text;
using Core.Input;
using Microsoft.Xna.Framework.Input;
using Xunit;
using ZomLib.Input;

namespace ZomTests.Core
{
    public class InputWindowHookTests
    {
        private const string Sdl = "libSDL2-2.0.so.0";
        private const uint SDL_INIT_EVENTS = 0x4000;

        [DllImport(Sdl)] private static extern int SDL_Init(uint flags);
        [DllImport(Sdl)] private static extern int SDL_PushEvent(IntPtr sdlEvent);
        [DllImport(Sdl)] private static extern void SDL_FlushEvents(uint minType, uint maxType);

        private class RecordingReceiver : IInputReceiver
        {
            public readonly List<string> Calls = new List<string>();

            public void InjectCharacter(char character) { Calls.Add("char " + (int)character); }
            public void InjectKeyPress(Keys key) { Calls.Add("press " + key); }
            public void InjectKeyRelease(Keys key) { Calls.Add("release " + key); }
            public void InjectMousePress(MouseButtons mouseButtons) { Calls.Add("mouse press " + mouseButtons); }
            public void InjectMouseRelease(MouseButtons mouseButtons) { Calls.Add("mouse release " + mouseButtons); }
            public void InjectMouseWheel(float ticks) { Calls.Add("wheel " + ticks); }
        }

        /// <summary>
        /// Pushes one SDL_Event (56 bytes): type, window ID, then the given bytes at an offset.
        /// </summary>
        private static void Push(int type, int windowId, int offset, byte[] data)
        {
            IntPtr ev = Marshal.AllocHGlobal(56);
            Marshal.Copy(new byte[56], 0, ev, 56);
            Marshal.WriteInt32(ev, 0, type);
            Marshal.WriteInt32(ev, 8, windowId);
            Marshal.Copy(data, 0, ev + offset, data.Length);
            SDL_PushEvent(ev);
            Marshal.FreeHGlobal(ev);
        }

        /// <summary>
        /// A key event: keysym.scancode at 16, keysym.sym at 20.
        /// </summary>
        private static void PushKey(int type, int windowId, int scancode, int sym)
        {
            byte[] keysym = new byte[8];
            BitConverter.GetBytes(scancode).CopyTo(keysym, 0);
            BitConverter.GetBytes(sym).CopyTo(keysym, 4);
            Push(type, windowId, 16, keysym);
        }

        [Fact]
        public void SdlEventsReachTheReceiver()
        {
            Assert.Equal(0, SDL_Init(SDL_INIT_EVENTS));
            // No window here, so SDL gives window ID 0, which the events below carry.
            InputWindowHook.Initialize(IntPtr.Zero);
            RecordingReceiver receiver = new RecordingReceiver();
            InputWindowHook.Instance.InputReceiver = receiver;

            PushKey(0x300, 0, 4, 'a');                                 // key down A
            PushKey(0x301, 0, 4, 'a');                                 // key up A
            PushKey(0x300, 0, 229, (1 << 30) | 229);                   // key down right Shift
            PushKey(0x300, 0, 42, 8);                                  // key down Backspace
            Push(0x303, 0, 12, Encoding.UTF8.GetBytes("é"));           // text input
            Push(0x401, 0, 16, new byte[] { 5 });                      // button X2 down
            Push(0x402, 0, 16, new byte[] { 1 });                      // left button up
            Push(0x403, 0, 20, BitConverter.GetBytes(-2));             // wheel two notches back
            PushKey(0x300, 7, 4, 'a');                                 // another window
            SDL_FlushEvents(0, 0xFFFF);

            Assert.Equal(new[]
            {
                "press A",
                "release A",
                "press RightShift",
                "press Back",
                "char 8",
                "char 233",
                "mouse press XButton2",
                "mouse release Left",
                "wheel -2",
            }, receiver.Calls);
        }
    }
}
