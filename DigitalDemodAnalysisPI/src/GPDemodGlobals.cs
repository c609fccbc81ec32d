/*
 * Shared lookup tables that pair application keywords with PI keywords for general-purpose
 * demodulation analysis, plus a few fixed identifiers and a sync-word length limit. Each map is a
 * static EnumMappings created by its field initializer and then filled by the static constructor,
 * which runs once before any static member is first used. Each group of Add calls ends with
 * FinishedAdds on that same map. Because the maps are separate, one keyword can translate
 * differently in different maps, so a caller must pick the map that matches the setting being
 * converted.
 */
using Zalrotor.RF.RSA.PiNativeWrapperdll;

public class GPDemodGlobals
{
    // Analysis MenuID
    public static string AnalysisID = "GPDD";
    /// <summary>
    /// Stored as a namespace-qualified type name in a string, so nothing in this class depends on
    /// that type being loaded.
    /// </summary>
    public static string RFSourceType = "Zalrotor.RF.Lancer.Sources.RFInputSource";

    // General Gpdd map generators.   If there is a linkage between application keywords
    // and PI method keywords that follows said linkage then this map should be used across
    // the whole application

    static GPDemodGlobals()
    {
        // Static field initializers run before this body even though the fields are declared
        // further down, so every map below is already constructed when Add is first called on it.
        MapTimeUnits.Add("SEConds", "Seconds");
        MapTimeUnits.Add("SYMBols", "Symbols");
        MapTimeUnits.FinishedAdds();

        MapMeasBWMode.Add("AUTO", "Auto");
        MapMeasBWMode.Add("MANual", "Manual");
        MapMeasBWMode.Add("LSPan", "LinkToSpan");
        MapMeasBWMode.FinishedAdds();

        // Each value is a measurement identifier followed by "|0", and the part before the bar
        // matches the identifiers used elsewhere: "CONSte" gives "constellation", the same string
        // as ConstellationGlobals.MeasurementId, and "EDIagram" gives "eyeDiagram", which
        // DiagramGlobals.SetMeasId returns.
        MapMeasurements.Add("CONSte", "constellation|0");
        MapMeasurements.Add("PERRor", "phaseErrorVsTime|0");
        MapMeasurements.Add("MERRor", "magnitudeErrorVsTime|0");
        MapMeasurements.Add("EVM", "evmVsTime|0");
        MapMeasurements.Add("SIGNalqual","signalquality|0");
        MapMeasurements.Add("STABle", "symboltable|0");
        MapMeasurements.Add("EDIagram", "eyeDiagram|0");
        MapMeasurements.Add("TDIagram", "trellisDiagram|0");
        MapMeasurements.Add("DIQVtime", "gpddIqVsTime|0");
        MapMeasurements.Add("FDVTime", "freqDevVsTime|0");
        MapMeasurements.FinishedAdds();

        MapGPEVMNormalization.Add("RSYMbol", "RMSSymbolMagnitude");
        MapGPEVMNormalization.Add("MSYMbol", "MaxSymbolMagnitude");
        MapGPEVMNormalization.FinishedAdds();

        MapGPFrequencyErrorType.Add("AUTO", "Auto");
        MapGPFrequencyErrorType.Add("MANual", "Manual");
        MapGPFrequencyErrorType.Add("NONE", "None");
        MapGPFrequencyErrorType.FinishedAdds();

        // "OFF" becomes "None" in this map, while in MapBurstDetect the same key becomes "Off", so
        // the two tables cannot stand in for each other.
        MapGPFilterType.Add("OFF", "None");
        MapGPFilterType.Add("RRCosine", "RootRaisedCosine");
        MapGPFilterType.Add("RCOSine", "RaisedCosine");
        MapGPFilterType.Add("GAUSsian", "Gaussian");
        MapGPFilterType.Add("RECTangular", "Rectangular");
        MapGPFilterType.Add("IS95TXEQ_MEA", "IS95TXEQ_MEA");
        MapGPFilterType.Add("IS95TX_MEA", "IS95TX_MEA");
        MapGPFilterType.Add("IS95REF", "IS95Ref");
        MapGPFilterType.Add("HSINe", "HalfSine");
        MapGPFilterType.Add("SOQPSK_MIL", "SOQPSK_MIL");
        MapGPFilterType.Add("SOQPSK_ARTM", "SOQPSK_ARTM");
        MapGPFilterType.Add("SBPSK_MIL", "SBPSK_MIL");
        MapGPFilterType.Add("C4FM_P25", "C4FM_P25");
        MapGPFilterType.Add("USER1", "User1");
        MapGPFilterType.Add("USER2", "User2");
        MapGPFilterType.Add("USER3", "User3");
        MapGPFilterType.Add("UOTHer", "UserOther");
        MapGPFilterType.FinishedAdds();

        // PI names do not always follow the keyword: "PSK8" becomes "EightPSK" and "MSK" becomes
        // "MSK_HP", so names must be looked up here rather than derived from the keyword.
        MapGPModulationType.Add("QPSK", "QPSK");
        MapGPModulationType.Add("PSK8", "EightPSK");
        MapGPModulationType.Add("D8PSK", "D8PSK");
        MapGPModulationType.Add("PIOVER4DQPSK", "PIOverFourDQPSK");
        MapGPModulationType.Add("PIOVER2DBPSK", "PIOverTwoDBPSK");
        MapGPModulationType.Add("BPSK", "BPSK");
        MapGPModulationType.Add("SBPSK", "SBPSK");
        MapGPModulationType.Add("OQPSK", "OQPSK");
        MapGPModulationType.Add("SOQPSK", "SOQPSK");
        MapGPModulationType.Add("QAM16", "QAM16");
        MapGPModulationType.Add("QAM32", "QAM32");
        MapGPModulationType.Add("QAM64", "QAM64");
        MapGPModulationType.Add("QAM128", "QAM128");
        MapGPModulationType.Add("QAM256", "QAM256");
        MapGPModulationType.Add("MSK", "MSK_HP");
        MapGPModulationType.Add("DQPSK", "DQPSK");
        MapGPModulationType.Add("FSK2", "FSK2");
        MapGPModulationType.Add("FSK4", "FSK4");
        MapGPModulationType.Add("FSK8", "FSK8");
        MapGPModulationType.Add("FSK16", "FSK16");
        MapGPModulationType.Add("CPM", "CPM");
        MapGPModulationType.Add("C4FM", "C4FM");
        MapGPModulationType.FinishedAdds();

        MapGPSymbolCoding.Add("NONE", "None");
        MapGPSymbolCoding.Add("DIFFerential", "Differential");
        MapGPSymbolCoding.FinishedAdds();

        // Counts are spelled out as words on both sides, so "EIGHt" maps to "Eight" and not to a
        // number.
        MapPointsPerSymbol.Add("ONE", "One");
        MapPointsPerSymbol.Add("TWO", "Two");
        MapPointsPerSymbol.Add("FOUR", "Four");
        MapPointsPerSymbol.Add("EIGHt", "Eight");
        MapPointsPerSymbol.FinishedAdds();

        MapBurstDetect.Add("ON", "On");
        MapBurstDetect.Add("OFF", "Off");
        MapBurstDetect.FinishedAdds();

        MapGPSymbolReadout.Add("BINary", "Binary");
        MapGPSymbolReadout.Add("HEXadecimal", "Hex");
        MapGPSymbolReadout.FinishedAdds();
        
        MapGPFSKDecodingFormat.Add("NRZ", "NRZ");
        MapGPFSKDecodingFormat.Add("MANChester", "Manchester");
        MapGPFSKDecodingFormat.Add("MILLer", "Miller");
        MapGPFSKDecodingFormat.FinishedAdds();

        // "MIDDle" maps to "PulseCenter" and "EDGe" maps to "PulseEnd".
        MapGPSymbolPointLocationType.Add("MIDDle", "PulseCenter");
        MapGPSymbolPointLocationType.Add("EDGe", "PulseEnd");
        MapGPSymbolPointLocationType.FinishedAdds();
    }

