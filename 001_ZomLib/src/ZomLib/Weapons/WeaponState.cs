/*
 * The firing cycle of a weapon (Weapon.WeaponState).
 */
namespace ZomLib.Weapons
{
    public enum WeaponState
    {
        Ready,
        CanFire,
        Firing,
        Cooldown,
        Reloading,
        Empty
    }
}
