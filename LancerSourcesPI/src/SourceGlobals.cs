/*
 * Builds one shared EnumMappings of detector mode strings in the static constructor, which runs
 * before SourceGlobals is first used.
 */
using Zalrotor.RF.RSA.PiNativeWrapperdll;

public class SourceGlobals
{
	public static EnumMappings MapDetectorMode;

	static SourceGlobals()
	{
		SourceGlobals.MapDetectorMode = new EnumMappings();
		SourceGlobals.MapDetectorMode.Add("AUTO", "Auto");
		SourceGlobals.MapDetectorMode.Add("SAMPles", "BWSamples");
		SourceGlobals.MapDetectorMode.Add("LENGth", "BWLength");
		// FinishedAdds is called only after all three pairs are added.
		SourceGlobals.MapDetectorMode.FinishedAdds();
	}

	public SourceGlobals()
	{
	}

}
