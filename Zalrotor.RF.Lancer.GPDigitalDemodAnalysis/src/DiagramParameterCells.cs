/*
 * Exposes the vertical-axis, graph and trace parameter cells of one demodulation diagram, built on
 * the instrument state database. The vertical limits come from the diagram's measurement
 * information object, which the constructor stores before it calls Initialize. Shared
 * general-purpose demodulation parameters are fetched once per analysis, and their
 * settings-changed state is combined with this object's own. Restoring a setup or loading defaults
 * re-arms autoscale. Subclasses supply the trace collection and may replace how result traces
 * reach the vertical cells.
 */
using Zalrotor.RF.RSA.Server;
using Zalrotor.RF.RSA.Shared;
using Zalrotor.RF.Lancer.PluginsShared;


namespace Zalrotor.RF.Lancer.GPDigitalDemodAnalysis
{
    public class DiagramParameterCells : ParameterCellsBase, IDiagramParameters
    {
        protected VerticalCells m_verticalCells;
        /// <summary>
        /// Source of every vertical limit, the units and the trace file extension; when it is null,
        /// Initialize does nothing.
        /// </summary>
        protected IDiagramMeasurementInformation m_measInfo;
        /// <summary>
        /// Demodulation parameters shared across the analysis; the cast leaves this null if the
        /// factory returns another type.
        /// </summary>
        protected GPDemodCells m_sharedCells;
        private GraphCells m_graphCells;

        internal DiagramParameterCells(InstrumentStateDatabase db, string name, IAnalysis analysis, IDiagramMeasurementInformation measInfo)
            : base(db, name, analysis)
        {
            m_measInfo = measInfo;
            m_sharedCells = MeasurementsFactory.GetGPDigitalDemodParameters(analysis) as GPDemodCells;
            // Runs after m_measInfo is assigned, so this call performs the full base
            // initialization.
            Initialize();
        }

        #region IDiagramParameters Members

        public IGraphParameters Graph
        {
            get { return m_graphCells; }
         
        }

        public virtual INumericParameter BottomOfGraph
        {
            get { return m_verticalCells.BottomOfGraphCell; }
        }

        public virtual INumericParameter TopOfGraph
        {
            get { return m_verticalCells.TopOfGraphCell; }
        }

        public virtual INumericParameter VerticalScale
        {
            get { return m_verticalCells.ScaleCell; }
        }

        public virtual INumericParameter VerticalOffset
        {
            get { return m_verticalCells.OffsetCell; }
        }

        public virtual IBooleanParameter VerticalAutoScale
        {
            get { return m_verticalCells.AutoScaleCell; }
        }

        public virtual IAxisWindow VerticalAxisWindow
        {
            get { return m_verticalCells.VerticalAxisWindow; }
        }

        public virtual IDiagramTraceParameters TraceParams
        {
            get { return null; }
        }

        public virtual ITraceParametersCollection GenericTraces
        {
            get { return null; }
        }

        #endregion

        // This should only be overwritten by integrated users of Cells so they can pass
        // a non-empty measInfo to this Initialize method
        protected override void Initialize()
        {
            // Base initialization only runs once m_measInfo is set, because CreateChildren reads
            // its limits and units.
            if (m_measInfo != null)
            {
                base.Initialize();
            }
        }

        public override void CreateChildren()
        {
            base.CreateChildren();

            m_graphCells = new GraphCells(ISDB);
            AddChild(m_graphCells);

            // The first limit subtracts half the largest scale from the smallest offset:
            // MinVerticalOffset -100 with MaxVerticalScale 200 gives -100 - 100 = -200. The second
            // subtracts half the smallest scale from the largest offset: MaxVerticalOffset 100
            // with MinVerticalScale 10 gives 100 - 5 = 95.
            m_verticalCells = new VerticalCells(
                ISDB,
                m_measInfo.MinVerticalOffset - m_measInfo.MaxVerticalScale / 2,
                m_measInfo.MaxVerticalOffset - m_measInfo.MinVerticalScale / 2,
                m_measInfo.MinVerticalScale,
                m_measInfo.MaxVerticalScale,
                m_measInfo.MinVerticalOffset - m_measInfo.MaxVerticalScale / 2,
                m_measInfo.MaxVerticalOffset - m_measInfo.MinVerticalOffset / 2,
                m_measInfo.MinVerticalOffset,
                m_measInfo.MaxVerticalOffset,
                m_measInfo.VerticalUnits,
                OffsetMode.Beginning,
                int.MaxValue);
            AddChild(m_verticalCells);
        }

        public override void CreateDependencies()
        {
            base.CreateDependencies();
            // Dereferences GenericTraces, which is null here, so a subclass must override it with
            // a collection before dependencies are created.
            m_verticalCells.ResultParameters = GenericTraces.Traces;
        }

        public override void SetPrimaryMeasurement(bool primary)
        {
        }

        public override bool ParametersForSettingsChanged
        {
            get
            {
                // Reads both flags inside one implicit transaction. The result is true when this
                // object's settings or the shared demodulation settings have changed.
                using (ISDB.BeginImplicitTransaction())
                {
                    return base.ParametersForSettingsChanged || m_sharedCells.ParameterCells.ParametersForSettingsChanged;
                }
            }
        }

        public override string SaveTraceFileExtension { get { return m_measInfo.SaveTraceFileExtension; } }
        /// <summary>
        /// Reports the same extension that is used for saving.
        /// </summary>
        public override string RecallTraceFileExtension { get { return m_measInfo.SaveTraceFileExtension; } }

        public override void Restore(CellArchive archive, SaveSubset restoreWhat)
        {
            base.Restore(archive, restoreWhat);
            // Runs after the base restore so it acts on the restored state.
            RestoreAutoScale();
        }

        public override void MakeDefaultCurrent()
        {
            base.MakeDefaultCurrent();
            RestoreAutoScale();
        }

        /// <summary>
        /// Hands the single ResultTrace to the vertical cells as a one-element array; subclasses
        /// override this setter to pass more traces.
        /// </summary>
        public virtual DiagramResultCells ResultCells
        {
            set
            {
                IWaveformResult[] results = new IWaveformResult[1];
                results[0] = value.ResultTrace;
                SetResults(results);
            }
        }

        /// <summary>
        /// The only point where result traces reach the vertical cells, which use them for
        /// autoscaling.
        /// </summary>
        protected virtual void SetResults(IWaveformResult[] results)
        {
            m_verticalCells.Results = results;
        }

        protected IDiagramMeasurementInformation MeasurementInfo
        {
            get { return m_measInfo; }
        }

        private void RestoreAutoScale()
        {
            // Outside a setup restore this requests a time-scale reset and vertical autoscale;
            // during a restore it discards any pending autoscale instead.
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
