/*
 * Gives a uniform random float between two bounds, drawn from one shared Random.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;


namespace Particles
{
    /// <summary>
    /// Helper functions for particle effects.
    /// </summary>
    public static class ParticleHelpers
    {
        /// <summary>
        /// Gets a random number between the two supplied bounds.
        /// </summary>
        public static float RandomBetween(float min, float max)
        {
            // NextDouble is in [0, 1), so the result is in [min, max); for example, with min 2,
            // max 5 and a draw of 0.5 the result is 3.5.
            return min + (float)Random.NextDouble() * (max - min);
        }


        public static readonly Random Random = new Random();
    }
}
