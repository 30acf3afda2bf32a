/*
 * A monster that carries a separate physics shield and turns to face its target. The constructor
 * makes its body dynamic, free to rotate and fully bouncy. LoadContent then builds the shield body
 * at the muzzle, attaches it to the monster's fixture and turns the body toward the up-stairs cell
 * if the map has one. While following, it turns toward the target and moves only when roughly
 * facing it, then attacks when the target is in range and within the aim tolerance. LoadContent
 * must run before GetMass or Die, because both use the shield it creates.
 */
using System;
using FarseerPhysics.Factories;
using FarseerPhysics.Dynamics;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Tweaker;
using ZomLib.Level;
using ZomLib.Level.Props;
using Core;

namespace ZomLib.Monsters
{
    public class ShieldMonster : Monster
    {
        public ShieldMonster(Fixture fixture, Hitbox hitbox)
            : base(fixture, hitbox)
        {
			fixture.Body.BodyType = BodyType.Dynamic;
			fixture.Body.FixedRotation = false;
            fixture.Friction = 0.0f;
            fixture.Restitution = 1.0f;
            
            this.RotateWithAim = true;

            ChangeState(State.Sleeping);


            this.CanFlip = false;

            

        }

    	protected override float GetMass()
    	{
            // Mass includes the attached shield body, so code that uses GetMass sees the combined
            // weight.
            return this.fixture.Body.Mass + this.shield.Fixture.Body.Mass;
    	}

        public override void LoadContent(ContentManager content)
        {
            this.renderDimensions = new Vector2(SizeRadius * 2.0f);

            base.LoadContent(content);


            // The shield is a thin slab, a quarter of the monster's width and one and a half times
            // its height. For example, radius 1 gives 0.5 by 3, with density 100.
            Vector2 shieldSize = new Vector2(0.5f * SizeRadius, 3.0f * SizeRadius);
            Fixture shieldFixture = FixtureFactory.CreateRectangle(Singleton<SceneManager>.Instance.CurrentScene.World, shieldSize.X, shieldSize.Y, 100.0f, GetWorldMuzzlePosition());

            this.shield = new Shield(shieldFixture, shieldSize);
            shield.LoadContent(content);
            // The same offset, one radius past the muzzle, is used for the world position and the
            // local attach point, so the shield starts where it is pinned.
            shield.Fixture.Body.Position = GetWorldMuzzlePosition() + new Vector2(SizeRadius, 0);
            shield.AttachToFixture(Singleton<SceneManager>.Instance.CurrentScene.World,
									this.Fixture,
									GetLocalMuzzlePosition() + new Vector2(SizeRadius, 0));


            Cell cell = Singleton<SceneManager>.Instance.CurrentScene.Map.GetCellWithStairs(ZomLib.Level.Props.Stair.StairType.Up);

			// With no up-stairs cell, the aim and rotation stay as they were.
			if (cell != null)
			{
				Vector2 deltaVec = cell.Center - this.fixture.Body.Position;
				deltaVec.Normalize();
				this.AimingVector = deltaVec;
				this.desiredRotation = (float)Math.Atan2(deltaVec.Y, deltaVec.X);
				// The body rotation is snapped to the desired rotation, so the aim check in
				// Update_Following starts out satisfied.
				this.fixture.Body.Rotation = this.desiredRotation;
			}
        }

        public override void Die(ZomLib.Weapons.IWeaponUser source)
        {
            base.Die(source);

            this.shield.Deactivate();
        }

        public override void Update(GameTime gameTime)
        {          
            base.Update(gameTime);
        }

        protected override void Update_Following()
        {
            this.UpdateMotion();

            bool targetInRange = this.CheckRange();
            // The difference between the angles is wrapped before it is compared. The tolerance is
            // 15 degrees, about 0.26 radians.
            bool isAimingAtTarget = Math.Abs(MathHelper.WrapAngle(this.desiredRotation - this.fixture.Body.Rotation)) < AIMING_AT_PLAYER_TOLERANCE;
            if (targetInRange)
            {
                if (isAimingAtTarget)
				{
					Attack();
				}
            }
            
        }

        private void UpdateMotion()
        {
            // More than 45 degrees off target: it turns 10% faster and stands still. Within 45
            // degrees: it turns at normal speed and also moves.
            if (Math.Abs(this.RotationToTarget()) > MathHelper.PiOver4)
            {
                this.UpdateAimingVector(RotationSpeed*1.1f);
            }
            else
            {

                this.UpdateAimingVector(RotationSpeed);
                this.MoveTowardsTarget();
            }
        }

    	protected override void Update_Reloading()
    	{
    		base.Update_Reloading();
            // Turning and moving continue while reloading, so the shield keeps facing the target
            // between attacks.
            this.UpdateMotion();

    	}

        protected override void AfterCooldown()
        {
            // It attacks as soon as the cooldown ends, without the range and aim checks used in
            // Update_Following.
            this.Attack();            
        }

        [TweakFloat(0, 1.5f)] protected static float AIMING_AT_PLAYER_TOLERANCE = MathHelper.ToRadians(15);
        protected Shield shield;
    }
}
