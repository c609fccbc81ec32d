/*
 * Pairs each short measurement keyword with a string made of a measurement identifier followed by
 * "|0". The identifier part matches the MeasurementId values used by the per-measurement classes,
 * such as magVsTime and dpsa.
 */
using Zalrotor.RF.RSA.PiNativeWrapperdll;

public class GeneralGlobals
{
    // Measurement selection enum mappings
    public static EnumMappings MapGeneralMeasurements = new EnumMappings();

    static GeneralGlobals()
    {
        // Define the measurement selection enum mappings.
        MapGeneralMeasurements.Add("SPECtrum", "specan|0");
        MapGeneralMeasurements.Add("DPSA", "dpsa|0");
        MapGeneralMeasurements.Add("PHVTime", "phaseVsTime|0");
        MapGeneralMeasurements.Add("FVTime", "frequencyVsTime|0");
        MapGeneralMeasurements.Add("IQVTime", "iqVsTime|0");
        MapGeneralMeasurements.Add("AVTime", "magVsTime|0");
        MapGeneralMeasurements.Add("TOVerview", "timeoverview|0");
        MapGeneralMeasurements.Add("SGRam", "spectrogram|0");
        MapGeneralMeasurements.FinishedAdds();
    }
}
