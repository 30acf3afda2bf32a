/*
 * Emits particles at a steady rate along the straight line between the emitter's previous and new
 * positions each frame, so fast movement leaves evenly spaced particles rather than a clump at the
 * new position. Time not yet spent on a particle is carried to the next Update, and each particle
 * gets the emitter's velocity over that frame.
 */
using System;
using Microsoft.Xna.Framework;

namespace Particles
{
    public class ParticleEmitter
    {
        ParticleSystem particleSystem;
        float timeBetweenParticles;
        Vector2 position;
        /// <summary>
        /// Seconds left over after the last particle of the previous Update; it carries into the
        /// next frame so the rate stays steady across frames of any length.
        /// </summary>
        float timeLeftOver;
        
        public Vector2 Position
        {
            get { return position; }
        }


        public ParticleEmitter(ParticleSystem particleSystem, float particlesPerSecond, Vector2 initialPosition)
        {
            this.particleSystem = particleSystem;
            timeBetweenParticles = 1.0f / particlesPerSecond;
            position = initialPosition;
        }

        public void Update(GameTime gameTime, Vector2 newPosition)
        {
            if (gameTime == null)
                throw new ArgumentNullException("gameTime");
            float dt = (float)(gameTime.ElapsedGameTime.TotalSeconds);

            if (dt > 0)
            {
                Vector2 emitterVelocity = (newPosition - position) / dt;

                float timeToSpend = timeLeftOver + dt;
                // Starts negative so the first particle lands one spacing after the previous
                // frame's last particle, not one spacing after this frame's start.
                float currentTime = -timeLeftOver;

                while (timeToSpend > timeBetweenParticles)
                {
                    currentTime += timeBetweenParticles;
                    timeToSpend -= timeBetweenParticles;
                    // Example: timeLeftOver 0.01, dt 0.05 and spacing 0.02 give currentTime 0.01
                    // and 0.03, so mu is 0.2 and 0.6, and about 0.02 carries over.
                    float mu = currentTime / dt;
                    Vector2 particlePosition = Vector2.Lerp(position, newPosition, mu);
                    particleSystem.AddParticles(particlePosition, emitterVelocity);
                }

                timeLeftOver = timeToSpend;
            }

            position = newPosition;
        }
    }
}
