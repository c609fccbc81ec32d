/*
 * Declares the contracts for pulse analysis: parameter sets that extend IDefaultable, result sets
 * that hand out scalar, array, waveform and FFT results, the enums that select measurement time
 * windows and result kinds, and PulseDetails, a sequentially laid-out record of one pulse's
 * measured points. Settings are exposed as INumericParameter, IBooleanParameter and IEnumParameter
 * objects rather than plain values, and results as IScalarResult, FloatArray and IWaveformResult
 * objects. PulseResultType is the common key: it selects a train result, a per-result enable flag,
 * a trace or histogram result type and an array's x scaling. Code holding only IPulseTrainResults
 * cannot reach arrays, scaling setters or InvalidateAll, which live on the internal interface that
 * extends it.
 */
using System;
using System.Runtime.InteropServices;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.PulseAnalysis
{
    /// <summary>
    /// Every setting is a get-only property returning a parameter object, so callers change a value
    /// through that object rather than by assigning the property. The interface itself declares no
    /// setters.
    /// </summary>
    public interface IPulseParameters : IDefaultable
    {
        INumericParameter PowerThreshold { get; }

        INumericParameter TimeThreshold { get; }

        IEnumParameter<PulseMeasurementFilter> MeasurementFilter { get; }

        INumericParameter MeasurementBW { get; }

        INumericParameter MeasurementFilterBW { get; }

        IBooleanParameter EnableMaxNumberOfPulses { get; }

        INumericParameter MaxNumberOfPulses { get; }

        IEnumParameter<PulseFrequencyOffsetType> FrequencyOffsetType { get; }

        INumericParameter ManualFrequencyOffset { get; }

        INumericParameter FrequencyError { get; }

        IEnumParameter<PulseSignalType> SignalType { get; }

        IEnumParameter<PulseFiftyPercentLevel> FiftyPercentLevel { get; }

        IEnumParameter<PulseRiseFall> RiseFall { get; }

        INumericParameter PhaseMeasurementLocation { get; }

        IEnumParameter<PulsePointLocationMethod> PointLocationMethod { get; }

        IEnumParameter<PulseResultType> ResultType { get; }

        INumericParameter PulseNumber { get; }

        INumericParameter ZeroBasedPulseNumber { get; }

        INumericParameter EstimatedChirpLength { get; }

        INumericParameter EstimatedChirpSlope { get; }

        INumericParameter ChirpSlope { get; }

        IBooleanParameter EnableIPRAmpCorrection { get; }

        INumericParameter IPRKeepOutTime { get; }

        /// <summary>
        /// MeasTimeType is a PulseMeasurementTimeType. Each IPulseMeasTime member below carries its
        /// own method, reference level, offset and both lengths.
        /// </summary>
        IEnumParameter<PulseMeasurementTimeType> MeasTimeType { get; }

        IPulseMeasTime FreqDomainMeasTime { get; }

        IPulseMeasTime RippleMeasTime { get; }

        IPulseMeasTime OvershootMeasTime { get; }

        IPulseMeasTime ImpulseResponseMeasTime { get; }
    }

    /// <summary>
    /// Groups the settings of one measurement time window. Because it extends IDefaultable itself,
    /// each window can be defaulted separately from the IPulseParameters that holds it.
    /// </summary>
    public interface IPulseMeasTime : IDefaultable
    {
        /// <summary>
        /// PulseMeasurementTimeMethodType has two members, Absolute (0) and Relative (1).
        /// AbsoluteLength and RelativeLength are both present whichever method is chosen.
        /// </summary>
        IEnumParameter<PulseMeasurementTimeMethodType> TimeMethod { get; }

        INumericParameter RefLevel { get; }

        INumericParameter StartOffset { get; }

        INumericParameter AbsoluteLength { get; }

        INumericParameter RelativeLength { get; }
    }

    /// <summary>
    /// Train-wide results are reached by pairing a PulseResultType with a StatisticsType in one
    /// method, not through one property per result. Only the four summary values below get their
    /// own properties.
    /// </summary>
    public interface IPulseTrainResults
    {
        IScalarResult GetResult(PulseResultType resultType, StatisticsType statisticsType);

        /// <summary>
        /// Takes the caller's ImplicitXWaveform and returns the x range through out parameters
        /// instead of per-point x values. C# requires every implementation to assign xStart and
        /// xLength before a normal return, so they hold values whatever the returned status is.
        /// Callers should check the FFTTraceResultStatus before using them.
        /// </summary>
        FFTTraceResultStatus GetFFTTraceResult(PulseResultType resultType, ImplicitXWaveform waveform, out double xStart, out double xLength);

        IScalarResult FrequencyError { get; }

        IScalarResult EstimatedChirpSlope { get; }

        IScalarResult CumulativeNofPulses { get; }

        IScalarResult OnThreshold { get; }

        /// <summary>
        /// Answers per result type as a plain bool rather than as an IScalarResult.
        /// </summary>
        bool AverageTxInvalid(PulseResultType resultType);

    }

    /// <summary>
    /// Extends the public train results with array access, x scaling and InvalidateAll. Callers
    /// given only IPulseTrainResults see none of these.
    /// </summary>
    public interface IPulseTrainResultsInternal : IPulseTrainResults
    {
        FloatArray GetArrayResult(PulseResultType resultType);

        /// <summary>
        /// Ripple and overshoot arrays are fetched per UnitsType rather than through
        /// GetArrayResult, and each has its own x-scaling setter and scalar getter taking a unit.
        /// </summary>
        FloatArray GetArrayResultRipple(UnitsType powerUnits);

        FloatArray GetArrayResultOvershoot(UnitsType powerUnits);

        /// <summary>
        /// Scaling is set per result type. SetArrayResultFullScale takes only a float, with no
        /// result type or unit to pick a target.
        /// </summary>
        void SetArrayResultXScaling(PulseResultType resultType, float xScale);

        void SetArrayResultXScalingRipple(UnitsType units, float xScale);

        void SetArrayResultXScalingOvershoot(UnitsType units, float xScale);

        void SetArrayResultFullScale(float fullScale);

        IScalarResult GetResultRipple(StatisticsType statisticsType, UnitsType powerUnits);

        IScalarResult GetResultOvershoot(StatisticsType statisticsType, UnitsType powerUnits);

        /// <summary>
        /// Takes no arguments, so it cannot be limited to one result type.
        /// </summary>
        void InvalidateAll();
    }

    /// <summary>
    /// GetEnableParameter returns one IBooleanParameter per PulseResultType. With 27 members in
    /// that enum, a table can hold up to 27 such flags.
    /// </summary>
    public interface IResultsTableParameters : IDefaultable
    {
        INumericParameter ReferenceLevel { get; }

        IEnumParameter<AnalysisPowerUnits> PowerUnits { get; }

        IBooleanParameter GetEnableParameter(PulseResultType result);
    }

    /// <summary>
    /// Counts and validity flags come back as parameter objects (INumericParameter,
    /// IBooleanParameter), while measured values come back as IScalarResult.
    /// </summary>
    public interface IResultsTableResults
    {
        IPulseTrainResults TrainResults { get; }

        ISinglePulseResultCollection SinglePulseResultsArray { get; }

        INumericParameter TotalNumOfPulses { get; }

        IScalarResult PulseFrequency { get; }

        IScalarResult FrequencyError { get; }

        /// <summary>
        /// Pairs the FrequencyError result with the PulseFrequencyOffsetType it was reported under.
        /// </summary>
        IEnumParameter<PulseFrequencyOffsetType> FrequencyErrorType { get; }

        IBooleanParameter ResultsAreValid { get; }

        IBooleanParameter ResultsReprocessed { get; }

        IScalarResult TriggerPosition { get; }

        IScalarResult AllPulsesTimeWindow { get; }

        INumericParameter NumberNewPulses { get; }
    }

    /// <summary>
    /// Declares many of the same graph, scale and unit members as IStatisticsParameters but shares
    /// no base interface with it. A member added to one is not picked up by the other.
    /// </summary>
    public interface IPulseTraceParameters : IDefaultable
    {
        IGraphParameters Graph { get; }

        IPulseTraceTraces Traces { get; }

        ITraceParametersCollection GenericTraces { get; }

        INumericParameter HorizontalScale { get; }

        INumericParameter HorizontalOffset { get; }

        IBooleanParameter HorizontalAutoScale { get; }

        IBooleanParameter HorizontalResetScale { get; }

        IAxisWindow HorizontalAxisWindow { get; }

        INumericParameter ReferenceLevel { get; }

        IEnumParameter<AnalysisPowerUnits> PowerUnits { get; }

        IBooleanParameter VerticalAutoScale { get; }

        IBooleanParameter VerticalResetScale { get; }

        INumericParameter TopOfGraph { get; }

        INumericParameter BottomOfGraph { get; }

        INumericParameter MidGraph { get; }

        INumericParameter dBPerDiv { get; }

        INumericParameter VerticalScale { get; }

        IAxisWindow VerticalAxisWindow { get; }

        IBooleanParameter ShowPoints { get; }

        IEnumParameter<PulsePulseTraceFullScaleType> FullScaleType { get; }

        IEnumParameter<PulseResultType> ResultType { get; }

        /// <summary>
        /// Returns an OffsetMode value directly rather than a parameter object, so it cannot be
        /// changed through this interface. VerticalOffset is the adjustable value beside it.
        /// </summary>
        OffsetMode VerticalScalingOffsetMode { get; }

        INumericParameter VerticalOffset { get; }
    }

    /// <summary>
    /// Repeats the graph and axis members of IPulseTraceParameters and adds plot type, FFT and
    /// histogram indicator positions, and histogram bin settings.
    /// </summary>
    public interface IStatisticsParameters : IDefaultable
    {
        IGraphParameters Graph { get; }

        IStatisticsTraces Traces { get; }

        ITraceParametersCollection GenericTraces { get; }

        INumericParameter HorizontalScale { get; }

        INumericParameter HorizontalOffset { get; }

        IBooleanParameter HorizontalAutoScale { get; }

        IBooleanParameter HorizontalResetScale { get; }

        IAxisWindow HorizontalAxisWindow { get; }

        INumericParameter ReferenceLevel { get; }

        IEnumParameter<AnalysisPowerUnits> PowerUnits { get; }

        IBooleanParameter VerticalAutoScale { get; }

        IBooleanParameter VerticalResetScale { get; }

        INumericParameter TopOfGraph { get; }

        INumericParameter BottomOfGraph { get; }

        INumericParameter MidGraph { get; }

        INumericParameter dBPerDiv { get; }

        INumericParameter VerticalScale { get; }

        IAxisWindow VerticalAxisWindow { get; }

        IEnumParameter<PulseStatisticsPlotType> PlotType { get; }

        IEnumParameter<PulseResultType> ResultType { get; }

        OffsetMode VerticalScalingOffsetMode { get; }

        INumericParameter VerticalOffset { get; }

        /// <summary>
        /// The indicator x positions are settings here. Their matching y values and on-trace x
        /// values are results in IStatisticsResults, so each indicator spans both interfaces.
        /// </summary>
        INumericParameter FftPlotIndicatorXVal { get; }

        INumericParameter HistogramPlotIndicatorXVal { get; }

        /// <summary>
        /// A second PulseResultType, held separately from ResultType, so the histogram indicator's
        /// result kind can differ from the plotted one.
        /// </summary>
        IEnumParameter<PulseResultType> HistogramPlotIndicatorXValResultType { get; }

        /// <summary>
        /// ManualHistogramBins and CurHistogramBins are separate parameter objects; this interface
        /// does not say how one is derived from the other.
        /// </summary>
        INumericParameter ManualHistogramBins { get; }

        INumericParameter CurHistogramBins { get; }

        IEnumParameter<PulseStatisticsHistogramVerticalType> HistogramVertUnit { get; }

    }

    /// <summary>
    /// The four IWaveformResult members carry the same names as the four IStatisticsTraceParameters
    /// in IStatisticsTraces.
    /// </summary>
    public interface IStatisticsResults
    {
        IPulseTrainResults TrainResults { get; }

        ISinglePulseResultCollection SinglePulseResultsArray { get; }

        INumericParameter TotalNumOfPulses { get; }

        INumericParameter ReadoutPulseNumber { get; }

        INumericParameter ZeroBasedReadoutPulseNumber { get; }

        IBooleanParameter ResultsReprocessed { get; }

        /// <summary>
        /// Each trace is an IWaveformResult, while TraceResultType records which PulseResultType
        /// the traces were built for.
        /// </summary>
        IWaveformResult Trace { get; }

        IWaveformResult TraceFft { get; }

        IWaveformResult TraceTimeTrend { get; }

        IWaveformResult TraceHistogram { get; }

        IEnumParameter<PulseResultType> TraceResultType { get; }

        IScalarResult TriggerPosition { get; }

        IScalarResult AllPulsesTimeWindow { get; }

        IBooleanParameter SelectedPulseGap { get; }

        IScalarResult FftPlotIndicatorYVal { get; }

        IScalarResult FftPlotIndicatorXValOnTrace { get; }

        IScalarResult HistogramPlotIndicatorYVal { get; }

        IScalarResult HistogramPlotIndicatorXValOnTrace { get; }
    }

    /// <summary>
    /// Holds one trace parameter set for each of the four statistics plots.
    /// </summary>
    public interface IStatisticsTraces
    {
        IStatisticsTraceParameters Trace { get; }

        IStatisticsTraceParameters TraceFft { get; }

        IStatisticsTraceParameters TraceTimeTrend { get; }

        IStatisticsTraceParameters TraceHistogram { get; }
    }

    /// <summary>
    /// Values are explicit, 0 to 4, so reordering the members does not change their numbers.
    /// </summary>
    [Serializable]
    public enum PulseMeasurementTimeType
    {
        [ValueDescription("Freq-domain Linearity")]
        FreqDomainLinearity = 0,
        [ValueDescription("Impulse Response")]
        ImpulseResponse = 1,
        [ValueDescription("Freq Diff, Phase Diff")]
        FreqPhaseDiff = 2,
        /// <summary>
        /// Ripple and Overshoot carry no ValueDescription, unlike the three members above them.
        /// </summary>
        Ripple = 3,
        Overshoot = 4
    }

    [Serializable]
    public enum PulseMeasurementTimeMethodType
    {
        Absolute = 0,
        Relative = 1
    }

    /// <summary>
    /// Values are implicit and start at 0, so AvgON is 0, PkPower 1, and so on up to Time at 26,
    /// for 27 members. Inserting a member mid-list renumbers every later one, and any stored or
    /// serialized integer would then read as a different result.
    /// </summary>
    [Serializable]
    public enum PulseResultType
    {
        [ValueDescription("Average ON Power")]
        [ValueAbbreviation("Avg ON")]
        AvgON = 0,
        [ValueDescription("Peak Power")]
        [ValueAbbreviation("Peak")]
        PkPower,
        [ValueDescription("Average Transmitted Power")]
        [ValueAbbreviation("Avg Tx")]
        AvgTx,
        [ValueDescription("Pulse Width")]
        [ValueAbbreviation("Width")]
        Width,
        [ValueDescription("Rise Time")]
        [ValueAbbreviation("Rise")]
        Rise,
        [ValueDescription("Fall Time")]
        [ValueAbbreviation("Fall")]
        Fall,
        [ValueDescription("Repetition Interval (Sec)")]
        [ValueAbbreviation("Rep Int")]
        RepInt,
        [ValueDescription("Repetition Rate (Hz)")]
        [ValueAbbreviation("Rep Rate")]
        RepRate,
        [ValueDescription("Duty Factor (%)")]
        [ValueAbbreviation("Duty %")]
        DutyPct,
        [ValueDescription("Duty Factor (Ratio)")]
        [ValueAbbreviation("Duty")]
        DutyRatio,
        [ValueDescription("Ripple")]
        [ValueAbbreviation("Ripple")]
        Ripple,
        [ValueDescription("Ripple dB")]
        [ValueAbbreviation("Ripple dB")]
        RippleDB,
        [ValueDescription("Droop")]
        [ValueAbbreviation("Droop")]
        Droop,
        [ValueDescription("Droop dB")]
        [ValueAbbreviation("Droop dB")]
        DroopDB,
        [ValueDescription("Overshoot")]
        [ValueAbbreviation("Oshoot")]
        Overshoot,
        [ValueDescription("Overshoot dB")]
        [ValueAbbreviation("Oshoot dB")]
        OvershootDB,
        /// <summary>
        /// The abbreviation holds a non-ASCII character, so the file encoding must preserve it for
        /// the text to survive.
        /// </summary>
        [ValueDescription("Pulse-Pulse Phase Difference")]
        [ValueAbbreviation("Ø Diff")]
        PpPhase,
        [ValueDescription("Pulse-Pulse Freq Difference")]
        [ValueAbbreviation("F Diff")]
        PpFreq,
        [ValueDescription("RMS Freq Error")]
        [ValueAbbreviation("F Err RMS")]
        RMSFreqErr,
        [ValueDescription("Max Freq Error")]
        [ValueAbbreviation("F Err Max")]
        PkFreqErr,
        [ValueDescription("RMS Phase Error")]
        [ValueAbbreviation("Ø Err RMS")]
        RMSPhaseErr,
        [ValueDescription("Max Phase Error")]
        [ValueAbbreviation("Ø Err Max")]
        PkPhaseErr,
        [ValueDescription("Freq Deviation")]
        [ValueAbbreviation("Freq Dev")]
        FreqDev,
        [ValueDescription("Phase Deviation")]
        [ValueAbbreviation("Ø Dev")]
        PhaseDev,
        [ValueDescription("Impulse Response Amplitude")]
        [ValueAbbreviation("IPR Ampl")]
        IPRSidelobeAmplitude,
        [ValueDescription("Impulse Response Time")]
        [ValueAbbreviation("IPR Time")]
        IPRSidelobeOffsetTime,
        /// <summary>
        /// The last member, with value 26.
        /// </summary>
        [ValueDescription("Time")]
        [ValueAbbreviation("Time")]
        Time
    }

    /// <summary>
    /// Sequential layout keeps the fields in declaration order for interop marshaling, so
    /// inserting, removing or reordering a field changes the layout any unmanaged counterpart sees.
    /// A bool field is marshaled by default as a 4-byte Win32 BOOL.
    /// </summary>
    [StructLayout(LayoutKind.Sequential), Serializable]
    public struct PulseDetails
    {
        /// <summary>
        /// Plain ints that Invalidate does not touch.
        /// </summary>
        public int RiseIndex;
        public int FallIndex;
        public double XBaseRise;
        public float YBaseRise;
        public double XRiseTop;
        public float YRiseTop;
        public double XTopFall;
        public float YTopFall;
        public double XFallBase;
        public float YFallBase;
        /// <summary>
        /// The PulseValueStatus fields each follow the group of values they qualify. This one
        /// covers the base, rise, top and fall points declared above it.
        /// </summary>
        public PulseValueStatus LinesAndIntersectionsValid;
        public double Rise50percent;
        public PulseValueStatus Rise50percentValid;
        public double Fall50percent;
        public PulseValueStatus Fall50percentValid;
        public double XRiseL;
        public double XRiseH;
        public PulseValueStatus XRiseValid;
        public double XFallL;
        public double XFallH;
        public PulseValueStatus XFallValid;
        public double XPeak;
        public PulseValueStatus XPeakValid;
        public double XPhase;
        public PulseValueStatus XPhaseValid;
        public double FreqPhaseStartTime;
        public double FreqPhaseEndTime;
        public double FreqPhaseVectorsStartTime;
        public float PosFreqDeviation;
        public float NegFreqDeviation;
        public PulseValueStatus FreqDeviationValid;
        public float PosPhaseDeviation;
        public float NegPhaseDeviation;
        public PulseValueStatus PhaseDeviationValid;
        public float PosFreqError;
        public double XPosFreqError;
        public float NegFreqError;
        public double XNegFreqError;
        public float RMSFreqError;
        public PulseValueStatus FreqErrorValid;
        public float PosPhaseError;
        public double XPosPhaseError;
        public float NegPhaseError;
        public double XNegPhaseError;
        public float RMSPhaseError;
        public PulseValueStatus PhaseErrorValid;
        public float RippleU;
        public float RippleL;
        public double xRippleU;
        public double xRippleL;
        public PulseValueStatus RippleValid;
        public float XOvershootOffsetIndex;
        public float YOvershoot;
        public PulseValueStatus OvershootValid;
        public float XMainlobe;
        public float YMainlobe;
        public float XPosPeakSidelobe;
        public float XTraceStart;
        public float EstimatedChirpLength;
        public PulseValueStatus ImpulseResponseValid;
        /// <summary>
        /// The field names are used as they stand, because the sequential layout and any code
        /// reading these fields depend on them.
        /// </summary>
        public float RefLevelForPulthWidthRise;
        public float RefLevelForPulthWidthFall;
        public PulseValueStatus RefLevelsForPulseWidthValid;
        public double BeforeRise;
        public double BeforeFall;
        public double AfterFall;
        public double AfterRise;
        public PulseValueStatus RiseFallAndMarginValid;
        /// <summary>
        /// RecordsetId, AcquisitionGap and Complete carry no status of their own except
        /// AcquisitionGapValid. Invalidate leaves all three values unchanged.
        /// </summary>
        public int RecordsetId;
        public bool AcquisitionGap;
        public PulseValueStatus AcquisitionGapValid;
        public bool Complete;

        /// <summary>
        /// Sets all 17 PulseValueStatus fields to Invalid and leaves every measured value, index,
        /// id and flag as it was, so readers must check the status before using a value. As this is
        /// a struct, calling it on a copy, such as a value read from a list indexer or through a
        /// readonly field, changes only that copy.
        /// </summary>
        public void Invalidate()
        {
            this.AcquisitionGapValid = PulseValueStatus.Invalid;
            this.Fall50percentValid = PulseValueStatus.Invalid;
            this.FreqDeviationValid = PulseValueStatus.Invalid;
            this.FreqErrorValid = PulseValueStatus.Invalid;
            this.LinesAndIntersectionsValid = PulseValueStatus.Invalid;
            this.PhaseDeviationValid = PulseValueStatus.Invalid;
            this.PhaseErrorValid = PulseValueStatus.Invalid;
            this.RefLevelsForPulseWidthValid = PulseValueStatus.Invalid;
            this.RippleValid = PulseValueStatus.Invalid;
            this.OvershootValid = PulseValueStatus.Invalid;
            this.Rise50percentValid = PulseValueStatus.Invalid;
            this.RiseFallAndMarginValid = PulseValueStatus.Invalid;
            this.XFallValid = PulseValueStatus.Invalid;
            this.XPeakValid = PulseValueStatus.Invalid;
            this.XPhaseValid = PulseValueStatus.Invalid;
            this.XRiseValid = PulseValueStatus.Invalid;
            this.ImpulseResponseValid = PulseValueStatus.Invalid;
        }
    }
}
