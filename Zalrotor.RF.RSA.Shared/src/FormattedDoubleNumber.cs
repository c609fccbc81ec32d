/*
 * Rounds double values for display, splits them into a scaled number and a metric power of ten,
 * and turns the result into a two-element string array of number text and prefix-plus-units text.
 * Prefix, rounding mode and digit count held in instance fields drive RoundAndAdjustNumber, which
 * orders ScaleForUnits and RoundNumber by mode. GetUnitsPrefix then turns the chosen exponent into
 * prefix text. FormatValue is static, and FormattedDecimalNumber also builds its strings through
 * it. ToString reconfigures the instance from the units before formatting, so the settings it
 * leaves behind carry into later calls.
 */
using System;

namespace Zalrotor.RF.RSA.Shared
{
    public class FormattedDoubleNumber
    {
        private RoundMode m_mode;
        private MetricPrefix m_unitsPrefix;
        private int m_numDigits;
        /// <summary>
        /// Ten raised to NumberDigits, kept in step by the NumberDigits setter.
        /// </summary>
        private double m_tenToNumDigits;

        /// <summary>
        /// Defaults to no prefix and Decimal rounding with one decimal place.
        /// </summary>
        public FormattedDoubleNumber()
        {
            this.UnitsPrefix = MetricPrefix.None;
            this.RoundingMode = RoundMode.Decimal;
            this.NumberDigits = 1;
        }


        /// <summary>
        /// Settings come only from SetupForUnitsType.
        /// </summary>
        public FormattedDoubleNumber(UnitsType units)
        {
            this.SetupForUnitsType(units);
        }

        public MetricPrefix UnitsPrefix
        {
            get { return m_unitsPrefix; }
            set { m_unitsPrefix = value; }
        }


        public RoundMode RoundingMode
        {
            get { return m_mode; }
            set { m_mode = value; }
        }

        public int NumberDigits
        {
            get { return m_numDigits; }
            set
            {
                m_numDigits = value;
                // Recomputed on every set so the stored power matches the digit count.
                m_tenToNumDigits = Math.Pow(10, m_numDigits);
            }
        }

        public void SetupForUnitsType(UnitsType units)
        {
            // Logarithmic units get two fixed decimals and no prefix; linear units get an
            // automatic prefix and three significant digits.
            if (UnitsTypeHelper.IsLogaramithic(units))
            {
                UnitsPrefix = MetricPrefix.None;
                RoundingMode = RoundMode.Decimal;
                NumberDigits = 2;
            }
            else
            {
                UnitsPrefix = MetricPrefix.Auto;
                RoundingMode = RoundMode.Significant;
                NumberDigits = 3;
            }
        }

        /// <summary>
        /// Element 0 uses the general G format for None and BaseUnits, so decimalDigits is ignored
        /// there, and fixed-point F with decimalDigits otherwise; for example, 12.3 with 1 digit
        /// gives "12.3". Both use the current culture. Element 1 is the prefix alone when units is
        /// None.
        /// </summary>
        public static string[] FormatValue(double val, int decimalDigits, UnitsType units, string unitsPrefix, RoundMode roundMode)
        {
            string[] stringTuple = new string[2];

            double absval = Math.Abs(val);
            // Infinity exceeds maxval and shows dashes as NaN does; exact zero is excluded from
            // the small-value test, so 0 still prints as a number.
            double maxval = Math.Pow(10, 21);
            double minval = 1.0e-21;

            // out-of-range values show as dashes
            if (double.IsNaN(val) || absval > maxval || (absval != 0 && absval < minval))
            {
                stringTuple[0] = "---";
                // The dash case drops any prefix and keeps only the units text.
                stringTuple[1] = Zalrotor.RF.RSA.Shared.AttributedEnum.ToString(units);
            }
            else
            {
                // Number of digits must be shown
                if (roundMode == RoundMode.None || roundMode == RoundMode.BaseUnits)
                {
                    stringTuple[0] = val.ToString("G");
                }
                else
                {
                    stringTuple[0] = val.ToString("F" + decimalDigits.ToString());
                }

                // Units prefix must be shown.
                if (units != UnitsType.None)
                {
                    stringTuple[1] = unitsPrefix + Zalrotor.RF.RSA.Shared.AttributedEnum.ToString(units);
                }
                else
                {
                    stringTuple[1] = unitsPrefix;
                }
            }

            return stringTuple;
        }

