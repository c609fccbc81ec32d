/*
 * Describes the FM demodulation versus time measurement to the shared analog demod code: one
 * FmDemod trace in hertz, the limit information for that trace, the FM statistics and the
 * frequency offset, and the vertical scale and offset ranges. The limit information lives in one
 * static array indexed by the private index fields. The instance properties return entries from
 * that array and return null for the extra trace, math and average slots. The scale and offset
 * limits derive from maxVertScale, which SetMaxVerticalScale sets.
 */
using Zalrotor.RF.Lancer.PluginsShared;
using Zalrotor.RF.RSA.HI;
using Zalrotor.RF.RSA.Shared;
namespace Zalrotor.RF.Lancer.GPAnalogDemod
{
    class FmVsTimeInformation : IAnalogDemodVsTimeMeasurementInformation
    {
        public static string MeasurementId = "fmDemod";

        public static ResultLimitInformation[] ResultsInfo
        {
            get
            {
                return s_resultInfos;
            }
        }

        public static MeasurementViewInformation Information
        {
            get
            {
                return s_info;
            }
        }

        /// <summary>
        /// No range check is made: the value feeds MaxVerticalScale and both offset limits
        /// directly.
        /// </summary>
        public void SetMaxVerticalScale(double maxVertScale)
        {
            this.maxVertScale = maxVertScale;
        }

        public WhichAnalogDemodVsTimeMeasurement Measurement
        {
            get
            {
                return WhichAnalogDemodVsTimeMeasurement.Fm;
            }
        }

        public string Name
        {
            get
            {
                return "FM";
            }
        }

        public string Trace1Name
        {
            get
            {
                return "FmDemod";
            }
        }

        public string Trace2Name
        {
            get
            {
                return null;
            }
        }

        public string Trace3Name
        {
            get
            {
                return null;
            }
        }

        public string Trace4Name
        {
            get
            {
                return null;
            }
        }

        public string SaveTraceFileExtension
        {
            get
            {
                return "FmVsTime";
            }
        }

        public string MathSaveTraceFileExtension
        {
            get
            {
                return null;
            }
        }

        /// <summary>
        /// The offset limits are plus or minus 1.05 times the maximum scale (2.1 times 0.5). For
        /// example, a maximum scale of 100000 Hz gives -105000 to 105000 Hz. Before
        /// SetMaxVerticalScale is called, the scale is int.MaxValue, giving about plus or minus
        /// 2.25e9.
        /// </summary>
        public decimal MinVerticalOffset
        {
            get { return (decimal)-(maxVertScale * 2.1 * .5); }
        }

        public decimal MaxVerticalOffset
        {
            get { return (decimal)(maxVertScale * 2.1 * .5 ); }
        }

        public decimal MinVerticalScale
        {
            get
            {
                return 10;
            }
        }

        /// <summary>
        /// The double is cast to decimal, and that cast throws OverflowException for NaN or
        /// infinite values.
        /// </summary>
        public decimal MaxVerticalScale
        {
            get
            {
                return (decimal)maxVertScale;
            }
        }

        public UnitsType VerticalUnits
        {
            get
            {
                return UnitsType.Hz;
            }
        }

        public ResultLimitInformation TraceInfo
        {
            get
            {
                return s_resultInfos[TraceIndex];
            }
        }

        public ResultLimitInformation Trace2Info
        {
            get
            {
                return null;
            }
        }

        public ResultLimitInformation Trace3Info
        {
            get
            {
                return null;
            }
        }

        public ResultLimitInformation Trace4Info
        {
            get
            {
                return null;
            }
        }

        public ResultLimitInformation AmFmPmInfo
        {
            get
            {
                return s_resultInfos[FmIndex];
            }
        }

        public ResultLimitInformation AverageInfo
        {
            get
            {
                return null;
            }
        }

        public MeasurementViewInformation MeasViewInformation
        {
            get
            {
                return s_info;
            }
        }

        /// <summary>
        /// These fields must stay declared above s_resultInfos, because static initializers run in
        /// textual order and the array reads them while it is built. Each value is both the array
        /// position and the index passed to ResultLimitInformation.
        /// </summary>
        private static int TraceIndex = 0;
        private static int FmIndex = 1;
        private static int PmIndex = 2;
        private static int FreqOffsetIndex = 3;

        /// <summary>
        /// Slot 2, at PmIndex, holds null, so anything reading that position gets no limit
        /// information.
        /// </summary>
        private static ResultLimitInformation[] s_resultInfos =
            new ResultLimitInformation[]
                {
                    new ResultLimitInformation(MeasurementId, "FmDemod", TraceIndex,
                      new DisplayAttributes("FmDemod", UnitsType.Hz,
                        MetricPrefix.None, RoundMode.Decimal, 3)),
                    new ResultLimitInformation(MeasurementId, "FM Frequency", FmIndex,
                     new DisplayAttributes("Max Frequency", UnitsType.Hz,
                        MetricPrefix.None, RoundMode.None, 3)),
                    null,
                    new ResultLimitInformation(MeasurementId, "Frequency Offset", FreqOffsetIndex,
                     new DisplayAttributes("Frequency Offset", UnitsType.Hz,
                        MetricPrefix.None, RoundMode.None, 4))
                };

        public ResultLimitInformation FreqOffsetInfo
        {
            get
            {
                return s_resultInfos[FreqOffsetIndex];
            }
        }
       
        /// <summary>
        /// Defaults to int.MaxValue, so the limits are effectively unbounded until a real scale is
        /// supplied.
        /// </summary>
        private double maxVertScale = int.MaxValue;
        /// <summary>
        /// Created once for the type; Information and MeasViewInformation both return this same
        /// instance.
        /// </summary>
        private static MeasurementViewInformation s_info = new MeasurementViewInformation(MeasurementId, 0, "FM",
                                                                                           MeasurementBase.GetIcon(typeof(FmVsTimeView),
                                                                                           "Zalrotor.RF.Lancer.GPAnalogDemod.GPAnalogDemod.AnalogDemodVsTime.HI.fm.ico"), true);
    }
}
