/*
 * Describes the Frequency vs Time measurement to the shared signal-vs-time code: its id, one named
 * trace, Hz result formats, and vertical limits. Callers read the trace and statistic formats
 * through properties that index one static table, so the table order matters. The vertical offset
 * and maximum scale limits come from one per-instance maximum scale that SetMaxVerticalScale can
 * change. The view information and its icon are static and shared by all instances.
 */
using Zalrotor.RF.Lancer.PluginsShared;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.Measurements
{
    /// <summary>
    /// Describes the Frequency vs Time measurement: its identifier, trace names, vertical limits and result formats.
    /// </summary>
    internal class FrequencyVsTimeInformation : ISignalVsTimeMeasurementInformation
    {
        public const string MeasurementId = "frequencyVsTime";

        /// <summary>
        /// Every result of this measurement is shown in Hz with no fixed prefix and rounded to 4
        /// significant digits.
        /// </summary>
        private static DisplayAttributes Attributes(string name) { return new DisplayAttributes(name, UnitsType.Hz, MetricPrefix.None, RoundMode.Significant, 4); }

        /// <summary>
        /// Order matters: index 0 is the main trace, 1 to 3 are Max, Min and Average, and 4 to 6
        /// are the extra trace slots, which the properties below use.
        /// </summary>
        private static ResultLimitInformation[] s_resultInfos = new ResultLimitInformation[]
        {
            new ResultLimitInformation(MeasurementId, "Frequency", 0, Attributes("Frequency")),
            new ResultLimitInformation(MeasurementId, "Max", 1, Attributes("Max")),
            new ResultLimitInformation(MeasurementId, "Min", 2, Attributes("Min")),
            new ResultLimitInformation(MeasurementId, "Average", 3, Attributes("Average")),
            new ResultLimitInformation(MeasurementId, "Trace 2", 4, Attributes("Trace 2")),
            new ResultLimitInformation(MeasurementId, "Trace 3", 5, Attributes("Trace 3")),
            new ResultLimitInformation(MeasurementId, "Trace 4", 6, Attributes("Trace 4"))
        };

        /// <summary>
        /// The icon is read from an embedded resource in the assembly that holds this type.
        /// </summary>
        private static MeasurementViewInformation s_info = new MeasurementViewInformation(MeasurementId, 0, "Frequency vs Time",
            MeasurementBase.GetIcon(typeof(FrequencyVsTimeInformation), "Zalrotor.RF.Lancer.Measurements.Measurements.SignalVsTime.HI.freq.ico"), true);

        public static MeasurementViewInformation Information { get { return s_info; } }

        public WhichSignalVsTimeMeasurement Measurement { get { return WhichSignalVsTimeMeasurement.Frequency; } }
        /// <summary>
        /// Name returns the same text as MeasurementId.
        /// </summary>
        public string Name { get { return "frequencyVsTime"; } }
        public string Trace1Name { get { return "Frequency"; } }
        /// <summary>
        /// Only one trace exists, so the names of traces 2 to 4 are null, though their result
        /// formats are still defined.
        /// </summary>
        public string Trace2Name { get { return null; } }
        public string Trace3Name { get { return null; } }
        public string Trace4Name { get { return null; } }
        public string SaveTraceFileExtension { get { return "specfvt"; } }
        public string MathSaveTraceFileExtension { get { return null; } }
        /// <summary>
        /// Offsets are symmetric about zero at half the maximum scale; with the default 120e6 Hz
        /// the offset runs from -60e6 to 60e6 Hz.
        /// </summary>
        public decimal MinVerticalOffset { get { return (decimal)(-maxVertScale) / 2; } }
        public decimal MaxVerticalOffset { get { return (decimal)maxVertScale / 2; } }
        /// <summary>
        /// The smallest scale is fixed at 10 Hz and does not follow SetMaxVerticalScale.
        /// </summary>
        public decimal MinVerticalScale { get { return 10m; } }
        public decimal MaxVerticalScale { get { return (decimal)maxVertScale; } }
        public UnitsType VerticalUnits { get { return UnitsType.Hz; } }
        public ResultLimitInformation TraceInfo { get { return s_resultInfos[0]; } }
        public ResultLimitInformation Trace2Info { get { return s_resultInfos[4]; } }
        public ResultLimitInformation Trace3Info { get { return s_resultInfos[5]; } }
        public ResultLimitInformation Trace4Info { get { return s_resultInfos[6]; } }
        public ResultLimitInformation MaxInfo { get { return s_resultInfos[1]; } }
        public ResultLimitInformation MinInfo { get { return s_resultInfos[2]; } }
        public ResultLimitInformation AverageInfo { get { return s_resultInfos[3]; } }
        public MeasurementViewInformation MeasViewInformation { get { return s_info; } }

        /// <summary>
        /// A new maximum scale changes MaxVerticalScale and both offset limits together, because
        /// all three are computed from this field when read.
        /// </summary>
        public void SetMaxVerticalScale(double maxVertScale)
        {
            this.maxVertScale = maxVertScale;
        }

        /// <summary>
        /// Per-instance default of 120e6 Hz, so two instances can hold different limits while
        /// sharing s_info.
        /// </summary>
        private double maxVertScale = 120.0E6;
    }
}
