/*
 * Stands in for the Farseer physics engine's API, handing the work to Aether.Physics2D.
 * Each fixture factory call makes a new static body at the position holding the one fixture it
 * returns. The body is built apart from the world and added through World.Run, so this works
 * inside collision callbacks too; its fixture's settings apply at once.
 */
using Microsoft.Xna.Framework;
using FarseerPhysics.Dynamics;
using FarseerPhysics.Dynamics.Joints;
using AetherFixture = nkast.Aether.Physics2D.Dynamics.Fixture;
using AetherWeldJoint = nkast.Aether.Physics2D.Dynamics.Joints.WeldJoint;

namespace FarseerPhysics.Factories
{
    public static class FixtureFactory
    {
        public static Fixture CreateCircle(World world, float radius, float density)
        {
            return CreateCircle(world, radius, density, Vector2.Zero);
        }

        public static Fixture CreateCircle(World world, float radius, float density, Vector2 position)
        {
            var body = new Body(world, position);
            return Add(body, body.aether.CreateCircle(radius, density));
        }

        public static Fixture CreateRectangle(World world, float width, float height, float density)
        {
            return CreateRectangle(world, width, height, density, Vector2.Zero);
        }

        public static Fixture CreateRectangle(World world, float width, float height, float density, Vector2 position)
        {
            var body = new Body(world, position);
            return Add(body, body.aether.CreateRectangle(width, height, density, Vector2.Zero));
        }

        private static Fixture Add(Body body, AetherFixture fixture)
        {
            // The wrapper comes first: adding the body looks for contacts, which read its Tag.
            var wrapper = new Fixture(body, fixture);
            body.world.Run(() => body.world.aether.Add(body.aether));
            return wrapper;
        }
    }

    public static class JointFactory
    {
        public static WeldJoint CreateWeldJoint(World world, Body bodyA, Body bodyB, Vector2 localAnchorA, Vector2 localAnchorB)
        {
            var joint = new AetherWeldJoint(bodyA.aether, bodyB.aether, localAnchorA, localAnchorB, false);
            world.Run(() => world.aether.Add(joint));
            return new WeldJoint(joint);
        }
    }
}
