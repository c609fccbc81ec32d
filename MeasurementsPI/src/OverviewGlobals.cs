/*
 * Holds the static state for the overview measurements: trace-setting tables filled once by the
 * static constructor, an identifier chosen at run time by SetMeasId, and a lookup of the time
 * overview's power-trace parameters.
 */
using Zalrotor.RF.RSA.PiNativeWrapperdll;
using Zalrotor.RF.RSA.Shared;
using Zalrotor.RF.Lancer.Measurements;

public partial class OverviewGlobals
{
    // Overview related variables and constants 
    public static string MeasurementId;
    public static EnumMappings MapTraceProcessing = new EnumMappings();
    public static EnumMappings MapTraceDetection = new EnumMappings();
    public static EnumMappings MapMaxTracePoints = new EnumMappings();

    static OverviewGlobals()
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

        // Define the max trace points enum mappings and method.
        MapMaxTracePoints.Add("ONEK", "OneK");
        MapMaxTracePoints.Add("TENK", "TenK");
        MapMaxTracePoints.Add("HUNDredk", "OneHundredK");
        // Among the max-trace-point tables shown, only this one has ONEM. The others go straight
        // from HUNDredk to NEVerdecimate.
        MapMaxTracePoints.Add("ONEM", "OneM");
        MapMaxTracePoints.Add("NEVerdecimate", "NoLimit");
        MapMaxTracePoints.FinishedAdds();

    }

    /// <summary>
    /// MeasurementId has no initializer, so it stays null until this runs. Any OverviewType other
    /// than Time or Frequency leaves the previous value in place.
    /// </summary>
    public static void SetMeasId(OverviewType meas)
    {
        switch (meas)
        {
            case OverviewType.Time: MeasurementId = "timeoverview"; break;
            case OverviewType.Frequency: MeasurementId = "frequencyoverview"; break;
        }
    }

    /// <summary>
    /// Time overview trace parameters 
    /// </summary>
    /// <param name="status">ParseStatusSrun, which contains measurementId</param>
    public static unsafe ITimeOverviewTraceParameters GetTimeOverviewTraceParams(ParseStatusSrun* status)
    {
        // When GetTimeOverviewParams yields null, the method returns null instead of dereferencing
        // it. Otherwise it returns the power trace's parameters.
        ITimeOverviewParameters tray = GetTimeOverviewParams(status);

        if (null != tray)
            return tray.Traces.PowerTrace;
        else
            return null;
    }
}
