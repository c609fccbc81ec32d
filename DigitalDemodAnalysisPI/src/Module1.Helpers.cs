/*
 * Carries out the digital demodulation commands for the eye and trellis diagrams, the error vs
 * time displays and the signal vs time displays. Each command rebuilds a Display, or an I/Q trace,
 * from the current measurement through the Globals lookups. It then hands the chosen parameter or
 * result to a small setter, query or output routine that works through CA. Nothing is cached
 * between commands, so each call sees the measurement as it is now. Parameter setters and queries
 * skip silently when the parameter is missing, while the trace, scalar and marker routines report
 * a missing result or marker as an error in status.
 */
using System;
using System.Collections.Generic;
using Zalrotor.RF.Lancer.GPDigitalDemodAnalysis;
using Zalrotor.RF.RSA.PiNativeWrapperdll;
using Zalrotor.RF.RSA.Shared;
using CA = Zalrotor.RF.RSA.PiNativeWrapperdll.CABase.CA;

/// <summary>
/// The helpers the digital demodulation entry points call: vertical scale and offset, graticule,
/// traces, markers and the signal quality results of the eye/trellis diagrams, the error vs time and
/// the signal vs time displays. FETCh reads the latest results, READ (read true) first runs one
/// acquisition and waits for its results.
/// </summary>
internal partial class Module1
{
    /// <summary>What a display's commands work on.</summary>
    private sealed class Display
    {
        /// <summary>
        /// The display's measurement id; the marker commands look up their marker by it.
        /// </summary>
        public string Id;
        public INumericParameter Scale;
        public INumericParameter Offset;
        public IGraphParameters Graph;
        public IWaveformResult Trace;
        /// <summary>
        /// The frequency error for the diagrams and signal vs time; the error vs time display
        /// leaves it null.
        /// </summary>
        public IScalarResult Value;
    }

    #region Displays

    /// <summary>
    /// Results are fetched only when the parameters exist, so a null from either lookup gives a
    /// null Display. The measurement is looked up once for the parameters and once again for the
    /// results.
    /// </summary>
    private static unsafe Display Of(DiagramEnum meas, ParseStatusSrun* status)
    {
        IDiagramParameters p = DiagramGlobals.GetParameters(status, meas);
        IDiagramResults r = p == null ? null : DiagramGlobals.GetResults(status, meas);
        return r == null ? null : new Display { Id = DiagramGlobals.SetMeasId(meas), Scale = p.VerticalScale, Offset = p.VerticalOffset, Graph = p.Graph, Trace = r.ResultTrace, Value = r.FrequencyError };
    }

    /// <summary>
    /// Goes through ErrorVsTimeGlobals.GetMeasurement, which also overwrites the shared
    /// MeasurementId with this display's id.
    /// </summary>
    private static unsafe Display Of(EvsTimeEnum meas, ParseStatusSrun* status)
    {
        IErrorVsTimeMeasurement m = ErrorVsTimeGlobals.GetMeasurement(status, meas);
        // Value stays null because readHelper reads the error vs time results straight from the
        // measurement.
        return m == null ? null : new Display { Id = ErrorVsTimeGlobals.SetMeasId(meas), Scale = m.Parameters.VerticalScale, Offset = m.Parameters.VerticalOffset, Graph = m.Parameters.Graph, Trace = m.Results.Trace };
    }

    private static unsafe Display Of(SignalVsTimeEnum meas, ParseStatusSrun* status)
    {
        ISignalVsTimeParameters p = SignalVsTimeGlobals.GetParameters(status, meas);
        ISignalVsTimeResults r = p == null ? null : SignalVsTimeGlobals.GetResults(status, meas);
        return r == null ? null : new Display { Id = SignalVsTimeGlobals.SetMeasId(meas), Scale = p.VerticalScale, Offset = p.VerticalOffset, Graph = p.Graph, Trace = r.ResultTrace, Value = r.FrequencyError };
    }

    /// <summary>
    /// Returns the parameters shared by the signal quality measurement, or null when the signal
    /// quality id does not map to an IGPDigitalDemodMeasurementBase.
    /// </summary>
    internal static unsafe IGPDigitalDemodParameters GetGPDDAnalysis(ParseStatusSrun* status)
    {
        IGPDigitalDemodMeasurementBase m = CA.GetMeasurement(SignalQualityGlobals.MeasurementId, status) as IGPDigitalDemodMeasurementBase;
        return m == null ? null : m.SharedParameters;
    }

    #endregion

    #region Scale, offset and graticule

    /// <summary>
    /// The value is taken from the input list only when the parameter exists; with a null parameter
    /// neither the list nor the setting is touched.
    /// </summary>
    private static unsafe void SetNumeric(INumericParameter p, DTOListSrun* list, ParseStatusSrun* status) { if (p != null) CA.SetNumericParameter(p, CA.InputDouble(list), status); }

