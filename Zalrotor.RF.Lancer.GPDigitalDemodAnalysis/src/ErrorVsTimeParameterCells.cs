/*
 * Holds the database cells behind an error-versus-time graph and exposes them through the diagram
 * parameter properties. CreateChildren builds and registers trace, graph, trace-collection and
 * vertical cells using the measurement's vertical limits, and CreateDependencies then ties the
 * vertical cells to the trace collection. Change detection also consults the shared demod cells.
 * Restoring or defaulting requests a time-scale reset and vertical autoscale unless a setup
 * restore is under way.
 */
using System;
using System.Xml.Serialization;

using Zalrotor.RF.RSA.Shared;
using Zalrotor.RF.RSA.Server;

using Zalrotor.RF.Lancer.PluginsShared;

namespace Zalrotor.RF.Lancer.GPDigitalDemodAnalysis
{
    [Serializable()]
    public class ErrorVsTimeParameterCells : ParameterCellsBase, IErrorVsTimeParameters
    {
        private IErrorVsTimeMeasurementInformation m_measurement;
        private ErrorVsTimeTracesCells m_traceCells;
        private GraphCells m_graphCells;
        private TraceParametersCollection m_traceParameters;
        private VerticalCells m_verticalCells;
        /// <summary>
        /// Shared demod analysis cells, read for change detection and used to request a time-scale
        /// reset.
        /// </summary>
        private GPDemodCells m_sharedCells;

        #region Constructors
        internal ErrorVsTimeParameterCells(InstrumentStateDatabase db, String name, 
            IAnalysis analysis, IErrorVsTimeMeasurementInformation measurement)
            : base(db, name, analysis)
        {
            // Assigned before Initialize because Initialize only proceeds when it is non-null, and
            // CreateChildren reads its vertical limits and units.
            m_measurement = measurement;
            m_sharedCells = MeasurementsFactory.GetGPDigitalDemodParameters(analysis) as GPDemodCells;
            Initialize();
        }

        #endregion // Constructors
        #region IDiagramParameters Members

        public IGraphParameters Graph
        {
            get { return m_graphCells; }
        }

        /// <summary>
        /// Backed by the bottom-of-graph cell, so a view binding its position control to
        /// VerticalOffset edits the graph's lower edge.
        /// </summary>
        public INumericParameter VerticalOffset
        {
            get { return m_verticalCells.BottomOfGraphCell; }
        }

        public INumericParameter TopOfGraph
        {
            get { return m_verticalCells.TopOfGraphCell; }
        }

        public INumericParameter VerticalScale
        {
            get { return m_verticalCells.ScaleCell; }
        }

        public IBooleanParameter VerticalAutoScale
        {
            get { return m_verticalCells.AutoScaleCell; }
        }

        public IAxisWindow VerticalAxisWindow
        {
            get { return m_verticalCells.VerticalAxisWindow; }
        }

        public IErrorVsTimeTraces Traces
        {
            get { return m_traceCells; }
        }

        public ITraceParametersCollection GenericTraces
        {
            get { return m_traceParameters; }
        }

        #endregion

        /// <summary>
        /// Skips base initialization entirely while no measurement information is set.
        /// </summary>
        protected override void Initialize()
        {
            if (m_measurement != null)
            {
                base.Initialize();
            }
        }

        #region IsdbDataObject Members
        public override void CreateChildren()
        {
            base.CreateChildren();

            m_traceCells = new ErrorVsTimeTracesCells(this.ISDB, "traceParams", Analysis);
            // Clears the All flag bits, so the trace cells drop out of the All save subset.
            this.m_traceCells.SaveSubsetMembership &= ~SaveSubset.All;
            this.AddChild(this.m_traceCells);

            this.m_graphCells = new GraphCells(ISDB);
            this.AddChild(this.m_graphCells);

            // Wraps the trace cells' traces, so the trace cells must be created first.
            this.m_traceParameters = new TraceParametersCollection(this.ISDB,
                this.m_traceCells.Traces);
            AddChild(this.m_traceParameters);

            // The limits are per division times ten, giving full-scale ranges; a per-division
            // minimum of 0.1 becomes a full-scale minimum of 1.
            m_verticalCells = new VerticalCells(ISDB, 
                m_measurement.MinVerticalStart, m_measurement.MaxVerticalStart,
                m_measurement.MinVerticalPerDiv * 10, m_measurement.MaxVerticalPerDiv * 10,
                m_measurement.VerticalUnits, OffsetMode.Mid);
            AddChild(m_verticalCells);
        }

        public override void CreateDependencies()
        {
            base.CreateDependencies();

            // Runs after every child exists, linking the vertical cells to the traces whose values
            // they scale.
            m_verticalCells.ResultParameters = m_traceParameters.Traces;
        }

        #endregion

        public override void SetPrimaryMeasurement(bool primary)
        {
        }

        #region IPhysicalSetting Members

        /// <summary>
        /// Reads both dirty flags inside one implicit database transaction; either being true makes
        /// the result true.
        /// </summary>
        public override bool ParametersForSettingsChanged
        {
            get
            {
                bool spectrumCellsDirty;
                bool modeAnalysisCellsDirty;
                bool totalDirty;
                using (ITransaction t = this.ISDB.BeginImplicitTransaction())
                {
                    spectrumCellsDirty = base.ParametersForSettingsChanged;
                    modeAnalysisCellsDirty = m_sharedCells.ParameterCells.ParametersForSettingsChanged;
                    totalDirty = spectrumCellsDirty || modeAnalysisCellsDirty;
                }
                return totalDirty;
            }
        }

        #endregion

        public override string SaveTraceFileExtension
        {
            get { return m_measurement.SaveTraceFileExtension; }
        }

        /// <summary>
        /// Returns the save extension, so recall looks for the same extension that saving uses.
        /// </summary>
        public override string RecallTraceFileExtension
        {
            get { return m_measurement.SaveTraceFileExtension; }
        }

        public override void Restore(CellArchive archive, SaveSubset restoreWhat)
        {
            // Autoscale is applied after the base restore so it acts on the restored values.
            base.Restore(archive, restoreWhat);
            RestoreAutoScale();
        }

        public override void MakeDefaultCurrent()
        {
            base.MakeDefaultCurrent();
            RestoreAutoScale();
        }

        public ErrorVsTimeResultCells ResultCells
        {
            set
            {
                // The vertical cells take an array, so the single trace is wrapped in a
                // one-element array.
                IWaveformResult[] results = new IWaveformResult[1];
                results[0] = value.Trace;
                m_verticalCells.Results = results;
            }
        }

        /// <summary>
        /// Outside a setup restore it requests a time-scale reset and vertical autoscale; during
        /// one it removes any pending autoscale request instead of adding one.
        /// </summary>
        private void RestoreAutoScale()
        {
            if (!RestoringSetup)
            {
                m_sharedCells.ResetTimeScale.Value = true;
                m_verticalCells.AutoScaleCell.Value = true;
            }
            else
            {
                m_verticalCells.RemovePendingAutoscale();
            }
        }
    }
}
