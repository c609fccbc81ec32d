using Zalrotor.RF.Lancer.Measurements;
using Zalrotor.RF.RSA.PiNativeWrapperdll;
using Zalrotor.RF.RSA.Shared;
using Zalrotor.RF;


public partial class SignalVsTimeGlobals
{ 

	// SignalVsTime related variables and constants 
	public static string MeasurementId;
	public static EnumMappings MapTraceProcessing = new EnumMappings();
	public static EnumMappings MapTraceDetection = new EnumMappings();
	public static EnumMappings MapPhaseWrap = new EnumMappings();
    public static EnumMappings MapTrace = new EnumMappings();
	public static EnumMappings MapMaxTracePoints = new EnumMappings();

    /// <summary>
    /// MapTrace is declared but never filled in this constructor.
    /// </summary>
    static SignalVsTimeGlobals()
    {

        // Define the phase wrap enum mappings and method.
        MapPhaseWrap.Add("MODulopi", "ModuloPi");
        MapPhaseWrap.Add("CONTinuous", "Continuous");
        MapPhaseWrap.FinishedAdds();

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
        MapMaxTracePoints.Add("NEVerdecimate", "NoLimit");
        MapMaxTracePoints.FinishedAdds();

	}


        #region public static void SetMeasId(SignalVsTimeMeas meas) {}
        //
        //	FUNCTION:		SetMeasId
        //
        //	PARAMETERS:		meas is a measurement type specifier.
        //
        //  DESCRIPTION:	This function is used to set then name of the
        //					currently active measurement.
        //
        //	RETURNS:		void
        //
        //
        // ***********************************************************************
        public static void SetMeasId(SignalVsTimeMeas meas)
        {
            // The id chosen here decides which measurement later lookups address; any value not
            // listed leaves the previous id.
            switch (meas)
            {
                case SignalVsTimeMeas.IQVsTime:
                    MeasurementId = "iqVsTime";
                    break;

                case SignalVsTimeMeas.FrequencyVsTime:
                    MeasurementId = "frequencyVsTime";
                    break;

                case SignalVsTimeMeas.PhaseVsTime:
                    MeasurementId = "phaseVsTime";
                    break;
            } // switch  meas

        } // SetMeasId


        #endregion

        #region public static   GetTraceDetection  (  SignalVsTimeMeas   meas,   TraceType  trace,   ParseStatusSrun* status) {}

        //
        //	FUNCTION:		GetTraceDetection
        //
        //	PARAMETERS:		meas is a measurement type specifier.
        //
        //  DESCRIPTION:	This function is used to get trace detection
        //					param for different measurements 
        //
        //	RETURNS:		IEnumParameter<Zalrotor.RF.RSA.Shared.TraceDetection> *  
        //
        //
        // ***********************************************************************
        public static unsafe IEnumParameter<TraceDetection> GetTraceDetection(SignalVsTimeMeas meas, TraceType trace, ParseStatusSrun* status)
        {

            IEnumParameter<TraceDetection> retVal = null;
            IIQVsTimeMeasurement pIQVsTimeMeasurement;
            ISignalVsTimeParameters iQorPhaseparams = null;

            pIQVsTimeMeasurement = null;

            switch (meas)
            {
                case SignalVsTimeMeas.IQVsTime:

                    pIQVsTimeMeasurement = GetIQmeas(status, meas);

                    if (null != pIQVsTimeMeasurement)
                    {
                        switch (trace)
                        {
                            case TraceType.TRC_TRACE_I:
                                retVal = pIQVsTimeMeasurement.Parameters.ITrace.Detection;
                                break;

                            case TraceType.TRC_TRACE_Q:
                                retVal = pIQVsTimeMeasurement.Parameters.QTrace.Detection;
                                break;

                        } // switch  trace
                    }
                    break;

                // Frequency and phase vs time share one parameter shape with a single trace, so
                // trace is ignored for them.
                case SignalVsTimeMeas.FrequencyVsTime:

                    iQorPhaseparams = GetMeasurementParameters(meas, status);
                    if (null != iQorPhaseparams)
                    {
                        retVal = iQorPhaseparams.TraceParams.Detection;
                    }
                    break;

                case SignalVsTimeMeas.PhaseVsTime:

                    iQorPhaseparams = GetMeasurementParameters(meas, status);
                    if (null != iQorPhaseparams)
                    {
                        retVal = iQorPhaseparams.TraceParams.Detection;
                    }
                    break;

            } // switch  meas


            return (retVal);
        } // GetTraceDetection


        #endregion
}
