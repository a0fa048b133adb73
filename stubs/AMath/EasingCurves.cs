// Stand-in for an outside easing library (AMath): only the curve the game calls.
using System;

namespace AMath
{
    public static class EasingCurves
    {
        /// <summary>
        /// Ease-in-out sine from start (t = 0) to end (t = 1).
        /// </summary>
        public static float easeInOutSine(float start, float end, float t)
        {
            return -(end - start) / 2f * ((float)Math.Cos(Math.PI * t) - 1f) + start;
        }
    }
}
