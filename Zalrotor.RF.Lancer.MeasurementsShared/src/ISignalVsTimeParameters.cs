namespace Zalrotor.RF.Lancer.Measurements
{
    using Zalrotor.RF.Lancer.GPAnalogDemod;
    using Zalrotor.RF.RSA.Shared;

    /// <summary>
    /// Interface to the parameters for time domain measurements like
    /// Time Over View, Spectrogram, Magnitude vs Time, etc
    /// </summary>
    public interface ISignalVsTimeParameters : IDefaultable
    {
        /// <summary>
        /// Gets the graph parameters
        /// </summary>
        IGraphParameters Graph { get; }

        /// <summary>
        /// Gets the bottom of graph
        /// </summary>
        INumericParameter BottomOfGraph { get; }

        /// <summary>
        /// Gets the top of graph
        /// </summary>
        INumericParameter TopOfGraph { get; }

        /// <summary>
        /// Gets the vertical scale
        /// </summary>
        INumericParameter VerticalScale { get; }

        /// <summary>
        /// Gets the vertical offset
        /// </summary>
        INumericParameter VerticalOffset { get; }

        /// <summary>
        /// Gets the vertical auto scale
        /// </summary>
        IBooleanParameter VerticalAutoScale { get; }

        /// <summary>
        /// Gets the axis window for the vertical panel
        /// </summary>
        IAxisWindow VerticalAxisWindow { get; }

        /// <summary>
        /// Gets the max trace points
        /// </summary>
        IEnumParameter<MaxTracePoints> MaximumTracePoints { get; }

        /// <summary>
        /// Gets the decimation factor
        /// </summary>
        IReadOnlyNumericSetting DecimationFactor { get; }

        /// <summary>
        /// Gets the trace parameters
        /// </summary>
        ISignalVsTimeTraceParameters TraceParams { get; }

        /// <summary>
        /// Gets the generic traces for these measurements
        /// </summary>
        ITraceParametersCollection GenericTraces { get; }
    }
}
