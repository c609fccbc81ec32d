/*
 * Declares every setting of a spurious search as a parameter object that views and the measurement
 * bind to, rather than as plain values. Range choice works through WhichRanges,
 * SelectedSingleRange and SelectSingleRange, while Ranges holds the per-range filter, detector and
 * limit settings.
 */
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.GPRFAnalysis.Spurious
{
    /// <summary>
    /// Settings of the spurious search: ranges, which spurs to list, the power reference and the carrier
    /// that gives it, and the trace and graph.
    /// </summary>
    public interface ISpuriousParameters : IDefaultable
    {
        IEnumParameter<FrequencyRangeSelection> WhichRanges { get; }
        void SelectSingleRange(double frequency);
        IStringParameter SelectedSingleRange { get; }
        IEnumParameter<SpursSelection> IncludeSpurs { get; }
        IEnumParameter<PowerReferenceSelection> PowerReference { get; }
        INumericParameter ReferencePowerLevel { get; }
        INumericParameter CarrierFrequency { get; }
        INumericParameter CarrierIntegrationBandwidth { get; }
        INumericParameter CarrierResolutionBandwidth { get; }
        IEnumParameter<DetectorType> CarrierDetector { get; }
        INumericParameter CarrierThreshold { get; }
        INumericParameter CarrierChannelWidth { get; }
        IGraphParameters Graph { get; }
        ITraceParametersCollection Traces { get; }
        /// <summary>
        /// Traces is the general collection, and TraceParameters is the spurious trace with its
        /// multi-trace processing.
        /// </summary>
        ISpuriousTraceParameters TraceParameters { get; }
        ISpuriousScaleParameters Scale { get; }
        IEnumParameter<TracePoints> NumberTracePoints { get; }
        IEnumParameter<LimitsAppearance> ShowLimits { get; }
        ISpuriousMeasurementRangeCollection Ranges { get; }
        INumericParameter SpurNumber { get; }
        IBooleanParameter Reset { get; }
        IStringParameter RangeSelectedForEditing { get; }
        /// <summary>
        /// A separate LogFrequencyDisplay also exists on Scale; this interface does not tie the two
        /// together.
        /// </summary>
        IBooleanParameter LogFrequencyDisplay { get; }
    }
}
