/*
 * The player actions that can be bound to a key or mouse button.
 */
namespace ZomLib.Input
{
    public enum InputAction
    {
        MoveUp,
        MoveDown,
        MoveLeft,
        MoveRight,
        Shoot,
        Reload,
        CycleWeapon,
        Melee,
        PickupWeapon,
        ItemHighlight,
        ItemCompare,
        Activate,
        MinimapZoomIn,
        MinimapZoomOut,
        OpenStatScreen,
    }
}
