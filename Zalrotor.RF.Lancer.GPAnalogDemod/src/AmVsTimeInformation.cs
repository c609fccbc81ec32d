using System;
using System.Drawing;
using Zalrotor.RF.RSA.Shared;
using Zalrotor.RF.Lancer.PluginsShared;

namespace Zalrotor.RF.Lancer.GPAnalogDemod
{
    /// <summary>
    /// Am vs. Time measurement information class.
    /// </summary>
    class AmVsTimeInformation : IAnalogDemodVsTimeMeasurementInformation
    {
        #region Public Static Fields & Properties

        // Measurement identifier
        public static string MeasurementId = "amDemod";

        /// <summary>
        /// These indices fix the slot of each entry in s_resultInfos. There are 7 slots, and the Pm
        /// slot is always null.
        /// </summary>
        private static int TraceIndex = 0;
        private static int Trace2Index = 1;
        private static int Trace3Index = 2;
        private static int Trace4Index = 3;
        private static int AmIndex = 4;
        private static int PmIndex = 5;
        private static int AverageIndex = 6;
        private static ResultLimitInformation[] s_resultInfos;
        private static MeasurementViewInformation s_info;

        /// <summary>
        /// Get the measurement view initialization information.
        /// </summary>
        public static MeasurementViewInformation Information
        {
            get { return s_info; }
        }
        #endregion Public Static Fields & Properties

        #region IAnalogDemodVsTimeMeasurementInformation implementation
        /// <summary>
        /// Get the trace "Measurement" enum value.
        /// </summary>
        public WhichAnalogDemodVsTimeMeasurement Measurement
        {
            get { return WhichAnalogDemodVsTimeMeasurement.Am; }
        }

        /// <summary>
        /// Get the measurement name value.
        /// </summary>
        public string Name
        {
            get { return "AM"; }
        }

        /// <summary>
        /// Get the trace 1 name value.
        /// </summary>
        public string Trace1Name
        {
            get { return "Trace 1"; }
        }

        /// <summary>
        /// Get the trace 2 name value.
        /// </summary>
        public string Trace2Name
        {
            get { return "Trace 2"; }
        }

        /// <summary>
        /// Get the trace 3 name value.
        /// </summary>
        public string Trace3Name
        {
            get { return "Trace 3"; }
        }

        /// <summary>
        /// Get the trace 4 name value.
        /// </summary>
        public string Trace4Name
        {
            get { return "Math"; }
        }

        /// <summary>
        /// Get the save trace file extension.
        /// </summary>
        public string SaveTraceFileExtension
        {
            get { return "AmVsTime"; }
        }

        /// <summary>
        /// Get the auto save math trace file extension.
        /// </summary>
        public string MathSaveTraceFileExtension
        {
            get { return "AVTMath"; }
        }

        /// <summary>
        /// Get the minimum vertical offset value.
        /// </summary>
        public decimal MinVerticalOffset
        {
            get { return new Decimal(-500); }
        }

        /// <summary>
        /// Get the maximum vertical offset value.
        /// </summary>
        public decimal MaxVerticalOffset
        {
            get { return new Decimal(500); }
        }

        /// <summary>
        /// Get the minimum vertical scale value.
        /// </summary>
        public decimal MinVerticalScale
        {
            get { return new Decimal(1); }
        }

        /// <summary>
        /// Get the maximum vertical scale value.
        /// </summary>
        public decimal MaxVerticalScale
        {
            get { return new Decimal(500); }
        }

        /// <summary>
        /// Get the vertical units value.
        /// </summary>
        public UnitsType VerticalUnits
        {
            get { return UnitsType.Percent; }
        }

        /// <summary>
        /// Get the trace 1 UI element reference values.
        /// </summary>
        public ResultLimitInformation TraceInfo
        {
            get { return s_resultInfos[TraceIndex]; }
        }

