/*
 * Holds the results-table measurement id, matching the RESult entry in PulseGlobals, and a
 * constellation keyword table built at static setup.
 */
using Zalrotor.RF.RSA.PiNativeWrapperdll;
public class ResultTableGlobals
{
    public static string MeasurementId = "pulseresultstable";
    public static EnumMappings MapConstellationDrawing = new EnumMappings();

    static ResultTableGlobals()
    {
        MapConstellationDrawing.Add("VECTors", "Vectors");
        MapConstellationDrawing.Add("SYMBols", "Points");
        MapConstellationDrawing.FinishedAdds();
    }
}
