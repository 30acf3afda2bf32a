/*
 * Runs the end-game walk to the doctor: it takes movement away from the player, spawns the doctor
 * two cells beyond a target cell, and pushes the player there each frame. On arrival it switches
 * to the fight state. The doctor's death triggers a staggered chain of explosions and corpse
 * effects around his body.
 */
using System;
using Microsoft.Xna.Framework;
using ZomLib.Monsters;
using Core;

namespace ZomLib.Level.Scripts.EndGame
{
	public class StateMoveToDoctor : ScriptState
	{
		protected Vector2 desiredPosition;
		protected ZomLib.Monsters.Monster doctor;

		public StateMoveToDoctor( LevelScript script )
			: base( script )
		{
		}

		public override void Update( GameTime gameTime )
		{
			// Each frame the player gets an impulse of half their speed along the unit direction
			// to the target. Within 1 unit it hands over to StateFightDoctor.
			Vector2 desiredVelocityVector = desiredPosition - script.Player.Position;
			desiredVelocityVector.Normalize();
			script.Player.Fixture.Body.ApplyLinearImpulse( desiredVelocityVector * script.Player.Stats.Speed / 2 );

			if( (desiredPosition - script.Player.Position).Length() < 1.0f )
			{
				script.EnterState( new StateFightDoctor( script ) );
			}
		}

		public override void OnEnter()
		{
			script.Player.IsMotionInputEnabled = false;
			desiredPosition = script.Map.GetWorldPositionFromCell(31, 4 );
			SpawnDoctor();
		}

		private void SpawnDoctor()
		{
			doctor = script.Scene.MonsterManager.SpawnBasicMonsterByName("Dr. Odious", script.Map.GetWorldPositionFromCell(33, 4));
			doctor.LoadContent( script.Content );
			// The doctor drops no loot, gives no XP and faces negative X, toward the cell the
			// player walks to.
			doctor.TreasureClass = string.Empty;
			doctor.RewardXP = 0;
			doctor.AimingVector = new Vector2(-1, 0);
			doctor.OnDeath += new EventHandler(doctor_OnDeath);
		}

		void doctor_OnDeath(object sender, EventArgs e)
		{
			int maxExplosions = 10;
			Explosion explosion = new Explosion();
			explosion.Initialize();
			// Ten one-shot timers fire at 0.4, 0.8 and so on up to 4.0 s, and all share one
			// Explosion instance. Each offset axis is a fraction in [0,1) times an integer from -3
			// to 2, and the radius falls between 0.5 and 3.5.
			for (int i = 0; i < maxExplosions; i++)
			{
				script.Scene.Timers.Create(0.4f * i + 0.4f, false, delegate(Timer boom)
				{
					Vector2 offset = new Vector2((float)script.Scene.Rand.NextDouble() * script.Scene.Rand.Next(-3, 3),
					                        (float)script.Scene.Rand.NextDouble() * script.Scene.Rand.Next(-3, 3));
					explosion.CreateExplosion(null, doctor.Fixture.Body.Position + offset, (float)(script.Scene.Rand.NextDouble() * 3 + 0.5), 0, 0f, 0);
					Singleton<SceneManager>.Instance.CurrentScene.EffectsManager.AddCorpse(doctor.Fixture.Body.Position, doctor.RenderDimensions.X, doctor.SpriteSheetIndexName + "_corpse", doctor.Tint);
				});
			}
		}
	}
}
