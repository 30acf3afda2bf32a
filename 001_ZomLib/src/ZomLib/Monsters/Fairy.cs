/*
 * A monster that hunts nearby monsters that are not fairies, or drifts toward the player when none
 * is found, while losing health on a fixed count of updates and shedding light blue particles.
 * Each Update first drops a dead target, then calls AcquireNewTarget. That method clears
 * lookingForPhysicsObject and runs a physics box query, and the query's callback writes any match
 * back into that field. With a target, movement is left to the Monster base Update; without one,
 * the fairy pushes itself with impulses. Die adds colored bursts and smoke after the base death
 * handling.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using FarseerPhysics.Dynamics;
using Microsoft.Xna.Framework.Content;
using Core;
using Microsoft.Xna.Framework.Audio;
using ZomLib.Weapons;
using FarseerPhysics.Common;
using FarseerPhysics.Factories;
using Tweaker;
using FarseerPhysics.Collision.Shapes;
using ZomLib;
using FarseerPhysics.Collision;

namespace ZomLib.Monsters
{
    public class Fairy : Monster
    {
        protected Timer fairyDustTimer;
        /// <summary>
        /// Counts updates since the last drain; it runs from 0 up to HEALTH_DRAIN_RATE and is reset
        /// to 0 when damage is applied.
        /// </summary>
        private int healthCounter = 0; //fairies lose health every HEALTH_DRAIN_RATE updates, because spirits drain energy
        int HEALTH_DRAIN_RATE = 14;
        //resuable delegate because they're expensive to reallocate
        protected Func<Fixture, bool> acquireNewTargetCallback;

        //needed as member of the class so the AcquireNewTargetCallback method can access it
        protected PhysicsObject lookingForPhysicsObject;

        public Fairy(Fixture fixture, Hitbox hitbox) : base(fixture, hitbox)
        {
            // The body has to be dynamic for the impulses applied in Update to move it.
            fixture.Body.BodyType = BodyType.Dynamic;
            fixture.Body.FixedRotation = true;//dont let collisions make me spin!

            ChangeState(State.Sleeping); //start sleeping, awaken later
            acquireNewTargetCallback = AcquireNewTargetCallback; 
        }
        public override void LoadContent(ContentManager content)
        {
            // Render size is a square as wide as the fairy's diameter; it is set before
            // base.LoadContent runs, and Die reuses its X as the smoke size.
            renderDimensions = new Vector2(SizeRadius * 2);
            base.LoadContent(content);
            // Both the body fixture and the hitbox fixture are put in Category.Cat2 so they share
            // one collision category.
            fixture.CollisionFilter.CollisionCategories = FarseerPhysics.Dynamics.Category.Cat2;
            hitboxFixture.Fixture.CollisionFilter.CollisionCategories = FarseerPhysics.Dynamics.Category.Cat2;
            Awaken();//start moving around
        }

        #region Update/Logic
        public override void Update(GameTime gameTime)
        {
            //unacquire target because it's dead
            if (Target != null && !((Monster)Target).IsAlive)
            {
                Target = null;
            }

            //if we don't have a target, get one
            if (Target == null)
            {
                // Runs a box query on every update in which no target is held, so a fairy with
                // nothing nearby queries every update.
                Target = AcquireNewTarget();
            }


            //if we've got a target, pursue it as usual
            if (Target != null)
            {
                base.Update(gameTime);
            }
            else //wander around aimlessly
            {
                // Direction toward the player, measured from the body position; the player is read
                // from the current scene on every update.
                Vector2 directionVector = SceneManager.Instance.CurrentScene.Player.Position - fixture.Body.Position;
                // Comparing the squared length against 3 * 3 avoids a square root; within 3 units
                // of the player no impulse is applied and the fairy only coasts.
                if (directionVector.LengthSquared() > 3 * 3)
                {
                    directionVector.Normalize();
                    AimingVector = directionVector;
                    // Scaling the impulse by body mass makes the velocity change per update equal
                    // MovementSpeed whatever the mass, since an impulse changes velocity by
                    // impulse divided by mass; with MovementSpeed 2 and mass 0.5 the impulse is 1
                    // and the velocity grows by 2.
                    directionVector = AimingVector * MovementSpeed * Fixture.Body.Mass;
                    fixture.Body.ApplyLinearImpulse(ref directionVector);
                }
            }

            // With HEALTH_DRAIN_RATE 14 the counter reaches 14 on the fourteenth update, one point
            // of melee damage is applied and the count restarts, so health falls by one per
            // fourteen updates whether or not a target is held.
            healthCounter++;
            if (healthCounter >= HEALTH_DRAIN_RATE)
            {
                // A null source and a zero vector are passed because the drain has no attacker and
                // no hit direction.
                ApplyDamage(1, DamageType.Melee, null, Vector2.Zero);
                healthCounter = 0;
            }

            // The timer field works as a gate: while a timer is pending the field is non-null and
            // no particles are added, and the timer's callback clears it after .2, so at most one
            // burst is emitted per interval.
            if (fairyDustTimer == null)
            {
                SceneManager.Instance.CurrentScene.EffectsManager.AddChampionParticles(fixture.Body.Position, fixture.Body.LinearVelocity, Color.LightSkyBlue, 1f);
                fairyDustTimer = SceneManager.Instance.CurrentScene.Timers.Create(.2f, false, moreSmoke => { fairyDustTimer = null; });
            }
        }
        #endregion
        #region Death/Loot

        public override void Die(IWeaponUser source)
        {
            // Base death handling runs first; the effects below read the body position and
            // velocity afterwards.
            base.Die(source);

            // Four bursts at the death point, one per color, all carrying the body's current
            // velocity.
            SceneManager.Instance.CurrentScene.EffectsManager.AddChampionParticles(fixture.Body.Position, fixture.Body.LinearVelocity, Color.Purple, 1f);
            SceneManager.Instance.CurrentScene.EffectsManager.AddChampionParticles(fixture.Body.Position, fixture.Body.LinearVelocity, Color.Yellow, 1f);
            SceneManager.Instance.CurrentScene.EffectsManager.AddChampionParticles(fixture.Body.Position, fixture.Body.LinearVelocity, Color.LightGreen, 1f);
            SceneManager.Instance.CurrentScene.EffectsManager.AddChampionParticles(fixture.Body.Position, fixture.Body.LinearVelocity, Color.LightSkyBlue, 1f);

            //smoke effect
            SceneManager.Instance.CurrentScene.EffectsManager.AddSmoke(fixture.Body.Position, Vector2.Zero, this.renderDimensions.X, Color.White);
        }
        #endregion
        #region Acquire target

        /// <summary>
        /// manually acquires new targets by checking via an AABB
        /// </summary>
        /// <returns></returns>
        protected override PhysicsObject AcquireNewTarget()
        {
            //clear previous results
            lookingForPhysicsObject = null;

            // Half extents of 7 give a 14 by 14 box centered on the fairy; for a fairy at (10, 5)
            // the box runs from (3, -2) to (17, 12).
            float halfWidth = 7f;
            float halfHeight = 7f;

            Vector2 center = fixture.Body.Position;

            Vector2 extents = new Vector2(halfWidth, halfHeight);
            AABB aabb;
            aabb.LowerBound = center - extents;
            aabb.UpperBound = center + extents;

            // QueryAABB calls the cached callback for each fixture whose bounds overlap the box,
            // and the result comes back through lookingForPhysicsObject rather than a return
            // value.
            SceneManager.Instance.CurrentScene.World.QueryAABB(acquireNewTargetCallback, ref aabb);
            // Null when no fixture matched, because the field was cleared before the query.
            return lookingForPhysicsObject;
        }

        protected bool AcquireNewTargetCallback(Fixture result)
        {
            // Fairies, this one included, are skipped, so fairies never target each other or
            // themselves; fixtures whose UserData is not a Monster are ignored.
            if (result.UserData != null && result.UserData is Monster && !(result.UserData is Fairy)) //target any monster that isn't another fairy
            {
                // Each match overwrites the previous one, so the chosen target is the last
                // matching monster the query reports, not the nearest.
                lookingForPhysicsObject = (PhysicsObject)result.UserData;
            }
            // Returning true keeps the query going over all overlapping fixtures.
            return true;
        }

        #endregion
    }
}