        /// <summary>
        /// Returns base units: 0.004567 with Auto prefix and 3 significant digits scales to 4.567
        /// at exponent -3, rounds to 4.57 and comes back as about 0.00457, within double precision.
        /// </summary>
        public double RoundNumber(double val, bool roundUp)
        {
            int unitsExponent = 0;
            int decimalDigits = 0;
            double unitsScaling = 0;
            double valScaled = this.RoundAndAdjustNumber(val, roundUp, out unitsExponent, out unitsScaling, out decimalDigits);

            valScaled *= unitsScaling;

            return valScaled;
        }

        public double RoundNumber(double val)
        {
            return this.RoundNumber(val, false);
        }

        /// <summary>
        /// Rounds both a number and the power of 10 to dsiplay with that number.
        /// </summary>
        /// <param name="input"></param>
        /// <param name="roundUp"></param>
        /// <returns>[0] is the rounded number, [1] is the power of ten.</returns>
        public double[] GetNumber(double input, bool roundUp)
        {
            // The value stays in prefix units and the exponent is stored as a double.
            double[] numberAndExponent = new double[2];
            int unitsExponent = 0;
            int decimalDigits = 0;
            double unitsScaling = 0;

            numberAndExponent[0] = this.RoundAndAdjustNumber(input, roundUp, out unitsExponent, out unitsScaling, out decimalDigits);
            numberAndExponent[1] = unitsExponent;

            return numberAndExponent;
        }

        /// <summary>
        /// Rounds both a number and the power of 10 to dsiplay with that number.
        /// </summary>
        /// <param name="input"></param>
        /// <returns>[0] is the rounded number, [1] is the power of ten.</returns>
        public double[] GetNumber(double input)
        {
            return this.GetNumber(input, false);
        }

        /// <summary>
        /// Element 1 holds only the prefix because GetNumberString(input) passes UnitsType.None, so
        /// the units text is appended here.
        /// </summary>
        public string ToString(double input, UnitsType units)
        {
            this.SetupForUnitsType(units);
            string[] numAndPrefix = this.GetNumberString(input);

            return numAndPrefix[0] + " " + numAndPrefix[1] + Zalrotor.RF.RSA.Shared.AttributedEnum.ToString(units);
        }


        public string[] GetNumberString(double input)
        {
            return GetNumberString(input, UnitsType.None);
        }

        public string[] GetNumberString(double input, bool roundUp)
        {
            return GetNumberString(input, UnitsType.None, roundUp);
        }

        public string[] GetNumberString(double input, UnitsType units)
        {
            return GetNumberString(input, units, false);
        }

        /// <summary>
        /// RoundingMode is passed so that FormatValue's choice between G and F matches how the
        /// value was rounded.
        /// </summary>
        public string[] GetNumberString(double input, UnitsType units, bool roundUp)
        {
            int unitsExponent = 0;
            int decimalDigits = 0;
            double unitsScaling = 0;
            double valScaled = RoundAndAdjustNumber(input, roundUp, out unitsExponent, out unitsScaling, out decimalDigits);

            //do this at the very end after everything has been adjusted for all values
            string[] tuple = FormattedDoubleNumber.FormatValue(valScaled, decimalDigits, units, GetUnitsPrefix(unitsExponent), RoundingMode);

            return tuple;
        }

