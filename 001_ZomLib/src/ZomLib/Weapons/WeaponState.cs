/*
 * The firing cycle of a weapon (Weapon.WeaponState).
 */
namespace ZomLib.Weapons
{
    public enum WeaponState
    {
        Ready,
        // The weapons set CanFire and the monsters wait for Ready: one state under two names.
        CanFire = Ready,
        Firing,
        Cooldown,
        Reloading,
        Empty
    }
}
