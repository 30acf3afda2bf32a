/*
 * Physics facade calls the game makes whose meaning comes from Farseer: a ray cast callback's
 * return value (-1 skips a fixture, a fraction clips the ray), an AABB query, and the explosion
 * with the category filter ZomLib.Explosion sets up.
 */
using System.Collections.Generic;
using FarseerPhysics.Collision;
using FarseerPhysics.Dynamics;
using FarseerPhysics.Factories;
using Microsoft.Xna.Framework;
using Xunit;
using FarseerExplosion = FarseerPhysics.Common.PhysicsLogic.Explosion;

namespace ZomTests.Physics
{
    public class FacadeTests
    {
        private readonly World world = new World(Vector2.Zero);

        private Fixture Circle(string name, Vector2 position, Category category)
        {
            Fixture fixture = FixtureFactory.CreateCircle(world, 0.5f, 1f, position);
            fixture.Body.BodyType = BodyType.Dynamic;
            fixture.CollisionFilter.CollisionCategories = category;
            fixture.UserData = name;
            return fixture;
        }

        [Fact]
        public void RayCastSkipsFilteredFixturesAndSettlesOnTheNearestOther()
        {
            // A row of circles across the ray, the nearest see-through.
            for (int x = 8; x >= 3; x--)
                Circle("wall " + x, new Vector2(x, 0), Category.Cat1);
            Circle("glass", new Vector2(2, 0), Category.Cat1);
            object hit = null;
            Vector2 hitPoint = Vector2.Zero;

            world.RayCast((fixture, point, normal, fraction) =>
            {
                if ((string)fixture.UserData == "glass")
                    return -1;
                hit = fixture.UserData;
                hitPoint = point;
                return fraction;
            }, Vector2.Zero, new Vector2(10, 0));

            Assert.Equal("wall 3", hit);
            Assert.Equal(2.5f, hitPoint.X, 3);
        }

        [Fact]
        public void QueryAABBReportsTheFixturesOverlappingTheBox()
        {
            Circle("inside", new Vector2(1, 1), Category.Cat1);
            Circle("edge", new Vector2(3.3f, 1), Category.Cat1);
            Circle("outside", new Vector2(5, 1), Category.Cat1);
            AABB box;
            box.LowerBound = Vector2.Zero;
            box.UpperBound = new Vector2(3, 3);
            var found = new List<object>();

            world.QueryAABB(fixture => { found.Add(fixture.UserData); return true; }, ref box);

            found.Sort((a, b) => string.CompareOrdinal((string)a, (string)b));
            Assert.Equal(new object[] { "edge", "inside" }, found);
        }

        [Fact]
        public void ExplosionPushesEnabledCategoriesOnlyAndReportsThem()
        {
            Fixture monster = Circle("monster", new Vector2(2, 0), Category.Cat3);
            Fixture spike = Circle("spike", new Vector2(-2, 0), Category.Cat1 | Category.Cat6);
            Fixture pickup = Circle("pickup", new Vector2(0, 2), Category.Cat4);
            var explosion = new FarseerExplosion(world);
            explosion.FilterData.EnabledOnCategories = Category.None;
            explosion.FilterData.AddEnabledCategory(Category.Cat2);
            explosion.FilterData.AddEnabledCategory(Category.Cat3);
            explosion.FilterData.AddEnabledCategory(Category.Cat1);
            explosion.FilterData.AddDisabledCategory(Category.Cat6);

            var pushed = explosion.Activate(Vector2.Zero, 5f, 10f);

            Assert.Equal(new[] { monster }, pushed.Keys);
            Assert.True(monster.Body.LinearVelocity.X > 0);
            Assert.Equal(Vector2.Zero, spike.Body.LinearVelocity);
            Assert.Equal(Vector2.Zero, pickup.Body.LinearVelocity);
        }
    }
}
