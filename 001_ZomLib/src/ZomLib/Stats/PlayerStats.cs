/*
 * Tracks one player's four attributes, unspent points, experience, level, health, speed, mass and
 * two ammo slots, and raises StatsChanged and LevelUpEvent so listeners can refresh. Changing
 * level or spending a point runs Update, which rebuilds next-level XP, max health, ammo caps, mass
 * and speed through CalcUtil, and trims current health and ammo to the new limits. Experience
 * comes in through AddXP, which calls LevelUp over and over until XP falls short of the next
 * threshold or the level cap is reached. Most mutators end with Notify so subscribers see the new
 * state.
 */
using System;
using GameStateManagement;
using Microsoft.Xna.Framework;
using ZomLib;

namespace ZomLib.Stats
{
    public class PlayerStats
    {
		protected static readonly int NUM_STATS = 4;
		protected static readonly int NUM_AMMO_TYPES = 2;
		/// <summary>
		/// These tuning values are static but not readonly, so they are shared by every instance
		/// and a change affects all players at once.
		/// </summary>
		protected static int NUM_PTS_PER_LEVEL = 5;
		protected static int MAX_STAT_VALUE = 99;
		protected static int LEVEL_CAP = 30;
		protected static int NUM_STARTING_PTS = 0;
		protected static int DEFAULT_DEX = 5;
		protected static int DEFAULT_STR = 5;
		protected static int DEFAULT_VIT = 5;
		protected static int DEFAULT_DEF = 5;

		/// <summary>
		/// Backing delegates for the two custom events; Notify and LevelUp invoke them directly.
		/// </summary>
		private StatsChangedHandler statsChangedHandlers;
		private EventHandler levelUpHandlers;

		public delegate void StatsChangedHandler(PlayerStats stats);
		public event StatsChangedHandler StatsChanged
		{
			add
			{
				// Lock-free add: combine onto a snapshot and publish it only if the field still
				// holds that snapshot, otherwise retry with the newer value, so concurrent
				// subscriptions are never lost.
				StatsChangedHandler ogCb = statsChangedHandlers;
				StatsChangedHandler assume;

				do
				{
					assume = ogCb;
					StatsChangedHandler furore = (StatsChangedHandler)Delegate.Combine(assume, value);
					ogCb = System.Threading.Interlocked.CompareExchange(ref statsChangedHandlers, furore, assume);
				} while (ogCb != assume);
			}
			remove
			{
				// Same compare-and-swap retry as add, removing the handler instead.
				StatsChangedHandler ogCb = statsChangedHandlers;
				StatsChangedHandler assume;

				do
				{
					assume = ogCb;
					StatsChangedHandler furore = (StatsChangedHandler)Delegate.Remove(assume, value);
					ogCb = System.Threading.Interlocked.CompareExchange(ref statsChangedHandlers, furore, assume);
				} while (ogCb != assume);
			}
		}

		public event EventHandler LevelUpEvent
		{
			add
			{
				// Same lock-free pattern as StatsChanged, applied to the level-up handlers.
				EventHandler ogCb = levelUpHandlers;
				EventHandler assume;

				do
				{
					assume = ogCb;
					EventHandler furore = (EventHandler)Delegate.Combine(assume, value);
					ogCb = System.Threading.Interlocked.CompareExchange(ref levelUpHandlers, furore, assume);
				} while (ogCb != assume);
			}
			remove
			{
				EventHandler ogCb = levelUpHandlers;
				EventHandler assume;

				do
				{
					assume = ogCb;
					EventHandler furore = (EventHandler)Delegate.Remove(assume, value);
					ogCb = System.Threading.Interlocked.CompareExchange(ref levelUpHandlers, furore, assume);
				} while (ogCb != assume);
			}
		}

		public string PlayerChosenName { get; set; }
		public string PlayerGivenName { get; set; }

		public bool HasCompletedTutorial { get; set; }

		/// <summary>
		/// Four slots, read by Dexterity, Strength, Vitality and Defense at indices 0 to 3;
		/// AddPoint and GetStat index it by (int)StatType, so those enum values must map to the
		/// same slots.
		/// </summary>
		protected int[] playerAttributes;
		protected int unspentPoints;
		protected int currentXP;
		protected int currentLevel;
		protected int nextLevelXP;
		protected int health;
		protected int maxHealth;
		protected float speed;
		protected float mass;

