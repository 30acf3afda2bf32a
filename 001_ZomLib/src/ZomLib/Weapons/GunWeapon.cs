/*
 * Implements a magazine-fed gun as a state machine over Empty, CanFire, Cooldown and Reloading,
 * driven by scene timers. Fire spends a round, offsets the aim by the owner's accuracy penalty and
 * then by the gun's spread, and starts a two-stage cooldown whose last callback recomputes the
 * state. Firing while empty tries an automatic reload and otherwise falls back to a dry-fire
 * cooldown. Reload starts a timer and raises ReloadEvent. When that timer ends, PerformReload
 * moves ammunition from the owner's reserve into the clip, converting between reserve units and
 * rounds with AmmoConversionRate. Subclasses override the protected hooks to change projectiles,
 * reload size and the steps after a cooldown or reload.
 */
using System;
using Microsoft.Xna.Framework;
using ZomDataTypes;
using ZomLib.Audio;
using ZomLib.Items;
using Core;

namespace ZomLib.Weapons
{
    public class GunWeapon : Weapon
    {
        // In Radians
        public float Spread { get; set; }
        public bool Piercing { get; set; }
        public float BaseReloadRate { get; set; }
        public int BaseClipSize { get; set; }

        public string CooldownSoundCueName { get; set; }
        public string ReloadSoundCueName { get; set; }

        public bool HasMuzzleFlash { get; set; }
        public float RecoilIntensity { get; set; }
        public float AmmoConversionRate { get; set; }

        /// <summary>
        /// Raised when the reload timer starts, not when the clip is refilled.
        /// </summary>
        public event EventHandler ReloadEvent;

        protected int ammoInClip;
        /// <summary>
        /// Non-null only while a reload is pending. It is cleared by its own callback or by
        /// CancelReload.
        /// </summary>
        protected Timer reloadTimer;
        /// <summary>
        /// UpdateState treats a non-null timer as cooldown, so every path that ends a cooldown sets
        /// this back to null.
        /// </summary>
        protected Timer cooldownTimer;

        private static bool AUTO_RELOAD = true;

        /// <summary>
        /// Values are clamped to the range 0 to the modified clip size, and the state is then
        /// recomputed. Setting 35 on a 30-round clip stores 30; a negative value stores 0.
        /// </summary>
        public int AmmoInClip
        {
            get { return ammoInClip; }
            set
            {
                ammoInClip = value;
                if (value < 0)
                {
                    ammoInClip = 0;
                }
                else if (value > CalculateModClipSize())
                {
                    ammoInClip = CalculateModClipSize();
                }
                UpdateState();
            }
        }
        public bool IsFull
        {
            get
            {
                return ammoInClip == CalculateModClipSize();
            }
        }
        public bool IsEmpty
        {
            get
            {
                return ammoInClip == 0;
            }
        }

        public float SpreadInDegrees { get { return MathHelper.ToDegrees(Spread); } }

        public GunWeapon()
        {
            UpdateState();
        }

        public GunWeapon(CarryTypeEnum weaponType)
            : base(weaponType)
        {
            UpdateState();
        }

        public override void UpdateState()
        {
            // Empty is checked before cooldown. A gun that spent its last round therefore reports
            // Empty once its cooldown ends, which sends the next Fire into the reload branch.
            if (ammoInClip == 0)
            {
                weaponState = WeaponState.Empty;
            }
            else if (cooldownTimer != null)
            {
                weaponState = WeaponState.Cooldown;
            }
            else
            {
                weaponState = WeaponState.CanFire;
            }
        }

        protected virtual bool CanFire()
        {
            return weaponState == WeaponState.CanFire;
        }

