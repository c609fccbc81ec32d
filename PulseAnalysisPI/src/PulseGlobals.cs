/*
 * Holds the pulse analysis's shared constants and a set of static EnumMappings tables, each
 * pairing a SCPI-style keyword with the PI-side name it stands for. The tables are built once, the
 * first time the class is touched: field initializers run first, then the static constructor fills
 * tables with Add calls and closes each one with FinishedAdds. The measurement table ties the
 * three SCPI measurement keywords to the ids published by ResultTableGlobals, PulseTraceGlobals
 * and StatisticsGlobals, with a suffix appended. Callers read these statics; nothing here changes
 * them after setup.
 */
using Zalrotor.RF.RSA.PiNativeWrapperdll;

public class PulseGlobals
  {
	
	/// <summary>
	/// Public static and not readonly, so an assignment anywhere changes the value that every
	/// caller reads.
	/// </summary>
	public static string		AnalysisID					= "Pulse";
	public static string		RFSourceType                = "Zalrotor.RF.Lancer.Sources.RFInputSource";
	public static string        FrequencyMarkerType         = "Frequency";
    public static string        TimeMarkerType              = "Time";
	
    /// <summary>
    /// Created by its field initializer, which runs before the static constructor body, so the Add
    /// calls there find a live instance.
    /// </summary>
    public static EnumMappings  MapMeasurements             = new EnumMappings();
    // These are the Analysis measurement types
    static PulseGlobals()
  {
  // Create the equivalent AnR -> PI enum mappings
  MapMeasurements.Add( "RESult",     "pulseresultstable" + "|0" );
  // The "|0" suffix is part of the stored value; the part before it equals the MeasurementId of
  // the matching measurement globals class.
  MapMeasurements.Add( "TRACe",      "pulsetrace"        + "|0" );
  MapMeasurements.Add( "STATistics", "pulsestatistics"   + "|0" );
  // Every table in this constructor follows the same order, with Adds first and FinishedAdds last,
  // so a new entry goes before this call.
  MapMeasurements.FinishedAdds();

//
// New SCPI string mappings that are closer to PI enums but above the traditional limit such that Pulse looks good
//
	MapPLSSignalType							= new EnumMappings();
	// Unlike MapMeasurements, these tables are created here rather than at their declarations
	// further down, which is why those fields carry no initializer.
	MapPLSSignalType.Add( "LCHirp",						"LinearChirp" );
	MapPLSSignalType.Add( "CWConst",			        "CWConstantPhase" );
	MapPLSSignalType.Add( "CWCHange",					"CWChangingPhase" );
	MapPLSSignalType.Add( "OTHer",						"Other" );
	MapPLSSignalType.FinishedAdds();

	MapPLSFrequencyOffsetType					= new EnumMappings();
	MapPLSFrequencyOffsetType.Add( "AUTO",                           "Auto" );
	MapPLSFrequencyOffsetType.Add( "MANual",                         "Manual" );
    MapPLSFrequencyOffsetType.FinishedAdds();

	MapPLSFiftyPercentLevel						= new EnumMappings();
	MapPLSFiftyPercentLevel.Add( "VOLTage",		        "Voltage" );
	MapPLSFiftyPercentLevel.Add( "POWer",		        "Power" );
	MapPLSFiftyPercentLevel.FinishedAdds();

	MapPLSPulseRiseFall							= new EnumMappings();
	// The keyword does not echo the value name: WIDE maps to TenNinety and NARRow to TwentyEighty.
	MapPLSPulseRiseFall.Add( "WIDE",				"TenNinety" );
	MapPLSPulseRiseFall.Add( "NARRow",				"TwentyEighty" );
	MapPLSPulseRiseFall.FinishedAdds();

	MapPLSPulsePointLocationMethod				= new EnumMappings();
	MapPLSPulsePointLocationMethod.Add( "AVERage",				"PulseAverageAmplitude" );
	MapPLSPulsePointLocationMethod.Add( "INDependent",			        "Independent" );
	MapPLSPulsePointLocationMethod.FinishedAdds();
	MapPLSMeasurementFilter						= new EnumMappings();
	MapPLSMeasurementFilter.Add( "GAUSsian",		                "Gaussian" );
	MapPLSMeasurementFilter.Add( "MAXRtbw",			"NoFilterMaxBW" );
	MapPLSMeasurementFilter.Add( "NONE",			                "NoFilter" );
	MapPLSMeasurementFilter.FinishedAdds();

	MapPLSPulseResultType						= new EnumMappings();
	// AVERage also appears in the point-location table above. This is no clash, because each
	// EnumMappings is a separate instance and a keyword only has to be unique within one table.
	MapPLSPulseResultType.Add( "AVERage",			                "AvgON" );
	MapPLSPulseResultType.Add( "PPOWer",			                "PkPower" );
	MapPLSPulseResultType.Add( "ATX",			                        "AvgTx" );
	MapPLSPulseResultType.Add( "WIDTh",			                        "Width" );
	MapPLSPulseResultType.Add( "RISE",			                        "Rise" );
	MapPLSPulseResultType.Add( "FALL",			                        "Fall" );
	MapPLSPulseResultType.Add( "RINTerval",					"RepInt" );
	MapPLSPulseResultType.Add( "RRATe",			                        "RepRate" );
	MapPLSPulseResultType.Add( "DUTPct",					"DutyPct" );
	MapPLSPulseResultType.Add( "DUTRatio",					"DutyRatio" );
	MapPLSPulseResultType.Add( "RIPPle",			                        "Ripple" );
	MapPLSPulseResultType.Add( "RIPDb",					"RippleDB" );
	MapPLSPulseResultType.Add( "DROop",			                        "Droop" );
	MapPLSPulseResultType.Add( "DRODb",					"DroopDB" );
	MapPLSPulseResultType.Add( "OVERshoot",					"Overshoot" );
	MapPLSPulseResultType.Add( "OVEDb",					"OvershootDB" );
	MapPLSPulseResultType.Add( "PPPHase",			                        "PpPhase" );
	MapPLSPulseResultType.Add( "PPFRequency",				"PpFreq" );
	MapPLSPulseResultType.Add( "RMSFreqerror",			                "RMSFreqErr" );
	MapPLSPulseResultType.Add( "MFReqerror",			                "PkFreqErr" );
	MapPLSPulseResultType.Add( "RMSPherror",			                "RMSPhaseErr" );
	MapPLSPulseResultType.Add( "MPHerror",					"PkPhaseErr" );
	MapPLSPulseResultType.Add( "FRDeviation",				"FreqDev" );
	MapPLSPulseResultType.Add( "PHDeviation",				"PhaseDev" );
	MapPLSPulseResultType.Add( "IRAMplitude",				"IPRSidelobeAmplitude" );
	MapPLSPulseResultType.Add( "IRTime",					"IPRSidelobeOffsetTime" );
	MapPLSPulseResultType.Add( "TIME",			                        "Time" );
  MapPLSPulseResultType.FinishedAdds();
	  
  MapPLSMeasTimeMethod                     = new EnumMappings();
  MapPLSMeasTimeMethod.Add( "ABSolute",    "Absolute" );
  MapPLSMeasTimeMethod.Add( "RELative",    "Relative" );
  MapPLSMeasTimeMethod.FinishedAdds();
	  
  }
  
  public    static EnumMappings  MapGPFilterType        = new EnumMappings();
  public    static EnumMappings  MapGPSymbolCoding      = new EnumMappings();
  /// <summary>
  /// Declared without initializers, so each stays null until the static constructor assigns it
  /// during the class's static setup.
  /// </summary>
  public    static EnumMappings  MapPLSSignalType;
  public    static EnumMappings  MapPLSFrequencyOffsetType;
  public    static EnumMappings  MapPLSFiftyPercentLevel;
  public    static EnumMappings  MapPLSPulseRiseFall;
  public    static EnumMappings  MapPLSPulsePointLocationMethod;
  public    static EnumMappings  MapPLSPulseResultType;
  public    static EnumMappings  MapPLSMeasurementFilter;
  public    static EnumMappings  MapPLSMeasTimeMethod;



  public static int MaxSyncWordLength = 256;
}
