/*
 * Stands in for the Farseer physics engine's API, handing the work to Aether.Physics2D.
 * World wraps an Aether world. Farseer let the game change bodies inside collision callbacks;
 * Aether throws while it steps, so such changes are queued while the world is locked and run in
 * order right after Step. Fixtures that ignore each other (CollisionFilter.IgnoreCollisionWith)
 * are kept apart by the contact filter, on top of Aether's category test.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using FarseerPhysics.Collision;
using FarseerPhysics.Dynamics.Joints;
using AetherWorld = nkast.Aether.Physics2D.Dynamics.World;

namespace FarseerPhysics.Dynamics
{
    /// <summary>
    /// Ray cast report: -1 skips the fixture, 0 ends the cast, fraction clips the ray there,
    /// 1 goes on at full length.
    /// </summary>
    public delegate float RayCastCallback(Fixture fixture, Vector2 point, Vector2 normal, float fraction);

    public class World
    {
        internal readonly AetherWorld aether;
        private readonly List<Action> pending = new List<Action>();

        public World(Vector2 gravity)
        {
            aether = new AetherWorld(gravity);
            aether.ContactManager.ContactFilter = (a, b) =>
                !((Fixture)a.Tag).CollisionFilter.ignored.Contains((Fixture)b.Tag) &&
                !((Fixture)b.Tag).CollisionFilter.ignored.Contains((Fixture)a.Tag);
        }

        public void Step(float dt)
        {
            aether.Step(dt);
            // Changes made from callbacks during the step; the world is unlocked now, so changes
            // these make in turn run at once.
            for (int i = 0; i < pending.Count; i++)
                pending[i]();
            pending.Clear();
        }

        /// <summary>
        /// Runs a change now, or right after the current Step when the world is locked.
        /// </summary>
        internal void Run(Action change)
        {
            if (aether.IsLocked)
                pending.Add(change);
            else
                change();
        }

        public void QueryAABB(Func<Fixture, bool> callback, ref AABB aabb)
        {
            var box = new nkast.Aether.Physics2D.Collision.AABB(aabb.LowerBound, aabb.UpperBound);
            aether.QueryAABB(f => callback((Fixture)f.Tag), ref box);
        }

        public void RayCast(RayCastCallback callback, Vector2 point1, Vector2 point2)
        {
            aether.RayCast((f, p, n, fraction) => callback((Fixture)f.Tag, p, n, fraction), point1, point2);
        }

        /// <summary>
        /// Removing a body that is no longer in the world does nothing, as in Farseer.
        /// </summary>
        public void RemoveBody(Body body)
        {
            Run(() =>
            {
                if (body.aether.World == aether)
                    aether.Remove(body.aether);
            });
        }

        /// <summary>
        /// A joint already gone with one of its bodies is left alone.
        /// </summary>
        public void RemoveJoint(Joint joint)
        {
            Run(() =>
            {
                if (joint.aether.World == aether)
                    aether.Remove(joint.aether);
            });
        }
    }
}
