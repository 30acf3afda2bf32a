using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using System.Xml.Serialization;

using Core;
#if WINDOWS
using EasyStorage;
#endif
using ZomLib.HUD;
using ZomLib.Items;
using FarseerPhysics.Dynamics;
using ZomDataTypes;

namespace ZomLib.Weapons
{
    /// <summary>
    /// Abstract base class for anything that qualifies as a weapon
    /// </summary>
    [XmlInclude(typeof(ZomLib.Weapons.GunWeapon))]
    [XmlInclude(typeof(ZomLib.Weapons.ProjectileWeapon))]
    [XmlInclude(typeof(ZomLib.Weapons.MeleeWeapon))]
    [XmlInclude(typeof(ZomLib.Weapons.PlasmaWeapon))]
    [XmlInclude(typeof(ZomLib.Weapons.ShotgunWeapon))]
    public abstract class Weapon : Item
    {
        #region Data
        protected WeaponState weaponState;
        /// <summary>
        /// The basetype of this weapon used for looking up its qualities in a spreadsheet
        /// </summary>
        public CarryTypeEnum WeaponType { get; set; }
        /// <summary>
        /// The speed that the weapon fires in, in seconds
        /// </summary>
        public float BaseFireRate { get; set; }
        /// <summary>
        /// Minimum amount of damage a bullet hit would inflict
        /// </summary>
        public int BaseDamageLowerBound { get; set; }
        /// <summary>
        /// Maxmimum amount of damage a bullet hit would inflict
        /// </summary>
        public int BaseDamageUpperBound { get; set; }
        /// <summary>
        /// Strength of bullet being fired, which affects how strongly or weakly opponents
        /// get pushed back
        /// </summary>
        public float Force { get; set; }
        /// <summary>
        /// The state of the weapon
        /// </summary>
        public WeaponState WeaponState
        {
            get { return weaponState; }
        }
        /// <summary>
        /// The side view of the owner's arm, that shows up while the weapon is equipped
        /// </summary>
        public string ArmSideSpriteName { get; set; }
        /// <summary>
        /// The front view of the owner's arm, that shows up while the weapon is equipped
        /// </summary>
        public string ArmFrontSpriteName { get; set; }
        /// <summary>
        /// The back view of the owner's arm, that shows up while the weapon is equipped
        /// </summary>
        public string ArmBackSpriteName { get; set; }
        /// <summary>
        /// Cue name for sound used for firing
        /// </summary>
        public string FireSoundCueName { get; set; }
        /// <summary>
        /// Rumble effect to play when fired
        /// </summary>
        public float RumbleAmount { get; set; }
        /// <summary>
        /// Who is wielding this weapon, where shots are generally fired from
        /// </summary>
        [XmlIgnore]
        public IWeaponUser Owner
        {
            get { return owner; }
            set { owner = value; }
        }
        protected IWeaponUser owner;
        #endregion

        #region Accessors and Terrible Readability

        /// <summary>
        /// The current RPM of the weapon, based on its modded fire rate
        /// </summary>
        public int RoundsPerMinute
        {
            get
            {
                return (int)Math.Ceiling(60.0f / CalculateModFireRate());
            }
        }
        /// <summary>
        /// The base amount of damage per second that the weapon does based on
        /// its firerate and base damage
        /// </summary>
        public int BaseDPS
        {
            get
            {
                return (int)Math.Ceiling(((BaseDamageLowerBound + BaseDamageUpperBound) / 2.0f) / CalculateModFireRate());
            }
        }
        /// <summary>
        /// The modded amount of damage per second that the weapon does based on
        /// its firerate and modded damage
        /// </summary>
        public int ModDPS
        {
            get
            {
                return (int)Math.Ceiling(((CalculateModDamageLowerBound() + CalculateModDamageUpperBound()) / 2.0f) / CalculateModFireRate());
            }
        }
        /// <summary>
        /// The final amount of damage per second that the weapon does based on
        /// its firerate and final damage
        /// </summary>
        public int FinalDPS
        {
            get
            {
                return (int)Math.Ceiling(((CalculateFinalDamageLowerBound() + CalculateFinalDamageUpperBound()) / 2.0f) / CalculateModFireRate());
            }
        }
        #endregion

