/*
 * Makes a charge-style gun: the clip refills one unit at a time, and a shot fires whatever is
 * charged, with damage and size scaled by the charge, then empties the clip and starts charging
 * again. A fire request made while charging is held in attemptedFire and fires when the current
 * unit finishes loading.
 */
namespace ZomLib.Weapons
{
    using System;
    using Core;
    using Microsoft.Xna.Framework;
    using ZomDataTypes;

    public class PlasmaWeapon: ProjectileWeapon
    {
        protected bool attemptedFire = false;

        public PlasmaWeapon() : base()
        {
        }

        public PlasmaWeapon(CarryTypeEnum weaponType) : base(weaponType)
        {
        }

        public override void Fire(Vector2 direction)
        {
            // Counts only while there is some charge; an empty weapon that is reloading does not
            // queue a shot.
            if (weaponState == WeaponState.Reloading && AmmoInClip > 0)
            {
                attemptedFire = true;
            }

            base.Fire(direction);
        }

        protected override void CreateProjectile(Vector2 direction)
        {
            //spread is in radians
            var totalSpread = Spread*(float) Singleton<SceneManager>.Instance.CurrentScene.Rand.NextDouble();
            var splitSpread = totalSpread - Spread/2.0f;

            //Take the direction only in 2 dimensions (remove z)
            var angle = (float) Math.Atan2(direction.Y, direction.X);

            //Add the spread
            angle += splitSpread;

            //Recalculate the direction taking spread into accoount
            direction = new Vector2((float) Math.Cos(angle), (float) Math.Sin(angle));

            var damage = GetRandomDamage();
            // This is the fraction of a full clip. A clip of 10 with 4 loaded gives 0.4, so damage
            // 50 becomes 20 and a 0.5 radius becomes 0.2. The int cast truncates, so small charges
            // can round damage down to 0.
            var removeAmmoAmount = (float) ammoInClip/CalculateModClipSize();

            damage = (int)(damage*removeAmmoAmount);

            var radius = ProjectileRadius* removeAmmoAmount;

            var projectileData = new ProjectileData()
            {
                Damage = damage,
                Force = Force,
                Speed = ProjectileSpeed,
                Radius = radius,
                Piercing = Piercing,
                Bouncing = Bouncing,
                ProjectileType = ProjectileType,
                ExplosionRadius = ExplosionRadius
            };

            Singleton<SceneManager>.Instance.CurrentScene.ProjectileManager.CreateProjectile(Owner,
                                                                                             Owner.GetWorldMuzzlePosition()
                                                                                             , direction, projectileData,
                                                                                             ProjectileSpriteName);
        }

        protected override void OnFire(Weapon weapon)
        {
            base.OnFire(weapon);

            // Any reload in progress is cancelled, so the restart below begins from a fresh timer.
            if (reloadTimer != null)
            {
                reloadTimer.Stop();
                reloadTimer = null;
            }
            ammoInClip = 0; //Buy removing ammo early, we reload AFTER this timer
            Reload();
        }

        protected override void OnCooldown()
        {
            attemptedFire = false;
            base.OnCooldown();
        }

        public override bool Reload()
        {
            attemptedFire = false;
            return base.Reload();
        }

        protected override void OnReloadComplete()
        {
            base.OnReloadComplete();

            // After each unit loads, a queued shot fires now; otherwise loading continues unit by
            // unit until the clip is full.
            if (attemptedFire)
            {
                Fire(Owner.GetAimingVector());
            }
            else if (ammoInClip < CalculateModClipSize())
            {
                Reload();
            }
        }

        protected override int GetNeededClipReloadAmount()
        {
            return 1;
        }

        /// <summary>
        /// This is the time per unit: the full reload time spread over the clip, so a 2 s reload
        /// with a clip of 10 loads one unit every 0.2 s.
        /// </summary>
        public override float GetReloadTime()
        {
            return CalculateModReloadRate()/CalculateModClipSize();
        }
    }
}
