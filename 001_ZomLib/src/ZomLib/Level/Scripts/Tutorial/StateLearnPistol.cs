/*
 * Tutorial step for the pistol. OnEnter plays a line; when it ends, a timer moves the step to
 * WaitingToPin after 3 s, and a second timer plays a hint 3 s later if the player has not yet
 * reached the room center. Update polls the step: once the player is within 2 units of cell (3,3),
 * the player's body is made static and the aim, shoot and reload instructions play. When that
 * message ends, three static corpses spawn; when all of them are dead, a closing line plays, the
 * player is freed, and 3 s later the script enters StateWaitForBat.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using GameStateManagement;
using ZomLib.HUD;
using ZomLib.Input;
using ZomLib.Monsters;

namespace ZomLib.Level.Scripts.Tutorial
{
    public class StateLearnPistol : ScriptState
    {
        /// <summary>
        /// state starts at Intro, the default value, so Update does nothing until the first timer
        /// fires.
        /// </summary>
        protected enum StateEnum
        {
            Intro,
            WaitingToPin,
            Pinned,
            Finished
        }
        protected StateEnum state;

        /// <summary>
        /// This flag guards the kill check, because AreAllEnemiesDead returns true for the empty
        /// list that exists before the spawn.
        /// </summary>
        protected bool enemiesSpawned;
        protected List<Monster> enemies = new List<Monster>();

        public StateLearnPistol(LevelScript script) : base(script)
        {

        }

        public override void Update(GameTime gameTime)
        {
            switch (state)
            {
                case StateEnum.WaitingToPin:
                    if (IsInCenterOfRoom())
                    {
                        state = StateEnum.Pinned;
                        // The player is pinned before the message starts, so they stay put while
                        // it plays.
                        PinPlayer();
                        // The names come from InputUtil, so the text shows the player's current
                        // bindings.
                        string message = string.Format("Aim with {0}. Shoot with {1}. Reload with {2}. Take them out!",
                            InputUtil.GetFriendlyAimingName(), InputUtil.GetFriendlyButtonName(InputAction.Shoot), InputUtil.GetFriendlyButtonName(InputAction.Reload));
                        ScreenManager.Instance.HudManager.TalkingHead.PlayMessage(message, OnTakeThemOutComplete);
                    }
                    break;
                case StateEnum.Pinned:
                    if (enemiesSpawned && AreAllEnemiesDead())
                    {
                        ScreenManager.Instance.HudManager.TalkingHead.PlayMessage("Hmm, rather slow. Maybe pistols aren't your thing.", OnLearnPistolComplete);
                        // Moving to Finished makes the closing line play only once.
                        state = StateEnum.Finished;
                    }
                    break;
            }
        }

        private bool AreAllEnemiesDead()
        {
            bool areAllDead = true;
            foreach (Monster monster in enemies)
            {
                if (monster.IsAlive)
                {
                    areAllDead = false;
                    break;
                }
            }
            return areAllDead;
        }

        public override void OnEnter()
        {
            ScreenManager.Instance.HudManager.TalkingHead.PlayMessage("Now we'll see if you can hit anything.", OnCanYouHitAnythingComplete);
        }

        private void OnCanYouHitAnythingComplete(TalkingHeadPanel talkingHead)
        {
            // The hint timer starts only when the first timer fires, so the hint comes 6 s after
            // the opening line ends, and only if the player is still waiting.
            script.Scene.Timers.Create(3f, false, delay =>
            {
                state = StateEnum.WaitingToPin;
                script.Scene.Timers.Create(3f, false, extraHelp =>
                {
                    if (state == StateEnum.WaitingToPin)
                    {
                        ScreenManager.Instance.HudManager.TalkingHead.PlayMessage("Stand in the middle of the room.", null);
                    }
                });
            });
        }

        private void OnTakeThemOutComplete(TalkingHeadPanel talkingHead)
        {
            enemiesSpawned = true;

            // Corpses appear at cells (1,3), (3,2) and (5,3) around the center cell (3,3). Each
            // body is made static so it cannot move, and a smoke puff 0.5 larger than the
            // monster's radius covers its appearance.
            Monster monster1 = script.Scene.MonsterManager.SpawnBasicMonsterByName("Undead Corpse", script.Map.GetWorldPositionFromCell(1, 3));
            monster1.LoadContent(script.Content);
            monster1.Fixture.Body.IsStatic = true;
            monster1.TreasureClass = string.Empty;
            script.Scene.EffectsManager.AddSmoke(monster1.Fixture.Body.Position, Vector2.Zero, monster1.SizeRadius + 0.5f, Color.White);
            enemies.Add(monster1);

            Monster monster2 = script.Scene.MonsterManager.SpawnBasicMonsterByName("Undead Corpse", script.Map.GetWorldPositionFromCell(3, 2));
            monster2.LoadContent(script.Content);
            monster2.Fixture.Body.IsStatic = true;
            monster2.TreasureClass = string.Empty;
            script.Scene.EffectsManager.AddSmoke(monster2.Fixture.Body.Position, Vector2.Zero, monster2.SizeRadius + 0.5f, Color.White);
            enemies.Add(monster2);

            Monster monster3 = script.Scene.MonsterManager.SpawnBasicMonsterByName("Undead Corpse", script.Map.GetWorldPositionFromCell(5, 3));
            monster3.LoadContent(script.Content);
            monster3.Fixture.Body.IsStatic = true;
            monster3.TreasureClass = string.Empty;
            script.Scene.EffectsManager.AddSmoke(monster3.Fixture.Body.Position, Vector2.Zero, monster3.SizeRadius + 0.5f, Color.White);
            enemies.Add(monster3);
        }

        private void OnLearnPistolComplete(TalkingHeadPanel talkingHead)
        {
            UnpinPlayer();
            script.Scene.Timers.Create(3f, false, delay =>
            {
                script.EnterState(new StateWaitForBat(script));
            });
        }

        private bool IsInCenterOfRoom()
        {
            // The test is strict: at exactly 2 units from the center of cell (3,3) the player does
            // not count as in the center.
            Vector2 roomPosition = script.Map.GetWorldPositionFromCell(3, 3);
            if ((script.Player.Position - roomPosition).Length() < 2f)
            {
                return true;
            }
            return false;
        }

        private void PinPlayer()
        {
            // A static body is not moved by the physics world, so the player stays in place until
            // UnpinPlayer.
            script.Player.Fixture.Body.IsStatic = true;
        }

        private void UnpinPlayer()
        {
            script.Player.Fixture.Body.IsStatic = false;
        }
    }
}
