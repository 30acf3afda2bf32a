/*
 * Runs the melee step of the tutorial as a small flag-driven state machine. OnEnter plays the
 * instruction message, and when it finishes a single monster spawns. Update spawns two more once
 * that one is down, then plays the outro once all three are down. Three seconds after the outro, a
 * timer moves the script to StateWaitForShotgun. The flags keep each step from repeating across
 * frames.
 */
using GameStateManagement;
using ZomLib.Input;
using ZomLib.Monsters;
using Microsoft.Xna.Framework;
using ZomLib.HUD;

namespace ZomLib.Level.Scripts.Tutorial
{
    /// <summary>
    /// A script state that teaches the player how to use melee attacks.
    /// </summary>
    public class StateLearnBat : ScriptState
    {
        protected bool allEnemiesSpawned;
        protected bool wave1Spawned;
        protected bool wave2Spawned;
        protected bool wave3Spawned;
        protected bool outroStarted;

        protected Monster m1;
        protected Monster m2;
        protected Monster m3;

        public StateLearnBat(LevelScript script) : base(script) { }

        /// <summary>
        /// Nothing runs before the first monster exists, since wave1Spawned is tested before m1 is
        /// read; AreAllEnemiesDead is reached only after all three monsters are assigned.
        /// </summary>
        public override void Update(Microsoft.Xna.Framework.GameTime gameTime)
        {
            // check to see all targets go down, in which case, end this state
            if (wave1Spawned && !m1.IsAlive && !wave2Spawned)
            {
                SpawnWaveTwo();
            }
            else if (allEnemiesSpawned && AreAllEnemiesDead() && !outroStarted)
            {
                Outro();
            }
        }

        private void Outro()
        {
            // Set before the message plays, so later frames during the message do not start the
            // outro again.
            outroStarted = true;
            const string text = "That was embarassing for both of us.";
            ScreenManager.Instance.HudManager.TalkingHead.PlayMessage(string.Format(text), OnOutroComplete);
        }

        private void OnOutroComplete(TalkingHeadPanel talkingHead)
        {
            script.Scene.Timers.Create(3.0f, false, (Core.Timer delay) =>
            {
                script.EnterState(new StateWaitForShotgun(script));
            });
        }

        private bool AreAllEnemiesDead()
        {
            return !m1.IsAlive && !m2.IsAlive && !m3.IsAlive;
        }

        public override void OnEnter()
        {
            const string TEXT_NEXT_STEP = "Aim with {0}. Perform a melee attack with {1}. Take them out!";
            string tutorialText = string.Format(
                TEXT_NEXT_STEP, InputUtil.GetFriendlyAimingName(),
                InputUtil.GetFriendlyButtonName(InputAction.Melee));
            ScreenManager.Instance.HudManager.TalkingHead.PlayMessage(tutorialText, OnTakeThemOutComplete);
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
            allEnemiesSpawned = true;
        }

        protected Monster SpawnMonster(Vector2 position)
        {
            Monster monster = script.Scene.MonsterManager.SpawnBasicMonsterByName("Undead Corpse", position);
            // Each monster is made immune to projectiles (only the bat hurts it), has its loot
            // treasure class cleared and deals half its weapon's normal damage.
            monster.AddAttribute(ZomDataTypes.MonsterAttributeType.ImmuneToProjectile);
            monster.LoadContent(script.Content);
            monster.TreasureClass = string.Empty;
            // Halving truncates toward zero, so bounds of 5 and 9 become 2 and 4.
            monster.Weapon.BaseDamageLowerBound = (int)(monster.Weapon.BaseDamageLowerBound / 2f);
            monster.Weapon.BaseDamageUpperBound = (int)(monster.Weapon.BaseDamageUpperBound / 2f);

            script.Scene.EffectsManager.AddSmoke(position, Vector2.Zero, monster.SizeRadius + 0.5f, Color.White);

            return monster;
        }
    }
}