        public override void Fire(Vector2 direction)
        {
            if (CanFire())
            {
                if (ammoInClip > 0)
                {
                    // The owner's penalty p gives an offset spread evenly over −p/2 to p/2 around
                    // the aim. With p = 0.2 and a random draw of 0.75, the offset is 0.15 − 0.1 =
                    // 0.05, added to the aim angle. CreateProjectile then adds the weapon's own
                    // spread on top.
                    float charSpreadPenalty = Owner.GetCharacterAccuracyPenalty();
                    float spreadNum = charSpreadPenalty * (float)(Singleton<SceneManager>.Instance.CurrentScene.Rand.NextDouble());
                    float spreadDegrees = spreadNum - (charSpreadPenalty / 2);
                    float directionAngle = (float)System.Math.Atan2((double)direction.Y, (double)direction.X);
                    directionAngle += spreadDegrees;
                    direction = new Vector2((float)System.Math.Cos((double)directionAngle), (float)System.Math.Sin((double)directionAngle));
                    direction.Normalize();
                    CreateProjectile(direction);
                    // The field is decremented directly, which skips the setter and UpdateState.
                    // The state is set to Cooldown just below instead.
                    ammoInClip = ammoInClip - 1;
                    Singleton<AudioManager>.Instance.PlayCue(FireSoundCueName, Owner.GetAudioEmitter());
                }
                weaponState = WeaponState.Cooldown;
                // The cooldown is split into two timers, each half the fire rate. The first plays
                // the cooldown sound and starts the second. The second clears cooldownTimer and
                // calls OnCooldown to recompute the state. At any moment cooldownTimer holds
                // whichever stage is still pending.
                cooldownTimer = Singleton<SceneManager>.Instance.CurrentScene.Timers.Create(CalculateModFireRate() * 0.5f, false,
                    delegate(Timer cooldownSound)
                    {
                        Singleton<AudioManager>.Instance.PlayCue(CooldownSoundCueName, Owner.GetAudioEmitter());
                        cooldownTimer = Singleton<SceneManager>.Instance.CurrentScene.Timers.Create(CalculateModFireRate() * 0.5f, false, 
                            delegate(Timer cooldown)
                            {
                                cooldownTimer = null;
                                OnCooldown();
                            });
                    });

                OnFire(this);
            }
            else if (weaponState == WeaponState.Empty)
            {
                // An empty gun tries the automatic reload first. Only if no reload started does it
                // play the dry-fire sound and wait one full fire-rate interval.
                bool didReload = false;
                if (AUTO_RELOAD)
                {
                    didReload = Reload();
                }

                if (!didReload)
                {
                    Singleton<AudioManager>.Instance.PlayCue("dry_fire", Owner.GetAudioEmitter());
                    weaponState = WeaponState.Cooldown;
                    cooldownTimer = Singleton<SceneManager>.Instance.CurrentScene.Timers.Create(CalculateModFireRate(), false,
                        delegate(Timer cooldownSound)
                        {
                            cooldownTimer = null;
                            OnCooldown();
                        });
                }
            }
        }

        protected virtual void OnCooldown()
        {
            UpdateState();
        }

        public int CalculateModClipSize()
        {
            // The modifier scales the base clip size and the result is floored. This is the clip
            // limit used by the setter, by IsFull and by the reload amounts.
            return (int)Math.Floor(BaseClipSize * ItemUtil.GetClipSizePercentMod(this));
        }

        public float CalculateModReloadRate()
        {
            float reloadRate = BaseReloadRate * ItemUtil.GetReloadRatePercentMod(this);
            return reloadRate;
        }

        public override int CalculateModDamageLowerBound()
        {
            int baseDamage = BaseDamageLowerBound;
            int weaponMod = (int)Math.Floor(baseDamage * ItemUtil.GetDamagePercentMod(this));
            return weaponMod;
        }

        public override int CalculateFinalDamageLowerBound()
        {
            int weaponMod = CalculateModDamageLowerBound();
            // The character part is the owner's ranged damage times the modified fire rate,
            // floored, and it is added to the weapon part. The upper bound below is built the same
            // way.
            int characterMod = (int)Math.Floor(Owner.GetCharacterRangeDamage() * CalculateModFireRate());
            int damageNumber = weaponMod + characterMod;
            return damageNumber;
        }

        public override int CalculateModDamageUpperBound()
        {
            int baseDamage = BaseDamageUpperBound;
            int weaponMod = (int)Math.Floor(baseDamage * ItemUtil.GetDamagePercentMod(this));
            return weaponMod;
        }

        public override int CalculateFinalDamageUpperBound()
        {
            int weaponMod = CalculateModDamageUpperBound();
            int characterMod = (int)Math.Floor(Owner.GetCharacterRangeDamage() * CalculateModFireRate());
            int damageNumber = weaponMod + characterMod;
            return damageNumber;
        }

        protected virtual void CreateProjectile(Vector2 direction)
        {
            // We need to randomize the direction to adjust for spread
            float spreadNum = Spread * (float)(Singleton<SceneManager>.Instance.CurrentScene.Rand.NextDouble());
            // The offset is spread evenly across the full Spread angle, centred on the aim. A
            // Spread of 0.1 gives offsets from −0.05 to 0.05 radians.
            float spreadRads = spreadNum - (Spread/2);
            float directionAngle = (float)System.Math.Atan2((double)direction.Y, (double)direction.X);
            directionAngle += spreadRads;
            direction = new Vector2((float)System.Math.Cos((double)directionAngle), (float)System.Math.Sin((double)directionAngle));
            int damage = GetRandomDamage();

            Singleton<SceneManager>.Instance.CurrentScene.ProjectileManager.CreateRayProjectile(Owner, Owner.GetWorldMuzzlePosition(), direction, damage, Force, Piercing, Color.Red);

        }

