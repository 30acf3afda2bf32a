/*
 * Owns a set of timers and advances them by the game time each Update. Timers created or stopped
 * from inside a timer's action during Update are safe: new ones start counting on the next Update,
 * stopped ones are dropped after the pass.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace Core
{
    public class TimerCollection
    {
        private readonly List<Timer> timers = new List<Timer>();

        public Timer Create(float seconds, bool repeat, Action<Timer> tick)
        {
            Timer timer = new Timer(seconds, repeat, tick);
            timers.Add(timer);
            return timer;
        }

        public void Update(GameTime gameTime)
        {
            float elapsed = (float)gameTime.ElapsedGameTime.TotalSeconds;

            // Only the timers present before this pass are advanced.
            int count = timers.Count;
            for (int i = 0; i < count; i++)
            {
                timers[i].Update(elapsed);
            }
            timers.RemoveAll(timer => timer.IsStopped);
        }
    }
}
