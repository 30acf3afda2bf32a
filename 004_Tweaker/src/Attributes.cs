/*
 * Declares the two marker attributes that TweakMan looks for when it scans static members:
 * TweakFloat carries the lower and upper limits for a float setting, and TweakBool carries no data
 * and only flags a switch.
 */
using System;

namespace Tweaker
{
    /// <summary>
    /// This attribute is used to mark a public or private float member variable as one that is to be 
    /// tweaked by the player at run-time. It takes minimum and maximum values as arguments.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
    public class TweakFloat : System.Attribute
    {
        private float min, max;
        public float Min
        {
            get { return min; }
            private set { min = value; }
        }
        public float Max
        {
            get { return max; }
            private set { max = value; }
        }

        /// <summary>
        /// The limits are stored as given, with no check that min is below max.
        /// </summary>
        public TweakFloat(float min, float max)
        {
            Min = min;
            Max = max;
        }
    }

    /// <summary>
    /// This attribute is used to mark a public or private boolean member/property variable as one that is to be 
    /// tweaked by the player at run-time.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
    public class TweakBool : System.Attribute
    {
        public TweakBool()
        {

        }
    }
}