    /// <summary>
    /// Writes the parameter's current value to the output list; a null parameter writes nothing.
    /// </summary>
    private static unsafe void QueryNumeric(INumericParameter p, DTOListSrun* list, ParseStatusSrun* status) { if (p != null) CA.OutputNumericParameter(p, status, list); }

    private static unsafe void SetBool(IBooleanParameter p, DTOListSrun* list, ParseStatusSrun* status) { if (p != null) CA.SetBooleanParameter(p, CA.InputBool(list), status); }

    private static unsafe void QueryBool(IBooleanParameter p, DTOListSrun* list, ParseStatusSrun* status) { if (p != null) CA.OutputBooleanParameter(p, status, list); }

    /// <summary>
    /// Each overload resolves the display for its enum; the ?. chain turns a missing display into a
    /// null parameter, which SetNumeric skips.
    /// </summary>
    static internal unsafe void setVertScale(CPSrun* cp, DTOListSrun* inlist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status, DiagramEnum meas) { SetNumeric(Of(meas, status)?.Scale, inlist, status); }
    static internal unsafe void setVertScale(CPSrun* cp, DTOListSrun* inlist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status, EvsTimeEnum meas) { SetNumeric(Of(meas, status)?.Scale, inlist, status); }
    static internal unsafe void setVertScale(CPSrun* cp, DTOListSrun* inlist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status, SignalVsTimeEnum meas) { SetNumeric(Of(meas, status)?.Scale, inlist, status); }

    /// <summary>
    /// Queries leave the input list alone and fill only the output list.
    /// </summary>
    static internal unsafe void qryVertScale(CPSrun* cp, DTOListSrun* inlist, DTOListSrun* outlist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status, DiagramEnum meas) { QueryNumeric(Of(meas, status)?.Scale, outlist, status); }
    static internal unsafe void qryVertScale(CPSrun* cp, DTOListSrun* inlist, DTOListSrun* outlist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status, EvsTimeEnum meas) { QueryNumeric(Of(meas, status)?.Scale, outlist, status); }
    static internal unsafe void qryVertScale(CPSrun* cp, DTOListSrun* inlist, DTOListSrun* outlist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status, SignalVsTimeEnum meas) { QueryNumeric(Of(meas, status)?.Scale, outlist, status); }

    static internal unsafe void setVertOffset(CPSrun* cp, DTOListSrun* inlist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status, DiagramEnum meas) { SetNumeric(Of(meas, status)?.Offset, inlist, status); }
    static internal unsafe void setVertOffset(CPSrun* cp, DTOListSrun* inlist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status, EvsTimeEnum meas) { SetNumeric(Of(meas, status)?.Offset, inlist, status); }
    static internal unsafe void setVertOffset(CPSrun* cp, DTOListSrun* inlist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status, SignalVsTimeEnum meas) { SetNumeric(Of(meas, status)?.Offset, inlist, status); }

    static internal unsafe void qryVertOffset(CPSrun* cp, DTOListSrun* inlist, DTOListSrun* outlist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status, DiagramEnum meas) { QueryNumeric(Of(meas, status)?.Offset, outlist, status); }
    static internal unsafe void qryVertOffset(CPSrun* cp, DTOListSrun* inlist, DTOListSrun* outlist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status, EvsTimeEnum meas) { QueryNumeric(Of(meas, status)?.Offset, outlist, status); }
    static internal unsafe void qryVertOffset(CPSrun* cp, DTOListSrun* inlist, DTOListSrun* outlist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status, SignalVsTimeEnum meas) { QueryNumeric(Of(meas, status)?.Offset, outlist, status); }

    /// <summary>
    /// The eye/trellis and signal vs time forms share one name; the error vs time form has its own
    /// name, setEVTGraticuleState.
    /// </summary>
    static internal unsafe void setGraticuleState(CPSrun* cp, DTOListSrun* inlist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status, DiagramEnum meas) { SetBool(Of(meas, status)?.Graph.ShowGraticule, inlist, status); }
    static internal unsafe void setGraticuleState(CPSrun* cp, DTOListSrun* inlist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status, SignalVsTimeEnum meas) { SetBool(Of(meas, status)?.Graph.ShowGraticule, inlist, status); }
    static internal unsafe void setEVTGraticuleState(CPSrun* cp, DTOListSrun* inlist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status, EvsTimeEnum meas) { SetBool(Of(meas, status)?.Graph.ShowGraticule, inlist, status); }

