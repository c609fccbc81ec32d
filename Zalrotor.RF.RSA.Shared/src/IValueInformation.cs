namespace Zalrotor.RF.RSA.Shared
{
    /// <summary>
    /// Describes the range, units and formatting of a value.
    /// </summary>
    public interface IValueInformation
    {
        /// <summary>
        /// This is the only settable member of the interface.
        /// </summary>
        bool Absolute { get; set; }
        string DisplayName { get; }
        bool Sort { get; }
        /// <summary>
        /// Minimum and Maximum give the allowed range as doubles.
        /// </summary>
        double Minimum { get; }
        double Maximum { get; }
        UnitsType Units { get; }
        MetricPrefix UnitsPrefix { get; }
        /// <summary>
        /// The rounding mode, NumberDigits and UnitsPrefix together control how the value is
        /// displayed.
        /// </summary>
        RoundMode RoundingMode { get; }
        int NumberDigits { get; }
        /// <summary>
        /// When false, repeated values are not accepted.
        /// </summary>
        bool DuplicatesAllowed { get; }
    }
}
