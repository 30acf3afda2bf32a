/*
 * Stands in for the Farseer physics engine's API, handing the work to Aether.Physics2D.
 * Body wraps an Aether body. The setters Aether refuses while the world steps (Position,
 * Rotation, Mass, BodyType, IsStatic, Enabled) go through World.Run, so a change made inside a
 * collision callback takes effect right after the step.
 */
using Microsoft.Xna.Framework;
using AetherBody = nkast.Aether.Physics2D.Dynamics.Body;
using AetherBodyType = nkast.Aether.Physics2D.Dynamics.BodyType;

namespace FarseerPhysics.Dynamics
{
    public enum BodyType
    {
        Static,
        Kinematic,
        Dynamic,
    }

    public class Body
    {
        internal readonly AetherBody aether;
        internal readonly World world;

        internal Body(World world, Vector2 position)
        {
            this.world = world;
            aether = new AetherBody();
            aether.Tag = this;
            aether.Position = position;
        }

        public Vector2 Position
        {
            get { return aether.Position; }
            set { world.Run(() => aether.Position = value); }
        }

        public float Rotation
        {
            get { return aether.Rotation; }
            set { world.Run(() => aether.Rotation = value); }
        }

        public float Mass
        {
            get { return aether.Mass; }
            set { world.Run(() => aether.Mass = value); }
        }

        /// <summary>
        /// Set-only here, unlike Farseer's Body, where BodyType, IsStatic, Enabled, FixedRotation
        /// and the damping properties can also be read.
        /// </summary>
        public BodyType BodyType
        {
            set { world.Run(() => aether.BodyType = (AetherBodyType)value); }
        }

        public bool IsStatic
        {
            set { BodyType = value ? BodyType.Static : BodyType.Dynamic; }
        }

        public bool Enabled
        {
            set { world.Run(() => aether.Enabled = value); }
        }

        public bool FixedRotation
        {
            set { aether.FixedRotation = value; }
        }

        public float LinearDamping
        {
            set { aether.LinearDamping = value; }
        }

        public float AngularDamping
        {
            set { aether.AngularDamping = value; }
        }

        public Vector2 LinearVelocity
        {
            get { return aether.LinearVelocity; }
        }

        public Vector2 LocalCenter
        {
            get { return aether.LocalCenter; }
        }

        public Vector2 WorldCenter
        {
            get { return aether.WorldCenter; }
        }

        public void ApplyLinearImpulse(Vector2 impulse)
        {
            aether.ApplyLinearImpulse(impulse);
        }

        public void ApplyLinearImpulse(ref Vector2 impulse)
        {
            aether.ApplyLinearImpulse(ref impulse);
        }

        public void ApplyLinearImpulse(ref Vector2 impulse, ref Vector2 point)
        {
            aether.ApplyLinearImpulse(ref impulse, ref point);
        }

        public void ApplyAngularImpulse(float impulse)
        {
            aether.ApplyAngularImpulse(impulse);
        }

        public void ResetDynamics()
        {
            aether.ResetDynamics();
        }
    }
}
