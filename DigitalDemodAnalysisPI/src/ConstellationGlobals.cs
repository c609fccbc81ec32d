/*
 * Holds the constellation measurement identifier and two keyword maps, for drawing style and phase
 * multiplier, which the static constructor fills once before the class is first used.
 */
using Zalrotor.RF.RSA.PiNativeWrapperdll;


public partial class ConstellationGlobals
{
    public static string MeasurementId = "constellation";
    public static EnumMappings MapConstellationDrawing = new EnumMappings();
    public static EnumMappings MapGPConstellationPhaseMultiplier = new EnumMappings();

    static ConstellationGlobals()
    {
        MapConstellationDrawing.Add("VECTors", "Vectors");
        MapConstellationDrawing.Add("SYMBols", "Points");
        MapConstellationDrawing.FinishedAdds();

        // Six multipliers, powers of two from 1 to 32, each keep their number and change only the
        // prefix, so "P8" pairs with "X8".
        MapGPConstellationPhaseMultiplier.Add("P1", "X1");
        MapGPConstellationPhaseMultiplier.Add("P2", "X2");
        MapGPConstellationPhaseMultiplier.Add("P4", "X4");
        MapGPConstellationPhaseMultiplier.Add("P8", "X8");
        MapGPConstellationPhaseMultiplier.Add("P16", "X16");
        MapGPConstellationPhaseMultiplier.Add("P32", "X32");
        MapGPConstellationPhaseMultiplier.FinishedAdds();
    }
}
