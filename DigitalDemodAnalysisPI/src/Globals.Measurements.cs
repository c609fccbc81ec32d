/*
 * Looks up the digital demodulation measurements by id through CA and narrows each to the
 * interface a display needs, giving null when the id maps to another kind. Diagram and signal vs
 * time lookups accept either of two measurement kinds and take parameters or results from
 * whichever matches. OutputXYHelper turns a waveform result into a flat float list of x, y pairs
 * for the response, and the constellation output goes through it too.
 */
using Zalrotor.RF.Lancer.GPDigitalDemodAnalysis;
using Zalrotor.RF.RSA.PiNativeWrapperdll;
using Zalrotor.RF.RSA.Shared;
using CA = Zalrotor.RF.RSA.PiNativeWrapperdll.CABase.CA;

public partial class ConstellationGlobals
{
    public static unsafe IConstellationMeasurement GetMeasurement(ParseStatusSrun* status)
    {
        // The as cast gives null, not an exception, when the id maps to a measurement of another
        // kind.
        return CA.GetMeasurement(MeasurementId, status) as IConstellationMeasurement;
    }

    /// <summary>The constellation points as I, Q pairs.</summary>
    public static unsafe void OutputIQHelper(IConstellationMeasurement meas, ParseStatusSrun* status, DTOListSrun* outputlist)
    {
        // Constellation points go through the same x, y interleaving as the other traces.
        DiagramGlobals.OutputXYHelper(meas.Results.Constellation, status, outputlist);
    }
}

public partial class DiagramGlobals
{
    public static unsafe IDiagramParameters GetParameters(ParseStatusSrun* status, DiagramEnum meas)
    {
        IMeasurement m = CA.GetMeasurement(SetMeasId(meas), status);
        // An IQ diagram measurement is tried first, then a trellis one; any other kind, or no
        // measurement, gives null.
        return m is IIQDiagramMeasurement ? ((IIQDiagramMeasurement)m).Parameters : m is ITrellisDiagramMeasurement ? ((ITrellisDiagramMeasurement)m).Parameters : (IDiagramParameters)null;
    }

    public static unsafe IDiagramResults GetResults(ParseStatusSrun* status, DiagramEnum meas)
    {
        IMeasurement m = CA.GetMeasurement(SetMeasId(meas), status);
        return m is IIQDiagramMeasurement ? ((IIQDiagramMeasurement)m).Results : m is ITrellisDiagramMeasurement ? ((ITrellisDiagramMeasurement)m).Results : (IDiagramResults)null;
    }

    /// <summary>The trace as x, y pairs.</summary>
    public static unsafe void OutputXYHelper(IWaveformResult trace, ParseStatusSrun* status, DTOListSrun* outputlist)
    {
        // A null trace and a trace with no waveform both end in the same execution error with no
        // output.
        IWaveform w = trace == null ? null : trace.GetValue();
        if (w == null)
        {
            CA.SetError(status, ErrorCodeSrun.ExecutionError, "No results");
            return;
        }
        // Points are interleaved, so three points give six floats: x0, y0, x1, y1, x2, y2. Only
        // the maximum y of each point is kept.
        float[] xy = new float[w.Count * 2];
        for (int i = 0; i < w.Count; i++)
        {
            WaveformPoint p = w.GetPoint(i, w.XUnits, w.YUnits);
            xy[2 * i] = (float)p.x;
            xy[2 * i + 1] = p.yMaximum;
        }
        CA.OutputFloats(xy, status, outputlist);
    }
}

public partial class ErrorVsTimeGlobals
{
    public static unsafe IErrorVsTimeMeasurement GetMeasurement(ParseStatusSrun* status, EvsTimeEnum meas)
    {
        // Stores the id in the shared MeasurementId field, so later users of that field see the
        // error vs time display last chosen here.
        MeasurementId = SetMeasId(meas);
        return CA.GetMeasurement(MeasurementId, status) as IErrorVsTimeMeasurement;
    }
}

public partial class SignalVsTimeGlobals
{
    public static unsafe ISignalVsTimeParameters GetParameters(ParseStatusSrun* status, SignalVsTimeEnum meas)
    {
        IMeasurement m = CA.GetMeasurement(SetMeasId(meas), status);
        // IQ vs time parameters are tried first, then the general signal vs time ones; any other
        // kind gives null.
        return m is IIQVsTimeMeasurement ? ((IIQVsTimeMeasurement)m).Parameters : m is ISignalVsTimeMeasurement ? ((ISignalVsTimeMeasurement)m).Parameters : (ISignalVsTimeParameters)null;
    }

    public static unsafe ISignalVsTimeResults GetResults(ParseStatusSrun* status, SignalVsTimeEnum meas)
    {
        IMeasurement m = CA.GetMeasurement(SetMeasId(meas), status);
        return m is IIQVsTimeMeasurement ? ((IIQVsTimeMeasurement)m).Results : m is ISignalVsTimeMeasurement ? ((ISignalVsTimeMeasurement)m).Results : (ISignalVsTimeResults)null;
    }
}