		protected int[] ammo; //first is primary, second is secondary
		protected int[] maxAmmo;
        
		/// <summary>
		/// Writing an attribute directly does not run Update, so max health, ammo caps, mass and
		/// speed keep their old values until something else calls it.
		/// </summary>
		public int Dexterity //stat index 0
		{
			get
			{
				return playerAttributes[0];
			}
			set
			{
				playerAttributes[0] = value;
			}
		}
		public int Strength //stat index 1
		{
			get
			{
				return playerAttributes[1];
			}
			set
			{
				playerAttributes[1] = value;
			}
		}
		public int Vitality //stat index 2
		{
			get
			{
				return playerAttributes[2];
			}
			set
			{
				playerAttributes[2] = value;
			}
		}
		public int Defense //stat index 3
		{
			get
			{
				return playerAttributes[3];
			}
			set
			{
				playerAttributes[3] = value;
			}
		}

		public int UnspentPoints
		{
			get
			{
				return unspentPoints;
			}
			set
			{
				// Negative values are floored to 0.
				unspentPoints = Math.Max(0, value);
			}
		}
		public int CurrentLevel
		{
			get
			{
				return currentLevel;
			}
			set
			{
				// Update recomputes every derived value for the new level, and its max-health step
				// raises StatsChanged, but currentXP is untouched and LevelUpEvent is not raised.
				currentLevel = value;
				Update();
			}
		}
		public int NextLevelXP
		{
			get
			{
				return nextLevelXP;
			}
		}
		/// <summary>
		/// Example: if GetLevelXP(2) is 100, nextLevelXP is 250 and currentXP is 180, this gives
		/// 80, XPTotalThisLevel gives 150 and XPToNextLevel gives 70.
		/// </summary>
		public int XPGainedThisLevel
		{
			get
			{
				return currentXP - CalcUtil.GetLevelXP(currentLevel);
			}
		}
		public int XPTotalThisLevel
		{
			get
			{
				return nextLevelXP - CalcUtil.GetLevelXP(currentLevel);
			}
		}
		public int XPToNextLevel
		{
			get
			{
				return nextLevelXP - currentXP;
			}
		}
		public int CurrentXP
		{
			get
			{
				return currentXP;
			}
			set
			{
				// Setting XP here skips the level-up check that AddXP performs.
				currentXP = value;
			}
		}
        public int Health
        {
            get
            {
                return health;
            }
            set
            {
                // The value is first capped at maxHealth and then floored at 0, so a negative
                // maxHealth still yields 0; every write raises StatsChanged.
                health = Math.Min(value, maxHealth);
                if (health < 0)
                {
                    health = 0;
                }
                Notify();
            }
        }
        public int MaxHealth
        {
            get
            {
                return maxHealth;
            }
            set
            {
                // Current health moves by the same amount as the maximum: raising it from 50 to 60
                // adds 10 health, lowering it removes 10, and the Health setter clamps the result.
                int diff = maxHealth;
                maxHealth = value;
                Health += maxHealth - diff;
            }
        }
        public float Speed
        {
            get
            {
                return speed;
            }
            set
            {
                speed = value;
            }
        }
        public float Mass
        {
            get
            {
                return mass;
            }
            set
            {
                mass = value;
            }
        }
        public int[] Ammo
        {
            get
            {
                return ammo;
            }
            set
            {
                ammo = value;
            }
        }
        public int[] MaxAmmo
        {
            get
            {
                return maxAmmo;
            }
            set
            {
                maxAmmo = value;
            }
        }

        public PlayerStats()
        {
            PlayerChosenName = String.Empty;
            PlayerGivenName = String.Empty;
            ResetStats();
        }

        public void ResetStats()
        {
            // Fresh attribute and ammo arrays are created, so ammo starts at 0; health is refilled
            // to the new maximum once Update has run.
            playerAttributes = new int[NUM_STATS];
			playerAttributes[0] = DEFAULT_DEX;
			playerAttributes[1] = DEFAULT_STR;
			playerAttributes[2] = DEFAULT_VIT;
			playerAttributes[3] = DEFAULT_DEF;
            unspentPoints = NUM_STARTING_PTS;

			ammo = new int[NUM_AMMO_TYPES];
			maxAmmo = new int[NUM_AMMO_TYPES];

            currentXP = 0;
            // This must come after the arrays are created, because the CurrentLevel setter runs
            // Update, which reads the attributes and writes maxAmmo and ammo.
            CurrentLevel = 1;
            health = maxHealth;

            Notify();
        }

