/*
 * Holds the offset-frequency settings of a phase noise graph as child cells. They are the measured
 * start and stop, the integration start and stop, the marker offset, a derived center and span, a
 * log display flag, and a scale group built on center, span and log. The constructor creates the
 * cells. CreateDependencies ties center to the measured start and stop, and its update function
 * recomputes both center and span from them. The display window and zoom state are read from the
 * scale group.
 */
using Zalrotor.RF.Lancer.PluginsShared;
using Zalrotor.RF.RSA.Server;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.GPRFAnalysis.PhaseNoise
{
    /// <summary>
    /// Offset-frequency settings of the phase noise graph: the measured and the integrated offset
    /// ranges, the marker offset, and the (log by default) display scale over the measured range.
    /// </summary>
    public class PhaseNoiseHorizontalCells : CompositeCell
    {
        /// <summary>
        /// Center and span are derived from the measured offsets, not set by the user.
        /// </summary>
        NumericCell m_measStart, m_measStop, m_intStart, m_intStop, m_markerOffset, m_center, m_span;
        BooleanCell m_log;
        FrequencyScaleCells m_scale;

        public PhaseNoiseHorizontalCells(InstrumentStateDatabase db)
            : base(db, "horizCells")
        {
            m_measStart = Offset("measStart", "Start Offset", 10m);
            m_measStop = Offset("measStop", "Stop Offset", 10e6m);
            m_intStart = Offset("intStart", "Integration Start", 10m);
            m_intStop = Offset("intStop", "Integration Stop", 10e6m);
            m_markerOffset = Offset("markerOffset", "Marker Offset", 10e3m);
            // Start values match the default measured range: 10 Hz to 10 MHz gives center
            // 5,000,005 Hz and span 9,999,990 Hz.
            m_center = Offset("center", "Center", (10m + 10e6m) / 2);
            m_span = Offset("span", "Span", 10e6m - 10m);
            // Log frequency display is on by default.
            m_log = new BooleanCell(db, "logFreq", true, true);
            AddChild(m_log);
            // The scale group gets the center, span and log cells, so it works from the measured
            // range.
            m_scale = new FrequencyScaleCells(db, "scale", m_center, m_span, m_log);
            AddChild(m_scale);
        }

        /// <summary>
        /// Every offset cell is in hertz, limited to 1 Hz to 1 GHz, takes the given value as both
        /// initial values, and is added as a child.
        /// </summary>
        NumericCell Offset(string name, string display, decimal value)
        {
            NumericCell c = new NumericCell(ISDB, name, value, value);
            c.SetDisplayAttributes(DisplayAttributes.GetDefault(display, UnitsType.Hz));
            c.InitRange(1m, 1e9m);
            AddChild(c);
            return c;
        }

        public override void CreateDependencies()
        {
            base.CreateDependencies();
            // Only center is made dependent; span has no dependencies and is written as a side
            // effect of center's update.
            m_center.MakeDependentOn(m_measStart);
            m_center.MakeDependentOn(m_measStop);
            m_center.UpdateFunction = delegate(Cell c)
            {
                // Example: start 100 Hz and stop 1 MHz give center 500,050 Hz and span 999,900 Hz.
                m_center.ValueDecimal = (m_measStart.ValueDecimal + m_measStop.ValueDecimal) / 2;
                m_span.ValueDecimal = m_measStop.ValueDecimal - m_measStart.ValueDecimal;
            };
        }

        public INumericParameter MeasurementStart { get { return m_measStart; } }
        public INumericParameter MeasurementStop { get { return m_measStop; } }
        public INumericParameter IntegrationStart { get { return m_intStart; } }
        public INumericParameter IntegrationStop { get { return m_intStop; } }
        public INumericParameter MarkerOffset { get { return m_markerOffset; } }
        public INumericParameter DisplayStart { get { return m_scale.FrequencyDisplayStart; } }
        public INumericParameter DisplayStop { get { return m_scale.FrequencyDisplayStop; } }
        public IBooleanParameter ResetScale { get { return m_scale.ResetScaleCell; } }
        public IBooleanParameter Zoomed { get { return m_scale.Zoomed; } }
        public IBooleanParameter LogFrequencyDisplay { get { return m_log; } }
        public IAxisWindow XAxisWindow { get { return m_scale.LogFrequencyAxisWindow; } }

        /// <summary>The phase noise traces the scale is fitted to.</summary>
        public IWaveformResult[] TraceResults { get; set; }
    }
}