    public static EnumMappings MapTimeUnits = new EnumMappings();
    public static EnumMappings MapMeasBWMode = new EnumMappings();
    public static EnumMappings MapMeasurements = new EnumMappings();

    // map from Application keywords to Pi keywords
    public static EnumMappings MapGPEVMNormalization = new EnumMappings();

    //map from Application keywords to Pi keywords
    public static EnumMappings MapGPFrequencyErrorType = new EnumMappings();

    //map from Application keywords to Pi keywords
    public static EnumMappings MapGPFilterType = new EnumMappings();

    //map from Application keywords to Pi keywords
    public static EnumMappings MapGPModulationType = new EnumMappings();

    public static EnumMappings MapGPSymbolCoding = new EnumMappings();

    // Burst Detect Enumeration values
    public static EnumMappings MapBurstDetect = new EnumMappings();

    public static EnumMappings MapGPSymbolReadout = new EnumMappings();

    public static EnumMappings MapTraceMode = new EnumMappings();

    public static EnumMappings MapPointsPerSymbol = new EnumMappings();

    // map from Application keywords to Pi keywords
    public static EnumMappings MapGPFSKDecodingFormat = new EnumMappings();
    public static EnumMappings MapGPSymbolPointLocationType = new EnumMappings();

    /// <summary>
    /// At 8 bits per byte, 1056 bits is 132 bytes.
    /// </summary>
    public static int MaxSyncWordLength = 1056; // max length of sync word - this one is bits

}