    static internal unsafe void qryGraticuleState(CPSrun* cp, DTOListSrun* inlist, DTOListSrun* outlist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status, DiagramEnum meas) { QueryBool(Of(meas, status)?.Graph.ShowGraticule, outlist, status); }
    static internal unsafe void qryGraticuleState(CPSrun* cp, DTOListSrun* inlist, DTOListSrun* outlist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status, SignalVsTimeEnum meas) { QueryBool(Of(meas, status)?.Graph.ShowGraticule, outlist, status); }
    static internal unsafe void qryEVTGraticuleState(CPSrun* cp, DTOListSrun* inlist, DTOListSrun* outlist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status, EvsTimeEnum meas) { QueryBool(Of(meas, status)?.Graph.ShowGraticule, outlist, status); }

    #endregion

    #region I and Q traces

    private static unsafe ITraceParameters IQTrace(DiagramEnum meas, TraceType trace, ParseStatusSrun* status)
    {
        IIQDiagramParameters p = DiagramGlobals.GetParameters(status, meas) as IIQDiagramParameters;
        return p == null ? null : trace == TraceType.I ? p.ITrace : trace == TraceType.Q ? p.QTrace : p.FreqDevTrace;
    }

    /// <summary>
    /// There is no frequency deviation trace here: every value other than I, FreqDev included,
    /// selects the Q trace.
    /// </summary>
    private static unsafe ITraceParameters IQTrace(SignalVsTimeEnum meas, TraceType trace, ParseStatusSrun* status)
    {
        IIQVsTimeParameters p = SignalVsTimeGlobals.GetParameters(status, meas) as IIQVsTimeParameters;
        return p == null ? null : trace == TraceType.I ? p.ITrace : p.QTrace;
    }

    /// <summary>
    /// Enabling reads one boolean from the input list; a missing trace leaves the list unread.
    /// </summary>
    static internal unsafe void enableI(CPSrun* cp, DTOListSrun* inlist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status, DiagramEnum meas) { SetBool(IQTrace(meas, TraceType.I, status)?.Enable, inlist, status); }
    static internal unsafe void enableI(CPSrun* cp, DTOListSrun* inlist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status, SignalVsTimeEnum meas) { SetBool(IQTrace(meas, TraceType.I, status)?.Enable, inlist, status); }
    static internal unsafe void enableQ(CPSrun* cp, DTOListSrun* inlist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status, DiagramEnum meas) { SetBool(IQTrace(meas, TraceType.Q, status)?.Enable, inlist, status); }
    static internal unsafe void enableQ(CPSrun* cp, DTOListSrun* inlist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status, SignalVsTimeEnum meas) { SetBool(IQTrace(meas, TraceType.Q, status)?.Enable, inlist, status); }
    static internal unsafe void qryEnableI(CPSrun* cp, DTOListSrun* inlist, DTOListSrun* outlist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status, DiagramEnum meas) { QueryBool(IQTrace(meas, TraceType.I, status)?.Enable, outlist, status); }
    static internal unsafe void qryEnableI(CPSrun* cp, DTOListSrun* inlist, DTOListSrun* outlist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status, SignalVsTimeEnum meas) { QueryBool(IQTrace(meas, TraceType.I, status)?.Enable, outlist, status); }
    static internal unsafe void qryEnableQ(CPSrun* cp, DTOListSrun* inlist, DTOListSrun* outlist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status, DiagramEnum meas) { QueryBool(IQTrace(meas, TraceType.Q, status)?.Enable, outlist, status); }
    static internal unsafe void qryEnableQ(CPSrun* cp, DTOListSrun* inlist, DTOListSrun* outlist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status, SignalVsTimeEnum meas) { QueryBool(IQTrace(meas, TraceType.Q, status)?.Enable, outlist, status); }

    /// <summary>Makes the I or Q trace the selected (active) one.</summary>
    static internal unsafe void setSelectTrace(CPSrun* cp, DTOListSrun* inlist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status, DiagramEnum meas, TraceType trace) { ITraceParameters t = IQTrace(meas, trace, status); if (t != null) CA.SetBooleanParameter(t.Active, true, status); }
    /// <summary>
    /// Selection writes true to Active and takes no value from the input list.
    /// </summary>
    static internal unsafe void setSelectTrace(CPSrun* cp, DTOListSrun* inlist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status, SignalVsTimeEnum meas, TraceType trace) { ITraceParameters t = IQTrace(meas, trace, status); if (t != null) CA.SetBooleanParameter(t.Active, true, status); }
    /// <summary>
    /// Reports whether that trace is the active one.
    /// </summary>
    static internal unsafe void querySelectTrace(CPSrun* cp, DTOListSrun* inlist, DTOListSrun* outlist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status, DiagramEnum meas, TraceType trace) { QueryBool(IQTrace(meas, trace, status)?.Active, outlist, status); }
    static internal unsafe void querySelectTrace(CPSrun* cp, DTOListSrun* inlist, DTOListSrun* outlist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status, SignalVsTimeEnum meas, TraceType trace) { QueryBool(IQTrace(meas, trace, status)?.Active, outlist, status); }

