/*
 * Holds the conversion factors between pixels and meters, fixed at 35 pixels per meter, plus an
 * angle-wrapping helper.
 */
using Microsoft.Xna.Framework;

namespace ZomLib
{
    public class Units
    {
        public static readonly float PixelsPerMeter = 35.0f;
        public static readonly float MetersPerPixel = 1.0f/PixelsPerMeter;

        /// <summary>
        /// Adds or subtracts 2π until the angle lies in [-π, π]. For example, 4 becomes about
        /// -2.28.
        /// </summary>
        public static float WrapAngle(float radians)
        {
            while (radians < -MathHelper.Pi)
            {
                radians += MathHelper.TwoPi;
            }
            while (radians > MathHelper.Pi)
            {
                radians -= MathHelper.TwoPi;
            }
            
            return radians;
        }
    }
}
