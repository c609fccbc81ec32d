/*
 * Rounds decimal values for display and splits them into a scaled number plus a metric power of
 * ten. Prefix, rounding mode and digit count live in instance fields set by the constructors, the
 * properties or SetupForUnitsType. Every public rounding or string method goes through
 * RoundAndAdjustNumber, which combines ScaleForUnits and the private RoundNumber in an order
 * chosen by the mode. The string methods hand the scaled value, decimal count and prefix text to
 * FormattedDoubleNumber.FormatValue, so the final text is produced from a double. Because ToString
 * reconfigures the instance, calls that share one instance affect each other.
 */
using System;

namespace Zalrotor.RF.RSA.Shared
{
    public class FormattedDecimalNumber
    {
        private RoundMode m_mode;
        private MetricPrefix m_unitsPrefix;
        private int m_numDigits;
        /// <summary>
        /// Ten raised to NumberDigits, recomputed by the NumberDigits setter.
        /// </summary>
        private decimal m_tenToNumDigits;

        /// <summary>
        /// Defaults to no prefix and Decimal rounding with one decimal place.
        /// </summary>
        public FormattedDecimalNumber()
        {
            this.UnitsPrefix = MetricPrefix.None;
            this.RoundingMode = RoundMode.Decimal;
            this.NumberDigits = 1;
        }


