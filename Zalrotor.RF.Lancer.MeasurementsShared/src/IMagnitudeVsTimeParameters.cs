namespace Zalrotor.RF.Lancer.Measurements
{
    using Zalrotor.RF.Lancer.Sources;
    using Zalrotor.RF.RSA.Shared;

    /// <summary>
    /// Interface to the parameters for time domain measurements like
    /// Time Over View, Spectrogram, Magnitude vs Time, etc
    /// </summary>
    public interface IMagnitudeVsTimeParameters : 
        ISignalVsTimeParameters,
        IDefaultable
    {
        /// <summary>
        /// Gets the reference level trace
        /// </summary>
        INumericParameter ReferenceLevel { get; }

        /// <summary>
        /// Gets the power units trace
        /// </summary>
        IEnumParameter<AnalysisPowerUnits> PowerUnits { get; }

        /// <summary>
        /// Gets the vertical reset scale trace
        /// </summary>
        IBooleanParameter VerticalResetScale { get; }

        /// <summary>
        /// Gets the db/div trace
        /// </summary>
        INumericParameter dBPerDiv { get; }

        /// <summary>
        /// Gets the bandwidth method type
        /// </summary>
        IEnumParameter<BandwidthMethodType> BandwidthMethod { get; }

        /// <summary>
        /// Gets the time domain bandwidth
        /// </summary>
        INumericParameter TimeDomainBW { get; }

        /// <summary>
        /// Gets the actual time domain bandwidth
        /// </summary>
        INumericParameter ActualTimeDomainBW { get; }

        /// <summary>
        /// Gets the effective/hardware measurement bandwidth
        /// </summary>
        INumericParameterEx MeasurementBandwidth { get; }

        /// <summary>
        /// Gets the measurement traces
        /// </summary>
        IMagnitudeVsTimeTraces Traces { get; }

        /// <summary>
        /// Gets the show trigger level
        /// </summary>
        IBooleanParameter ShowTriggerLevel { get; }

        /// <summary>
        /// Gets or sets the source for this measurement
        /// </summary>
        IRFInputSourceSettings SourceSettings { get; set; }
    }
}
