/*
 * Builds four statistics trace parameter cells (Trend, FFT, Time Trend and Histogram) under one
 * composite cell, each created active and enabled, and keeps them in a fixed-order array. Once a
 * plot-type cell is assigned through PlotTypeCell, every trace becomes dependent on it. All four
 * share one update callback, which enables only the trace matching the current plot type.
 * StatisticsTraceParameterCells adds no behaviour of its own and forwards to TraceCells.
 */
using System;
using System.Collections.Generic;

using Zalrotor.RF.RSA.Shared;
using Zalrotor.RF.RSA.Server;
using Zalrotor.RF.Lancer.PluginsShared;

namespace Zalrotor.RF.Lancer.PulseAnalysis
{
    /// <summary>
    /// The statistics traces, one for each statistics plot type.
    /// </summary>
    public class StatisticsTracesCells : CompositeCell, IStatisticsTraces
    {
        private StatisticsTraceParameterCells m_trace;
        private StatisticsTraceParameterCells m_traceFft;
        private StatisticsTraceParameterCells m_traceTimeTrend;
        private StatisticsTraceParameterCells m_traceHistogram;
        /// <summary>
        /// Holds the same four objects as the named fields, in the order Trend, FFT, Time Trend,
        /// Histogram, so index 1 is always the FFT trace.
        /// </summary>
        private TraceCells[] m_traces;
        /// <summary>
        /// Assigned only through the PlotTypeCell setter, and read by UpdateTrace to pick which
        /// trace to enable.
        /// </summary>
        private EnumCell<PulseStatisticsPlotType> m_plotTypeCell;

        /// <summary>
        /// Constructor.
        /// </summary>
        public StatisticsTracesCells(InstrumentStateDatabase db, string name)
            : base(db, name)
        {
            // Set before CreateChildren runs, so the setting is already in place when the four
            // traces are added.
            ChildrenInheritSaveSubsetMembership = true;
            // All four children are created inside one implicit transaction on the database, which
            // ends when the using block disposes it.
            using (ISDB.BeginImplicitTransaction())
            {
                CreateChildren();
            }
        }

        /// <summary>
        /// Create the child cells.
        /// </summary>
        public override void CreateChildren()
        {
            base.CreateChildren();

            // The array length of four matches the four plot types handled in UpdateTrace.
            m_traces = new TraceCells[4];

            m_trace = new StatisticsTraceParameterCells(ISDB, "trace", "Trend",
                TraceSelection.Trace1, true, true);
            m_traces[0] = m_trace;
            // Every trace gets this same callback, so a plot-type change reaching any of them runs
            // the same switch, which sets all four Enable values at once.
            m_trace.UpdateFunction = this.UpdateTrace;
            AddChild(m_trace);

            m_traceFft = new StatisticsTraceParameterCells(ISDB, "traceFft", "FFT",
                TraceSelection.Trace1, true, true);
            m_traces[1] = m_traceFft;
            m_traceFft.UpdateFunction = this.UpdateTrace;
            AddChild(m_traceFft);

            m_traceTimeTrend = new StatisticsTraceParameterCells(ISDB, "traceTimeTrend", "Time Trend",
                TraceSelection.Trace1, true, true);
            m_traces[2] = m_traceTimeTrend;
            m_traceTimeTrend.UpdateFunction = this.UpdateTrace;
            AddChild(m_traceTimeTrend);

            m_traceHistogram = new StatisticsTraceParameterCells(ISDB, "traceHistogram", "Histogram",
                TraceSelection.Trace1, true, true);
            m_traces[3] = m_traceHistogram;
            m_traceHistogram.UpdateFunction = this.UpdateTrace;
            AddChild(m_traceHistogram);
        }