        /// <summary>
        /// All settings come from SetupForUnitsType, so they depend only on whether the units are
        /// logarithmic.
        /// </summary>
        public FormattedDecimalNumber(UnitsType units)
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
                // Math.Pow works in double, so the power is converted to decimal afterwards.
                m_tenToNumDigits = (decimal)Math.Pow(10, m_numDigits);
            }
        }

        public void SetupForUnitsType(UnitsType units)
        {
            // Logarithmic units stay unscaled with two fixed decimals; all others get an automatic
            // metric prefix and three significant digits.
            if (UnitsTypeHelper.IsLogaramithic(units))
            {
                this.UnitsPrefix = MetricPrefix.None;
                this.RoundingMode = RoundMode.Decimal;
                this.NumberDigits = 2;
            }
            else
            {
                this.UnitsPrefix = MetricPrefix.Auto;
                this.RoundingMode = RoundMode.Significant;
                this.NumberDigits = 3;
            }
        }

        /// <summary>
        /// Returns the rounded value back in base units by multiplying by the same scaling that
        /// divided it; for example, 12345 with Auto prefix and 3 significant digits scales to
        /// 12.345, rounds to 12.3 and comes back as 12300.
        /// </summary>
        public decimal RoundNumber(decimal val, bool roundUp)
        {
            int unitsExponent = 0;
            int decimalDigits = 0;
            decimal unitsScaling = 0;
            decimal valScaled = this.RoundAndAdjustNumber(val, roundUp, out unitsExponent, out unitsScaling, out decimalDigits);

            valScaled *= unitsScaling;

            return valScaled;
        }

        public decimal RoundNumber(decimal val)
        {
            return this.RoundNumber(val, false);
        }

        /// <summary>
        /// Rounds both a number and the power of 10 to dsiplay with that number.
        /// </summary>
        /// <param name="input"></param>
        /// <param name="roundUp"></param>
        /// <returns>[0] is the rounded number, [1] is the power of ten.</returns>
        public decimal[] GetNumber(decimal input, bool roundUp)
        {
            // Unlike RoundNumber, the value stays in prefix units and the exponent is stored as a
            // decimal element; for 12345 with the settings above the result is {12.3, 3}.
            decimal[] numberAndExponent = new decimal[2];
            int unitsExponent = 0;
            int decimalDigits = 0;
            decimal unitsScaling = 0;

            numberAndExponent[0] = this.RoundAndAdjustNumber(input, roundUp, out unitsExponent, out unitsScaling, out decimalDigits);
            numberAndExponent[1] = unitsExponent;

            return numberAndExponent;
        }

        /// <summary>
        /// Rounds both a number and the power of 10 to dsiplay with that number.
        /// </summary>
        /// <param name="input"></param>
        /// <returns>[0] is the rounded number, [1] is the power of ten.</returns>
        public decimal[] GetNumber(decimal input)
        {
            return this.GetNumber(input, false);
        }

        /// <summary>
        /// SetupForUnitsType overwrites this instance's prefix, mode and digits first.
        /// GetNumberString(input) uses UnitsType.None, so element 1 holds only the prefix text and
        /// the units text is appended here after it.
        /// </summary>
        public string ToString(decimal input, UnitsType units)
        {
            this.SetupForUnitsType(units);
            string[] numAndPrefix = this.GetNumberString(input);

            return numAndPrefix[0] + " " + numAndPrefix[1] + Zalrotor.RF.RSA.Shared.AttributedEnum.ToString(units);
        }

        public string[] GetNumberString(decimal input)
        {
            return GetNumberString(input, UnitsType.None);
        }

        public string[] GetNumberString(decimal input, UnitsType units)
        {
            return GetNumberString(input, units, false);
        }

        public string[] GetNumberString(decimal input, bool roundUp)
        {
            return GetNumberString(input, UnitsType.None, roundUp);
        }

        /// <summary>
        /// Rounding and scaling happen first; the decimal result is then converted to double for
        /// FormatValue, which picks its number format from RoundingMode.
        /// </summary>
        public string[] GetNumberString(decimal input, UnitsType units, bool roundUp)
        {
            int unitsExponent = 0;
            int decimalDigits = 0;
            decimal unitsScaling = 0;
            decimal valScaled = this.RoundAndAdjustNumber(input, roundUp, out unitsExponent, out unitsScaling, out decimalDigits);

            //do this at the very end after everything has been adjusted for all values
            string[] tuple = FormattedDoubleNumber.FormatValue((double)valScaled, decimalDigits, units, this.GetUnitsPrefix(unitsExponent), this.RoundingMode);

            return tuple;
        }

        /// <summary>
        /// Fixed and BaseUnits round the unscaled value to a power-of-ten step before scaling,
        /// while the other modes scale first so their digit counts apply in prefix units.
        /// </summary>
        private decimal RoundAndAdjustNumber(decimal valueIn, bool roundUp, out int unitsExponent, out decimal unitsScaling, out int decimalDigits)
        {
            decimal valScaled;
            if ((this.m_mode == RoundMode.Fixed) || (this.m_mode == RoundMode.BaseUnits))
            {
                // With Auto prefix the step exponent D is capped at the input's band exponent, so
                // a step is never larger than one prefix unit while the value stays in its band;
                // for example, NumberDigits 1 on 12340 gives D 1, decimalDigits -1, then scaling
                // to 12.34 with exponent 3 gives decimalDigits -1 + 3 = 2.
                int D = m_numDigits;
                if (m_unitsPrefix == MetricPrefix.Auto)
                {
                    decimal tmpScaling;
                    int exp = GetUnitsPowerOfTen(valueIn, out tmpScaling);
                    if (m_numDigits > exp)
                        D = exp;
                }
                valScaled = this.RoundNumber(valueIn, roundUp, out decimalDigits, D);
                valScaled = this.ScaleForUnits(valScaled, out unitsExponent, out unitsScaling);
                // Converts the step from base-unit digits into digits after the decimal point in
                // prefix units.
                decimalDigits = decimalDigits + unitsExponent;

                return valScaled;
            }


            valScaled = this.ScaleForUnits(valueIn, out unitsExponent, out unitsScaling);
            valScaled = this.RoundNumber(valScaled, roundUp, out decimalDigits);


            // Decimal mode reports NumberDigits directly, so a negative setting is clamped to 0
            // before it reaches the F format string.
            if (decimalDigits < 0)
                decimalDigits = 0;

            return valScaled;
        }

        /// <summary>
        /// Auto picks the divisor from the value's magnitude; any other prefix uses that prefix's
        /// factor whatever the value.
        /// </summary>
        private decimal ScaleForUnits(decimal val, out int unitsExponent, out decimal unitsScaling)
        {
            if (this.m_unitsPrefix == MetricPrefix.Auto)
            {
                unitsExponent = this.GetUnitsPowerOfTen(val, out unitsScaling);
            }
            else
            {
                unitsExponent = this.GetUnitsPowerOfTen(this.m_unitsPrefix, out unitsScaling);
            }

            val = val / unitsScaling;

            return val;
        }

        /// <summary>
        /// Uses the configured NumberDigits; only the Fixed/BaseUnits path passes a capped count.
        /// </summary>
        private decimal RoundNumber(decimal val, bool roundUp, out int decimalDigits)
        {
            return RoundNumber(val, roundUp, out decimalDigits, this.m_numDigits);
        }

        private decimal RoundNumber(decimal val, bool roundUp, out int decimalDigits, int numDigits)
        {
            decimal valRounded = val;
            // Decimal and None report this count as is; Significant and Fixed/BaseUnits replace it
            // below.
            decimalDigits = this.m_numDigits;
            switch (this.m_mode)
            {
                case RoundMode.Significant:
                    // Zero skips the logarithm, which is undefined at 0, and is returned
                    // unchanged.
                    if (val != 0)
                    {
                        // MSD is the count of integer digits. For example, 123.4 gives MSD 3 and
                        // 0.05 gives MSD -0.3 floored to -1.
                        int MSD = (int)Math.Floor(Math.Log10((double)Math.Abs(val)) + 1);
                        decimalDigits = numDigits - MSD;
                        if (decimalDigits < 0)
                            decimalDigits = 0;

                        // Dividing by 10^MSD brings the magnitude below 1, so rounding to
                        // numDigits decimals keeps numDigits significant digits; 12.345 with 3
                        // digits gives MSD 2 and decimalDigits 1, and 0.12345 rounds to 0.123,
                        // which multiplies back to 12.3.
                        decimal tenToMSD = (decimal)Math.Pow(10, MSD);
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
                        // Rounds to a whole multiple of 10^numDigits and reports -numDigits
                        // decimals, which the caller offsets by the units exponent.
                        decimal tenToN = (decimal)Math.Pow(10, numDigits);
                        val = val / tenToN;

                        valRounded = tenToN * RSAMath.Round(val, 0, roundUp);
                        decimalDigits = -numDigits;
                    }
                    break;
                // The value passes through unrounded.
                case RoundMode.None:
                    break;
            }

            return valRounded;
        }

        /// <summary>
        /// Chooses the engineering band by absolute value: the exponent of the largest power of
        /// 1000 not above it, with the factor built through the decimal scale constructor. For
        /// example, 0.0047 gives -3 and factor 0.001, so it scales to 4.7. Values under 1e-18, zero
        /// included, fall into the -21 band, and anything from 1e12 up uses 12.
        /// </summary>
        private int GetUnitsPowerOfTen(decimal val, out decimal powerOfTen)
        {
            val = Math.Abs(val);
            if (val < new decimal(1, 0, 0, false, 18))
            {
                powerOfTen = new decimal(1, 0, 0, false, 21);
                return (-21);
            }
            else if (val < new decimal(1, 0, 0, false, 15))
            {
                powerOfTen = new decimal(1, 0, 0, false, 18);
                return (-18);
            }
            else if (val < new decimal(1, 0, 0, false, 12))
            {
                powerOfTen = new decimal(1, 0, 0, false, 15);
                return (-15);
            }
            else if (val < new decimal(1, 0, 0, false, 9))
            {
                powerOfTen = new decimal(1, 0, 0, false, 12);
                return (-12);
            }
            else if (val < new decimal(1, 0, 0, false, 6))
            {
                powerOfTen = new decimal(1, 0, 0, false, 9);
                return (-9);
            }
            else if (val < new decimal(1, 0, 0, false, 3))
            {
                powerOfTen = new decimal(1, 0, 0, false, 6);
                return (-6);
            }
            else if (val < new decimal(1))
            {
                powerOfTen = new decimal(1, 0, 0, false, 3);
                return (-3);
            }
            else if (val < new decimal(1000))
            {
                powerOfTen = new decimal(1);
                return (0);
            }
            else if (val < new decimal(1000000))
            {
                powerOfTen = new decimal(1000);
                return (3);
            }
            else if (val < new decimal(1000000000))
            {
                powerOfTen = new decimal(1000000);
                return (6);
            }
            else if (val < new decimal(1000000000000))
            {
                powerOfTen = new decimal(1000000000);
                return (9);
            }
            else // (val >= new decimal(1000000000000))
            {
                powerOfTen = new decimal(1000000000000);
                return (12);
            }
        }

        /// <summary>
        /// Maps a fixed prefix to its exponent and factor; any member not listed, Auto included,
        /// falls to the default of exponent 0 and factor 1.
        /// </summary>
        private int GetUnitsPowerOfTen(MetricPrefix prefix, out decimal powerOfTen)
        {
            switch (prefix)
            {
                case MetricPrefix.z:
                    powerOfTen = new decimal(1, 0, 0, false, 21);
                    return -21;
                case MetricPrefix.a:
                    powerOfTen = new decimal(1, 0, 0, false, 18);
                    return -18;
                case MetricPrefix.f:
                    powerOfTen = new decimal(1, 0, 0, false, 15);
                    return -15;
                case MetricPrefix.p:
                    powerOfTen = new decimal(1, 0, 0, false, 12);
                    return -12;
                case MetricPrefix.n:
                    powerOfTen = new decimal(1, 0, 0, false, 9);
                    return -9;
                case MetricPrefix.u:
                    powerOfTen = new decimal(1, 0, 0, false, 6);
                    return -6;
                case MetricPrefix.m:
                    powerOfTen = new decimal(1, 0, 0, false, 3);
                    return -3;
                case MetricPrefix.None:
                    powerOfTen = new decimal(1);
                    return 0;
                case MetricPrefix.k:
                    powerOfTen = new decimal(1000);
                    return 3;
                case MetricPrefix.M:
                    powerOfTen = new decimal(1000000);
                    return 6;
                case MetricPrefix.G:
                    powerOfTen = new decimal(1000000000);
                    return 9;
                case MetricPrefix.T:
                    powerOfTen = new decimal(1000000000000);
                    return 12;
                default:
                    powerOfTen = new decimal(1);
                    return 0;
            }
        }

        /// <summary>
        /// Casts the exponent straight to MetricPrefix, relying on those enum members having their
        /// exponents as numeric values; the member name serves as the prefix symbol and None gives
        /// an empty string.
        /// </summary>
        private string GetUnitsPrefix(decimal pwrOfTen)
        {
            MetricPrefix prefix = (MetricPrefix)((int)pwrOfTen);
            if (prefix == MetricPrefix.None)
                return String.Empty;
            else
                return prefix.ToString();
        }
    }
}
