/*
 * The few SDL2 calls the window hook needs, bound to the SDL2 library that MonoGame DesktopGL
 * ships and loads itself, so the hook sees the same SDL state as the game's window.
 */
using System;
using System.Runtime.InteropServices;

namespace Core.Input
{
    internal static class Sdl
    {
        private const string Library = "libSDL2-2.0.so.0";

        /// <summary>
        /// SDL_EventFilter: called with the userdata given at registration and an SDL_Event*.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        internal delegate int EventFilter(IntPtr userdata, IntPtr sdlEvent);

        [DllImport(Library, CallingConvention = CallingConvention.Cdecl, EntryPoint = "SDL_GetWindowID")]
        internal static extern uint GetWindowID(IntPtr window);

        [DllImport(Library, CallingConvention = CallingConvention.Cdecl, EntryPoint = "SDL_AddEventWatch")]
        internal static extern void AddEventWatch(EventFilter filter, IntPtr userdata);
    }
}
