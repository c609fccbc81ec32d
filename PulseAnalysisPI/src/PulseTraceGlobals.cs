/*
 * Holds the pulse trace measurement id and a keyword table for the trace full-scale setting,
 * filled once by the static constructor before first use.
 */
using Zalrotor.RF.RSA.PiNativeWrapperdll;

public class PulseTraceGlobals
{
    public static string MeasurementId = "pulsetrace";

    public static EnumMappings  MapPLSPulseTraceFullScaleType;
    
    static PulseTraceGlobals()
    {
        MapPLSPulseTraceFullScaleType = new EnumMappings();
        MapPLSPulseTraceFullScaleType.Add( "SELected",  "SelectedPulse" );
        MapPLSPulseTraceFullScaleType.Add( "MAXimum",   "MaxPulse" );
        MapPLSPulseTraceFullScaleType.FinishedAdds();
    }
}