    #endregion

    #region Results

    /// <summary>The trace's y values (the maximum of each point).</summary>
    private static unsafe void OutputTrace(IWaveformResult trace, ParseStatusSrun* status, DTOListSrun* outlist)
    {
        // Uses the same missing-result rule as OutputXYHelper but writes only y, so a 4 point
        // waveform gives 4 floats instead of 8.
        IWaveform w = trace == null ? null : trace.GetValue();
        if (w == null)
        {
            CA.SetError(status, ErrorCodeSrun.ExecutionError, "No results");
            return;
        }
        float[] y = new float[w.Count];
        for (int i = 0; i < y.Length; i++)
        {
            // Each point is asked for in the waveform's own x and y units, and only its maximum y
            // is kept.
            y[i] = w.GetPoint(i, w.XUnits, w.YUnits).yMaximum;
        }
        CA.OutputFloats(y, status, outlist);
    }

    /// <summary>
    /// A null result sets the error and writes nothing, so the query returns no value.
    /// </summary>
    private static unsafe void OutputScalar(IScalarResult result, bool integer, ParseStatusSrun* status, DTOListSrun* outlist)
    {
        if (result == null)
        {
            CA.SetError(status, ErrorCodeSrun.ExecutionError, "Result not available");
        }
        else if (integer)
        {
            // Math.Round rounds halves to even before the cast: 2.5 becomes 2 and 3.5 becomes 4.
            CA.OutputInteger((int)Math.Round(result.Value), status, outlist);
        }
        else
        {
            CA.OutputDouble(result.Value, status, outlist);
        }
    }

    /// <summary>
    /// With read false the latest results are used as they are; with true, CA.ReadNew runs first.
    /// </summary>
    private static unsafe void Read(bool read, ParseStatusSrun* status)
    {
        if (read)
        {
            CA.ReadNew(status);
        }
    }

    /// <summary>
    /// The acquisition, when asked for, runs before the display is looked up, so the value comes
    /// from the new results. DiagramResultEnum has only Value, so the frequency error is always
    /// what gets written.
    /// </summary>
    static internal unsafe void readHelper(CPSrun* cp, DTOListSrun* inlist, DTOListSrun* outlist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status, DiagramEnum meas, DiagramResultEnum result, bool read)
    {
        Read(read, status);
        Display d = Of(meas, status);
        if (d != null)
        {
            OutputScalar(d.Value, false, status, outlist);
        }
    }

    /// <summary>
    /// Same as the diagram form, but gives the signal vs time display's frequency error.
    /// </summary>
    static internal unsafe void readHelper(CPSrun* cp, DTOListSrun* inlist, DTOListSrun* outlist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status, SignalVsTimeEnum meas, SignalVsTimeResultEnum result, bool read)
    {
        Read(read, status);
        Display d = Of(meas, status);
        if (d != null)
        {
            OutputScalar(d.Value, false, status, outlist);
        }
    }

    /// <summary>Peak and RMS of the error, the symbol of the peak; the average is the RMS over the analysis.</summary>
    static internal unsafe void readHelper(CPSrun* cp, DTOListSrun* inlist, DTOListSrun* outlist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status, EvsTimeEnum meas, EvsTimeResultEnum result, bool read)
    {
        // GetMeasurement here also stores this display's id in the shared MeasurementId.
        Read(read, status);
        IErrorVsTimeMeasurement m = ErrorVsTimeGlobals.GetMeasurement(status, meas);
        if (m != null)
        {
            IErrorVsTimeResults r = m.Results;
            // Peak gives r.Peak, and PeakSymbol gives r.PeakLocation as a rounded integer, so 41.6
            // is written as 42. Average and Rms both fall to r.RMS.
            OutputScalar(result == EvsTimeResultEnum.Peak ? r.Peak : result == EvsTimeResultEnum.PeakSymbol ? r.PeakLocation : r.RMS, result == EvsTimeResultEnum.PeakSymbol, status, outlist);
        }
    }

    /// <summary>
    /// Writes the trace as x, y pairs through OutputXYHelper; no acquisition is started.
    /// </summary>
    static internal unsafe void fetchTrace(CPSrun* cp, DTOListSrun* inlist, DTOListSrun* outlist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status, EvsTimeEnum meas) { Display d = Of(meas, status); if (d != null) DiagramGlobals.OutputXYHelper(d.Trace, status, outlist); }
    static internal unsafe void fetchTrace(CPSrun* cp, DTOListSrun* inlist, DTOListSrun* outlist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status, SignalVsTimeEnum meas) { Display d = Of(meas, status); if (d != null) DiagramGlobals.OutputXYHelper(d.Trace, status, outlist); }

