/*
 * A countdown made by TimerCollection.Create: once its time has passed it calls its action, and
 * with repeat set it starts over and calls it again each period until stopped.
 */
using System;

namespace Core
{
    public class Timer
    {
        private readonly float seconds;
        private readonly bool repeat;
        private readonly Action<Timer> tick;
        private float elapsed;

        internal bool IsStopped { get; private set; }

        internal Timer(float seconds, bool repeat, Action<Timer> tick)
        {
            this.seconds = seconds;
            this.repeat = repeat;
            this.tick = tick;
        }

        /// <summary>
        /// Ends the timer; its action is not called again, even from inside that action.
        /// </summary>
        public void Stop()
        {
            IsStopped = true;
        }

        internal void Update(float elapsedSeconds)
        {
            if (IsStopped)
                return;

            elapsed += elapsedSeconds;
            if (elapsed >= seconds)
            {
                // The overshoot carries into the next period, so a repeating timer keeps its pace.
                elapsed -= seconds;
                if (!repeat)
                    IsStopped = true;
                tick(this);
            }
        }
    }
}
