/*
 * Builds the game's three starting weapons with fixed base stats: a pistol, an SMG and a baseball
 * bat. Each call makes a new object, so a caller can change its copy without touching any other
 * weapon.
 */
using System;
using ZomDataTypes;

namespace ZomLib.Weapons
{
    public class WeaponFactory
    {
        public static Weapon CreateDefaultPistol()
        {
            GunWeapon weapon = new GunWeapon(CarryTypeEnum.Secondary)
                {
                    BaseDamageLowerBound = 8,
                    BaseDamageUpperBound = 12,
                    Force = 10,
                    Spread = 0.19634955f,
                    BaseFireRate = 0.5f,
                    BaseReloadRate = 2,
                    BaseClipSize = 12,
                    BaseName = "Pistol",
                    IconTextureName = "weapon_pistol_64_64",
                    ArmSideSpriteName = "arm_pistol",
                    FireSoundCueName = "pistol_shoot"
                };
            
            return weapon;
        }

        public static Weapon CreateDefaultSMG()
        {
            // This uses the Primary carry type, where the pistol uses Secondary. Its Spread is
            // exactly twice the pistol's and its fire-rate value is 0.2 against the pistol's 0.5,
            // with a clip of 30 instead of 12.
            GunWeapon weapon = new GunWeapon(CarryTypeEnum.Primary);
            weapon.BaseDamageLowerBound = 3;
            weapon.BaseDamageUpperBound = 5;
            weapon.Force = 10;
            weapon.Spread = 0.3926991f;
            weapon.BaseFireRate = 0.2f;
            weapon.BaseReloadRate = 3;
            weapon.BaseClipSize = 30;
            weapon.BaseName = "SMG";
            weapon.IconTextureName = "weapon_smg_64_64";
            weapon.ArmSideSpriteName = "arm_smg";
            weapon.FireSoundCueName = "smg_shoot";
            return weapon;
        }

        public static Weapon CreateDefaultBaseballBat()
        {
            // The bat is a MeleeWeapon, so it sets Range and DamageTime instead of spread, clip
            // and reload values. Its Force of 1500 is far above the guns' 10.
            MeleeWeapon weapon = new MeleeWeapon();
            weapon.BaseDamageLowerBound = 10;
            weapon.BaseDamageUpperBound = 20;
            weapon.Force = 1500f;
            weapon.BaseFireRate = 0.5f;
            weapon.DamageTime = 0.1f;
            weapon.BaseName = "Bat";
            weapon.IconTextureName = "weapon_bat_64_64";
            weapon.Range = 1.5f;
            weapon.FireSoundCueName = "melee_swing";
            return weapon;
        }
    }
}
