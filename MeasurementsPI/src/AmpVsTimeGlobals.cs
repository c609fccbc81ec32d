/*
 * Holds the static state for the magnitude-versus-time measurement: its identifier, tables that
 * pair one string with another for each trace setting, and getters that reach one trace's
 * parameter objects. Trace numbers 1 to 3 resolve through GetTraceParameters123 to ordinary trace
 * parameters, and number 4 resolves through GetTraceParameters4 to math-trace parameters. Every
 * getter below routes through one of these two. Getters limited to traces 1 to 3 check the range
 * first and return null for any other number. The 1234 getters send 4 to the math lookup and every
 * other number to the 1-3 lookup.
 */
using System;
using Zalrotor.RF.RSA.PiNativeWrapperdll;
using Zalrotor.RF.RSA.Shared;
using Zalrotor.RF.Lancer.Measurements;

public class AmpVsTimeGlobals
{
    // AmpVsTime related variables and constants 
    public static string MeasurementId = "magVsTime";

    /// <summary>
    /// Each table is filled once by the static constructor below, and each is closed with
    /// FinishedAdds after its last Add.
    /// </summary>
    public static EnumMappings MapTraceProcessing = new EnumMappings();
    public static EnumMappings MapTraceDetection = new EnumMappings();
    public static EnumMappings MapMeasBWMethodType = new EnumMappings();
    public static EnumMappings MapMathTraceSelection = new EnumMappings();
    public static EnumMappings MapMaxTracePoints = new EnumMappings();


    /// <summary>
    /// C# runs this once, before the first use of any static member and after the field
    /// initializers have created the empty tables. Every table is therefore populated before a
    /// caller can read it.
    /// </summary>
    static AmpVsTimeGlobals()
    {
        // Define the trace processing enum mappings and method.
        MapTraceProcessing.Add("NORMal", "None");
        MapTraceProcessing.Add("AVERage", "Average");
        MapTraceProcessing.Add("MAXHold", "MaxHold");
        MapTraceProcessing.Add("MINHold", "MinHold");
        MapTraceProcessing.FinishedAdds();

        MapTraceDetection.Add("AVERage", "Average");
        MapTraceDetection.Add("POSitive", "PositivePeak");
        MapTraceDetection.Add("NEGative", "NegativePeak");
        MapTraceDetection.Add("POSNegative", "PositiveAndNegativePeak");
        MapTraceDetection.Add("SAMPle", "Sample");
        MapTraceDetection.FinishedAdds();

        // Define the measurement bandwidth method enum mappings and method.
        MapMeasBWMethodType.Add("SPAN", "Span");
        MapMeasBWMethodType.Add("TDBW", "TimeDomainBW");
        MapMeasBWMethodType.FinishedAdds();

        // Define the math trace selection enum mappings and method.
        MapMathTraceSelection.Add("TRACE1", "Trace1");
        MapMathTraceSelection.Add("TRACE2", "Trace2");
        MapMathTraceSelection.Add("TRACE3", "Trace3");
        MapMathTraceSelection.Add("TRACE4", "Trace4");
        MapMathTraceSelection.FinishedAdds();

        #region MaxTracePoints

        // This table has four entries. The overview class's table of the same name has a fifth,
        // ONEM to OneM.
        MapMaxTracePoints.Add("ONEK", "OneK");
        MapMaxTracePoints.Add("TENK", "TenK");
        MapMaxTracePoints.Add("HUNDredk", "OneHundredK");
        MapMaxTracePoints.Add("NEVerdecimate", "NoLimit");
        MapMaxTracePoints.FinishedAdds();

        #endregion
    }

    /// <summary>
    /// If measurement ref is valid, and index is 1-3, return correct ptr to user-programmable trace 
    /// params subclass.  Else return NULL.  
    /// </summary>
    /// 

    public static ISignalVsTimeTraceParameters GetTraceParameters123(IMagnitudeVsTimeMeasurement measurement, int index)
    {
        // This stays null when index is not 1, 2 or 3, because the switch has no default. For
        // example, index 0 or 4 returns null.
        ISignalVsTimeTraceParameters retVal = null;
        IMagnitudeVsTimeTraces tr = measurement.Parameters.Traces;


        switch (index)
        {
            case 1: retVal = tr.Trace1;
                break;
            case 2: retVal = tr.Trace2;
                break;
            case 3: retVal = tr.Trace3;
                break;
        }

        return (retVal);
    }

    /// <summary>
    /// If measurement ref is valid, and index is 4, return correct ptr to math trace 
    /// params subclass.  Else return NULL.  
    /// </summary>
    /// 

    public static IMathTraceParameters GetTraceParameters4(IMagnitudeVsTimeMeasurement measurement, int index)
    {
        IMathTraceParameters retVal = null;


        // Only index 4 reads the math trace. Any other value returns null without touching
        // measurement.
        if (4 == index)
        {
            retVal = measurement.Parameters.Traces.Trace4;
        }

        return (retVal);
    }

    /// <summary>
    /// Return address of internal trace enabled state flag.
    /// </summary>
    /// 