        /// <summary>
        /// An abstract function that fires the weapon's subclass instance when the owner has an order to fire
        /// </summary>
        public abstract void Fire(Vector2 direction);

        /// <summary>
        /// Default constructor so I can get around XmlSerialization issues
        /// </summary>
        public Weapon()
            : base()
        {
            
        }
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="weaponType">Weapon type for people playing with spreadsheets</param>
        public Weapon(CarryTypeEnum weaponType)
            : base()
        {
            WeaponType = weaponType;
            FireSoundCueName = string.Empty;
            ArmSideSpriteName = "arm_pistol";
        }

        /// <summary>
        /// If this weapon is a melee weapon, this function will bind it to the world,
        /// removing old values and setting new ones.
        /// </summary>
        /// <param name="world">The game's physical world</param>
        public virtual void BindToWorld(World world)
        {
        }

        /// <summary>
        /// Will attempt to reload the weapon
        /// </summary>
        public abstract bool Reload();

        /// <summary>
        /// Stops a reload action
        /// </summary>
        public virtual void CancelReload()
        {
        }

        /// <summary>
        /// Fills the weapon's current and explosive clips to full
        /// </summary>
        public virtual void ResetToFull()
        {
        }

        /// <summary>
        /// Return the correct fire rate for this weapon based on its fire rate modifiers
        /// </summary>
        /// <returns>The fire rate (in seconds) at this RoF modifier</returns>
        public float CalculateModFireRate()
        {
            return BaseFireRate * ItemUtil.GetFireRatePercentMod(this);
        }

        /// <summary>
        /// Based on the weapon's mods, get its true lower bound of damage
        /// </summary>
        /// <returns>The lower bound damage that this weapon will hit for</returns>
        public abstract int CalculateFinalDamageLowerBound();

        /// <summary>
        /// Based on the weapon's mods, get its true upper bound of damage
        /// </summary>
        /// <returns>The upper bound damage that this weapon will hit for</returns>
        public abstract int CalculateFinalDamageUpperBound();

        /// <summary>
        /// Based on the weapon's mods, get its true lower bound of damage (non-elemental)
        /// </summary>
        /// <returns>The lower bound damage that this weapon will hit for</returns>
        public abstract int CalculateModDamageLowerBound(); 

        /// <summary>
        /// Based on the weapon's mods, get its true upper bound of damage (non-elemental)
        /// </summary>
        /// <returns>The upper bound damage that this weapon will hit for</returns>
        public abstract int CalculateModDamageUpperBound();

        /// <summary>
        /// Given an upper and lower bound of damage, find the damage this particular round hits for
        /// </summary>
        /// <returns>The actual damage that this swing/shot inflicts</returns>
        protected virtual int GetRandomDamage()
        {
            // Choose a random bullet damage based on our modded weapon damage
            return SceneManager.Instance.CurrentScene.Rand.Next(CalculateFinalDamageLowerBound(),
                                                                CalculateFinalDamageUpperBound() + 1);
        }

        /// <summary>
        /// Abstract update method used for updating the state of the weapon
        /// </summary>
        public abstract void UpdateState();

        /// <summary>
        /// Instance that renders the weapon (assuming no owner is holding it)
        /// </summary>
        /// <param name="gameTime">Time passed since last draw call</param>
        /// <param name="spriteBatch">The game's spritebatch to draw with</param>
        public virtual void Draw(GameTime gameTime, SpriteBatch spriteBatch)
        {
        }

        #region Events
        protected virtual void OnFire(Weapon weapon)
        {
            owner.OnFire(this);
        }
        #endregion

        #region Factory

