/*
 * The user32 stand-in built by stubs/User32/User32.targets binds to the same DllImport signature
 * ScreenManager uses, and GetClipCursor returns the rectangle ClipCursor was given.
 */
using System.Runtime.InteropServices;
using Microsoft.Xna.Framework;
using Xunit;

namespace ZomTests.Stubs
{
    public class User32StandInTests
    {
        [DllImport("user32.dll", EntryPoint = "ClipCursor", ExactSpelling = true, CharSet = CharSet.Auto)]
        private static extern bool ClipCursor(ref Rectangle rect);

        [DllImport("user32.dll", EntryPoint = "GetClipCursor", ExactSpelling = true, CharSet = CharSet.Auto)]
        private static extern bool GetClipCursor(ref Rectangle rect);

        [Fact]
        public void GetClipCursorReturnsTheRectangleLastClipped()
        {
            Rectangle clip = new Rectangle(10, 20, 1280, 720);
            Rectangle read = Rectangle.Empty;

            Assert.True(ClipCursor(ref clip));
            Assert.True(GetClipCursor(ref read));
            Assert.Equal(clip, read);
        }
    }
}
