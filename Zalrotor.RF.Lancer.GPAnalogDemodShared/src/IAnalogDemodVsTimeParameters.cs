/*
 * Groups the settings of a demodulation-versus-time view into one defaultable contract: vertical
 * and horizontal axis scaling, acquisition window, trace processing, averaging, and carrier
 * frequency and phase offset handling. The AM and PM parameter contracts extend it, so any member
 * added here must be served by both. Source settings can only be assigned, not read back.
 */
namespace Zalrotor.RF.Lancer.GPAnalogDemod
{
    using Zalrotor.RF.RSA.Shared;
    using Zalrotor.RF.Lancer.Sources;

    public interface IAnalogDemodVsTimeParameters : IDefaultable
    {
        IGraphParameters Graph { get; }
        INumericParameter BottomOfGraph { get; }
        INumericParameter TopOfGraph { get; }
        INumericParameter VerticalScale { get; }
        INumericParameter VerticalOffset { get; }
        IBooleanParameter VerticalAutoScale { get; }
        IAxisWindow VerticalAxisWindow { get; }

        /// <summary>
        /// MaxTracePointsHelper maps this choice to a decimation flag and a point cap: TenK gives
        /// 10000 points with decimation allowed, while NoLimit turns decimation off.
        /// </summary>
        IEnumParameter<MaxTracePoints> MaximumTracePoints { get; }
        IReadOnlyNumericSetting DecimationFactor { get; }
       
        IAnalogDemodVsTimeTraceParameters TraceParams { get; }
        ITraceParametersCollection GenericTraces { get; }

        INumericParameter MeasurementBandwidth { get; }
        INumericParameter BurstDetectThreshold { get;}

        IBooleanParameter EnableAverage { get; }
        INumericParameter NumberOfAverages { get;}

        IBooleanParameter CarrierFrequencyDetection { get; }
        INumericParameter FrequencyOffset { get; }

        INumericParameter PhaseOffset { get; }
        IBooleanParameter PhaseDetection { get; }

        INumericParameter AcquisitionStart { get; }
        INumericParameter AcquisitionLength { get;}

        INumericParameter HorizontalStart { get; }
        INumericParameter HorizontalScale { get; }
        IBooleanParameter  ResetTimeScale { get; }
        IAxisWindow HorizontalAxisWindow { get; }

        IBooleanParameter LoadFromMarker { get; }

        /// <summary>
        /// Holds a status rather than a value: waiting, requested, not available or done.
        /// </summary>
        IEnumParameter<LoadFromMarkerPIStatusType> LoadFromMarkerPI { get; }

        IEnumParameter<LoadFromMarkerPIStatusType> LoadFromMarkerPhasPI { get; }

        INumericParameter SampleFrequency { get; }

        IBooleanParameter ClearReadout { get; }

        IRFInputSourceSettings SourceSettings { set; }

    }
}