    static internal unsafe void fetchIQTrace(CPSrun* cp, DTOListSrun* inlist, DTOListSrun* outlist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status, SignalVsTimeEnum meas, TraceType trace)
    {
        IIQVsTimeResults r = SignalVsTimeGlobals.GetResults(status, meas) as IIQVsTimeResults;
        if (r != null)
        {
            DiagramGlobals.OutputXYHelper(trace == TraceType.I ? r.ITrace : r.QTrace, status, outlist);
        }
    }

    /// <summary>
    /// Writes y values only, through OutputTrace. These forms take no read flag and start no
    /// acquisition themselves.
    /// </summary>
    static internal unsafe void readTrace(CPSrun* cp, DTOListSrun* inlist, DTOListSrun* outlist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status, DiagramEnum meas) { Display d = Of(meas, status); if (d != null) OutputTrace(d.Trace, status, outlist); }
    static internal unsafe void readTrace(CPSrun* cp, DTOListSrun* inlist, DTOListSrun* outlist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status, EvsTimeEnum meas) { Display d = Of(meas, status); if (d != null) OutputTrace(d.Trace, status, outlist); }
    static internal unsafe void readTrace(CPSrun* cp, DTOListSrun* inlist, DTOListSrun* outlist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status, SignalVsTimeEnum meas) { Display d = Of(meas, status); if (d != null) OutputTrace(d.Trace, status, outlist); }

    static internal unsafe void readIQTrace(CPSrun* cp, DTOListSrun* inlist, DTOListSrun* outlist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status, DiagramEnum meas, TraceType trace)
    {
        // Trellis diagram results are not IQ diagram results, so they produce no output.
        IIQDiagramResults r = DiagramGlobals.GetResults(status, meas) as IIQDiagramResults;
        if (r != null)
        {
            OutputTrace(trace == TraceType.I ? r.ITrace : trace == TraceType.Q ? r.QTrace : r.FreqDevTrace, status, outlist);
        }
    }

    static internal unsafe void readIQTrace(CPSrun* cp, DTOListSrun* inlist, DTOListSrun* outlist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status, SignalVsTimeEnum meas, TraceType trace)
    {
        IIQVsTimeResults r = SignalVsTimeGlobals.GetResults(status, meas) as IIQVsTimeResults;
        if (r != null)
        {
            OutputTrace(trace == TraceType.I ? r.ITrace : r.QTrace, status, outlist);
        }
    }

    /// <summary>
    /// Runs the acquisition first when read is true, then returns the signal quality results. It
    /// gives null when the id does not map to a signal quality measurement.
    /// </summary>
    private static unsafe ISignalQualityResults SignalQuality(bool read, ParseStatusSrun* status)
    {
        Read(read, status);
        ISignalQualityMeasurement m = CA.GetMeasurement(SignalQualityGlobals.MeasurementId, status) as ISignalQualityMeasurement;
        return m == null ? null : m.Results;
    }

    /// <summary>The signal quality result a result name stands for; null for the ones the display does not give.</summary>
    private static IScalarResult SignalQualityResult(ISignalQualityResults r, MeasResults which)
    {
        // Each result name maps to one property; names with no case here return null, which
        // OutputScalar reports as Result not available.
        switch (which)
        {
            case MeasResults.EvmRms: return r.RMSEVM;
            case MeasResults.EvmPeak: return r.PeakEVM;
            case MeasResults.MagnitudeErrorRms: return r.RMSMagnitudeError;
            case MeasResults.MagnitudeErrorPeak: return r.PeakMagnitudeError;
            case MeasResults.PhaseErrorRms: return r.RMSPhaseError;
            case MeasResults.PhaseErrorPeak: return r.PeakPhaseError;
            // FrequencyError and CarrierFrequencyOffset both read the same FrequencyError result.
            case MeasResults.FrequencyError:
            case MeasResults.CarrierFrequencyOffset: return r.FrequencyError;
            // OriginOffset is served by the CarrierFeedthrough result.
            case MeasResults.OriginOffset: return r.CarrierFeedthrough;
            case MeasResults.GainImbalance: return r.GainImbalance;
            case MeasResults.QuadratureError: return r.QuadratureError;
            case MeasResults.Rho: return r.RHO;
            case MeasResults.FrequencyDeviation: return r.FSKFrequencyDeviation;
            case MeasResults.FskErrorRms: return r.RMSFSKError;
            case MeasResults.FskErrorPeak: return r.PeakFSKError;
            case MeasResults.SymbolRate: return r.FSKCalculatedSymbolRate;
            case MeasResults.TimingError: return r.FSKSymbolTimingError;
            case MeasResults.AveragePower: return r.CurrentAverage;
            // SignalToNoiseRatio is served by RMSMERDB.
            case MeasResults.SignalToNoiseRatio: return r.RMSMERDB;
            case MeasResults.SymbolCount: return r.NumberSymbols;
            // SymbolRateError, BurstPower, PhaseImbalance and the modulation index, maximum,
            // minimum, positive and negative deviation names, among others, land here.
            default: return null;
        }
    }

