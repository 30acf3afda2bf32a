/*
 * Extends the item template with weapon stats, most of them min and max pairs that bound a range,
 * plus sprite and sound names. Fields for every weapon type exist on each instance. Fields outside
 * a weapon's own group hold zero, false or null unless the data sets them.
 */
namespace ZomDataTypes
{
    public class WeaponTemplate : ItemTemplate
    {
        #region Fields

        public enum WeaponTypeEnum
        {
            Gun, Projectile, Shotgun, Melee, Plasma
        }

        public bool CanBeDropped;
        public WeaponTypeEnum WeaponType;
        public CarryTypeEnum CarryType;
        public float FireRateMin;
        public float FireRateMax;
        /// <summary>
        /// Each end of the damage range has its own min and max, making four values in all.
        /// </summary>
        public int DamageLowerBoundMin;
        public int DamageLowerBoundMax;
        public int DamageUpperBoundMin;
        public int DamageUpperBoundMax;
        public float ForceMin;
        public float ForceMax;

        public string ArmSideSpriteName;
        public string ArmFrontSpriteName;
        public string ArmBackSpriteName;
        public string ProjectileSpriteName;
        public string FireSoundCueName;
        public string CooldownSoundCueName;
        public string ReloadSoundCueName;

        // Shared fields
        public float RumbleAmount;
        public bool HasMuzzleFlash;
        /// <summary>
        /// Piercing is also an affix type in ItemAffixTypeEnum, separate from this flag.
        /// </summary>
        public bool Piercing;
        public float AmmoConversionRate;

        // Gun and Shotgun exclusive
        public float SpreadMin;
        public float SpreadMax;
        public float ReloadRateMin;
        public float ReloadRateMax;
        public int ClipSizeMin;
        public int ClipSizeMax;
        public float DamageFalloffMin;
        public float DamageFalloffMax;
        public float RecoilIntensity;

        // Shotgun Exclusive
        public bool PumpAction;

        // Projectile Exclusive

        public ProjectileTypeEnum ProjectileType;
        public bool Bouncing;
        public float ProjectileSpeed;
        public float ProjectileRadius;
        public float ExplosionRadius;

        // Melee exclusive
        public string MeleeSpriteName;
        /// <summary>
        /// The timing and reach pairs follow the same min and max pattern as the other ranges.
        /// </summary>
        public float DamageTimeMin;
        public float DamageTimeMax;
        public float RangeMin;
        public float RangeMax;

        #endregion
    }
}
