/*
 * Projectile kinds for WeaponTemplate.ProjectileType, with None as the zero default.
 */
namespace ZomDataTypes
{
    public enum ProjectileTypeEnum
    {
        None,
        Razor,
        Vomit,
        Rocket,
        Laser,
        Unicorn
    }
}
