/*
 * Describes the Amplitude vs Time measurement to the shared signal-vs-time code: its id, four
 * named traces, dBm result formats, fixed vertical limits, and file extensions for saved traces
 * and math traces. Callers read the trace and statistic formats through properties that index one
 * static table, so the table order matters. Unlike the I & Q and Frequency descriptions, all four
 * trace names are set and a math save extension is defined. The view information and its icon are
 * static and shared by all instances.
 */
using Zalrotor.RF.Lancer.PluginsShared;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.Measurements
{
    /// <summary>
    /// Describes the Amplitude vs Time measurement: its identifier, trace names, vertical limits and result formats.
    /// </summary>
    internal class MagnitudeVsTimeInformation : ISignalVsTimeMeasurementInformation
    {
        public const string MeasurementId = "magVsTime";

        /// <summary>
        /// All results are shown in dBm with no fixed prefix and rounded to 4 significant digits.
        /// </summary>
        private static DisplayAttributes Attributes(string name) { return new DisplayAttributes(name, UnitsType.dBm, MetricPrefix.None, RoundMode.Significant, 4); }

        /// <summary>
        /// Order matters: index 0 is Trace 1, 1 to 3 are Max, Min and Average, and 4 to 6 are
        /// Traces 2 to 4, which the properties below use.
        /// </summary>
        private static ResultLimitInformation[] s_resultInfos = new ResultLimitInformation[]
        {
            new ResultLimitInformation(MeasurementId, "Trace 1", 0, Attributes("Trace 1")),
            new ResultLimitInformation(MeasurementId, "Max", 1, Attributes("Max")),
            new ResultLimitInformation(MeasurementId, "Min", 2, Attributes("Min")),
            new ResultLimitInformation(MeasurementId, "Average", 3, Attributes("Average")),
            new ResultLimitInformation(MeasurementId, "Trace 2", 4, Attributes("Trace 2")),
            new ResultLimitInformation(MeasurementId, "Trace 3", 5, Attributes("Trace 3")),
            new ResultLimitInformation(MeasurementId, "Trace 4", 6, Attributes("Trace 4"))
        };

        private static MeasurementViewInformation s_info = new MeasurementViewInformation(MeasurementId, 0, "Amplitude vs Time",
            MeasurementBase.GetIcon(typeof(MagnitudeVsTimeInformation), "Zalrotor.RF.Lancer.Measurements.Measurements.SignalVsTime.HI.amplitude.ico"), true);

        public static MeasurementViewInformation Information { get { return s_info; } }

        public WhichSignalVsTimeMeasurement Measurement { get { return WhichSignalVsTimeMeasurement.Magnitude; } }
        /// <summary>
        /// Name returns the same text as MeasurementId.
        /// </summary>
        public string Name { get { return "magVsTime"; } }
        public string Trace1Name { get { return "Trace 1"; } }
        public string Trace2Name { get { return "Trace 2"; } }
        public string Trace3Name { get { return "Trace 3"; } }
        public string Trace4Name { get { return "Trace 4"; } }
        public string SaveTraceFileExtension { get { return "specavt"; } }
        /// <summary>
        /// The math trace has its own save extension, separate from the one used for ordinary
        /// traces.
        /// </summary>
        public string MathSaveTraceFileExtension { get { return "specavtm"; } }
        /// <summary>
        /// The offset runs from -400 to 400 and the scale from 0.01 to 400; these values are fixed.
        /// </summary>
        public decimal MinVerticalOffset { get { return -400m; } }
        public decimal MaxVerticalOffset { get { return 400m; } }
        public decimal MinVerticalScale { get { return 0.01m; } }
        public decimal MaxVerticalScale { get { return 400m; } }
        public UnitsType VerticalUnits { get { return UnitsType.dBm; } }
        /// <summary>
        /// Trace 1 comes from index 0 and Traces 2 to 4 from indices 4 to 6, with the statistics in
        /// between.
        /// </summary>
        public ResultLimitInformation TraceInfo { get { return s_resultInfos[0]; } }
        public ResultLimitInformation Trace2Info { get { return s_resultInfos[4]; } }
        public ResultLimitInformation Trace3Info { get { return s_resultInfos[5]; } }
        public ResultLimitInformation Trace4Info { get { return s_resultInfos[6]; } }
        public ResultLimitInformation MaxInfo { get { return s_resultInfos[1]; } }
        public ResultLimitInformation MinInfo { get { return s_resultInfos[2]; } }
        public ResultLimitInformation AverageInfo { get { return s_resultInfos[3]; } }
        public MeasurementViewInformation MeasViewInformation { get { return s_info; } }
    }
}
