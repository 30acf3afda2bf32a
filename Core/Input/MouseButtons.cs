/*
 * The mouse buttons an IInputReceiver is told about.
 */
namespace Core.Input
{
    public enum MouseButtons
    {
        Left,
        Right,
        Middle,
        XButton1,
        XButton2
    }
}