        /// <summary>
        /// Fixed and BaseUnits round the unscaled value to a power-of-ten step and then scale,
        /// whereas Significant, Decimal and None scale into prefix units before rounding.
        /// </summary>
        private double RoundAndAdjustNumber(double valueIn, bool roundUp, out int unitsExponent, out double unitsScaling, out int decimalDigits)
        {
            double valScaled;
            if ((m_mode == RoundMode.Fixed) || (m_mode == RoundMode.BaseUnits))
            {
                int D = m_numDigits;
                // Auto caps the step exponent at the input's band; for example, NumberDigits 6 on
                // 45000, whose band is 3, gives D 3, so rounding goes to whole thousands and,
                // after scaling by 1e3, decimalDigits becomes -3 + 3 = 0.
                if (m_unitsPrefix == MetricPrefix.Auto)
                {
                    double tmpScaling;
                    int exp = GetUnitsPowerOfTen(valueIn, out tmpScaling);
                    if (m_numDigits > exp)
                        D = exp;
                }
                valScaled = this.RoundNumber(valueIn, roundUp, out decimalDigits, D);
                valScaled = this.ScaleForUnits(valScaled, out unitsExponent, out unitsScaling);
                // Shifts the base-unit step into a count of decimals after the prefix is applied.
                decimalDigits = decimalDigits + unitsExponent;
            }
            else
            {
                valScaled = this.ScaleForUnits(valueIn, out unitsExponent, out unitsScaling);
                valScaled = this.RoundNumber(valScaled, roundUp, out decimalDigits);
            }

            // Clamps after either path, since a step coarser than a fixed prefix unit or a
            // negative NumberDigits in Decimal mode gives a negative count that the F format
            // cannot take.
            if (decimalDigits < 0)
                decimalDigits = 0;
            return valScaled;
        }

        /// <summary>
        /// Auto derives the divisor from the value's magnitude; any other prefix uses its own
        /// factor.
        /// </summary>
        private double ScaleForUnits(double val, out int unitsExponent, out double unitsScaling)
        {
            if (this.m_unitsPrefix == MetricPrefix.Auto)
            {
                unitsExponent = this.GetUnitsPowerOfTen(val, out unitsScaling);
            }
            else
            {
                unitsExponent = this.GetUnitsPowerOfTen(m_unitsPrefix, out unitsScaling);
            }

            val = val / unitsScaling;

            return val;
        }

        private double RoundNumber(double val, bool roundUp, out int decimalDigits)
        {
            return RoundNumber(val, roundUp, out decimalDigits, this.m_numDigits);
        }

        private double RoundNumber(double val, bool roundUp, out int decimalDigits, int numDigits)
        {
            double valRounded = val;
            // Decimal mode and None report the requested count as is.
            decimalDigits = numDigits;
            switch (m_mode)
            {
                case RoundMode.Significant:
                    // Zero and magnitudes no larger than double.Epsilon skip the logarithm and are
                    // returned unchanged.
                    if (Math.Abs(val) > double.Epsilon)
                    {
                        // The integer-digit count is taken from the floor of Log10. For example, 999 gives
                        // 3 and 1000 gives 4.
                        int MSD = (int)Math.Floor(Math.Log10(Math.Abs(val))) + 1;
                        // More integer digits leave fewer decimals, clamped at 0; for example, 3
                        // significant digits on 1234 gives 3 - 4 = -1, clamped to 0.
                        decimalDigits = numDigits - MSD;
                        if (decimalDigits < 0)
                            decimalDigits = 0;

                        // Dividing by 10^MSD brings the magnitude below 1, so rounding to
                        // numDigits decimals keeps numDigits significant digits; 1234 becomes
                        // 0.1234, rounds to 0.123 and returns 1230.
                        double tenToMSD = Math.Pow(10, MSD);
                        val = val / tenToMSD;

                        valRounded = tenToMSD * RSAMath.Round(val, numDigits, roundUp);
                    }
                    else
                        valRounded = val;
                    break;
                case RoundMode.Decimal:
                    valRounded = RSAMath.Round(val, numDigits, roundUp);
                    break;
                case RoundMode.Fixed:
                case RoundMode.BaseUnits:
                    {
                        // Rounds to a whole multiple of 10^numDigits; a negative numDigits gives a
                        // finer step, so -2 rounds to hundredths and reports 2 decimals.
                        double tenToN = Math.Pow(10, numDigits);
                        val = val / tenToN;

                        valRounded = tenToN * RSAMath.Round(val, 0, roundUp);
                        decimalDigits = -numDigits;
                    }
                    break;
                case RoundMode.None:
                    break;
            }

            return valRounded;
        }

