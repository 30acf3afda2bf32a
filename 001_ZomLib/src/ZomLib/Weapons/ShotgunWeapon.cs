/*
 * Extends the gun into a shotgun that loads one shell per reload cycle and keeps chaining cycles
 * until the clip is full. Each shot fires several pellets. A fire request made during a reload,
 * while shells are loaded, is remembered and carried out as soon as the current shell is in, which
 * also ends the chain. Each pellet gets its own spread offset and a share of the rolled damage.
 */
using System;
using Microsoft.Xna.Framework;
using ZomDataTypes;
using Core;
using ZomLib.Stats;

namespace ZomLib.Weapons
{
    public class ShotgunWeapon : GunWeapon
    {
        public float DamageFalloff { get; set; }
        public bool PumpAction { get; set; }

        private static readonly int NUM_BUCKSHOT = 5;

        protected bool attemptedFire;

        public ShotgunWeapon()
            : base(CarryTypeEnum.Primary)
        {
        }

        protected override int GetRandomDamage()
        {
            int damage = base.GetRandomDamage();
            // Each pellet gets the rolled damage divided by the pellet count, raised to at least 1
            // before the int cast truncates it. A roll of 42 gives 8; a roll of 3 gives 1.
            return (int)Math.Max(1.0f, (float)damage / (float)NUM_BUCKSHOT);
        }

        protected override int GetNeededClipReloadAmount()
        {
            // Loads one shell per reload cycle; OnReloadComplete repeats the reload until the clip
            // is full.
            return 1;
        }

        public override float GetReloadTime()
        {
            // The full-clip reload time is divided across the shells. A rate of 4 with an 8-shell
            // clip gives 0.5 per shell.
            return CalculateModReloadRate() / CalculateModClipSize();
        }

        public override void Fire(Vector2 direction)
        {
            // While Reloading, the base Fire does nothing, so the request is only recorded here
            // and acted on in OnReloadComplete.
            if (weaponState == WeaponState.Reloading && AmmoInClip > 0)
            {
                attemptedFire = true;
            }
            base.Fire(direction);
        }

        protected override void OnFire(Weapon weapon)
        {
            base.OnFire(weapon);
            if (reloadTimer != null)
            {
                reloadTimer.Stop();
                reloadTimer = null;
            }
        }

        protected override void OnCooldown()
        {
            attemptedFire = false;
            base.OnCooldown();
        }

        public override bool Reload()
        {
            // Every new cycle clears the pending request, so an old request cannot fire later.
            attemptedFire = false; // Reset
            return base.Reload();
        }

        protected override void OnReloadComplete()
        {
            base.OnReloadComplete();
            // A pending fire request comes before loading the next shell, and firing ends the
            // reload chain.
            if (attemptedFire)
            {
                Fire(Owner.GetAimingVector());
            }
            else if (ammoInClip < CalculateModClipSize())
            {
                Reload();
            }
        }

        protected override void CreateProjectile(Vector2 direction)
        {
            // The direction passed in already carries the owner's accuracy offset. Each pellet
            // adds its own independent spread offset on top of it.
            for (int i = 0; i < NUM_BUCKSHOT; ++i)
            {
                // We need to randomize the direction to adjust for spread
                float spreadNum = Spread * (float)(Singleton<SceneManager>.Instance.CurrentScene.Rand.NextDouble());
                float spreadRads = spreadNum - (Spread / 2);
                float directionAngle = (float)System.Math.Atan2((double)direction.Y, (double)direction.X);
                directionAngle += spreadRads;
                Vector2 spreadDirection = new Vector2((float)System.Math.Cos((double)directionAngle), (float)System.Math.Sin((double)directionAngle));
                spreadDirection.Normalize();
                int damage = GetRandomDamage();

                Singleton<SceneManager>.Instance.CurrentScene.ProjectileManager.CreateRayProjectile(Owner, Owner.GetWorldMuzzlePosition(), spreadDirection, damage, Force, Piercing, Color.Red);
            }
        }

    }
}
