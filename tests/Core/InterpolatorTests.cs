/*
 * InterpolatorCollection: Value moves from start to end over the time, shaped by the scale; step
 * runs every update and done exactly once at the end; ForceFinish jumps to the end and Stop ends
 * without done.
 */
using System;
using Core;
using Microsoft.Xna.Framework;
using Xunit;

namespace ZomTests.Core
{
    public class InterpolatorTests
    {
        /// <summary>
        /// Builds a GameTime with zero total time and the given seconds as elapsed time; the
        /// expectations below only hold if each Update advances by that elapsed amount.
        /// </summary>
        private static GameTime Step(double seconds)
        {
            return new GameTime(TimeSpan.Zero, TimeSpan.FromSeconds(seconds));
        }

        [Fact]
        public void LinearReachesEndAndCallsDoneOnce()
        {
            InterpolatorCollection interpolators = new InterpolatorCollection();
            int steps = 0, done = 0;
            // Interpolates from 2 to 4 over one second, counting each step call and each done
            // call.
            Interpolator interpolator = interpolators.Create(2f, 4f, 1f, i => { steps++; }, i => { done++; });

            // After 0.5 s the progress is 0.5, so the linear value is 2 + (4 − 2) × 0.5 = 3.
            interpolators.Update(Step(0.5));
            Assert.Equal(3f, interpolator.Value, 4);
            Assert.Equal(0.5f, interpolator.Progress, 4);
            Assert.Equal(0, done);

            // The total is now 1.2 s, past the one-second length, so the value is clamped to the
            // end value 4 and done runs.
            interpolators.Update(Step(0.7));
            Assert.Equal(4f, interpolator.Value);
            Assert.Equal(1, done);

            // A third update adds no step call (still two) and no second done, so a finished
            // interpolator is no longer updated.
            interpolators.Update(Step(1));
            Assert.Equal(2, steps);
            Assert.Equal(1, done);
        }

        [Fact]
        public void ScalesShapeTheProgress()
        {
            InterpolatorCollection interpolators = new InterpolatorCollection();
            // Both run from 0 to 10 over one second; only the scale differs.
            Interpolator cubic = interpolators.Create(0f, 10f, 1f, InterpolatorScales.Cubic, i => { });
            Interpolator quadratic = interpolators.Create(0f, 10f, 1f, InterpolatorScales.Quadratic, i => { });

            // At progress 0.5 the cubic scale gives 0.5³ × 10 = 1.25 and the quadratic gives 0.5²
            // × 10 = 2.5.
            interpolators.Update(Step(0.5));
            Assert.Equal(1.25f, cubic.Value, 4);
            Assert.Equal(2.5f, quadratic.Value, 4);
        }

        [Fact]
        public void ForceFinishJumpsToEnd()
        {
            InterpolatorCollection interpolators = new InterpolatorCollection();
            float stepped = 0;
            int done = 0;
            // Ten seconds long; the step callback records the progress it sees.
            Interpolator interpolator = interpolators.Create(0f, 1f, 10f, i => { stepped = i.Progress; }, i => { done++; });

            // One second in, the progress is 0.1; ForceFinish must then run step with progress 1
            // as well as done.
            interpolators.Update(Step(1));
            interpolator.ForceFinish();
            Assert.Equal(1f, stepped);
            Assert.Equal(1, done);

            // Twenty more seconds bring no second done.
            interpolators.Update(Step(20));
            Assert.Equal(1, done);
        }

        [Fact]
        public void StopEndsWithoutDone()
        {
            InterpolatorCollection interpolators = new InterpolatorCollection();
            int steps = 0, done = 0;
            Interpolator interpolator = interpolators.Create(0f, 1f, 1f, i => { steps++; }, i => { done++; });

            interpolators.Update(Step(0.5));
            // Stopped after one step: the later update runs neither step nor done.
            interpolator.Stop();
            interpolators.Update(Step(1));
            Assert.Equal(1, steps);
            Assert.Equal(0, done);
        }
    }
}
