/*
 * Combines timed vibration requests into one pair of motor levels per player on each frame.
 * AddRumble fills a pooled entry, and Update zeroes the four per-player totals and moves each
 * active entry on by the elapsed seconds. Entries still running after that step add their motor
 * values to their player's total, and the totals are sent with GamePad.SetVibration. Update only
 * works when not paused, when UserSettings exists with rumble enabled, and when InputManager
 * reports gamepad use. Initialize must be called before any other member, because it creates the
 * pool and the per-player list.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace ZomLib
{
    public class RumbleManager
        : Core.Singleton<RumbleManager>
        , IGameComponent
        , IUpdateable
    {
        /// <summary>
        /// One request. CurrentDuration counts seconds since it started and grows until it reaches
        /// TotalDuration.
        /// </summary>
        protected class RumbleData
        {
            public float TotalDuration;
            public float CurrentDuration;
            public float LeftMotor;
            public float RightMotor;
            public PlayerIndex Index;
        }

        /// <summary>
        /// A player's summed motor levels, rebuilt from zero on every active Update.
        /// </summary>
        protected class AggregateRumbleData
        {
            public float LeftMotor;
            public float RightMotor;
            public PlayerIndex Index;
        }

        protected Core.Pool<RumbleData> rumbleData;
        protected List<AggregateRumbleData> aggregateRumbleData;

        protected bool paused;

        public RumbleManager()
        {
        }

        public void Initialize()
        {
            // The delegate treats an entry as alive while CurrentDuration is below TotalDuration.
            // ClearAllRumbling and Update end requests by moving CurrentDuration up to that limit.
            rumbleData = new Core.Pool<RumbleData>(50,
                delegate(RumbleData data)
                {
                    return data.CurrentDuration < data.TotalDuration;
                });

            // The list order follows the PlayerIndex values 0 to 3, because Update indexes it with
            // (int)Index.
            aggregateRumbleData = new List<AggregateRumbleData>{
                new AggregateRumbleData(){Index = PlayerIndex.One},
                new AggregateRumbleData(){Index = PlayerIndex.Two},
                new AggregateRumbleData(){Index = PlayerIndex.Three},
                new AggregateRumbleData(){Index = PlayerIndex.Four}
            };

            Enabled = true;
        }

        public void AddRumble(PlayerIndex playerIndex, float leftMotor, float rightMotor, float duration)
        {
            // Every field is set here, so nothing is left over from an earlier request. Duration
            // is in seconds, and a duration of zero or less never adds to a total, since the first
            // Update fails the second check.
            RumbleData data = rumbleData.New();

            data.CurrentDuration = 0;
            data.TotalDuration = duration;
            data.Index = playerIndex;
            data.LeftMotor = leftMotor;
            data.RightMotor = rightMotor;
        }

        public void PauseRumble()
        {
            // The pads are stopped once here. While paused, Update neither sends vibration nor
            // moves requests on, so they pick up again where they stopped after unpausing.
            paused = true;

            for(int i = 0 ; i < aggregateRumbleData.Count ; ++i)
            {
                GamePad.SetVibration(aggregateRumbleData[i].Index, 0, 0);
            }
        }

        public void UnpauseRumble()
        {
            paused = false;
        }

        //because rumble keeps a state, it's best to clear it before or after a huge batch of rumbling,
        //and also whenever the game's state changes!
        public void ClearAllRumbling()
        {
            //reset the aggregate rumble data.
            for (int i = 0; i < aggregateRumbleData.Count; ++i)
            {
                // The totals are zeroed so that nothing stale remains if they are read before the
                // next active Update.
                aggregateRumbleData[i].LeftMotor = 0;
                aggregateRumbleData[i].RightMotor = 0;
            }

            //stop the rumblepads
            for (int i = 0; i < aggregateRumbleData.Count; ++i)
            {
                GamePad.SetVibration(aggregateRumbleData[i].Index, 0, 0);
            }

            //stop any rumbling!
            for (int i = 0; i < rumbleData.ValidCount; ++i)
            {
                // Setting CurrentDuration to TotalDuration makes the pool's delegate treat every
                // entry as finished.
                rumbleData[i].CurrentDuration = rumbleData[i].TotalDuration;
            }
        }

        #region Update

        public void Update(GameTime gameTime)
        {
            //Need to set the gamepad's vibration every frame or #StopThatRumble
            bool usingGamePad = ZomLib.Input.InputManager.Instance.IsUsingGamepad();
            // UserSettings is checked for null before RumbleEnabled is read.
            if (!paused && Core.Singleton<SaveManager>.Instance.UserSettings != null
                && Core.Singleton<SaveManager>.Instance.UserSettings.RumbleEnabled)
            {
                if (usingGamePad)
                {
                    float time = (float)gameTime.ElapsedGameTime.TotalSeconds;
                    for (int i = 0; i < aggregateRumbleData.Count; ++i)
                    {
                        aggregateRumbleData[i].LeftMotor = 0;
                        aggregateRumbleData[i].RightMotor = 0;
                    }

                    for (int i = 0; i < rumbleData.ValidCount; ++i)
                    {
                        if (rumbleData[i].CurrentDuration < rumbleData[i].TotalDuration)
                        {
                            rumbleData[i].CurrentDuration += time;
                            // The check is repeated after advancing so a request in its last
                            // part-frame does not vibrate. Example: Total 0.5, Current 0.49 and a
                            // step of 0.0167 give 0.5067, which is skipped.
                            if (rumbleData[i].CurrentDuration < rumbleData[i].TotalDuration)
                            {
                                // Overlapping requests add up without being clamped here; two
                                // requests at 0.6 send 1.2 to SetVibration.
                                aggregateRumbleData[(int)rumbleData[i].Index].LeftMotor += rumbleData[i].LeftMotor;
                                aggregateRumbleData[(int)rumbleData[i].Index].RightMotor += rumbleData[i].RightMotor;
                            }
                        }
                    }

                    for (int i = 0; i < aggregateRumbleData.Count; ++i)
                    {
                        GamePad.SetVibration(aggregateRumbleData[i].Index, aggregateRumbleData[i].LeftMotor, aggregateRumbleData[i].RightMotor);
                    }

                    // CleanUp runs after the loop so the indices stay stable while the loop walks
                    // through the entries.
                    rumbleData.CleanUp();
                }
            }
        }

        #endregion

        #region IUpdateable Members

        /// <summary>
        /// Set to true in Initialize.
        /// </summary>
        public bool Enabled
        {
            get;
            set;
        }

        public event EventHandler<EventArgs> EnabledChanged;

        public int UpdateOrder
        {
            get;
            set;
        }

        public event EventHandler<EventArgs> UpdateOrderChanged;
        #endregion
    }
}
