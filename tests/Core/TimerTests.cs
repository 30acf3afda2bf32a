/*
 * Timing of TimerCollection: a timer fires once its time has passed, a repeating one fires each
 * period until stopped, a stopped one never fires, and timers made inside a callback wait for the
 * next update.
 */
using System;
using Core;
using Microsoft.Xna.Framework;
using Xunit;

namespace ZomTests.Core
{
    public class TimerTests
    {
        private static GameTime Step(double seconds)
        {
            return new GameTime(TimeSpan.Zero, TimeSpan.FromSeconds(seconds));
        }

        [Fact]
        public void OneShotFiresOnceAfterItsTime()
        {
            TimerCollection timers = new TimerCollection();
            int fired = 0;
            // A one-shot timer of one second; the callback receives the timer itself.
            timers.Create(1f, false, t => fired++);

            // 0.6 s has not reached 1 s, so nothing fires; the next 0.6 s brings the total to 1.2
            // s and it fires.
            timers.Update(Step(0.6));
            Assert.Equal(0, fired);
            timers.Update(Step(0.6));
            Assert.Equal(1, fired);
            // Five more seconds do not fire a one-shot timer again.
            timers.Update(Step(5));
            Assert.Equal(1, fired);
        }

        [Fact]
        public void RepeatingTimerFiresEachPeriodUntilItStopsItself()
        {
            TimerCollection timers = new TimerCollection();
            int fired = 0;
            // Repeats every 0.5 s; on its third call the callback stops its own timer, which ends
            // the repeats.
            timers.Create(0.5f, true, t =>
            {
                fired++;
                if (fired == 3)
                    t.Stop();
            });

            // 0.3 s is short of one period; the six later steps reach 0.8, 1.3, 1.8 s and beyond,
            // so it would keep firing without the Stop, but the count stays at 3.
            timers.Update(Step(0.3));
            Assert.Equal(0, fired);
            for (int i = 0; i < 6; i++)
                timers.Update(Step(0.5));
            Assert.Equal(3, fired);
        }

        [Fact]
        public void StoppedTimerNeverFires()
        {
            TimerCollection timers = new TimerCollection();
            bool fired = false;
            Timer timer = timers.Create(1f, false, t => fired = true);

            // Stopped before any update; two seconds, twice its time, still never fire it.
            timer.Stop();
            timers.Update(Step(2));
            Assert.False(fired);
        }

        [Fact]
        public void TimerCreatedInCallbackStartsOnNextUpdate()
        {
            TimerCollection timers = new TimerCollection();
            int inner = 0;
            // The outer timer creates the inner one from inside its callback.
            timers.Create(0.1f, false, t => timers.Create(0.1f, false, u => inner++));

            // The first update fires the outer timer; the new inner timer is not run in the same
            // update even though the full second would cover its 0.1 s.
            timers.Update(Step(1));
            Assert.Equal(0, inner);
            timers.Update(Step(1));
            Assert.Equal(1, inner);
        }
    }
}
