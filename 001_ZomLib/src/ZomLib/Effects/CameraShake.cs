/*
 * Runs a fixed ring of five camera shakes that are summed into one small screen offset.
 * AddCameraShake writes a random offset into the next slot and overwrites the oldest slot once all
 * five are used. Update runs each frame: it counts down every active slot, scales that slot's
 * offset down linearly to zero as its time runs out, adds the slots together and clamps the total
 * to plus or minus 1.5 pixels. GetOffset returns only the value computed by the most recent
 * Update, so Update must run first each frame.
 */
namespace ZomLib.Effects
{
#region Using Statements
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Tweaker;
#endregion

    public class CameraShake
    {
        public CameraShake()
        {
            // All slots are created up front and then reused. A new slot has zero CurrentDuration,
            // so Update skips it until a shake is written into it.
            shakeData = new List<ShakeData>(MAX_CAMERA_SHAKES);
            for (int i = 0; i < MAX_CAMERA_SHAKES; ++i)
            {
                shakeData.Add(new ShakeData());
            }
            rand = new Random();
        }
        public void AddCameraShake(float intensity, float duration)
        {
            // NextDouble lies in [0, 1), so each axis falls in [-1.5*intensity, 1.5*intensity).
            // For example, intensity 2 gives -3 up to just under 3, but Update still clamps the
            // final sum to ±1.5.
            float xOffset = (float) (rand.NextDouble()*MAX_CAMERA_OFFSET*intensity*2) - (MAX_CAMERA_OFFSET*intensity);
            float yOffset = (float) (rand.NextDouble()*MAX_CAMERA_OFFSET*intensity*2) - (MAX_CAMERA_OFFSET*intensity);
            shakeData[currentIndex].TotalDuration = duration;
            shakeData[currentIndex].CurrentDuration = duration;
            shakeData[currentIndex].Offset = new Vector2(xOffset, yOffset);
            Console.WriteLine("Added camera shake: {0}", shakeData[currentIndex].Offset);
            // The index wraps, so a sixth shake overwrites the slot used by the first.
            currentIndex = (currentIndex + 1)%MAX_CAMERA_SHAKES;
        }
        public Vector2 GetOffset()
        {
            return currentOffset;
        }
        public void Update(GameTime gameTime)
        {
            float elapsedTime = (float) gameTime.ElapsedGameTime.TotalSeconds;

            currentOffset = Vector2.Zero;
            for (int i = 0; i < shakeData.Count; ++i)
            {
                // Only running slots are counted down. A slot added with zero or negative duration
                // never passes either check, so the division below never sees a zero
                // TotalDuration.
                if (shakeData[i].CurrentDuration > 0)
                {
                    shakeData[i].CurrentDuration -= elapsedTime;
                }

                if (shakeData[i].CurrentDuration > 0)
                {
                    // The ratio falls from 1 to 0 over the shake. For example, with 0.5 s total
                    // and 0.25 s left, half of the stored offset is applied.
                    float xOffset = (float) MathHelper.Lerp(0, shakeData[i].Offset.X, shakeData[i].CurrentDuration/shakeData[i].TotalDuration);
                    float yOffset = (float) MathHelper.Lerp(0, shakeData[i].Offset.Y, shakeData[i].CurrentDuration/shakeData[i].TotalDuration);
                    currentOffset += new Vector2(xOffset, yOffset);
                }
            }

            // Overlapping shakes can add up past the limit, so the summed offset is clamped on
            // each axis separately.
            currentOffset = new Vector2(MathHelper.Clamp(currentOffset.X, -MAX_CAMERA_OFFSET, MAX_CAMERA_OFFSET),
                                        MathHelper.Clamp(currentOffset.Y, -MAX_CAMERA_OFFSET, MAX_CAMERA_OFFSET));
        }

        protected static float MAX_CAMERA_OFFSET = 1.5f; //pixels
        protected static int MAX_CAMERA_SHAKES = 5;

        protected class ShakeData
        {
            public float TotalDuration;
            public float CurrentDuration;
            public Vector2 Offset;
        }
        protected List<ShakeData> shakeData;
        protected Random rand;
        protected Vector2 currentOffset;
        protected int currentIndex;

    }
}