        /// <summary>
        /// Chooses the band by absolute value: from 1e-21 up, the exponent of the largest power of
        /// 1000 not above it, so 2.5e7 gives 6 and factor 1e6. Values below 1e-21, zero included,
        /// get exponent 0 and factor 1 and stay unscaled. NaN fails every comparison and lands in
        /// the final branch with exponent 12.
        /// </summary>
        private int GetUnitsPowerOfTen(double val, out double powerOfTen)
        {
            val = Math.Abs(val);
            if (val < 1e-21)
            {
                powerOfTen = 1.0;
                return (0);
            }
            else if (val < 1e-18)
            {
                powerOfTen = 1e-21;
                return (-21);
            }
            else if (val < 1e-15)
            {
                powerOfTen = 1e-18;
                return (-18);
            }
            else if (val < 1e-12)
            {
                powerOfTen = 1e-15;
                return (-15);
            }
            else if (val < 1e-9)
            {
                powerOfTen = 1e-12;
                return (-12);
            }
            else if (val < 1e-6)
            {
                powerOfTen = 1e-9;
                return (-9);
            }
            else if (val < 1e-3)
            {
                powerOfTen = 1e-6;
                return (-6);
            }
            else if (val < 1e-0)
            {
                powerOfTen = 1e-3;
                return (-3);
            }
            else if (val < 1e3)
            {
                powerOfTen = 1e-0;
                return (0);
            }
            else if (val < 1e6)
            {
                powerOfTen = 1e3;
                return (3);
            }
            else if (val < 1e9)
            {
                powerOfTen = 1e6;
                return (6);
            }
            else if (val < 1e12)
            {
                powerOfTen = 1e9;
                return (9);
            }
            else // (val >= 1e12)
            {
                powerOfTen = 1e12;
                return (12);
            }
        }

        /// <summary>
        /// Maps a fixed prefix to its exponent and factor; any member not listed, Auto included,
        /// falls to exponent 0 and factor 1.
        /// </summary>
        private int GetUnitsPowerOfTen(MetricPrefix prefix, out double powerOfTen)
        {
            switch (prefix)
            {
                case MetricPrefix.z:
                    powerOfTen = 1e-21;
                    return -21;
                case MetricPrefix.a:
                    powerOfTen = 1e-18;
                    return -18;
                case MetricPrefix.f:
                    powerOfTen = 1e-15;
                    return -15;
                case MetricPrefix.p:
                    powerOfTen = 1e-12;
                    return -12;
                case MetricPrefix.n:
                    powerOfTen = 1e-9;
                    return -9;
                case MetricPrefix.u:
                    powerOfTen = 1e-6;
                    return -6;
                case MetricPrefix.m:
                    powerOfTen = 1e-3;
                    return -3;
                case MetricPrefix.None:
                    powerOfTen = 1.0;
                    return 0;
                case MetricPrefix.k:
                    powerOfTen = 1e3;
                    return 3;
                case MetricPrefix.M:
                    powerOfTen = 1e6;
                    return 6;
                case MetricPrefix.G:
                    powerOfTen = 1e9;
                    return 9;
                case MetricPrefix.T:
                    powerOfTen = 1e12;
                    return 12;
                default:
                    powerOfTen = 1.0;
                    return 0;
            }
        }

        /// <summary>
        /// Truncates the exponent to int and casts it to MetricPrefix, relying on those enum
        /// members having their exponents as values; None gives an empty string and any other value
        /// gives the member name.
        /// </summary>
        private string GetUnitsPrefix(double pwrOfTen)
        {
            MetricPrefix prefix = (MetricPrefix)((int)pwrOfTen);
            if (prefix == MetricPrefix.None)
                return String.Empty;
            else
                return prefix.ToString();
        }
    }
}