    public static IBooleanParameter getTraceEnablePtr1234(IMagnitudeVsTimeMeasurement pMeasurement, int suffix)
    {
        IBooleanParameter retVal = null;
        ISignalVsTimeTraceParameters traceParams = null;
        IMathTraceParameters mathTraceParams = null;

        // Suffix 4 is the math trace, whose parameter type differs from that of traces 1-3 but
        // also exposes Enable. Every other suffix goes to GetTraceParameters123.
        if (4 == suffix)
        {
            mathTraceParams = GetTraceParameters4(pMeasurement, suffix);
            retVal = mathTraceParams.Enable;
        }
        else
        {
            traceParams = GetTraceParameters123(pMeasurement, suffix);
            retVal = traceParams.Enable;
        }

        return (retVal);
    }

    /// <summary>
    /// Return address of trace average counter variable.
    /// </summary>
    /// 

    public static INumericParameter getTraceAverageCounterPtr123(IMagnitudeVsTimeMeasurement pMeasurement, int suffix)
    {
        INumericParameter retVal = null;
        ISignalVsTimeTraceParameters traceParams = null;

        // The 1 to 3 range check means only numbers that map to a trace reach
        // GetTraceParameters123. Suffix 4 or 0 returns null. Suffix 2 returns Trace2's
        // NumberOfProcessedTraces.
        if (suffix <= 3 && 1 <= suffix)
        {
            traceParams = GetTraceParameters123(pMeasurement, suffix);
            retVal = traceParams.NumberOfProcessedTraces;
        }
        return (retVal);
    }

    /// <summary>
    /// Return address of trace average enable flag.
    /// </summary>
    /// 

    public static IBooleanParameter getTraceEnableCountPtr123(IMagnitudeVsTimeMeasurement pMeasurement, int suffix)
    {
        IBooleanParameter retVal = null;
        ISignalVsTimeTraceParameters traceParams = null;

        // This uses the same 1-3 gate as the counter getter. Inside it, the result is the trace's
        // EnableCountedTraceProcessing flag.
        if (suffix <= 3 && 1 <= suffix)
        {
            traceParams = GetTraceParameters123(pMeasurement, suffix);
            retVal = traceParams.EnableCountedTraceProcessing;
        }
        return (retVal);
    }

    /// <summary>
    /// Return address of trace average reset flag.
    /// </summary>
    /// 

    public static IBooleanParameter getTraceAverageResetProcessing123(IMagnitudeVsTimeMeasurement pMeasurement, int suffix)
    {
        ISignalVsTimeTraceParameters traceParams;
        IProcessedTraceParameters tr;


        traceParams = null;
        tr = null;

        if (suffix <= 3 && 1 <= suffix)
        {
            traceParams = GetTraceParameters123(pMeasurement, suffix);
            // This assignment compiles because ISignalVsTimeTraceParameters converts implicitly to
            // IProcessedTraceParameters, the type through which ResetProcessing is read.
            tr = traceParams;
        }

        // tr is still null when suffix was outside 1-3, so the conditional yields null. For suffix
        // 3 it yields Trace3's ResetProcessing.
        return (null != tr ? tr.ResetProcessing : null);
    }

    /// <summary>
    /// Return address of trace detection enum variable.
    /// </summary>
    /// 

    public static IEnumParameterBase getTraceDetectionPtr123(IMagnitudeVsTimeMeasurement pMeasurement, int suffix)
    {
        IEnumParameterBase retVal = null;
        IEnumParameter<TraceDetection> td;
        ISignalVsTimeTraceParameters tr;


        td = null;
        tr = null;

        if (suffix <= 3 && 1 <= suffix)
        {
            tr = GetTraceParameters123(pMeasurement, suffix);
            td = tr.Detection;
            // The typed IEnumParameter<TraceDetection> is returned through the non-generic
            // IEnumParameterBase, which it converts to implicitly. Callers therefore lose the
            // TraceDetection typing.
            retVal = td;
        }

        return (retVal);
    }

    /// <summary>
    /// Return address of trace processing enum variable.
    /// </summary>
    /// 

    public static IEnumParameterBase getTraceFunctionPtr123(IMagnitudeVsTimeMeasurement pMeasurement, int suffix)
    {
        IEnumParameterBase retVal = null;
        IEnumParameter<TraceProcessing> tf;
        ISignalVsTimeTraceParameters tr;


        tf = null;
        tr = null;

        if (suffix <= 3 && 1 <= suffix)
        {
            tr = GetTraceParameters123(pMeasurement, suffix);
            // This reads the trace's MultiTraceProcessing and widens it to IEnumParameterBase, the
            // same way the detection getter does.
            tf = tr.MultiTraceProcessing;
            retVal = tf;
        }
        return (retVal);
    }

    /// <summary>
    /// Return address of trace freeze enabled state flag.
    /// </summary>
    /// 

    public static IBooleanParameter getTraceFreezePtr1234(IMagnitudeVsTimeMeasurement pMeasurement, int suffix)
    {
        IBooleanParameter retVal = null;
        ISignalVsTimeTraceParameters traceParams = null;
        IMathTraceParameters mathTraceParams = null;


        // This dispatches exactly like getTraceEnablePtr1234, but returns the FreezeInView flag of
        // the chosen trace.
        if (4 == suffix)
        {
            mathTraceParams = GetTraceParameters4(pMeasurement, suffix);
            retVal = mathTraceParams.FreezeInView;
        }
        else
        {
            traceParams = GetTraceParameters123(pMeasurement, suffix);
            retVal = traceParams.FreezeInView;
        }

        return (retVal);
    }

}