        public override bool Reload()
        {
            bool didReload = false;

            // A reload only starts when the clip is not full, the gun is not already reloading,
            // and the reserve either holds at least one whole round after conversion or is
            // unlimited.
            if (!IsFull)
            {
                if (weaponState == WeaponState.Ready || weaponState == WeaponState.Empty || weaponState == WeaponState.Cooldown)
                {
                    // Reserve units are converted to whole rounds here, so a reserve too small to
                    // make a single round counts as zero.
                    int reserve = GetAvailableClipAmmo();
                    bool infAmmo = (reserve == -1);
                    if (reserve > 0 || infAmmo)
                    {
                        weaponState = WeaponState.Reloading;
                        // Dropping the cooldown timer means that UpdateState, run after the
                        // reload, sees no cooldown and can report CanFire.
                        if (cooldownTimer != null)
                        {
                            cooldownTimer.Stop();
                            cooldownTimer = null;
                        }
                        reloadTimer = Singleton<SceneManager>.Instance.CurrentScene.Timers.Create(GetReloadTime(), false,
                            delegate(Timer reloadCooldown)
                            {
                                reloadTimer = null;
                                PerformReload();
                            });
                        didReload = true;
                        Singleton<AudioManager>.Instance.PlayCue(ReloadSoundCueName, Owner.GetAudioEmitter());
                        if (ReloadEvent != null)
                        {
                            ReloadEvent(this, EventArgs.Empty);
                        }
                    }
                }
            }

            return didReload;
        }

        public virtual float GetReloadTime()
        {
            return CalculateModReloadRate();
        }

        public override void CancelReload()
        {
            if (reloadTimer != null)
            {
                reloadTimer.Stop();
                reloadTimer = null;
            }
            UpdateState();
        }

        // Returns -1 if infinite
        private int GetAvailableClipAmmo()
        {
            int playerAmmo = GetAvailablePlayerAmmo(); // -1 for infinite
            if (playerAmmo >= 0)
            {
                return ConvertPlayerAmmoToClipAmmo(playerAmmo);
            }
            return -1; // infinite
        }

        private int GetAvailablePlayerAmmo()
        {
            int reserve = 0;
            // Weapon types other than Primary and Secondary leave the reserve at 0, so such guns
            // never start a reload.
            switch (WeaponType)
            {
                case CarryTypeEnum.Primary:
                    reserve = Owner.GetAmmo(Stats.AmmoTypeEnum.Primary);
                    break;
                case CarryTypeEnum.Secondary:
                    reserve = Owner.GetAmmo(Stats.AmmoTypeEnum.Secondary);
                    break;
            }

            return reserve;
        }

        protected virtual int GetNeededClipReloadAmount()
        {
            return CalculateModClipSize() - ammoInClip;
        }

        public int GetTotalPlayerReloadAmount()
        {
            return ConvertClipAmmoToPlayerAmmo(CalculateModClipSize());
        }

        // Doesn't check count
        protected int ConvertPlayerAmmoToClipAmmo(int playerAmmo)
        {
            // Floors the result: with a rate of 2, a reserve of 7 gives 3 rounds.
            return (int)Math.Floor((float)playerAmmo / AmmoConversionRate);
        }

        // Doesn't check count
        protected int ConvertClipAmmoToPlayerAmmo(int clipAmmo)
        {
            // Rounds up the result: with a rate of 0.5, three rounds cost 2 reserve units.
            return (int)Math.Ceiling((float)clipAmmo * AmmoConversionRate);
        }

        protected virtual void OnReloadComplete()
        {
            UpdateState();
        }

        private void PerformReload()
        {
            int reserve = GetAvailablePlayerAmmo();
            bool infAmmo = (reserve == -1);
            // The missing rounds are converted to reserve units and capped by what the reserve
            // holds, or taken in full when the reserve is unlimited. Example: a 30-round clip
            // holding 10, a rate of 1 and 12 in reserve. The gun needs 20, takes 12, the clip
            // becomes 22 and the reserve drops by 12.
            int neededReserveReload = ConvertClipAmmoToPlayerAmmo(GetNeededClipReloadAmount());
            int actualReserveReload = (reserve >= neededReserveReload) ? neededReserveReload : ConvertClipAmmoToPlayerAmmo(ConvertPlayerAmmoToClipAmmo(reserve));
            if (infAmmo)
            {
                actualReserveReload = neededReserveReload;
            }
            // Goes through the setter, so the result is clamped to the clip size and the state
            // recomputed.
            AmmoInClip = AmmoInClip + ConvertPlayerAmmoToClipAmmo(actualReserveReload);
            switch (WeaponType)
            {
                case CarryTypeEnum.Primary:
                    Owner.AddAmmo(Stats.AmmoTypeEnum.Primary, -actualReserveReload);
                    break;
                case CarryTypeEnum.Secondary:
                    Owner.AddAmmo(Stats.AmmoTypeEnum.Secondary, -actualReserveReload);
                    break;
            }
            // Runs after both the clip and the reserve are updated, so overrides see the new
            // counts.
            OnReloadComplete();
        }

        public override void ResetToFull()
        {
            base.ResetToFull();
            // Going through the setter caps the clip at the modified size and recomputes the
            // state.
            AmmoInClip = CalculateModClipSize();
            UpdateState();
        }
    }
}