        public static Item CreateInstance(ItemTemplate template, Random rand)
        {
            WeaponTemplate weaponTemplate = (WeaponTemplate)template;
            switch (weaponTemplate.WeaponType)
            {
                case WeaponTemplate.WeaponTypeEnum.Gun:
                    return Weapon.CreateGun(weaponTemplate, rand);
                case WeaponTemplate.WeaponTypeEnum.Shotgun:
                    return Weapon.CreateShotgun(weaponTemplate, rand);
                case WeaponTemplate.WeaponTypeEnum.Melee:
                    return Weapon.CreateMelee(weaponTemplate, rand);
                case WeaponTemplate.WeaponTypeEnum.Plasma:
                    return Weapon.CreatePlasma(weaponTemplate, rand);
               case WeaponTemplate.WeaponTypeEnum.Projectile:
                    return Weapon.CreateProjectile(weaponTemplate, rand);
                default:
                    throw new Exception("Unrecognized weapon type: " + weaponTemplate.WeaponType);
            }
        }

        // Creates a projectile weapon at random from the spreadsheet
        private static Item CreateProjectile(WeaponTemplate template, Random rand)
        {
            ProjectileWeapon weapon = new ProjectileWeapon(template.CarryType);
            weapon.BaseName = template.Name;
            weapon.Level = template.Level;
            weapon.IconTextureName = template.TextureName;
            weapon.ArmSideSpriteName = template.ArmSideSpriteName;
            weapon.ArmFrontSpriteName = template.ArmFrontSpriteName;
            weapon.ArmBackSpriteName = template.ArmBackSpriteName;
            weapon.BaseFireRate = MathHelper.Lerp(template.FireRateMin, template.FireRateMax, (float)rand.NextDouble());
            weapon.BaseDamageLowerBound = rand.Next(template.DamageLowerBoundMin, template.DamageLowerBoundMax + 1);
            weapon.BaseDamageUpperBound = rand.Next(template.DamageUpperBoundMin, template.DamageUpperBoundMax + 1);
            weapon.Force = MathHelper.Lerp(template.ForceMin, template.ForceMax, (float)rand.NextDouble());
            weapon.FireSoundCueName = template.FireSoundCueName;
            weapon.RumbleAmount = template.RumbleAmount;
            weapon.Spread = MathHelper.Lerp(template.SpreadMin, template.SpreadMax, (float)rand.NextDouble());
            weapon.Piercing = template.Piercing;
            weapon.AmmoConversionRate = template.AmmoConversionRate;
            weapon.BaseReloadRate = MathHelper.Lerp(template.ReloadRateMin, template.ReloadRateMax, (float)rand.NextDouble());
            weapon.BaseClipSize = rand.Next(template.ClipSizeMin, template.ClipSizeMax + 1);
            weapon.CooldownSoundCueName = template.CooldownSoundCueName;
            weapon.ReloadSoundCueName = template.ReloadSoundCueName;

            weapon.AmmoInClip = rand.Next((int)(weapon.BaseClipSize * 0.33f), (int)(weapon.BaseClipSize * 0.66f));
            weapon.RecoilIntensity = template.RecoilIntensity;
            weapon.HasMuzzleFlash = template.HasMuzzleFlash; 
            weapon.ProjectileType = template.ProjectileType;
            weapon.Bouncing = template.Bouncing;
            weapon.ProjectileSpeed = template.ProjectileSpeed;
            weapon.ProjectileSpriteName = template.ProjectileSpriteName;
            weapon.ProjectileRadius = template.ProjectileRadius;
            weapon.ExplosionRadius = template.ExplosionRadius;
            return weapon;
        }