        private void UpdateTrace(Cell _cell)
        {
            // Changes that are not a value change of the plot type leave the enable states as they
            // are.
            if (!ISDB.CellChangeReasonIncludes(m_plotTypeCell, ChangeReason.ValueChanged))
            {
                return;
            }
            // For example, a plot type of FFT sets only m_traceFft.Enable to true and the other
            // three to false. A value outside the four cases changes nothing.
            switch (m_plotTypeCell.Value)
            {
                case PulseStatisticsPlotType.Trend:
                    m_trace.Enable.Value = true;
                    m_traceFft.Enable.Value = false;
                    m_traceTimeTrend.Enable.Value = false;
                    m_traceHistogram.Enable.Value = false;
                    break;
                case PulseStatisticsPlotType.FFT:
                    m_trace.Enable.Value = false;
                    m_traceFft.Enable.Value = true;
                    m_traceTimeTrend.Enable.Value = false;
                    m_traceHistogram.Enable.Value = false;
                    break;
                case PulseStatisticsPlotType.TimeTrend:
                    m_trace.Enable.Value = false;
                    m_traceFft.Enable.Value = false;
                    m_traceTimeTrend.Enable.Value = true;
                    m_traceHistogram.Enable.Value = false;
                    break;
                case PulseStatisticsPlotType.Histogram:
                    m_trace.Enable.Value = false;
                    m_traceFft.Enable.Value = false;
                    m_traceTimeTrend.Enable.Value = false;
                    m_traceHistogram.Enable.Value = true;
                    break;
            }
        }

        /// <summary>
        /// All of the traces.  Convenient for pluginview stuff...
        /// </summary>
        public TraceCells[] Traces
        {
            get
            {
                // Returns a copy of the array, so a caller replacing an entry cannot alter
                // m_traces. The trace objects themselves are shared, not copied.
                TraceCells[] temp = new TraceCells[m_traces.Length];
                m_traces.CopyTo(temp, 0);
                return temp;
            }
        }

        /// <summary>
        /// Hook up to the drawing type results cell.
        /// </summary>
        public EnumCell<PulseStatisticsPlotType> PlotTypeCell
        {
            // Write-only. It records the cell for UpdateTrace and makes each trace depend on it,
            // which is what makes a plot-type change trigger their update callbacks.
            set
            {
                m_plotTypeCell = value;
                m_trace.MakeDependentOn(value);
                m_traceFft.MakeDependentOn(value);
                m_traceTimeTrend.MakeDependentOn(value);
                m_traceHistogram.MakeDependentOn(value);
            }
        }

        /// <summary>
        /// The trace on its own...
        /// </summary>
        public IStatisticsTraceParameters Trace
        {
            get
            {
                return m_trace;
            }
        }

        /// <summary>
        /// The trace fft on its own...
        /// </summary>
        public IStatisticsTraceParameters TraceFft
        {
            get
            {
                return m_traceFft;
            }
        }

        /// <summary>
        /// The trace time trend on its own...
        /// </summary>
        public IStatisticsTraceParameters TraceTimeTrend
        {
            get
            {
                return m_traceTimeTrend;
            }
        }

        /// <summary>
        /// The trace histogram on its own...
        /// </summary>
        public IStatisticsTraceParameters TraceHistogram
        {
            get
            {
                return m_traceHistogram;
            }
        }
    }

    /// <summary>
    /// Trace parameter cells for a single statistics trace.
    /// </summary>
    public class StatisticsTraceParameterCells : TraceCells, IStatisticsTraceParameters
    {
        #region Constructors

        /// <summary>
        /// Instantiates a pulse trace parameter cells bundle.
        /// </summary>
        public StatisticsTraceParameterCells(
            InstrumentStateDatabase db,
            string name,
            string description,
            TraceSelection trace,
            bool defaultActive,
            bool defaultEnabled) : base(db,
            name,
            description,
            trace,
            defaultActive,
            defaultEnabled)
        {
        }

        #endregion Constructors

        /// <summary>
        /// Only forwards to TraceCells, so children are exactly those the base class creates.
        /// </summary>
        public override void CreateChildren()
        {
            base.CreateChildren();
        }

        /// <summary>
        /// Only forwards to TraceCells, so a statistics trace updates like any other trace.
        /// </summary>
        public override void Update()
        {
            base.Update();
        }
    }
}
