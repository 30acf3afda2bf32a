/*
 * Fires one physics projectile per shot. It jitters the aim direction by a random angle within the
 * weapon's spread, rolls damage, and hands the weapon's projectile settings to the scene's
 * projectile manager at the owner's muzzle.
 */
namespace ZomLib.Weapons
{
    using System;
    using Core;
    using Microsoft.Xna.Framework;
    using ZomDataTypes;

    public class ProjectileWeapon: GunWeapon
    {
        /// <summary>
        /// These settings are copied into each ProjectileData, so changes affect only later shots.
        /// </summary>
        public ProjectileTypeEnum ProjectileType { get; set; }
        public bool Bouncing { get; set; }
        public float ProjectileSpeed { get; set; }
        public string ProjectileSpriteName { get; set; }
        public float ProjectileRadius { get; set; }
        public float ExplosionRadius { get; set; }

        public ProjectileWeapon()
            : base()
        {
        }

        public ProjectileWeapon(CarryTypeEnum weaponType)
            : base(weaponType)
        {
        }

        protected override void CreateProjectile(Vector2 direction)
        {
            //spread is in radians
            var totalSpread = Spread * (float)Singleton<SceneManager>.Instance.CurrentScene.Rand.NextDouble();
            // NextDouble is in [0,1), so the offset spans -Spread/2 up to Spread/2. With Spread
            // 0.2 and a roll of 0.75, 0.15 - 0.1 gives 0.05 rad.
            var splitSpread = totalSpread - Spread / 2.0f;

            //Take the direction only in 2 dimensions (remove z)
            var angle = (float)Math.Atan2(direction.Y, direction.X);

            //Add the spread
            angle += splitSpread;

            //Recalculate the direction taking spread into accoount
            direction = new Vector2((float)Math.Cos(angle), (float)Math.Sin(angle));

            // The rebuilt direction is a unit vector, so the magnitude of the passed-in direction
            // never affects the shot.
            var damage = GetRandomDamage();

            var projectileData = new ProjectileData()
                                     {
                                         Damage = damage,
                                         Force = Force,
                                         Speed = ProjectileSpeed,
                                         Radius = ProjectileRadius,
                                         Piercing = Piercing,
                                         Bouncing = Bouncing,
                                         ProjectileType = ProjectileType,
                                         ExplosionRadius = ExplosionRadius
                                     };

            Singleton<SceneManager>.Instance.CurrentScene.ProjectileManager.CreateProjectile(Owner, Owner.GetWorldMuzzlePosition(), direction, projectileData, ProjectileSpriteName);
        }
    }
}