        /// <summary>
        /// Get the trace 2 UI element reference values.
        /// </summary>
        public ResultLimitInformation Trace2Info
        {
            get { return s_resultInfos[Trace2Index]; }
        }

        /// <summary>
        /// Get the trace 3 UI element reference values.
        /// </summary>
        public ResultLimitInformation Trace3Info
        {
            get { return s_resultInfos[Trace3Index]; }
        }

        /// <summary>
        /// Get the trace 4 UI element reference values.
        /// </summary>
        public ResultLimitInformation Trace4Info
        {
            get { return s_resultInfos[Trace4Index]; }
        }

        /// <summary>
        /// Get the AM/FM/PM result UI element reference values.
        /// </summary>
        public ResultLimitInformation AmFmPmInfo
        {
            get { return s_resultInfos[AmIndex]; }
        }

        /// <summary>
        /// Get the Average result UI element reference values.
        /// </summary>
        public ResultLimitInformation AverageInfo
        {
            get { return s_resultInfos[AverageIndex]; }
        }

        /// <summary>
        /// Get thee measurement view information for this measurement.
        /// </summary>
        public MeasurementViewInformation MeasViewInformation
        {
            get { return s_info; }
        }
        #endregion IAnalogDemodVsTimeMeasurementInformation implementation

        #region IInstantaneousFrequencyMeasurementInformation
        public ResultLimitInformation FreqOffsetInfo => null; // has no measurement result named "FreqOffset"
        #endregion

        #region Static Ctor

        // Static constructor to initialize the control and limit information
        static AmVsTimeInformation()
        {
            // Array size 7 must cover the highest index, AverageIndex = 6.
            s_resultInfos = new ResultLimitInformation[7];
            s_resultInfos[TraceIndex] = new ResultLimitInformation(
                MeasurementId,
                "Trace 1",
                TraceIndex,
                new DisplayAttributes("Trace 1",
                                      UnitsType.Percent,
                                      MetricPrefix.None, RoundMode.Significant, 2));

            s_resultInfos[Trace2Index] = new ResultLimitInformation(
                MeasurementId,
                "Trace 2",
                Trace2Index,
                new DisplayAttributes("Trace 2",
                                      UnitsType.Percent,
                                      MetricPrefix.None, RoundMode.Significant, 2));

            s_resultInfos[Trace3Index] = new ResultLimitInformation(
                MeasurementId,
                "Trace 3",
                Trace3Index,
                new DisplayAttributes("Trace 3",
                                      UnitsType.Percent,
                                      MetricPrefix.None, RoundMode.Significant, 2));

            // Trace4Name is reported as "Math", but the limit information uses the label "Trace
            // 4".
            s_resultInfos[Trace4Index] = new ResultLimitInformation(
              MeasurementId,
              "Trace 4",
              Trace4Index,
              new DisplayAttributes("Trace 4",
                                    UnitsType.Percent,
                                    MetricPrefix.None, RoundMode.Significant, 2));

            // The amplitude result shows three significant digits, while the traces use precision 2.
            s_resultInfos[AmIndex] = new ResultLimitInformation(
                MeasurementId,
                "AM Amplitude",
                AmIndex,
                new DisplayAttributes("AM Amplitude",
                                      UnitsType.Percent,
                                      MetricPrefix.None, RoundMode.Significant, 3));

            // PmIndex and AverageIndex are left null, so AverageInfo always returns null for this
            // measurement.
            s_resultInfos[PmIndex] = null;
            s_resultInfos[AverageIndex] = null;

            // Intialize the measurement View information data member
            Icon icon = MeasurementBase.GetIcon(typeof(AmVsTimeView), "Zalrotor.RF.Lancer.GPAnalogDemod.GPAnalogDemod.AnalogDemodVsTime.HI.am.ico");
            s_info = new MeasurementViewInformation(MeasurementId, 0, "AM", icon, true);
        }

        #endregion Static Ctor
    }
}
