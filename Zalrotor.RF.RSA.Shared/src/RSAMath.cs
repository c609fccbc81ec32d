/*
 * Converts double to decimal with clamping, and rounds decimal and double values to a number of
 * decimal places or to an integer. The one- and two-argument Round overloads pass digits 0 and
 * roundUp false to the three-argument forms. Those clamp digits to what Math.Round accepts for the
 * type. They then either call Math.Round, or scale by ten to the power digits, take the ceiling
 * and scale back.
 */
using System;

namespace Zalrotor.RF.RSA.Shared
{
    /// <summary>
    /// Overflow-safe double to decimal conversion and rounding to a number of decimal places.
    /// Rounding is to the nearest value, halves away from zero; with roundUp it is to the next
    /// value up.
    /// </summary>
    public static partial class RSAMath
    {
        /// <summary>
        /// Computed once. A value equal to it is sent to the clamp by the &gt;= test rather than
        /// through the cast.
        /// </summary>
        private static readonly double s_decimalMax = (double)decimal.MaxValue;

        /// <summary>
        /// Converts to decimal, clamping values beyond the decimal range; NaN gives 0.
        /// </summary>
        public static decimal SafeConvert(double value)
        {
            // Checked first because every comparison with NaN is false, so NaN would otherwise
            // reach the cast. Infinities fall into the two clamps.
            if (double.IsNaN(value))
            {
                return 0M;
            }
            if (value >= s_decimalMax)
            {
                return decimal.MaxValue;
            }
            if (value <= -s_decimalMax)
            {
                return decimal.MinValue;
            }
            return (decimal)value;
        }

        public static decimal Round(decimal value)
        {
            return Round(value, 0, false);
        }

        public static decimal Round(decimal value, int digits)
        {
            return Round(value, digits, false);
        }

        public static decimal Round(decimal value, int digits, bool roundUp)
        {
            // 28 is decimal's largest scale. For example, -2 becomes 0 and 30 becomes 28.
            digits = Math.Max(0, Math.Min(28, digits));
            if (!roundUp)
            {
                return Math.Round(value, digits, MidpointRounding.AwayFromZero);
            }
            // The scale is built by repeated multiplication so it stays exact in decimal. For
            // example, 1.231 with 2 digits gives 123.1, then the ceiling 124, then 1.24. For
            // -1.239 it gives -123.9, then -123, then -1.23, so rounding up goes toward positive
            // infinity.
            decimal scale = 1M;
            for (int i = 0; i < digits; i++)
            {
                scale *= 10M;
            }
            return Math.Ceiling(value * scale) / scale;
        }

        public static double Round(double value)
        {
            return Round(value, 0, false);
        }

        public static double Round(double value, int digits)
        {
            return Round(value, digits, false);
        }

        public static double Round(double value, int digits, bool roundUp)
        {
            // 15 is the largest digit count Math.Round accepts for double.
            digits = Math.Max(0, Math.Min(15, digits));
            if (!roundUp)
            {
                return Math.Round(value, digits, MidpointRounding.AwayFromZero);
            }
            // With digits 0 the scale is 1, and this is a plain Math.Ceiling.
            double scale = Math.Pow(10, digits);
            return Math.Ceiling(value * scale) / scale;
        }

        public static long RoundLong(decimal value)
        {
            // Rounds first and then converts, so 2.5 gives 3 and -2.5 gives -3. A result outside
            // the long range makes the decimal conversion throw OverflowException.
            return (long)Math.Round(value, MidpointRounding.AwayFromZero);
        }

        public static long RoundLong(double value)
        {
            return (long)Math.Round(value, MidpointRounding.AwayFromZero);
        }

        public static int RoundInt(decimal value)
        {
            return (int)Math.Round(value, MidpointRounding.AwayFromZero);
        }

        public static int RoundInt(double value)
        {
            return (int)Math.Round(value, MidpointRounding.AwayFromZero);
        }
    }
}
