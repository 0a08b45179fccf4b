/*
 * Compares doubles by absolute difference, counting them equal only when the difference is
 * strictly below the tolerance.
 */
using System;

namespace Obvodor.Extensions
{
    public static class DoubleExtension
    {
        /// <summary>
        /// Uses an absolute tolerance of 0.00001.
        /// </summary>
        public static bool IsApproximatelyEqualTo(this double initialValue, double value) =>
            initialValue.IsApproximatelyEqualTo(value, 0.00001);

        /// <summary>
        /// With a tolerance of 0.00001, 1.0 and 1.000005 are equal. A zero or negative tolerance,
        /// or a NaN operand, always yields false.
        /// </summary>
        public static bool IsApproximatelyEqualTo(this double initialValue, double value, double maximumDifferenceAllowed) =>
            Math.Abs(initialValue - value) < maximumDifferenceAllowed;

        public static bool IsNotApproximatelyEqualTo(this double initialValue, double value) =>
            !initialValue.IsApproximatelyEqualTo(value);
    }
}
