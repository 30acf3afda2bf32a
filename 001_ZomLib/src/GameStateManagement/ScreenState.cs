/*
 * The stage a screen is in: coming on, shown, going off, or covered by another screen.
 */
namespace GameStateManagement
{
    public enum ScreenState
    {
        TransitionOn,
        Active,
        TransitionOff,
        Hidden,
    }
}
