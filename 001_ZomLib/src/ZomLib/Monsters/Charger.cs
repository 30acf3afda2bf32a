/*
 * Implements a monster that closes in on its target and, once within reach, charges by pushing its
 * physics body along its aim while leaving a smoke trail. Its reach is derived from charge speed,
 * body mass and the melee weapon's damage time, so ChargeSpeed must be set and Weapon must be a
 * MeleeWeapon.
 */
using Core;
using FarseerPhysics;
using FarseerPhysics.Collision.Shapes;
using FarseerPhysics.Common;
using FarseerPhysics.Dynamics;
using FarseerPhysics.Dynamics.Contacts;
using FarseerPhysics.Dynamics.Joints;
using FarseerPhysics.Factories;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using ZomDataTypes;
using ZomLib.Level;
using ZomLib.Weapons;

namespace ZomLib.Monsters
{
	public class Charger : Monster
	{
		#region Properties

		public float ChargeSpeed
		{
			get;
			set;
		}

		#endregion

		#region Fields

		protected Timer trailTimer;

		#endregion

		public Charger(Fixture fixture, Hitbox hitbox)
			: base(fixture, hitbox)
		{
			this.fixture.Body.BodyType = BodyType.Dynamic;
			this.fixture.Body.FixedRotation = true;

			ChangeState(State.Sleeping);
		}

		public override void LoadContent(ContentManager content)
		{
			renderDimensions = new Vector2(SizeRadius * 2);

			base.LoadContent(content);
		}

		protected override float GetRange()
		{
			// For example, ChargeSpeed 10, mass 2 and DamageTime 0.5 give 10 × 2 × 0.5 × 0.45 =
			// 4.5.
			return ((ChargeSpeed * this.Fixture.Body.Mass) * ((MeleeWeapon)Weapon).DamageTime) * 0.45f;
		}

		protected override void Update_Firing()
		{
			// Scaling the impulse by mass means each update adds ChargeSpeed to the velocity,
			// whatever the body's mass.
			Vector2 impulse = (AimingVector * ChargeSpeed) * Fixture.Body.Mass;
			fixture.Body.ApplyLinearImpulse(ref impulse);

			// Emits at most one smoke puff every 0.2 seconds; the timer callback clears the field
			// so the next puff can be made.
			if (trailTimer == null)
			{
				SceneManager.Instance.CurrentScene.EffectsManager.AddSmoke(fixture.Body.Position, Vector2.Zero);
				trailTimer = SceneManager.Instance.CurrentScene.Timers.Create(0.2f, false, moreSmoke => { trailTimer = null; });
			}

			base.Update_Firing();
		}

		protected override void Update_Following()
		{
			UpdateAimingVector(RotationSpeed);
			MoveTowardsTarget();

			bool hitTarget = CheckRange();
			if (hitTarget && Weapon.WeaponState == WeaponState.Ready)
			{
				Attack();
			}
		}
	}
}
