/*
 * Pulls the player to a fixed spot and then stages an ambush there. OnEnter turns off the player's
 * motion input, fixes the target at cell (25, 3) and creates the monster list. Update pushes the
 * player toward the target each frame until within 1 unit, then calls SpawnMonsters once. That
 * method chains timers that raise stationary turrets and a Devastator Prime, then moves the script
 * on to StateResolveCrisis. Motion input is not turned back on anywhere in this state.
 */
using System;
using GameStateManagement;
using ZomLib.Input;
using ZomLib.Monsters;
using Microsoft.Xna.Framework;
using ZomLib.HUD;
using System.Collections.Generic;

namespace ZomLib.Level.Scripts.TrialEndGame
{
    /// <summary>
    /// A script state that waits for the player to get close to the center
    /// before spawning a few monsters.
    /// </summary>
    public class StateMoveToCenter : ScriptState
    {
        protected Vector2 desiredPosition;

        protected bool inPosition;

        protected List<Monster> monsters;

        public StateMoveToCenter(LevelScript script) : base(script) { }

        public override void Update(Microsoft.Xna.Framework.GameTime gameTime)
        {
            if (!inPosition)
            {
                Vector2 desiredSight = desiredPosition - script.Player.Position;
                // The direction is unit length, so each frame's impulse has magnitude Speed / 2;
                // with Speed 4 the player gets an impulse of 2 toward the target every frame until
                // arriving.
                desiredSight.Normalize();

                // apply a small amount of force to the player to get him moving close to the shield
                script.Player.Fixture.Body.ApplyLinearImpulse(desiredSight * script.Player.Stats.Speed / 2);

                if ((desiredPosition - script.Player.Position).Length() < 1)
                {
                    // Set before spawning, so the spawn happens only once and the player stops
                    // being steered from this frame on.
                    inPosition = true;

                    SpawnMonsters();
                }
            }
        }

        private void SpawnMonsters()
        {
            // put a brief pause before spawning. farseer needs those few ticks with the power being applied so that
            // the monsters dont just instantly target the player before he gets into the circle, which rips him off
            script.Scene.Timers.Create(2.0f, false, (Core.Timer delay) =>
            {
                // These offsets count from the end of the 2-second delay: nine turrets appear
                // every 0.3 seconds, from 2.3 to 4.7 seconds after arrival, covering cells (23-26,
                // 2), (23, 3) and (23-26, 4).
                script.Scene.Timers.Create(0.3f, false, (Core.Timer turret) =>
                {
                    SpawnMonster(23, 2, "Turret");
                });
                script.Scene.Timers.Create(0.6f, false, (Core.Timer turret) =>
                {
                    SpawnMonster(24, 2, "Turret");
                });
                script.Scene.Timers.Create(0.9f, false, (Core.Timer turret) =>
                {
                    SpawnMonster(25, 2, "Turret");
                });
                script.Scene.Timers.Create(1.2f, false, (Core.Timer turret) =>
                {
                    SpawnMonster(26, 2, "Turret");
                });
                script.Scene.Timers.Create(1.5f, false, (Core.Timer turret) =>
                {
                    SpawnMonster(23, 3, "Turret");
                });
                script.Scene.Timers.Create(1.8f, false, (Core.Timer turret) =>
                {
                    SpawnMonster(23, 4, "Turret");
                });
                script.Scene.Timers.Create(2.1f, false, (Core.Timer turret) =>
                {
                    SpawnMonster(24, 4, "Turret");
                });
                script.Scene.Timers.Create(2.4f, false, (Core.Timer turret) =>
                {
                    SpawnMonster(25, 4, "Turret");
                });
                script.Scene.Timers.Create(2.7f, false, (Core.Timer turret) =>
                {
                    SpawnMonster(26, 4, "Turret");
                });
                script.Scene.Timers.Create(4f, false, (Core.Timer devastator) =>
                {
                    // The Devastator Prime appears at cell (27, 3) six seconds after arrival, and
                    // the state changes three seconds later, nine seconds after arrival.
                    SpawnMonster(27, 3, "Devastator Prime");

                    script.Scene.Timers.Create(3f, false, (Core.Timer prompt) =>
                    {
                        script.EnterState(new StateResolveCrisis(script));
                    });
                });
            });
        }

        private void SpawnMonster(int x, int y, string name)
        {
            Vector2 position = script.Map.GetWorldPositionFromCell(x, y);
            Monster monster = script.Scene.MonsterManager.SpawnBasicMonsterByName(name, position);
            monster.LoadContent(script.Content);
            monster.TreasureClass = string.Empty;
            // Each monster aims along negative x, gets a static body so physics never moves it off
            // its cell, and has its loot treasure class cleared.
            monster.AimingVector = new Vector2(-1, 0);
            monster.Fixture.Body.IsStatic = true;
            monster.GunWeaponRange = 0;

            monsters.Add(monster);

            script.Scene.EffectsManager.AddSmoke(position, Vector2.Zero, monster.SizeRadius + 0.5f, Color.White);
        }

        public override void OnEnter()
        {
            script.Player.IsMotionInputEnabled = false;
            desiredPosition = script.Map.GetWorldPositionFromCell(25, 3);
            monsters = new List<Monster>();
        }
    }
}
