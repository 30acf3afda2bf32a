/*
 * Stand-in for System.Windows.Forms.Message (Windows Forms is not available here): one window
 * message as the input hook reads it. Core.Input.AbstractWindowsHook fills it from SDL events.
 */
using System;

namespace System.Windows.Forms
{
    public struct Message
    {
        public int Msg { get; set; }
        public IntPtr WParam { get; set; }
        public IntPtr LParam { get; set; }
        public IntPtr Result { get; set; }
    }
}
