/*
 * Holds shared, process-wide settings for the AM, FM and PM demodulation measurements. A static
 * constructor fills six EnumMappings tables, each pairing instrument enum values with the names
 * given beside them. SetMeasId records which measurement id string is current. All state is
 * static, so every caller sees the same tables and the same MeasurementId.
 */
using System;
using System.Linq;
using Zalrotor.RF.RSA.PiNativeWrapperdll;

public class AMFMPMGlobals
{
	/// <summary>
	/// Written only by SetMeasId; null until that is called, and null again after a value other
	/// than AM, FM or PM.
	/// </summary>
	public static string MeasurementId;
		
	//Mapping from the RSA Enum to the PI Enum for the trace processing
	static public EnumMappings MapTraceProcessing;

		//Mappings for traceDetectionType
	static public EnumMappings MapTraceDetection;

		//Mappings for CarrierAmplitudeDetectionType
	static public EnumMappings MapCarrierAmplitudeDetect;

	//Mappings for CarrierFrequencyDetectionType
	static public EnumMappings MapCarrierFrequencyDetectionType;
		
		//Mappingg for PhaseDetectionType
	static public EnumMappings  MapPhaseDetectionType;


		//Mapping for MaxTracePoints
	static public EnumMappings MapMaxTracePoints;

		/// <summary>
		/// Runs once, before any static member is first used, so callers never see an unfilled
		/// table; each table gets all of its Add calls before its FinishedAdds call.
		/// </summary>
		static AMFMPMGlobals()
		{
			
			//Mapping from the RSA Enum to the PI Enum for the trace processing
			MapTraceProcessing = new EnumMappings(); 
			// Only NORMal is given a name here; no other processing type has an entry in this
			// table.
			MapTraceProcessing.Add(TraceProcessingTypes.NORMal, "None");
			MapTraceProcessing.FinishedAdds();

			
			//Mappings for traceDetectionType
			MapTraceDetection = new EnumMappings();
			MapTraceDetection.Add(TraceDetectionTypes.AVERage,"Average");
			MapTraceDetection.Add(TraceDetectionTypes.POSitive,"PositivePeak");
			MapTraceDetection.Add(TraceDetectionTypes.NEGative,"NegativePeak");
			MapTraceDetection.FinishedAdds();
	
        //Mappings for CarrierAmplitudeDetectionType
		MapCarrierAmplitudeDetect = new EnumMappings();
		MapCarrierAmplitudeDetect.Add(CarrAmplDetectionTypes.AVERage, "Average");
		MapCarrierAmplitudeDetect.Add(CarrAmplDetectionTypes.MEDian, "Median");
		MapCarrierAmplitudeDetect.FinishedAdds();

		//Mappings for CarrierFrequencyDetectionType
		MapCarrierFrequencyDetectionType = new EnumMappings();
		MapCarrierFrequencyDetectionType.Add(CarrierFreqDetectionTypes.MANual,"Manual");
		MapCarrierFrequencyDetectionType.Add(CarrierFreqDetectionTypes.AUTo,"Auto");
		MapCarrierFrequencyDetectionType.FinishedAdds();

		//Mappingg for PhaseDetectionType
		MapPhaseDetectionType = new EnumMappings();
		MapPhaseDetectionType.Add(PhaseDetectionTypes.MANual,"Manual");
		MapPhaseDetectionType.Add(PhaseDetectionTypes.AUTo,"Auto");
		MapPhaseDetectionType.FinishedAdds();

		//Mapping for MaxTracePoints
		MapMaxTracePoints = new EnumMappings(); 
		MapMaxTracePoints.Add(MaxTracePointsNumeric.ONEK,"OneK");
		MapMaxTracePoints.Add(MaxTracePointsNumeric.TENK,"TenK");
		MapMaxTracePoints.Add(MaxTracePointsNumeric.HUNDredk,"OneHundredK");
		// NDECimate and NEVerdecimate both map to NoLimit, so two enum values share one name in
		// this table.
		MapMaxTracePoints.Add(MaxTracePointsNumeric.NDECimate, "NoLimit");
		MapMaxTracePoints.Add(MaxTracePointsNumeric.NEVerdecimate,"NoLimit");
		MapMaxTracePoints.FinishedAdds();

		}

        public static void SetMeasId(GPAnalogDemodMeas meas)
        {
            // Cleared first because the switch has no default: an unmatched value leaves null
            // rather than the previous id.
            MeasurementId = null;
            switch (meas)
            {
                case GPAnalogDemodMeas.AM:
                    MeasurementId = "amDemod";
                    break;

                case GPAnalogDemodMeas.FM:
                    // For example, FM gives fmDemod, the same text that precedes the bar in
                    // GPAnalogDemodGlobal's FM name.
                    MeasurementId = "fmDemod";
                    break;

                case GPAnalogDemodMeas.PM:
                    MeasurementId = "pmDemod";
                    break;
            }
            
        }
}
