/*
 * A sensor circle that applies damage and a push to objects that touch it while enabled. It starts
 * disabled: Activate turns it on, and Deactivate turns it off and restores ignored collisions.
 * Besides static geometry, the owner decides which category it hits. On each contact it casts a
 * line-of-sight ray from the target to the circle and hits only when no solid object is in
 * between. Each non-static target it hits is then ignored, with a cooldown value stored, until
 * Deactivate restores it.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using FarseerPhysics.Dynamics;
using FarseerPhysics.Factories;
using FarseerPhysics.Dynamics.Contacts;
using FarseerPhysics.Dynamics.Joints;
using System.Xml.Serialization;
using ZomLib.Monsters;
using ZomLib.Weapons;
namespace ZomLib
{
    public class DamageCircle : IPhysical
    {
        public int Damage { get; set; }
        public DamageType DamageType { get; set; }
        public float Force { get; set; }

        /// <summary>
        /// The weld pinning the circle to another body. Only one is kept, and AttachToFixture
        /// replaces it.
        /// </summary>
        protected WeldJoint joint;
        protected IWeaponUser owner;
        public IWeaponUser Owner
        {
            get
            {
                return owner;
            }
            set
            {
                // Changing the owner recomputes which categories the circle collides with.
                owner = value;
                UpdateCollisionCategories();
            }
        }

        protected float radius;

        [XmlIgnore]
        public Fixture Fixture { get; set; }

        protected List<DisabledOnData> disabledOnFixtures;
        protected static float REPEAT_DAMAGE_COOLDOWN = 0.3f;

        public DamageCircle(World world, float radius, IWeaponUser owner)
        {
            this.disabledOnFixtures = new List<DisabledOnData>();
            // Density is 1. As a sensor it reports overlaps without pushing bodies, and its body
            // stays disabled until Activate.
            Fixture = FixtureFactory.CreateCircle(world, radius, 1f);
            Fixture.IsSensor = true;
            Fixture.Body.BodyType = BodyType.Dynamic;
            Fixture.Body.Enabled = false;
            // The circle's own category is Cat6, the same category that circles owned by a player
            // or fairy add to their mask.
            Fixture.CollisionFilter.CollisionCategories = Category.Cat6;
            
            this.radius = radius;

            Fixture.OnCollision += OnCollision;

            // Set through the property only after the fixture exists, because the setter changes
            // the fixture's filter.
            this.Owner = owner;

            // The delegate is built once and reused for every contact's ray cast.
            losRayCastCallback = new RayCastCallback(LineOfSightRaycastCallback);
        }

        protected void UpdateCollisionCategories()
        {
            // Starting from an empty mask means switching owners never leaves the old owner's
            // category behind. Cat1 is always included.
            Fixture.CollisionFilter.CollidesWith = Category.None;
            Fixture.CollisionFilter.AddCollidesWithCategory(Category.Cat1);

            // Example: a Player or Fairy owner adds Cat6; any other owner adds Cat2.
            if (owner is Player || owner is Monsters.Fairy)
                Fixture.CollisionFilter.AddCollidesWithCategory(Category.Cat6);
            else
                Fixture.CollisionFilter.AddCollidesWithCategory(Category.Cat2);
        }

        public void AttachToFixture(World world, Fixture fixtureB, Vector2 localAnchorB)
        {
            // Removes any earlier weld first, so the circle is held by at most one joint.
            if (joint != null)
                world.RemoveJoint(joint);

            // Welds the circle's center to localAnchorB on the other body.
            joint = JointFactory.CreateWeldJoint(world, Fixture.Body, fixtureB.Body, Fixture.Body.LocalCenter, localAnchorB);
        }

        public void OnRayCollision(RayCollisionData data, IWeaponUser weaponOwner)
        {
        }

        public bool OnPlayerCollision(Player player)
        {
            return false;
        }

        /// <summary>
        /// Runs on each contact and always returns false, so Farseer never resolves the contact
        /// physically. Damage and impulse are applied here by hand instead.
        /// </summary>
        public bool OnCollision(Fixture fixtureA, Fixture fixtureB, Contact contact)
        {
            if (fixtureB.UserData != null)
            {
                // Both flags are reset before each cast, because the callback only ever sets them.
                seeSomething = false;
                visibleFixture = null;
                // The ray runs from the target's body to the circle's body. The callback skips
                // sensors, non-solid objects, monsters and the owner, so only a solid object in
                // between blocks the hit.
                SceneManager.Instance.CurrentScene.World.RayCast(losRayCastCallback, fixtureB.Body.Position, fixtureA.Body.Position);

                if (!seeSomething || visibleFixture == null)
                {
                    // Static fixtures are never put on the ignore list below, so they can be hit
                    // again on every contact.
                    bool isStatic = fixtureB.CollisionFilter.IsInCollisionCategory(Category.Cat1); //static

                    //deal damage
                    PhysicsObject obj = (PhysicsObject)fixtureB.UserData;

                    // Example: circle at (0, 0) and target at (3, 4) give a direction of (0.6,
                    // 0.8) and an impulse of (0.6, 0.8) times Force.
                    Vector2 direction = (fixtureB.Body.Position - fixtureA.Body.Position);
                    direction.Normalize();
                    // The hit point passed on is the target body's position, not the contact
                    // point.
                    obj.TakeDamage(this.Damage, this.DamageType, Owner, direction, fixtureB.Body.Position);

                    obj.Fixture.Body.ApplyLinearImpulse(direction * Force);


                    //Disable collision until we "tickle" the circle again a little bit. Mimics a cooldown on damage so we don't 
                    //destroy the player in two ticks
                    if (!isStatic)
                    {
                        disabledOnFixtures.Add(new DisabledOnData(){ Cooldown = REPEAT_DAMAGE_COOLDOWN, Fixture = obj.Fixture });
                        // Stops further OnCollision calls for this pair until Deactivate calls
                        // RestoreCollisionWith.
                        this.Fixture.CollisionFilter.IgnoreCollisionWith(obj.Fixture);
                    }
                }
            }
            return false;
        }

        protected Fixture visibleFixture;
        protected RayCastCallback losRayCastCallback;
        protected bool seeSomething;
        /// <summary>
        /// Returning 1 ignores this fixture and lets the ray continue. Returning fraction clips the
        /// ray at this hit, so the cast settles on the nearest blocking fixture.
        /// </summary>
        protected float LineOfSightRaycastCallback(Fixture hitFixture, Vector2 hitPoint, Vector2 hitNormal, float fraction)
        {
            if (hitFixture == null || hitFixture.UserData == null || hitFixture.IsSensor || !((PhysicsObject)hitFixture.UserData).SolidToRayProjectiles || hitFixture.UserData is Monster || hitFixture.UserData == this.owner)
                return 1;

            seeSomething = true;
            visibleFixture = hitFixture;
            return fraction;
        }

        public void Activate()
        {
            Fixture.Body.Enabled = true;
            // Clears leftover velocity so the circle starts from rest each time it is enabled.
            Fixture.Body.ResetDynamics();
        }

        public void Deactivate()
        {
            Fixture.Body.Enabled = false;

            //re-enable collisions
            foreach (DisabledOnData data in disabledOnFixtures)
                Fixture.CollisionFilter.RestoreCollisionWith(data.Fixture);

            // Clearing the list after restoring means a later Deactivate won't restore the same
            // fixtures again, and the next activation starts with nothing ignored.
            disabledOnFixtures.Clear();
        }
    }
}
