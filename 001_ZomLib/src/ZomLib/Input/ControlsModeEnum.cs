/*
 * Which device the player controls the game with.
 */
namespace ZomLib.Input
{
    public enum ControlsModeEnum
    {
        Keyboard,
        Gamepad,
    }
}
