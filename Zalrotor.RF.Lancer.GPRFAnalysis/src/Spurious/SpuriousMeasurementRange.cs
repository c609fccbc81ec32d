/*
 * Defines one spur search range as a composite cell of child settings. The constructor makes each
 * setting a child with its default and its allowed range, and CreateDependencies ties the CISPR
 * flag to the filter shape. Columns gives the settings in the fixed order that the ranges
 * collection uses to write and read its CSV table. The default start and stop come from the
 * analysis's default measurement frequency and bandwidth.
 */
using Zalrotor.RF.Lancer.PluginsShared;
using Zalrotor.RF.RSA.Server;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.GPRFAnalysis.Spurious
{
    /// <summary>
    /// One spur search range: frequencies, RBW filter and detector, the limit lines across it, and
    /// the search threshold (absolute level) and excursion (how far a peak must stand above the
    /// trace beside it) of the spurs found in it.
    /// </summary>
    public class SpuriousMeasurementRange : CompositeCell, ISpuriousMeasurementRange
    {
        /// <summary>Part of the default analysis span the default ranges cover, above the carrier.</summary>
        public const decimal DefaultSpanRatio = 0.75m;

        string m_rangeName;
        BooleanCell m_enabled, m_vbwEnable;
        NumericCell m_start, m_stop, m_rbw, m_vbw, m_absStart, m_absStop, m_relStart, m_relStop, m_threshold, m_excursion;
        EnumCell<Filter> m_filter;
        EnumCell<DetectorType> m_detector;
        EnumCell<LimitType> m_limitType;
        BooleanCell m_cisprMode;

        public SpuriousMeasurementRange(InstrumentStateDatabase db, string name, int index, int count, ILancerAnalysisParameters analysisParameters,
            string rangeName, bool enabled)
            : base(db, name)
        {
            // The range name is the key that GetRange looks up and the first field of this range's
            // CSV line.
            m_rangeName = rangeName;
            decimal span = analysisParameters.MeasurementBandwidth.DefaultValueDecimal;
            decimal center = analysisParameters.MeasurementFrequency.DefaultValueDecimal;
            // The default range runs from a quarter span below the centre to the top of the span,
            // which is the upper three quarters of it: centre 1 GHz and span 40 MHz give start
            // 1000 - 20 + 10 = 990 MHz and stop 1020 MHz.
            decimal start = center - span / 2 + span * (1 - DefaultSpanRatio);
            decimal stop = center + span / 2;
            m_enabled = Boolean("enabled", "Enabled", enabled);
            // Frequencies may be set from -100 MHz to 1 THz; RBW and VBW may be set from 1 Hz to
            // 10 MHz.
            m_start = Numeric("start", "Start Freq", start, UnitsType.Hz, -1e8m, 1e12m);
            m_stop = Numeric("stop", "Stop Freq", stop, UnitsType.Hz, -1e8m, 1e12m);
            m_rbw = Numeric("rbw", "RBW", 100e3m, UnitsType.Hz, 1m, 10e6m);
            m_vbwEnable = Boolean("vbwEnable", "VBW", false);
            m_vbw = Numeric("vbw", "VBW", 300e3m, UnitsType.Hz, 1m, 10e6m);
            m_filter = new EnumCell<Filter>(db, "filter", Filter.RBW, Filter.RBW);
            m_filter.SetDisplayAttributes("Filter Shape");
            AddChild(m_filter);
            m_detector = new EnumCell<DetectorType>(db, "det", DetectorType.PlusPeak, DetectorType.PlusPeak);
            m_detector.SetDisplayAttributes("Detection");
            AddChild(m_detector);
            // Starts false; after CreateDependencies it is recomputed from the filter shape and is
            // not meant to be set on its own.
            m_cisprMode = Boolean("cispr", "CISPR", false);
            m_limitType = new EnumCell<LimitType>(db, "limType", LimitType.Absolute, LimitType.Absolute);
            m_limitType.SetDisplayAttributes("Limit");
            AddChild(m_limitType);
            // Absolute limit levels and the threshold take -200 to 100 dBm, relative limits take
            // -200 to 200 dB, and the excursion takes 0 to 100 dB.
            m_absStart = Numeric("absStart", "Abs Start", -60m, UnitsType.dBm, -200m, 100m);
            m_absStop = Numeric("absStop", "Abs Stop", -60m, UnitsType.dBm, -200m, 100m);
            m_relStart = Numeric("relStart", "Rel Start", -50m, UnitsType.dB, -200m, 200m);
            m_relStop = Numeric("relStop", "Rel Stop", -50m, UnitsType.dB, -200m, 200m);
            m_threshold = Numeric("threshold", "Threshold", -100m, UnitsType.dBm, -200m, 100m);
            m_excursion = Numeric("excursion", "Excursion", 6m, UnitsType.dB, 0m, 100m);
        }

        /// <summary>
        /// Makes a boolean setting, passing the same value twice to the cell constructor, registers
        /// it as a child of this range and returns it for the field.
        /// </summary>
        BooleanCell Boolean(string name, string display, bool value)
        {
            BooleanCell c = new BooleanCell(ISDB, name, value, value);
            c.SetDisplayAttributes(display);
            AddChild(c);
            return c;
        }

        /// <summary>
        /// Works like Boolean but for numbers: the display units and the allowed minimum and
        /// maximum are set before the cell is added.
        /// </summary>
        NumericCell Numeric(string name, string display, decimal value, UnitsType units, decimal min, decimal max)
        {
            NumericCell c = new NumericCell(ISDB, name, value, value);
            c.SetDisplayAttributes(DisplayAttributes.GetDefault(display, units));
            c.InitRange(min, max);
            AddChild(c);
            return c;
        }

        public override void CreateDependencies()
        {
            base.CreateDependencies();
            // CISPR mode follows the filter shape.
            m_cisprMode.MakeDependentOn(m_filter);
            // Runs whenever the filter cell it depends on updates it: true only when the filter is
            // CISPR.
            m_cisprMode.UpdateFunction = delegate(Cell c) { m_cisprMode.Value = m_filter.Value == Filter.CISPR; };
        }

        public string RangeName { get { return m_rangeName; } }
        public IBooleanParameter Enabled { get { return m_enabled; } }
        public INumericParameter StartFrequency { get { return m_start; } }
        public INumericParameter StopFrequency { get { return m_stop; } }
        public INumericParameter FilterBandwidth { get { return m_rbw; } }
        public IBooleanParameter VideoBandwidthEnable { get { return m_vbwEnable; } }
        public INumericParameter VideoBandwidth { get { return m_vbw; } }
        public IEnumParameter<Filter> FilterShape { get { return m_filter; } }
        public IEnumParameter<DetectorType> Detector { get { return m_detector; } }
        public IBooleanParameter CISPRMode { get { return m_cisprMode; } }
        public IEnumParameter<LimitType> LimitTypeSelection { get { return m_limitType; } }
        public INumericParameter AbsoluteLimitStart { get { return m_absStart; } }
        public INumericParameter AbsoluteLimitStop { get { return m_absStop; } }
        public INumericParameter RelativeLimitStart { get { return m_relStart; } }
        public INumericParameter RelativeLimitStop { get { return m_relStop; } }
        /// <summary>Absolute level (dBm) a peak must exceed to be a spur.</summary>
        public INumericParameter Threshold { get { return m_threshold; } }
        /// <summary>Height (dB) a peak must stand above the lowest trace point between it and its neighbouring peaks.</summary>
        public INumericParameter Excursion { get { return m_excursion; } }

        /// <summary>The settings as name/value pairs with their units, in the column order of the CSV table.</summary>
        internal Cell[] Columns
        {
            get
            {
                // CISPR mode is left out because it is derived from the filter. Each cell's Name
                // becomes a CSV header, so adding, removing or renaming a cell here changes the
                // columns SaveCSV writes and LoadCSV matches.
                return new Cell[] { m_enabled, m_start, m_stop, m_rbw, m_vbwEnable, m_vbw, m_filter, m_detector, m_limitType,
                    m_absStart, m_absStop, m_relStart, m_relStop, m_threshold, m_excursion };
            }
        }
    }
}