        private static Item CreatePlasma(WeaponTemplate template, Random rand)
        {
            PlasmaWeapon weapon = new PlasmaWeapon(template.CarryType);
            weapon.BaseName = template.Name;
            weapon.Level = template.Level;
            weapon.IconTextureName = template.TextureName;
            weapon.ArmSideSpriteName = template.ArmSideSpriteName;
            weapon.ArmFrontSpriteName = template.ArmFrontSpriteName;
            weapon.ArmBackSpriteName = template.ArmBackSpriteName;
            weapon.BaseFireRate = MathHelper.Lerp(template.FireRateMin, template.FireRateMax, (float)rand.NextDouble());
            weapon.BaseDamageLowerBound = rand.Next(template.DamageLowerBoundMin, template.DamageLowerBoundMax + 1);
            weapon.BaseDamageUpperBound = rand.Next(template.DamageUpperBoundMin, template.DamageUpperBoundMax + 1);
            weapon.Force = MathHelper.Lerp(template.ForceMin, template.ForceMax, (float)rand.NextDouble());
            weapon.FireSoundCueName = template.FireSoundCueName;
            weapon.RumbleAmount = template.RumbleAmount;
            weapon.Spread = MathHelper.Lerp(template.SpreadMin, template.SpreadMax, (float)rand.NextDouble());
            weapon.Piercing = template.Piercing;
            weapon.AmmoConversionRate = template.AmmoConversionRate;
            weapon.BaseReloadRate = MathHelper.Lerp(template.ReloadRateMin, template.ReloadRateMax, (float)rand.NextDouble());
            weapon.BaseClipSize = rand.Next(template.ClipSizeMin, template.ClipSizeMax + 1);
            weapon.CooldownSoundCueName = template.CooldownSoundCueName;
            weapon.ReloadSoundCueName = template.ReloadSoundCueName;

            weapon.AmmoInClip = rand.Next((int)(weapon.BaseClipSize * 0.33f), (int)(weapon.BaseClipSize * 0.66f));
            weapon.RecoilIntensity = template.RecoilIntensity;
            weapon.HasMuzzleFlash = template.HasMuzzleFlash;
            weapon.ProjectileType = template.ProjectileType;
            weapon.Bouncing = template.Bouncing;
            weapon.ProjectileSpeed = template.ProjectileSpeed;
            weapon.ProjectileSpriteName = template.ProjectileSpriteName;
            weapon.ProjectileRadius = template.ProjectileRadius;
            weapon.ExplosionRadius = template.ExplosionRadius;
            return weapon;
        }

        // Creates a melee weapon at random from the spreadsheet
        private static Item CreateMelee(WeaponTemplate template, Random rand)
        {
            float scaleFactor = 1.3f;
            MeleeWeapon weapon = new MeleeWeapon()
            {
                BaseName = template.Name,
                Level = template.Level,
                IconTextureName = template.TextureName,
                BaseFireRate = MathHelper.Lerp(template.FireRateMin, template.FireRateMax, (float)rand.NextDouble()),
                BaseDamageLowerBound = rand.Next(template.DamageLowerBoundMin, template.DamageLowerBoundMax + 1),
                BaseDamageUpperBound = rand.Next(template.DamageUpperBoundMin, template.DamageUpperBoundMax + 1),
                Force = MathHelper.Lerp(template.ForceMin, template.ForceMax, (float)rand.NextDouble()),
                FireSoundCueName = template.FireSoundCueName,
                RumbleAmount = template.RumbleAmount,
                MeleeSpriteName = template.MeleeSpriteName,
                DamageTime = MathHelper.Lerp(template.DamageTimeMin, template.DamageTimeMax, (float)rand.NextDouble()),
                Range = MathHelper.Lerp(template.RangeMin, template.RangeMax, (float)rand.NextDouble()) * scaleFactor,
            };

            return weapon;
        }