		public void AddPoint(StatType statType)
		{
			// A point is spent only if one is available and the stat is below MAX_STAT_VALUE;
			// StatsChanged is raised either way.
			if (unspentPoints > 0 && playerAttributes[(int)statType] < MAX_STAT_VALUE)
			{
				playerAttributes[(int)statType]++;
				unspentPoints--;
				Update();
			}
			Notify();
		}
        public void AddXP(int xp)
        {
            // At LEVEL_CAP the gained XP is dropped and no notification is raised.
            if (currentLevel < LEVEL_CAP)
            {
                currentXP += xp;
                if (currentXP >= nextLevelXP)
                {
                    // LevelUp calls itself again, so one large gain can raise several levels in a
                    // single call.
                    LevelUp();
                }
                Notify();
            }
        }

        public int GetStat(StatType statType)
        {
            return playerAttributes[(int)statType];
        }
		public void SetAmmo(AmmoTypeEnum ammoType, int num)
		{
			// The value is clamped between 0 and the slot's current cap; unlike AddAmmo, this
			// raises no StatsChanged.
			ammo[(int)ammoType] = (int)MathHelper.Clamp(num, 0, maxAmmo[(int)ammoType]);
		}
        internal void AddAmmo(AmmoTypeEnum ammoType, int num)
        {
            // A negative num removes ammo; the result is clamped so it never drops below 0 or
            // exceeds the cap.
            ammo[(int)ammoType] = (int)MathHelper.Clamp(ammo[(int)ammoType] + num, 0, maxAmmo[(int)ammoType]);
            Notify();
        }
        public int GetAmmo(AmmoTypeEnum ammoType)
        {
            return ammo[(int)ammoType];
        }
        public int GetMaxAmmo(AmmoTypeEnum ammoType)
        {
            return maxAmmo[(int)ammoType];
        }

        internal void Notify()
        {
            if (statsChangedHandlers != null) statsChangedHandlers(this);
        }

        internal void LevelUp()
        {
            if (currentLevel < LEVEL_CAP)
            {
                currentLevel++;
                unspentPoints += NUM_PTS_PER_LEVEL;
                Update();
                if (currentLevel == LEVEL_CAP)
                {
                    // At the cap nextLevelXP equals GetLevelXP(LEVEL_CAP), so pinning XP there
                    // fills the bar and keeps XPToNextLevel at 0.
                    currentXP = nextLevelXP;
                }
                if (levelUpHandlers != null) levelUpHandlers(this, EventArgs.Empty);
                // This handles XP that overshoots more than one threshold; at the cap the
                // recursive call does nothing because its level check fails.
                if (currentXP >= nextLevelXP)
                {
                    LevelUp();
                }
            }
        }

        protected void Update()
        {
            // Next-level XP and max health depend on level, ammo caps on Strength, and mass and
            // speed on Defense.
            UpdateNextLevelXP();
            UpdateMaxHealth();
            UpdateMaxAmmo();
            UpdateMassAndSpeed();
        }
        protected void UpdateMassAndSpeed()
        {
            // Speed is derived from mass, so mass must be computed first.
            mass = CalcUtil.GetMassFromDef(Defense);
			speed = CalcUtil.GetSpeedFromMass(mass);
        }
		protected void UpdateMaxHealth()
		{
			MaxHealth = CalcUtil.GetMaxHealth(Vitality, currentLevel);
			Health = Math.Min(Health, MaxHealth);
		}
		protected void UpdateMaxAmmo()
		{
			maxAmmo[0] = CalcUtil.GetPrimaryAmmoCapFromStr(Strength);
			maxAmmo[1] = CalcUtil.GetSecondaryAmmoCapFromStr(Strength);
			ammo[0] = Math.Min(ammo[0], maxAmmo[0]);
			ammo[1] = Math.Min(ammo[1], maxAmmo[1]);
		}
		protected void UpdateNextLevelXP()
		{
			// The level is capped at LEVEL_CAP, so at the top level the threshold stays at the
			// cap's XP instead of looking one level beyond.
			nextLevelXP = CalcUtil.GetLevelXP(Math.Min(currentLevel + 1, LEVEL_CAP));
		}
    }
}