    /// <summary>
    /// Writes the chosen result as a double; when SignalQuality gives null, nothing is written and
    /// this method sets no error.
    /// </summary>
    static internal unsafe void readHelperQA(CPSrun* cp, DTOListSrun* inlist, DTOListSrun* outlist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status, bool read, MeasResults which)
    {
        ISignalQualityResults r = SignalQuality(read, status);
        if (r != null)
        {
            OutputScalar(SignalQualityResult(r, which), false, status, outlist);
        }
    }

    /// <summary>
    /// Uses the same lookup but rounds to an integer, so a SymbolCount of 1024.0 is written as
    /// 1024.
    /// </summary>
    static internal unsafe void readIntegerHelperQA(CPSrun* cp, DTOListSrun* inlist, DTOListSrun* outlist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status, bool read, MeasResults which)
    {
        ISignalQualityResults r = SignalQuality(read, status);
        if (r != null)
        {
            OutputScalar(SignalQualityResult(r, which), true, status, outlist);
        }
    }

    /// <summary>The FSK symbol deviation table: maximum, minimum and average of each symbol.</summary>
    static internal unsafe void readFrequencyDeviationTableQA(CPSrun* cp, DTOListSrun* inlist, DTOListSrun* outlist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status, bool read)
    {
        ISignalQualityResults r = SignalQuality(read, status);
        // The internal collection type is needed for indexed access; a null result set or another
        // collection type writes nothing.
        IFSKSymbolDeviationsInternal table = r == null ? null : r.FSKSymbolDeviationCollection as IFSKSymbolDeviationsInternal;
        if (table != null)
        {
            // Writes three floats per symbol in table order, max then min then average, so a 4
            // symbol table gives 12 floats and an empty table an empty output.
            List<float> values = new List<float>();
            for (int i = 0; i < table.Count; i++)
            {
                IFSKSymbolDeviation d = table.GetDeviation(i);
                // Each value is narrowed to float for the output list.
                values.AddRange(new[] { (float)d.Max.Value, (float)d.Min.Value, (float)d.Avg.Value });
            }
            CA.OutputFloats(values.ToArray(), status, outlist);
        }
    }

    #endregion

    #region Markers (the MARKer suffix, keyword 2, selects the marker)

    /// <summary>
    /// The marker number comes from the flags of header keyword 2. A settings conflict is set when
    /// analysis parameters exist but the id is null, the marker is missing or it has no part for
    /// this measurement. With no analysis parameters it returns null without this error.
    /// </summary>
    private static unsafe IMeasurementMarkerParameter Marker(string measurementId, HeaderSrun* header, ParseStatusSrun* status)
    {
        IAnalysisParameters p = CA.GetSelectedAnalysisParameters(status);
        IMarkerParameter marker = p == null || measurementId == null ? null : p.Markers.GetMarker((int)GetKeywordFlags(GetKeywordAt(header, 2)));
        IMeasurementMarkerParameter m = marker == null ? null : marker.GetMeasurementMarker(measurementId);
        if (p != null && m == null)
        {
            CA.SetError(status, ErrorCodeSrun.SettingsConflict, "Marker not available");
        }
        return m;
    }

    /// <summary>
    /// Moves the marker by a search on the display's trace, and the status returned by SetXValues
    /// goes through CA.Check.
    /// </summary>
    private static unsafe void Search(Display d, SearchMode mode, HeaderSrun* header, ParseStatusSrun* status)
    {
        IMeasurementMarkerParameter m = d == null ? null : Marker(d.Id, header, status);
        if (m != null)
        {
            CA.Check(m.SetXValues(mode), status);
        }
    }

    /// <summary>
    /// Gives the first x domain of the marker, or null when it has none.
    /// </summary>
    private static IMeasurementMarkerXDomain FirstX(IMeasurementMarkerParameter m)
    {
        foreach (IMeasurementMarkerXDomain x in m.X)
        {
            return x;
        }
        return null;
    }

    /// <summary>
    /// The x value is taken from the input list before the marker lookup, so it is consumed even
    /// when no marker is found.
    /// </summary>
    private static unsafe void SetX(Display d, DTOListSrun* inlist, HeaderSrun* header, ParseStatusSrun* status)
    {
        double value = CA.InputDouble(inlist);
        IMeasurementMarkerParameter m = d == null ? null : Marker(d.Id, header, status);
        if (m != null)
        {
            // Only the first x domain is set.
            CA.Check(FirstX(m).SetValue(value), status);
        }
    }