        // Creates a single-shot gun at random from the spreadsheet
        protected static Item CreateGun(WeaponTemplate template, Random rand)
        {
            GunWeapon weapon = new GunWeapon(template.CarryType);
            weapon.BaseName = template.Name;
            weapon.Level = template.Level;
            weapon.IconTextureName = template.TextureName;
            weapon.ArmSideSpriteName = template.ArmSideSpriteName;
            weapon.ArmFrontSpriteName = template.ArmFrontSpriteName;
            weapon.ArmBackSpriteName = template.ArmBackSpriteName;
            weapon.BaseFireRate = MathHelper.Lerp(template.FireRateMin, template.FireRateMax, (float)rand.NextDouble());
            weapon.BaseDamageLowerBound = rand.Next(template.DamageLowerBoundMin, template.DamageLowerBoundMax + 1);
            weapon.BaseDamageUpperBound = rand.Next(template.DamageUpperBoundMin, template.DamageUpperBoundMax + 1);
            weapon.Force = MathHelper.Lerp(template.ForceMin, template.ForceMax, (float)rand.NextDouble());
            weapon.FireSoundCueName = template.FireSoundCueName;
            weapon.RumbleAmount = template.RumbleAmount;
            weapon.Spread = MathHelper.Lerp(template.SpreadMin, template.SpreadMax, (float)rand.NextDouble());
            weapon.Piercing = template.Piercing;
            weapon.AmmoConversionRate = template.AmmoConversionRate;
            weapon.BaseReloadRate = MathHelper.Lerp(template.ReloadRateMin, template.ReloadRateMax, (float)rand.NextDouble());
            weapon.BaseClipSize = rand.Next(template.ClipSizeMin, template.ClipSizeMax + 1);
            weapon.CooldownSoundCueName = template.CooldownSoundCueName;
            weapon.ReloadSoundCueName = template.ReloadSoundCueName;
            weapon.AmmoInClip = rand.Next((int)(weapon.BaseClipSize * 0.33f), (int)(weapon.BaseClipSize * 0.66f));
            weapon.RecoilIntensity = template.RecoilIntensity;
            weapon.HasMuzzleFlash = template.HasMuzzleFlash;

            return weapon;
        }

        protected static Item CreateShotgun(WeaponTemplate template, Random rand)
        {
            ShotgunWeapon weapon = new ShotgunWeapon();
            weapon.BaseName = template.Name;
            weapon.Level = template.Level;
            weapon.IconTextureName = template.TextureName;
            weapon.ArmSideSpriteName = template.ArmSideSpriteName;
            weapon.ArmFrontSpriteName = template.ArmFrontSpriteName;
            weapon.ArmBackSpriteName = template.ArmBackSpriteName;
            weapon.BaseFireRate = MathHelper.Lerp(template.FireRateMin, template.FireRateMax, (float)rand.NextDouble());
            weapon.BaseDamageLowerBound = rand.Next(template.DamageLowerBoundMin, template.DamageLowerBoundMax + 1);
            weapon.BaseDamageUpperBound = rand.Next(template.DamageUpperBoundMin, template.DamageUpperBoundMax + 1);
            weapon.Force = MathHelper.Lerp(template.ForceMin, template.ForceMax, (float)rand.NextDouble());
            weapon.FireSoundCueName = template.FireSoundCueName;
            weapon.RumbleAmount = template.RumbleAmount;
            weapon.Spread = MathHelper.Lerp(template.SpreadMin, template.SpreadMax, (float)rand.NextDouble());
            weapon.Piercing = template.Piercing;
            weapon.AmmoConversionRate = template.AmmoConversionRate;
            weapon.BaseReloadRate = MathHelper.Lerp(template.ReloadRateMin, template.ReloadRateMax, (float)rand.NextDouble());
            weapon.BaseClipSize = rand.Next(template.ClipSizeMin, template.ClipSizeMax + 1);
            weapon.CooldownSoundCueName = template.CooldownSoundCueName;
            weapon.ReloadSoundCueName = template.ReloadSoundCueName;
            weapon.AmmoInClip = rand.Next((int)(weapon.BaseClipSize * 0.33f), (int)(weapon.BaseClipSize * 0.66f));
            weapon.RecoilIntensity = template.RecoilIntensity;
            weapon.HasMuzzleFlash = template.HasMuzzleFlash;
            weapon.DamageFalloff = MathHelper.Lerp(template.DamageFalloffMin, template.DamageFalloffMax, (float)rand.NextDouble());
            weapon.PumpAction = template.PumpAction;
            return weapon;
        }


        #endregion
    }
}
