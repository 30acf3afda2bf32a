/*
 * Owns a set of interpolators and advances them by the game time each Update. Interpolators
 * created from inside a step or done action start on the next Update; finished or stopped ones
 * are dropped after the pass.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace Core
{
    public class InterpolatorCollection
    {
        private readonly List<Interpolator> interpolators = new List<Interpolator>();

        /// <summary>
        /// A linear interpolator.
        /// </summary>
        public Interpolator Create(float from, float to, float seconds, Action<Interpolator> step,
            Action<Interpolator> done = null)
        {
            return Create(from, to, seconds, null, step, done);
        }

        /// <summary>
        /// An interpolator whose progress is shaped by scale (see InterpolatorScales).
        /// </summary>
        public Interpolator Create(float from, float to, float seconds, Func<float, float> scale,
            Action<Interpolator> step, Action<Interpolator> done = null)
        {
            Interpolator interpolator = new Interpolator(from, to, seconds, scale, step, done);
            interpolators.Add(interpolator);
            return interpolator;
        }

        public void Update(GameTime gameTime)
        {
            float elapsed = (float)gameTime.ElapsedGameTime.TotalSeconds;

            int count = interpolators.Count;
            for (int i = 0; i < count; i++)
            {
                interpolators[i].Update(elapsed);
            }
            interpolators.RemoveAll(interpolator => interpolator.IsStopped);
        }
    }
}
