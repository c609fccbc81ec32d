/*
 * A scalar analysis result: a double kept in base units, always set together with the acquisition
 * time span it covers, and readable in other units.
 */
using System;

namespace Zalrotor.RF.RSA.Shared
{
    /// <summary>
    /// A result that represents a scalar 
    /// </summary>
    public interface IScalarResult : IResult
    {
        double Value { get; }
        UnitsType BaseUnits { get; }

        /// <summary>
        /// The overloads vary in whether units and the fullResults flag are given; each returns a
        /// SetVal.
        /// </summary>
        SetVal SetValue(double val, AcquisitionTimeSpan timeSpan);
        SetVal SetValue(double val, AcquisitionTimeSpan timeSpan, UnitsType units);
        SetVal SetValue(double val, AcquisitionTimeSpan timeSpan, bool fullResults);
        SetVal SetValue(double val, AcquisitionTimeSpan timeSpan, UnitsType units, bool fullResults);
        double GetValue(UnitsType units);

        // Operations that support different string representations of the value
        string[] ToStrings();
        string[] ToStrings(MetricPrefix prefix, RoundMode mode, int numDigits);
        string[] ToStrings(RoundMode mode, int numDigits);

        /// <summary>
        /// Converts any value passed in between two units, not only the stored one.
        /// </summary>
        double Convert(double val, UnitsType fromUnits, UnitsType toUnits);

        /// <summary>
        /// Value and base-unit changes raise separate events, so listeners can tell a units change
        /// from a value change.
        /// </summary>
        event EventHandler ValueChanged;
        event EventHandler BaseUnitsChanged;
    }
}
