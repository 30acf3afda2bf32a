/*
 * Runs the last tutorial fight. After an opening line of dialogue it spawns six monsters with
 * halved damage in three waves, and each wave appears only once the previous one is dead. It then
 * plays an outro and hands the script on to StateLearnStatPoints. OnEnter records how much XP the
 * player still needs to level. Each spawned monster is given a sixth of that amount, and the last
 * one is topped up so the six together cover the whole gap. Update polls monster liveness every
 * frame, and the wave flags make each spawn and the outro run only once.
 */
using Microsoft.Xna.Framework;
using Core;
using Tweaker;
using ZomLib.Audio;
using ZomLib.Effects;
using ZomLib.Input;
using ZomLib.Level.Props;
using ZomLib.Monsters;
using ZomLib.Stats;
using ZomLib.Weapons;
using ZomLib.HUD;
using Input = ZomLib.Input.InputManager;
using GameStateManagement;

namespace ZomLib.Level.Scripts.Tutorial
{
    public class StateLearnShotgun : ScriptState
    {
        /// <summary>
        /// Set together with wave3Spawned; it gates the outro check so AreAllEnemiesDead never
        /// reads monster fields that are still null.
        /// </summary>
        protected bool allEnemiesSpawned;
        protected bool wave1Spawned;
        protected bool wave2Spawned;
        protected bool wave3Spawned;
        protected bool outroStarted;

        /// <summary>
        /// XP still needed to reach the next level, captured once in OnEnter; xpAvailable sums the
        /// RewardXP handed out by SpawnMonster so SpawnWaveThree can add back what integer division
        /// dropped.
        /// </summary>
        protected int totalXPNeeded;
        protected int xpAvailable;

        protected Monster m1;
        protected Monster m2;
        protected Monster m3;
        protected Monster m4;
        protected Monster m5;
        protected Monster m6;

        public StateLearnShotgun(LevelScript script) :
            base(script)
        {
        }

        public override void Update(GameTime gameTime)
        {
            // At most one transition happens per frame; the early returns leave the later checks
            // for the next Update, and each flag is tested before its monster fields are read.
            if (wave1Spawned && !m1.IsAlive && !wave2Spawned)
            {
                SpawnWaveTwo();
                return;
            }
            if (wave2Spawned && !m2.IsAlive && !m3.IsAlive && !wave3Spawned)
            {
                SpawnWaveThree();
                return;
            }
            if (allEnemiesSpawned && AreAllEnemiesDead() && !outroStarted)
            {
                Outro();
                return;
            }
        }

        private void Outro()
        {
            outroStarted = true;

            ScreenManager.Instance.HudManager.TalkingHead.PlayMessage(string.Format("There are no words to describe how awful that was."), OnOutroComplete);
        }

        private void OnOutroComplete(TalkingHeadPanel talkingHead)
        {
            // Waits 3 on the scene timers after the outro line finishes before entering the next
            // tutorial state.
            script.Scene.Timers.Create(3f, false, delay => script.EnterState(new StateLearnStatPoints(script)));
        }

        private bool AreAllEnemiesDead()
        {
            return !m1.IsAlive && !m2.IsAlive && !m3.IsAlive && !m4.IsAlive && !m5.IsAlive && !m6.IsAlive;
        }

        public override void OnEnter()
        {
            ScreenManager.Instance.HudManager.TalkingHead.PlayMessage(string.Format("Time to put it all together. Survive, if you can. I rather hope you don't."), OnTakeThemOutComplete);

            // For example, NextLevelXP 100 and CurrentXP 40 give 60, so SpawnMonster gives each
            // monster 10 XP.
            this.totalXPNeeded = script.Player.Stats.NextLevelXP - script.Player.Stats.CurrentXP;
        }

        private void OnTakeThemOutComplete(TalkingHeadPanel talkingHead)
        {
            SpawnWaveOne();
        }

        protected void SpawnWaveOne()
        {
            m1 = SpawnMonster(script.Map.GetWorldPositionFromCell(5, 1));

            wave1Spawned = true;
        }

        protected void SpawnWaveTwo()
        {
            m2 = SpawnMonster(script.Map.GetWorldPositionFromCell(1, 1));
            m3 = SpawnMonster(script.Map.GetWorldPositionFromCell(5, 5));

            wave2Spawned = true;
        }

        protected void SpawnWaveThree()
        {
            m4 = SpawnMonster(script.Map.GetWorldPositionFromCell(2, 2));
            m5 = SpawnMonster(script.Map.GetWorldPositionFromCell(4, 2));
            m6 = SpawnMonster(script.Map.GetWorldPositionFromCell(2, 4));

            // Make sure the last monster gives enough XP for the player to advance without practically any killing
            if (xpAvailable < totalXPNeeded)
            {
                // With 61 needed, each monster gets 61 / 6 = 10, so xpAvailable is 60 after m6
                // spawns; m6 then gains 1 and ends at 11.
                m6.RewardXP += totalXPNeeded - xpAvailable;
            }

            wave3Spawned = true;
            allEnemiesSpawned = true;
        }

        protected Monster SpawnMonster(Vector2 position)
        {
            Monster m = script.Scene.MonsterManager.SpawnBasicMonsterByName("Undead Corpse", position);
            m.LoadContent(script.Content);
            m.TreasureClass = string.Empty;
            // Integer division drops the remainder, which SpawnWaveThree later adds onto the last
            // monster.
            m.RewardXP = totalXPNeeded / 6;
            // Halves the damage and truncates toward zero, so a bound of 5 becomes 2.
            m.Weapon.BaseDamageLowerBound = (int)((float)m.Weapon.BaseDamageLowerBound / 2f);
            m.Weapon.BaseDamageUpperBound = (int)((float)m.Weapon.BaseDamageUpperBound / 2f);
            xpAvailable += m.RewardXP;

            // Puffs smoke at the spawn point with a radius 0.5 larger than the monster.
            script.Scene.EffectsManager.AddSmoke(position, Vector2.Zero, m.SizeRadius + 0.5f, Color.White);
            return m;
        }
    }
}
