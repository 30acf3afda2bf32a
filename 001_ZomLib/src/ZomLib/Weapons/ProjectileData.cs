/*
 * What a weapon hands the projectile manager for one shot; Projectile.Respawn copies it in.
 */
using ZomDataTypes;

namespace ZomLib.Weapons
{
    public struct ProjectileData
    {
        public int Damage;
        public float Force;
        public float Speed;
        public float Radius;
        public float ExplosionRadius;
        public bool Piercing;
        public bool Bouncing;
        public ProjectileTypeEnum ProjectileType;
    }
}
