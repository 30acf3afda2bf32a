/*
 * Turns character attributes and level into derived numbers: melee and ranged damage, ammo caps,
 * health and regeneration, aim spread, damage reduction, mass, speed and the XP needed per level.
 * Every method is a pure static function of its arguments and the protected static constants above
 * it. Some results feed others: GetMassFromDef gives the mass that GetSpeedFromMass expects.
 */
using System;
using Microsoft.Xna.Framework;

namespace ZomLib.Stats
{
    public class CalcUtil
    {
        // --- Melee stats
        protected static float MELEE_DMG_PER_STR = 0.75f;
        /// <summary>
        /// Linear in strength; for example, 10 strength gives 7.5 melee damage.
        /// </summary>
        public static float GetMeleeDmgFromStr(int str)
        {
            return str * MELEE_DMG_PER_STR;
        }

        // --- Primary ammo amount
        protected static int P_AMMO_BASE = 90;
        protected static int P_AMMO_PER_STR = 5;
        /// <summary>
        /// For example, 10 strength gives 90 + 5 * 10 = 140 rounds.
        /// </summary>
        public static int GetPrimaryAmmoCapFromStr(int str)
        {
            return P_AMMO_BASE + P_AMMO_PER_STR * str;
        }

        // --- Secondary ammo amount
        protected static int S_AMMO_BASE = 60;
        protected static int S_AMMO_PER_STR = 7;
        /// <summary>
        /// Returns -1 for every strength value.
        /// </summary>
        public static int GetSecondaryAmmoCapFromStr(int str)
        {
            return -1;
        }

        // --- Max HP
        protected static int BASE_HP = 2;
        protected static int HP_PER_LEVEL = 15;
        protected static int HP_PER_VIT = 15;
        /// <summary>
        /// For example, vitality 10 at level 3 gives 2 + 150 + 45 = 197.
        /// </summary>
        internal static int GetMaxHealth(int vitality, int currentLevel)
        {
            return BASE_HP + HP_PER_VIT * vitality + HP_PER_LEVEL * currentLevel;
        }

        // --- HP Regen
        protected static float HP_REGEN_PER_VIT_PER_SEC = 0.1f;
        /// <summary>
        /// Scales with frame time so regeneration is per second; vitality 10 over 0.5 seconds
        /// restores 0.5 HP.
        /// </summary>
        internal static float GetHealthRegenAmount(int vitality, float dt)
        {
            return HP_REGEN_PER_VIT_PER_SEC * (float)vitality * dt;
        }

        // --- Range damage
        protected static float RANGE_DMG_PER_DEX = 0.65f;
        /// <summary>
        /// For example, 20 dexterity gives 13 ranged damage.
        /// </summary>
        internal static float GetRangeDamgeFromDex(int dex)
        {
            return (float)dex * RANGE_DMG_PER_DEX;
        }


        // --- Accuracy penalty
        protected static float ACCURACY_BASE_PENALTY = MathHelper.ToRadians(15);
        protected static float ACCURACY_INC_PER_DEX = MathHelper.ToRadians(0.5f);
        /// <summary>
        /// The result is in radians: 15 degrees less 0.5 degrees per dexterity point. It is clamped
        /// at zero, which it reaches at 30 dexterity.
        /// </summary>
        internal static float GetAccuracyPenaltyFromDex(int dex)
        {
            return Math.Max(0f, ACCURACY_BASE_PENALTY - (float)dex * ACCURACY_INC_PER_DEX);
        }


        // --- Damage reduction
        protected static float DEFENSE_PER_DEF = 0.7f;
        internal static int GetDefenseFromDef(int def)
        {
            // Rounded down to a whole number; for example, 7 defense gives floor(4.9) = 4.
            return (int)Math.Floor((float)def * DEFENSE_PER_DEF);
        }

        // --- Defense-based mass
        protected static float BASE_MASS = 80f;
        protected static float MASS_INC_PER_DEF = 5f;
        /// <summary>
        /// For example, 4 defense gives 80 + 20 = 100.
        /// </summary>
        internal static float GetMassFromDef(int def)
        {
            return BASE_MASS + MASS_INC_PER_DEF * (float)def;
        }

        // --- Mass-based speed
        protected static float BASE_SPEED = 140f;
        /// <summary>
        /// Speed grows in proportion to mass; a mass of 100 gives 140 * 100 / 80 = 175.
        /// </summary>
        internal static float GetSpeedFromMass(float mass)
        {
            return (float)BASE_SPEED * mass / (float)BASE_MASS;
        }

        protected static int XP_M = 12;
        protected static int XP_A = 4;
        protected static int XP_B = -3;
        protected static int XP_C = 25;
        protected static int XP_D = 12;
        protected static int XP_K = -484;

        /// <summary>
        /// Returns the XP needed to reach level x+1
        /// </summary>
        internal static int GetLevelXP(int x)
        {
            // Levels 1 and below need no XP. For x = 2 the cubic gives 32 - 12 + 50 + 12 = 82, and
            // 12 * 82 - 484 = 500. For x = 3 it gives 12 * 168 - 484 = 1532.
            if (x > 1)
            {
                return ((int)Math.Floor((float)XP_M *
                        ((float)XP_A * Math.Pow(x, 3)
                       + (float)XP_B * Math.Pow(x, 2)
                       + (float)XP_C * x
                       + (float)XP_D) + (float)XP_K));
            }
            else { return 0; }
        }

        /// <summary>
        /// Returns the amount of experience a player/team will
        /// earn for killing a monster of the given cost
        /// </summary>
        public static int GetRewardXPFromMonsterCost(int cost)
        {
            // The reward is the monster cost unchanged.
            return cost;
        }
    }
}
