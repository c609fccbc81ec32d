/*
 * Settings of the time overview: trace and graph settings, power units and reference level, and
 * the vertical scale (autoscale, top, bottom, dB per division). It also covers the acquisition and
 * horizontal time windows, the trigger level display, the RF input source, the maximum trace
 * points and a read-only decimation factor.
 */
namespace Zalrotor.RF.Lancer.Measurements
{
    using Zalrotor.RF.Lancer.Sources;
    using Zalrotor.RF.Lancer.GPAnalogDemod;
    using Zalrotor.RF.RSA.Shared;

    /// <summary>
    /// Interface to the parameters of the time overview measurement
    /// </summary>
    public interface ITimeOverviewParameters : IDefaultable
    {
        ITimeOverviewTraces Traces { get; }

        IGraphParameters Graph { get; }

        ITraceParametersCollection GenericTraces { get; }

        IEnumParameter<AnalysisPowerUnits> PowerUnits { get; }

        INumericParameter ReferenceLevel { get; }

        IEnumParameter<OverviewControl> ControlParameter { get; }

        IBooleanParameter VerticalAutoScale { get; }

        IBooleanParameter VerticalResetScale { get; }

        INumericParameter TopOfGraph { get; }

        INumericParameter BottomOfGraph { get; }

        INumericParameter dBPerDiv { get; }

        INumericParameter VerticalScale { get; }

        IAxisWindow VerticalAxisWindow { get; }

        INumericParameter AcquisitionStart { get; }

        INumericParameter AcquisitionLength { get; }

        INumericParameter HorizontalStart { get; }

        INumericParameter HorizontalScale { get; }

        IBooleanParameter ResetTimeScale { get; }

        IAxisWindow HorizontalAxisWindow { get; }

        IBooleanParameter ShowTriggerLevel { get; }

        /// <summary>
        /// The only settable member, so the source settings can be replaced as a whole.
        /// </summary>
        IRFInputSourceSettings SourceSettings { get; set; }

        IEnumParameter<MaxTracePoints> MaximumTracePoints { get; }

        IReadOnlyNumericSetting DecimationFactor { get; }
    }
}
