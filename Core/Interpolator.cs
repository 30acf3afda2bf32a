/*
 * Moves Value from one number to another over a time, made by InterpolatorCollection.Create. Each
 * update sets Progress (0 to 1 of the time), shapes it with the scale and calls the step action;
 * at the end the done action is called once.
 */
using System;

namespace Core
{
    public class Interpolator
    {
        private readonly float from;
        private readonly float to;
        private readonly float seconds;
        private readonly Func<float, float> scale;
        private readonly Action<Interpolator> step;
        private readonly Action<Interpolator> done;
        private float elapsed;

        public float Value { get; private set; }
        public float Progress { get; private set; }

        internal bool IsStopped { get; private set; }

        internal Interpolator(float from, float to, float seconds, Func<float, float> scale,
            Action<Interpolator> step, Action<Interpolator> done)
        {
            this.from = from;
            this.to = to;
            this.seconds = seconds;
            this.scale = scale;
            this.step = step;
            this.done = done;
            Value = from;
        }

        /// <summary>
        /// Ends the interpolator where it is, without calling done.
        /// </summary>
        public void Stop()
        {
            IsStopped = true;
        }

        /// <summary>
        /// Jumps to the end at once: Value becomes the end value, then step and done are called.
        /// </summary>
        public void ForceFinish()
        {
            elapsed = seconds;
            Update(0);
        }

        internal void Update(float elapsedSeconds)
        {
            if (IsStopped)
                return;

            elapsed += elapsedSeconds;
            Progress = seconds > 0 ? Math.Min(elapsed / seconds, 1f) : 1f;
            float shaped = scale != null ? scale(Progress) : Progress;
            Value = from + (to - from) * shaped;

            if (step != null)
                step(this);

            if (Progress >= 1f && !IsStopped)
            {
                IsStopped = true;
                if (done != null)
                    done(this);
            }
        }
    }
}