    /// <summary>
    /// A true delta returns the first x domain's DeltaXValue, otherwise its XValue.
    /// </summary>
    private static unsafe void QueryX(Display d, bool delta, DTOListSrun* outlist, HeaderSrun* header, ParseStatusSrun* status)
    {
        IMeasurementMarkerParameter m = d == null ? null : Marker(d.Id, header, status);
        if (m != null)
        {
            CA.OutputDouble(delta ? FirstX(m).DeltaXValue : FirstX(m).XValue, status, outlist);
        }
    }

    /// <summary>
    /// Y comes from the measurement marker itself, not from an x domain; a true delta picks
    /// DeltaYValue.
    /// </summary>
    private static unsafe void QueryY(Display d, bool delta, DTOListSrun* outlist, HeaderSrun* header, ParseStatusSrun* status)
    {
        IMeasurementMarkerParameter m = d == null ? null : Marker(d.Id, header, status);
        if (m != null)
        {
            CA.OutputDouble(delta ? m.DeltaYValue : m.YValue, status, outlist);
        }
    }

    /// <summary>A marker result of the constellation (magnitude, phase, symbol...) by its extended result name.</summary>
    static internal unsafe void qryMarkerYHelper(string resultName, int markerNumber, ParseStatusSrun* status, DTOListSrun* outlist)
    {
        // Unlike Marker, this form gets the marker number passed in and always uses the
        // constellation id. Any missing step, absent analysis parameters included, sets the
        // settings conflict error.
        IAnalysisParameters p = CA.GetSelectedAnalysisParameters(status);
        IMarkerParameter marker = p == null ? null : p.Markers.GetMarker(markerNumber);
        IMeasurementMarkerParameter m = marker == null ? null : marker.GetMeasurementMarker(ConstellationGlobals.MeasurementId);
        // Extended results are looked up by name on the marker's extension, which may be absent.
        IExtendedMarkerResult result = m == null || m.Extension == null ? null : m.Extension.GetExtendedResult(resultName);
        if (result == null)
        {
            CA.SetError(status, ErrorCodeSrun.SettingsConflict, "Marker not available");
            return;
        }
        CA.OutputDouble(result.Value, status, outlist);
    }

    /// <summary>
    /// These run a Maximum search; the peak higher, lower, right and left forms use NextLarger,
    /// NextSmaller, NextRight and NextLeft.
    /// </summary>
    static internal unsafe void setMarkerMaximumHelper(CPSrun* cp, DTOListSrun* inlist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status, DiagramEnum meas) { Search(Of(meas, status), SearchMode.Maximum, header, status); }
    static internal unsafe void setMarkerMaximumHelper(CPSrun* cp, DTOListSrun* inlist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status, EvsTimeEnum meas) { Search(Of(meas, status), SearchMode.Maximum, header, status); }
    static internal unsafe void setMarkerMaximumHelper(CPSrun* cp, DTOListSrun* inlist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status, SignalVsTimeEnum meas) { Search(Of(meas, status), SearchMode.Maximum, header, status); }
    static internal unsafe void setMarkerPeakHigherHelper(CPSrun* cp, DTOListSrun* inlist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status, DiagramEnum meas) { Search(Of(meas, status), SearchMode.NextLarger, header, status); }
    static internal unsafe void setMarkerPeakHigherHelper(CPSrun* cp, DTOListSrun* inlist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status, EvsTimeEnum meas) { Search(Of(meas, status), SearchMode.NextLarger, header, status); }
    static internal unsafe void setMarkerPeakHigherHelper(CPSrun* cp, DTOListSrun* inlist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status, SignalVsTimeEnum meas) { Search(Of(meas, status), SearchMode.NextLarger, header, status); }
    static internal unsafe void setMarkerPeakLowerHelper(CPSrun* cp, DTOListSrun* inlist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status, DiagramEnum meas) { Search(Of(meas, status), SearchMode.NextSmaller, header, status); }
    static internal unsafe void setMarkerPeakLowerHelper(CPSrun* cp, DTOListSrun* inlist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status, EvsTimeEnum meas) { Search(Of(meas, status), SearchMode.NextSmaller, header, status); }
    static internal unsafe void setMarkerPeakLowerHelper(CPSrun* cp, DTOListSrun* inlist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status, SignalVsTimeEnum meas) { Search(Of(meas, status), SearchMode.NextSmaller, header, status); }
    static internal unsafe void setMarkerPeakRightHelper(CPSrun* cp, DTOListSrun* inlist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status, DiagramEnum meas) { Search(Of(meas, status), SearchMode.NextRight, header, status); }
    static internal unsafe void setMarkerPeakRightHelper(CPSrun* cp, DTOListSrun* inlist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status, EvsTimeEnum meas) { Search(Of(meas, status), SearchMode.NextRight, header, status); }
    static internal unsafe void setMarkerPeakRightHelper(CPSrun* cp, DTOListSrun* inlist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status, SignalVsTimeEnum meas) { Search(Of(meas, status), SearchMode.NextRight, header, status); }
    static internal unsafe void setMarkerPeakLeftHelper(CPSrun* cp, DTOListSrun* inlist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status, DiagramEnum meas) { Search(Of(meas, status), SearchMode.NextLeft, header, status); }
    static internal unsafe void setMarkerPeakLeftHelper(CPSrun* cp, DTOListSrun* inlist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status, EvsTimeEnum meas) { Search(Of(meas, status), SearchMode.NextLeft, header, status); }
    static internal unsafe void setMarkerPeakLeftHelper(CPSrun* cp, DTOListSrun* inlist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status, SignalVsTimeEnum meas) { Search(Of(meas, status), SearchMode.NextLeft, header, status); }

