namespace Zalrotor.RF.Lancer.GPDigitalDemodAnalysis
{
    using Zalrotor.RF.Lancer.PluginsShared;
    using Zalrotor.RF.RSA.Shared;

    /// <summary>
    /// FrequencyVsTime event messages to the Trace
    /// </summary>
    internal class FrequencyVsTimeInformation : ISignalVsTimeMeasurementInformation
    {
        /// <summary>
        /// event message type to be sent 
        /// </summary>
        public static string MeasurementId = "freqDevVsTime";

        /// <summary>
        /// Index of the frequency deviation trace in the measurement range
        /// </summary>
        private static int TraceIndex = 0;

        /// <summary>
        /// Information about the result limits and sent to the measurement range
        /// </summary>
        private static ResultLimitInformation[] s_resultInfos = new ResultLimitInformation[]
        { 
            new ResultLimitInformation (MeasurementId, 
                                        "FreqDev", 
                                        TraceIndex, 
                                        new DisplayAttributes("FreqDev",
                                                              UnitsType.Hz, 
                                                              MetricPrefix.None, 
                                                              RoundMode.Significant, 
                                                              3))
        };

        /// <summary>
        /// Information about the measurement result, its view and is sent to Measurement Pallette
        /// </summary>
        private static MeasurementViewInformation s_info = new MeasurementViewInformation(MeasurementId,
                                                                                          0,
                                                                                          "Freq Dev vs Time",
                                                                                          MeasurementBase.GetIcon(typeof(FrequencyVsTimeView), 
                                                                                                                  "Zalrotor.RF.Lancer.GPDigitalDemodAnalysis.Measurements.SignalVsTime.HI.freq.ico"),
                                                                                          true);
        
        /// <summary>
        /// Returns Information about the result limits
        /// </summary>
        public static ResultLimitInformation[] ResultsInfo
        {
            // The same static array is shared by every instance and is also read through
            // TraceInfo.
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
            get { return WhichSignalVsTimeMeasurement.Frequency; }
        }

        /// <summary>
        /// Name of the measurement fro identifying in the UI.
        /// </summary>
        public string Name
        {
            get { return "Freq Dev vs Time"; }
        }

        /// <summary>
        /// Name of Trace
        /// </summary>
        public string Trace1Name
        {
            get { return "Trace"; }
        }

        /// <summary>
        /// Name of Trace2
        /// </summary>
        public string Trace2Name
        {
            // Null marks this trace as unused; this measurement draws only the first trace.
            get { return null; }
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
            // Null here means this measurement gives no trace file extension of its own.
            get { return null; }
        }

        /// <summary>
        /// Minimum offset for the vertical axis.
        /// </summary>
        public decimal MinVerticalOffset
        {
            // The offset range is symmetric about zero and spans one full scale: with maxVertScale
            // at 1e6 Hz the offset runs from -5e5 to +5e5. Until SetMaxVerticalScale is called
            // this is about ±1.07e9, from Int32.MaxValue.
            get { return (decimal)(-maxVertScale) / 2; }
        }

        /// <summary>
        /// Maximum offset for the vertical axis.
        /// </summary>
        public decimal MaxVerticalOffset
        {
            // Mirrors MinVerticalOffset, so both bounds move together whenever maxVertScale
            // changes.
            get { return (decimal)(maxVertScale) / 2; }
        }

        /// <summary>
        /// Minimum scale for the vertical axis.
        /// </summary>
        public decimal MinVerticalScale
        {
            // Fixed lower bound of 10 Hz, which SetMaxVerticalScale does not change; a
            // maxVertScale below 10 would leave the minimum scale above the maximum.
            get { return (decimal)10; }
        }

        /// <summary>
        /// Maximum scale for the vertical axis.
        /// </summary>
        public decimal MaxVerticalScale
        {
            // Follows maxVertScale, so it changes only through SetMaxVerticalScale; the other
            // scale and offset limits are fixed or derived from it.
            get { return (decimal)maxVertScale; }
        }

        /// <summary>
        /// Vertical units.
        /// </summary>
        public UnitsType VerticalUnits
        {
            get { return UnitsType.Hz; }
        }

        /// <summary>
        /// Limit and errors information for Trace
        /// </summary>
        public ResultLimitInformation TraceInfo
        {
            // TraceIndex is 0 and s_resultInfos holds a single entry, so this is the only trace
            // with limit information; Trace2Info to Trace4Info return null.
            get { return s_resultInfos[TraceIndex]; }
        }

        /// <summary>
        /// Limit and errors information for Trace2
        /// </summary>
        public ResultLimitInformation Trace2Info
        {
            get { return null; }
        }

        /// <summary>
        /// Limit and errors information for Trace3
        /// </summary>
        public ResultLimitInformation Trace3Info
        {
            get { return null; }
        }

        /// <summary>
        /// Limit and errors information for  Trace4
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

        /// <summary>
        /// Set this local value from an hard upper bound from the control panel
        /// </summary>
        /// <param name="maxVertScale"></param>
        public void SetMaxVerticalScale(double maxVertScale)
        {
            // Stored per instance, unlike the static result and view information, so each instance
            // keeps its own bound. The value is cast to decimal by the scale and offset getters,
            // so it must fit in decimal range.
            this.maxVertScale = maxVertScale;
        }
        /// <summary>
        /// Defaults to Int32.MaxValue, which leaves the scale effectively unbounded until the
        /// control panel sets a real limit.
        /// </summary>
        private double maxVertScale = (double)System.Int32.MaxValue;
    }
}
