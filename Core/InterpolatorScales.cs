/*
 * Scale functions for interpolators: each maps progress 0..1 to 0..1, starting slowly and
 * speeding up towards the end.
 */
namespace Core
{
    public static class InterpolatorScales
    {
        public static float Quadratic(float progress)
        {
            return progress * progress;
        }

        public static float Cubic(float progress)
        {
            return progress * progress * progress;
        }
    }
}
