/*
 * Cubic and quartic easing curves map elapsed time t of duration d to a value starting at b and
 * changing by c, rounded to int. The In curves start slow and the Out curves end slow.
 */
using System;

namespace ncircle
{
    public class Utils
    {
        /// <summary>
        /// With t=1, b=0, c=100, d=2: 0.5³ × 100 = 12.5, which Math.Round's default to-even
        /// rounding makes 12.
        /// </summary>
        public int EaseInCubic(double t, double b, double c, double d)
        {
            return (int)Math.Round((c * (t /= d) * t * t + b));
        }
        public int EaseOutCubic(double t, double b, double c, double d)
        {
            return (int)Math.Round((c * ((t = t / d - 1) * t * t + 1) + b));
        }
        public int EaseInQuart(double t, double b, double c, double d)
        {
            return (int)Math.Round((c * (t /= d) * t * t * t + b));
        }
        public int EaseOutQuart(double t, double b, double c, double d)
        {
            return (int)Math.Round((-c * ((t = t / d - 1) * t * t * t - 1) + b));
        }
    }
}
