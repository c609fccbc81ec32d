namespace Zalrotor.RF.Lancer.GPDigitalDemodAnalysis
{
    using Zalrotor.RF.Lancer.PluginsShared;
    using Zalrotor.RF.RSA.Shared;

    /// <summary>
    /// Demod I&amp;Q vs Time measurement information
    /// </summary>
    internal class IQVsTimeInformation : ISignalVsTimeMeasurementInformation
    {
        /// <summary>
        /// event message type to be sent 
        /// </summary>
        public static string MeasurementId = "gpddIqVsTime";

        /// <summary>
        /// Index of the I trace in the measurement range
        /// </summary>
        private static int TraceIndex = 0;

        /// <summary>
        /// Index of the Q trace in the measurement range
        /// </summary>
        private static int Trace2Index = 1;

        /// <summary>
        /// Information about the result limits and sent to the measurement range
        /// </summary>
        private static ResultLimitInformation[] s_resultInfos = new ResultLimitInformation[]
        { 
            new ResultLimitInformation (MeasurementId, 
                                        "I", 
                                        TraceIndex, 
                                        new DisplayAttributes("I",
                                                              UnitsType.None, 
                                                              MetricPrefix.None, 
                                                              RoundMode.Significant, 
                                                              3)),
            new ResultLimitInformation (MeasurementId, 
                                        "Q", 
                                        Trace2Index, 
                                        new DisplayAttributes("Q",
                                                              UnitsType.None, 
                                                              MetricPrefix.None, 
                                                              RoundMode.Significant, 
                                                              3))
        };

        /// <summary>
        /// Information about the measurement result, its view and is sent to Measurement Pallette
        /// </summary>
        private static MeasurementViewInformation s_info = new MeasurementViewInformation(MeasurementId,
                                                                                          0,
                                                                                          "Demod I&Q vs Time",
                                                                                          MeasurementBase.GetIcon(typeof(IQVsTimeView), 
                                                                                                                  "Zalrotor.RF.Lancer.GPDigitalDemodAnalysis.Measurements.SignalVsTime.HI.iq.ico"),
                                                                                          true);

        /// <summary>
        /// Returns Information about the result limits
        /// </summary>
        public static ResultLimitInformation[] ResultsInfo
        {
            get { return s_resultInfos; }
        }

        /// <summary>
        /// Returns Information about the measurement view
        /// </summary>
        public static MeasurementViewInformation Information
        {
            get { return s_info; }
        }

        #region ISignalVsTimeMeasurementInformation Members
        /// <summary>
        /// Enumeration identifying which measurement this is.
        /// </summary>
        public WhichSignalVsTimeMeasurement Measurement
        {
            get { return WhichSignalVsTimeMeasurement.IQ; }
        }

        /// <summary>
        /// Name of the measurement for identifying in the UI.
        /// </summary>
        public string Name
        {
            get { return "Demod I&Q vs Time"; }
        }

        /// <summary>
        /// Name of Trace
        /// </summary>
        public string Trace1Name
        {
            get { return "I"; }
        }

        /// <summary>
        /// Name of Trace2
        /// </summary>
        public string Trace2Name
        {
            get { return "Q"; }
        }

        /// <summary>
        /// Name of Trace3
        /// </summary>
        public string Trace3Name
        {
            get { return null; }
        }

        /// <summary>
        /// Name of Trace4
        /// </summary>
        public string Trace4Name
        {
            get { return null; }
        }

        /// <summary>
        /// The Trace file extension to use when saving the trace for this measurement.
        /// </summary>
        public string SaveTraceFileExtension
        {
            get { return null; }
        }

        /// <summary>
        /// Minimum offset for the vertical axis.
        /// </summary>
        public decimal MinVerticalOffset
        {
            // The fixed offsets of -5 to +5 match half of MaxVerticalScale (10), so the offset can
            // move by at most half of the widest scale.
            get { return -5m; }
        }

        /// <summary>
        /// Maximum offset for the vertical axis.
        /// </summary>
        public decimal MaxVerticalOffset
        {
            get { return 5m; }
        }

        /// <summary>
        /// Minimum scale for the vertical axis.
        /// </summary>
        public decimal MinVerticalScale
        {
            // The scale runs from 1e-6 to 10 in unitless I/Q values, a span of seven decades.
            get { return 0.000001m; }
        }

        /// <summary>
        /// Maximum scale for the vertical axis.
        /// </summary>
        public decimal MaxVerticalScale
        {
            get { return 10m; }
        }

        /// <summary>
        /// Vertical units.
        /// </summary>
        public UnitsType VerticalUnits
        {
            get { return UnitsType.None; }
        }

        /// <summary>
        /// Limit and errors information for Trace
        /// </summary>
        public ResultLimitInformation TraceInfo
        {
            get { return s_resultInfos[TraceIndex]; }
        }

        /// <summary>
        /// Limit and errors information for Trace2
        /// </summary>
        public ResultLimitInformation Trace2Info
        {
            // Returns the Q entry, at index 1; a second trace exists here, unlike in the frequency
            // deviation measurement.
            get { return s_resultInfos[Trace2Index]; }
        }

        /// <summary>
        /// Limit and errors information for Trace3
        /// </summary>
        public ResultLimitInformation Trace3Info
        {
            get { return null; }
        }

        /// <summary>
        /// Limit and errors information for Trace4
        /// </summary>
        public ResultLimitInformation Trace4Info
        {
            get { return null; }
        }

        /// <summary>
        /// Returns Information about the measurement view
        /// </summary>
        public MeasurementViewInformation MeasViewInformation
        {
            get { return s_info; }
        }
        #endregion
    }
}
