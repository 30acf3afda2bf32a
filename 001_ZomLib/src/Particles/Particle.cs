/*
 * Holds one particle's motion, spin, tint and lifetime. Initialize resets every field and marks
 * the particle active, then Update is called once per frame with the elapsed seconds until it
 * clears active. Callers read Position, Rotation, Scale, tint and SpriteRect to draw it, and check
 * active to know when it can be reused.
 */
using Microsoft.Xna.Framework;

namespace Particles
{
    /// <summary>
    /// A single particle that moves by its velocity and acceleration until its lifetime runs out.
    /// </summary>
    public class Particle
    {
        public Vector2 Position;
        public Vector2 Velocity;
        public Vector2 Acceleration;
        public Rectangle SpriteRect;

        private float lifetime;
        private float timeSinceStart;
        private float scale;
        public Color tint;
        private float rotation;
        private float rotationSpeed;
        protected bool fadeInFadeOut;
        public bool active;

        public float Lifetime
        {
            get { return lifetime; }
            set { lifetime = value; }
        }

        public float TimeSinceStart
        {
            get { return timeSinceStart; }
            set { timeSinceStart = value; }
        }

        public float Scale
        {
            get { return scale; }
            set { scale = value; }
        }

        public float Rotation
        {
            get { return rotation; }
            set { rotation = value; }
        }

        public float RotationSpeed
        {
            get { return rotationSpeed; }
            set { rotationSpeed = value; }
        }

        public bool FadeInFadeOut
        {
            get { return fadeInFadeOut; }
            set { fadeInFadeOut = value; }
        }

        /// <summary>
        /// Resets the particle and makes it active.
        /// </summary>
        public void Initialize(Vector2 position, Vector2 velocity, Vector2 acceleration, float lifetime, float scale,
            float rotationSpeed, float rotation, Color tint, bool fadeInFadeOut, Rectangle spriteRect)
        {
            Position = position;
            Velocity = velocity;
            Acceleration = acceleration;
            Lifetime = lifetime;
            Scale = scale;
            RotationSpeed = rotationSpeed;
            this.tint = tint;
            this.fadeInFadeOut = fadeInFadeOut;
            SpriteRect = spriteRect;
            // Zeroing the elapsed time is what gives a reused particle its full lifetime again.
            TimeSinceStart = 0;
            active = true;
            Rotation = rotation;
        }

        public void Update(float dt)
        {
            // Velocity is advanced before position, so this frame's acceleration already moves it:
            // from rest with acceleration (0, 10) and dt 0.1, velocity becomes (0, 1) and position
            // moves by (0, 0.1).
            Velocity += Acceleration * dt;
            Position += Velocity * dt;
            Rotation += RotationSpeed * dt;
            TimeSinceStart += dt;

            // deactivate once the lifetime has passed
            if (TimeSinceStart >= Lifetime)
            {
                // A lifetime of zero or less deactivates the particle on its first Update, after
                // it has already moved once.
                active = false;
            }
        }
    }
}
