#define DEBUG
using System;
using System.Diagnostics;
using Zalrotor.RF.RSA.PiNativeWrapperdll;
using Zalrotor.RF.RSA.Shared;
using Zalrotor.RF.Lancer.Measurements;

public partial class DPSAGlobals
{
    // DPSA measurement identifier 
    public static string MeasurementId = "dpsa";

    // DPSA Enum mapping DictionaryTables 
    public static EnumMappings MapDotPersistenceType = new EnumMappings();
    /// <summary>
    /// DPSA maps are separate from the other measurements because the allowed values differ, for
    /// example HOLD and no POSNegative.
    /// </summary>
    public static EnumMappings MapAudioType = new EnumMappings();
    public static EnumMappings MapAudioTune = new EnumMappings();
    public static EnumMappings MapTraceProcessing = new EnumMappings();
    public static EnumMappings MapMathTraceSelection = new EnumMappings();
    public static EnumMappings MapTraceSelection = new EnumMappings();
    public static EnumMappings MapTraceDetection = new EnumMappings();
    public static EnumMappings MapDPSATracePoints = new EnumMappings();
    public static EnumMappings MapSignalPath = new EnumMappings();

    // DPSA Global definitions 

    static DPSAGlobals()
    {
        // Define the signal path enum mappings.
        MapSignalPath.Add("AUTO", "Auto");
        MapSignalPath.Add("MINTime", "MinimizeSweep");
        MapSignalPath.Add("MINNoise", "MinimizeNoise");
        MapSignalPath.FinishedAdds();

        #region DPSA Trace Points

        MapDPSATracePoints.Add("P801", "Points801");
        MapDPSATracePoints.Add("P2401", "Points2401");
        MapDPSATracePoints.Add("P4001", "Points4001");
        MapDPSATracePoints.Add("P10401", "Points10401");
        MapDPSATracePoints.FinishedAdds();

        #endregion

        MapDotPersistenceType.Add("VARiable", "Variable");
        MapDotPersistenceType.Add("INFinite", "Infinite");
        MapDotPersistenceType.FinishedAdds();

        // Define the audio enum mappings.
        MapAudioType.Add("AM", "AM");
        MapAudioType.Add("FM", "FM");
        MapAudioType.FinishedAdds();

        // The keyword MR maps to Marker0; the other markers are MARK1 to MARK4.
        MapAudioTune.Add("MR", "Marker0");
        MapAudioTune.Add("MARK1", "Marker1");
        MapAudioTune.Add("MARK2", "Marker2");
        MapAudioTune.Add("MARK3", "Marker3");
        MapAudioTune.Add("MARK4", "Marker4");
        MapAudioTune.Add("SMARker", "SelectedMarker");
        MapAudioTune.Add("FREQcontrol", "MeasFreq");
        MapAudioTune.FinishedAdds();

        #region DPSA Trace Mappings

        // Define the trace processing enum mappings.
        MapTraceProcessing.Add("HOLD", "Hold");
        MapTraceProcessing.Add("AVERage", "Average");
        MapTraceProcessing.Add("NORMal", "None");
        MapTraceProcessing.FinishedAdds();

        MapTraceDetection.Add("AVERage", "Average");
        MapTraceDetection.Add("POSitive", "PositivePeak");
        MapTraceDetection.Add("NEGative", "NegativePeak");
        MapTraceDetection.FinishedAdds();

        // Define the math trace selection enum mappings and method.
        MapMathTraceSelection.Add("TRACE1", "Trace1");
        MapMathTraceSelection.Add("TRACE2", "Trace2");
        MapMathTraceSelection.Add("TRACE3", "Trace3");
        MapMathTraceSelection.FinishedAdds();
        MapTraceSelection.Add("TRACE1", "Trace1");
        MapTraceSelection.Add("TRACE2", "Trace2");
        MapTraceSelection.Add("TRACE3", "Trace3");
        MapTraceSelection.Add("TRACE4", "Trace4");
        // The keyword BITMAP selects Trace5, the bitmap trace, after the four line traces.
        MapTraceSelection.Add("BITMAP", "Trace5");
        MapTraceSelection.FinishedAdds();

        #endregion
    }

   

    /// <summary>
    /// Return our output from the correct dpsa result trace based on which desired. 
    /// </summary>
    /// 

    public static IWaveformResult GetResult(IDPSAResults results, DPSATrace which)
    {
        // Stays null for Bitmap and for any value not listed in the switch.
        IWaveformResult retVal = null;

        switch (which)
        {
            case DPSATrace.Max: retVal = results.MaxTrace;
                break;
            case DPSATrace.Min: retVal = results.MinTrace;
                break;
            case DPSATrace.Avg: retVal = results.AvgTrace;
                break;
            case DPSATrace.Math: retVal = results.MathTrace;
                break;
            // The bitmap has its own result type and is output through OutputBitmapResult, not
            // this method.
            case DPSATrace.Bitmap:
                Debug.Assert(false);    // should not get here
                break;
        } // switch 
        return (retVal);
    }


    /// <summary>
    /// If measurement ref is valid, and index is 1-3, return the correct ptr to mag, min or avg trace 
    /// params subclass.  Else return NULL.  
    /// </summary>
    /// 

    public static IDPSATraceParameters GetDPSATraceParameters(IDPSAMeasurement measurement, DPSATrace which)
    {
        // Covers only Max, Min and Avg; Math and Bitmap return null here.
        IDPSATraceParameters retVal = null;
        IDPSATraces tr;

        tr = measurement.Parameters.Traces;

        switch (which)
        {
            case DPSATrace.Max: retVal = tr.MaxTrace;
                break;
            case DPSATrace.Min: retVal = tr.MinTrace;
                break;
            case DPSATrace.Avg: retVal = tr.AvgTrace;
                break;
        } // switch 

        return retVal;
    }


    /// <summary>
    /// If measurement ref is valid, and suffix is 1-4, return the correct ptr to mag, min, avg or math
    /// trace params subclass.  Else return NULL.  
    /// </summary>
    /// 
    public static ITraceParameters GetTraceParameters(IDPSAMeasurement measurement, DPSATrace which)
    {
        ITraceParameters retVal = null;


        // Math and Bitmap are handled here because GetDPSATraceParameters returns null for them.
        if (DPSATrace.Math == which) 
        {
            retVal = measurement.Parameters.Traces.MathTrace;
        }
        else if (DPSATrace.Bitmap == which)
        {
            retVal = measurement.Parameters.Traces.BitmapTrace;
        }
        else
        {
            retVal = GetDPSATraceParameters(measurement, which);
        }

        return (retVal);
    }

    /// <summary>
    /// Call dpsa bitmap result drawing routine which will parse SCPI results depending 
    /// on density mode.
    /// </summary>
    /// 

    public static unsafe void OutputBitmapResult(IDPSABitmapResult result, ParseStatusSrun* status, DTOListSrun* outputlist)
    {
        // The lock is held while the array reference is read and output, so the values are not
        // changed mid-read.
        using (result.GetLock())
        {
            // Density mode gives float values and the other mode gives ushort values; each goes to
            // its own overload.
            if (result.DensityMode)
            {
                float[] values;

                result.GetReadOnlyReferenceToValue(out values);

                OutputBitmapResult(values, status, outputlist);
            }
            else
            {
                ushort[] values;

                result.GetReadOnlyReferenceToValue(out values);
                OutputBitmapResult(values, status, outputlist);
            }

        } // lock
    }
}
