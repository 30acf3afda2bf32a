/*
 * The physics facade driven through the game's own classes: a projectile that kills a monster
 * inside its collision callback, a piercing projectile's damage cooldown, a melee DamageCircle's
 * cooldown and its line-of-sight ray. The scene is a bare Scene holding the test's world, which is
 * all Projectile and DamageCircle reach through SceneManager.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using FarseerPhysics.Collision;
using FarseerPhysics.Dynamics;
using FarseerPhysics.Factories;
using Microsoft.Xna.Framework;
using Xunit;
using ZomLib;
using ZomLib.Weapons;

namespace ZomTests.Physics
{
    public class GamePhysicsTests
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so each test gets an empty world.
        /// </summary>
        private readonly World world = new World(Vector2.Zero);

        private class WorldScene : Scene
        {
            public WorldScene(World world)
            {
                // The protected world field of Scene is pointed at the test's world.
                this.world = world;
            }
        }

        /// <summary>A monster, player or wall that counts the damage calls it gets.</summary>
        private class Target : PhysicsObject
        {
            public int Hits;
            public Action Hit;

            public Target(Fixture fixture, Category category)
                : base(fixture)
            {
                // The tests use Cat1 for a wall, Cat2 for the player, Cat3 for a monster and Cat4
                // for loot.
                fixture.CollisionFilter.CollisionCategories = category;
            }

            /// <summary>
            /// The damage values are ignored; only the number of calls is counted, and the optional
            /// Hit callback is run.
            /// </summary>
            public override void TakeDamage(int damage, DamageType damageType, IWeaponUser weaponOwner, Vector2 direction, Vector2 hitPoint)
            {
                Hits++;
                if (Hit != null)
                    Hit();
            }
        }

        public GamePhysicsTests()
        {
            // Reflection puts the bare scene into SceneManager's private current scene, where
            // Projectile and DamageCircle look up the world.
            typeof(SceneManager).GetField("currentScene", BindingFlags.NonPublic | BindingFlags.Instance)
                .SetValue(SceneManager.Instance, new WorldScene(world));
        }

        private Target Body(Category category, Vector2 position)
        {
            // A circle of radius 0.5 and density 1; it is made dynamic so it takes part in
            // contacts.
            var target = new Target(FixtureFactory.CreateCircle(world, 0.5f, 1f, position), category);
            target.Fixture.Body.BodyType = BodyType.Dynamic;
            return target;
        }

        private void Run(float seconds)
        {
            // Fixed steps of 1/60 s, so one second is about 60 steps.
            for (float t = 0; t < seconds; t += 1 / 60f)
                world.Step(1 / 60f);
        }

        private List<object> ObjectsAround(Vector2 position, float halfSize)
        {
            AABB box;
            box.LowerBound = position - new Vector2(halfSize);
            box.UpperBound = position + new Vector2(halfSize);
            var found = new List<object>();
            // Collects the UserData of each fixture whose box overlaps the query; returning true
            // lets the query visit all of them.
            world.QueryAABB(fixture => { found.Add(fixture.UserData); return true; }, ref box);
            return found;
        }

        [Fact]
        public void ProjectileKillingAMonsterRemovesItAndDropsLootFromInsideTheStep()
        {
            var projectile = new Projectile { Damage = 10 };
            var monster = Body(Category.Cat3, new Vector2(3, 0));
            var loot = Body(Category.Cat4, Vector2.Zero);
            // The loot starts disabled, like a pickup waiting to be placed.
            loot.Fixture.Body.Enabled = false;
            // What Scene.RemoveMonster and the pickup respawn do when a hit kills a monster.
            monster.Hit = () =>
            {
                world.RemoveBody(monster.Fixture.Body);
                loot.Fixture.Body.Enabled = true;
                loot.Fixture.Body.Position = new Vector2(3, 5);
            };

            projectile.Fixture.Body.Enabled = true;
            // An impulse of velocity times mass gives the projectile a speed of 10 units per
            // second along +X.
            projectile.Fixture.Body.ApplyLinearImpulse(new Vector2(10, 0) * projectile.Fixture.Body.Mass);
            Run(1f);

            Assert.Equal(1, monster.Hits);
            // A removed body no longer shows up in a query around its old spot.
            Assert.DoesNotContain(monster, ObjectsAround(new Vector2(3, 0), 10));
            Assert.Contains(loot, ObjectsAround(new Vector2(3, 5), 0.1f));
        }

        [Fact]
        public void PiercingProjectileHitsAMonsterItOverlapsAgainOnlyAfterItsCooldown()
        {
            var projectile = new Projectile { Damage = 10, Piercing = true };
            var monster = Body(Category.Cat3, Vector2.Zero);
            projectile.Fixture.Body.Enabled = true;

            // The monster overlaps the projectile for the whole 0.25 s, yet only one hit lands
            // inside the cooldown.
            Run(0.25f);
            Assert.Equal(1, monster.Hits);

            // The update tells the projectile that 0.35 s have passed, which advances its
            // cooldown; the next 0.1 s of overlap then lands a second hit.
            projectile.Update(new GameTime(TimeSpan.Zero, TimeSpan.FromSeconds(0.35)));
            Run(0.1f);
            Assert.Equal(2, monster.Hits);
        }

        [Fact]
        public void DamageCircleHitsAPlayerOncePerActivation()
        {
            var circle = new DamageCircle(world, 1f, null) { Damage = 5 };
            // At 0.5 units, the player lies inside the circle's radius of 1.
            var player = Body(Category.Cat2, new Vector2(0.5f, 0));

            circle.Activate();
            Run(0.25f);
            Assert.Equal(1, player.Hits);

            // Deactivating and then activating again starts a new activation, which allows a
            // second hit.
            circle.Deactivate();
            circle.Activate();
            Run(0.1f);
            Assert.Equal(2, player.Hits);
        }

        [Fact]
        public void DamageCircleSparesAPlayerBehindAWall()
        {
            var circle = new DamageCircle(world, 2f, null) { Damage = 5 };
            var player = Body(Category.Cat2, new Vector2(1.8f, 0));
            // A 0.2 by 4 wall at x=1 lies between the circle's centre and the player at x=1.8, who
            // is inside the radius of 2. The line-of-sight ray meets the wall, so no damage lands.
            new Target(FixtureFactory.CreateRectangle(world, 0.2f, 4f, 1f, new Vector2(1, 0)), Category.Cat1);

            circle.Activate();
            Run(0.25f);

            Assert.Equal(0, player.Hits);
        }
    }
}
