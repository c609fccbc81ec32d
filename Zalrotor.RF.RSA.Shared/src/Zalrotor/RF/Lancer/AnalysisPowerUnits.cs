using System;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer
{
    /// <summary>
    /// Enumerations of the possible power units
    /// </summary>
    [Serializable]
    public enum AnalysisPowerUnits
    {
        /// <summary>
        /// Enum dBm
        /// </summary>
        dBm,

        /// <summary>
        /// Enum dBmV
        /// </summary>
        dBmV,

        /// <summary>
        /// Enum Watts
        /// </summary>
        Watts,

        /// <summary>
        /// Enum Volts
        /// </summary>
        Volts,

        /// <summary>
        /// Enum Amps
        /// </summary>
        Amps,

        /// <summary>
        /// Enum dBu
        /// </summary>
        dBuW,

        /// <summary>
        /// Enum dBuV
        /// </summary>
        dBuV,

        /// <summary>
        /// Enum dBuA
        /// </summary>
        dBuA,

        /// <summary>
        /// Enum dBW
        /// </summary>
        dBW,

        /// <summary>
        /// Enum dBV
        /// </summary>
        dBV,

        /// <summary>
        /// dBuV/M
        /// </summary>
        [ValueDescription("dBuV/m")]
        dBuVPerMeter,

        /// <summary>
        /// Enum dBuA
        /// </summary>
        [ValueDescription("dBuA/m")]
        dBuAPerMeter,
    }

    /// <summary>
    /// Helper to convert app enums into displayable values.
    /// 
    /// AnalysisPowerUnits are what the plugins support.
    /// UnitsType (in shared) are what's actually displayed.
    /// 
    /// There are two translations:
    ///     1) From AnalysisPowerUnits Parameter and logscale (bool) parameter to units, prefix, roundMode, and digits.  Then data is OutputIQ or unavailable.
    ///     2) From La= power parameter AnalysisPowerUnits to UnitsType.
    /// </summary>
    public static class PowerUnitsFormatHelper
    {
        /// <summary>
        /// Get format parameters from the power unit enum.  This is used only by the widebandpowerrangehelper.
        /// </summary>
        /// <param name="analysisUnits">Power unit type.</param>
        /// <param name="displayUnits">Units to display.</param>
        /// <param name="prefix">Prefix for scaling display.</param>
        /// <param name="mode">Mode for displaying a fixed point or other display.</param>
        /// <param name="digits">number of units after decimal point</param>
        public static void GetFormatParameters(AnalysisPowerUnits analysisUnits, out UnitsType displayUnits, out MetricPrefix prefix, out RoundMode mode, out int digits)
        {
            // Units
            displayUnits = LookupDisplayUnits(analysisUnits);

            // Formatting parameters
            bool perMeter = (analysisUnits == AnalysisPowerUnits.dBuAPerMeter || analysisUnits == AnalysisPowerUnits.dBuVPerMeter);
            // Per-meter units switch to significant-digit formatting. dBuVPerMeter gives no
            // prefix, Significant, 3 digits; Watts gives Nano, Decimal, 4; dBm gives no prefix,
            // Normal, 2.
            setFormatting(LogScale(analysisUnits), perMeter, out prefix, out mode, out digits);
        }

        /// <summary>
        /// Maps from AnalysisPowerUnits to UnitsType
        /// </summary>
        /// <param name="analysisUnits">Analysis Power Units Enum</param>
        /// <returns>Returned value.</returns>
        public static UnitsType LookupDisplayUnits(AnalysisPowerUnits analysisUnits)
        {
            // Units
            switch (analysisUnits)
            {
                // A one-to-one mapping. A new AnalysisPowerUnits member needs a case here or it
                // throws below.
                case (AnalysisPowerUnits.Watts):
                    return (UnitsType.W);
                case (AnalysisPowerUnits.dBW):
                    return (UnitsType.dBW);
                case (AnalysisPowerUnits.dBm):
                    return (UnitsType.dBm);
                case (AnalysisPowerUnits.dBuW):
                    return (UnitsType.dBuW);
                case (AnalysisPowerUnits.Volts):
                    return (UnitsType.V);
                case (AnalysisPowerUnits.dBV):
                    return (UnitsType.dBV);
                case (AnalysisPowerUnits.dBmV):
                    return (UnitsType.dBmV);
                case (AnalysisPowerUnits.dBuV):
                    return (UnitsType.dBuV);
                case (AnalysisPowerUnits.Amps):
                    return (UnitsType.A);
                case (AnalysisPowerUnits.dBuA):
                    return (UnitsType.dBuA);
                case (AnalysisPowerUnits.dBuVPerMeter):
                    return (UnitsType.dBuVPerMeter);
                case (AnalysisPowerUnits.dBuAPerMeter):
                    return (UnitsType.dBuAPerMeter);
                default:
                    // Also reached by integers cast to AnalysisPowerUnits that match no member.
                    throw new ApplicationException("Unrecognized amplitude units");
            }
        }

        /// <summary>
        /// Returns if result should be in a logarithmic scale.
        /// </summary>
        /// <param name="analysisUnits">Analysis Power Units Enum</param>
        /// <returns><c>true</c> if this instance [can log scale] the specified analysis units; otherwise, <c>false</c>.</returns>
        public static bool LogScale(AnalysisPowerUnits analysisUnits)
        {
            // Only Watts, Volts and Amps are linear. Every other member, including any added
            // later, counts as logarithmic.
            return (analysisUnits != AnalysisPowerUnits.Watts && analysisUnits != AnalysisPowerUnits.Volts && analysisUnits != AnalysisPowerUnits.Amps);
        }

        /// <summary>
        /// Returns true if is power unit.
        /// </summary>
        /// <param name="analysisUnits">Analysis Power Units Enum</param>
        /// <returns><c>true</c> if [is power units] the specified analysis units; otherwise, <c>false</c>.</returns>
        public static bool IsPowerUnits(AnalysisPowerUnits analysisUnits)
        {
            // Only dBm, dBW, dBuW and Watts count as power. The voltage, current and per-meter
            // units, dBmV included, return false.
            return analysisUnits == AnalysisPowerUnits.dBm || analysisUnits == AnalysisPowerUnits.dBW || analysisUnits == AnalysisPowerUnits.dBuW || analysisUnits == AnalysisPowerUnits.Watts;
        }

        /// <summary>
        /// Sets the formatting based on if it is log scale or not
        /// </summary>
        /// <param name="log">If log scale or not</param>
        /// <param name="truncate">Shorten the scale because of large numbers</param>
        /// <param name="prefix">Units Prefix</param>
        /// <param name="mode">Round mode</param>
        /// <param name="digits">Placement after decimal point</param>
        private static void setFormatting(bool log, bool truncate, out MetricPrefix prefix, out RoundMode mode, out int digits)
        {
            // Linear units use the nano prefix with 4 decimal places; log units use no prefix and
            // 2 digits with normal rounding.
            prefix = (log ? MetricPrefix.None : MetricPrefix.n);
            mode = log ? RoundMode.Decimal : RoundMode.Decimal;
            digits = log ? 2 : 4;
            // truncate replaces the mode and digits but keeps the prefix that log chose.
            if (truncate)
            {
                mode = RoundMode.Significant;
                digits = 3;
            }
        }
    }
}