    /// <summary>
    /// Each overload rebuilds the display only to get its measurement id for the marker lookup.
    /// </summary>
    static internal unsafe void setMarkerXHelper(CPSrun* cp, DTOListSrun* inlist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status, DiagramEnum meas) { SetX(Of(meas, status), inlist, header, status); }
    static internal unsafe void setMarkerXHelper(CPSrun* cp, DTOListSrun* inlist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status, EvsTimeEnum meas) { SetX(Of(meas, status), inlist, header, status); }
    static internal unsafe void setMarkerXHelper(CPSrun* cp, DTOListSrun* inlist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status, SignalVsTimeEnum meas) { SetX(Of(meas, status), inlist, header, status); }

    /// <summary>
    /// Marker x queries pass false to QueryX, and the delta forms pass true.
    /// </summary>
    static internal unsafe void qryMarkerXHelper(CPSrun* cp, DTOListSrun* inlist, DTOListSrun* outlist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status, DiagramEnum meas) { QueryX(Of(meas, status), false, outlist, header, status); }
    static internal unsafe void qryMarkerXHelper(CPSrun* cp, DTOListSrun* inlist, DTOListSrun* outlist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status, EvsTimeEnum meas) { QueryX(Of(meas, status), false, outlist, header, status); }
    static internal unsafe void qryMarkerXHelper(CPSrun* cp, DTOListSrun* inlist, DTOListSrun* outlist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status, SignalVsTimeEnum meas) { QueryX(Of(meas, status), false, outlist, header, status); }
    static internal unsafe void qryDeltaMarkerXHelper(CPSrun* cp, DTOListSrun* inlist, DTOListSrun* outlist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status, DiagramEnum meas) { QueryX(Of(meas, status), true, outlist, header, status); }
    static internal unsafe void qryDeltaMarkerXHelper(CPSrun* cp, DTOListSrun* inlist, DTOListSrun* outlist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status, EvsTimeEnum meas) { QueryX(Of(meas, status), true, outlist, header, status); }
    static internal unsafe void qryDeltaMarkerXHelper(CPSrun* cp, DTOListSrun* inlist, DTOListSrun* outlist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status, SignalVsTimeEnum meas) { QueryX(Of(meas, status), true, outlist, header, status); }

    /// <summary>
    /// Marker y queries use the same display lookup; a missing display writes nothing and sets no
    /// error here.
    /// </summary>
    static internal unsafe void qryMarkerYHelper(CPSrun* cp, DTOListSrun* inlist, DTOListSrun* outlist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status, DiagramEnum meas) { QueryY(Of(meas, status), false, outlist, header, status); }
    static internal unsafe void qryMarkerYHelper(CPSrun* cp, DTOListSrun* inlist, DTOListSrun* outlist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status, EvsTimeEnum meas) { QueryY(Of(meas, status), false, outlist, header, status); }
    static internal unsafe void qryMarkerYHelper(CPSrun* cp, DTOListSrun* inlist, DTOListSrun* outlist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status, SignalVsTimeEnum meas) { QueryY(Of(meas, status), false, outlist, header, status); }
    static internal unsafe void qryDeltaMarkerYHelper(CPSrun* cp, DTOListSrun* inlist, DTOListSrun* outlist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status, DiagramEnum meas) { QueryY(Of(meas, status), true, outlist, header, status); }
    static internal unsafe void qryDeltaMarkerYHelper(CPSrun* cp, DTOListSrun* inlist, DTOListSrun* outlist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status, EvsTimeEnum meas) { QueryY(Of(meas, status), true, outlist, header, status); }
    static internal unsafe void qryDeltaMarkerYHelper(CPSrun* cp, DTOListSrun* inlist, DTOListSrun* outlist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status, SignalVsTimeEnum meas) { QueryY(Of(meas, status), true, outlist, header, status); }

    #endregion
}
