namespace Zalrotor.RF.Lancer.GPDigitalDemodAnalysis
{
    using Zalrotor.RF.RSA;
    using Zalrotor.RF.RSA.Server;
    using Zalrotor.RF.RSA.Shared;
    using Zalrotor.RF.Lancer.PluginsShared;

    /// <summary>
    /// Vertical scale, offset and autoscale settings plus graph cells for a signal versus time
    /// display. Subclasses supply the traces through GenericTraces.
    /// </summary>
    public class SignalVsTimeParameterCells : ParameterCellsBase, ISignalVsTimeParameters
    {
        /// <summary>
        /// Collection of cells containing vertical data
        /// </summary>
        protected VerticalCells m_verticalCells;  

        /// <summary>
        /// Collection of cells containing graph data
        /// </summary>
        GraphCells m_graphCells;

        private ISignalVsTimeMeasurementInformation m_measInfo;
        private GPDemodCells m_sharedCells;

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="db">spectrum instrument state database.</param>
        /// <param name="name">name of signal vs. time parameter cells.</param>
        /// <param name="analysis">analysis for this instance.</param>
        /// <param name="measInfo">measurement information for this instance.</param>
        internal SignalVsTimeParameterCells(InstrumentStateDatabase db, string name, IAnalysis analysis, 
            ISignalVsTimeMeasurementInformation measInfo)
            : base(db, name, analysis)
        {
            m_measInfo = measInfo;        
            // Any cast failure gives null here, and ParametersForSettingsChanged and
            // RestoreAutoScale would then fail, because both use the shared cells without a null
            // check.
            m_sharedCells = MeasurementsFactory.GetGPDigitalDemodParameters(analysis) as GPDemodCells;
            this.Initialize();
        }

        /// <summary>
        /// Accessor to this signal vs. time parameters graph.
        /// </summary>
        public IGraphParameters Graph
        {
            get { return this.m_graphCells; }
        }

        /// <summary>
        /// Accessor to this parameter's bottom of graph.
        /// </summary>
        public virtual INumericParameter BottomOfGraph
        {
            get { return this.m_verticalCells.BottomOfGraphCell; }
        }

        /// <summary>
        /// Accessor to this parameter's top of graph.
        /// </summary>
        public virtual INumericParameter TopOfGraph
        {
            get { return this.m_verticalCells.TopOfGraphCell; }
        }

        /// <summary>
        /// Accessor to this parameter's vertical scale.
        /// </summary>
        public virtual INumericParameter VerticalScale
        {
            get { return this.m_verticalCells.ScaleCell; }
        }

        /// <summary>
        /// Accessor to this parameter's vertical offset.
        /// </summary>
        public virtual INumericParameter VerticalOffset
        {
            get { return this.m_verticalCells.OffsetCell; }
        }

        /// <summary>
        /// Accessor to this parameter's vertical autoscale flag.
        /// </summary>
        public virtual IBooleanParameter VerticalAutoScale
        {
            get { return this.m_verticalCells.AutoScaleCell; }
        }

        /// <summary>
        /// Accessor to vertical axis dimension.
        /// </summary>
        public virtual IAxisWindow VerticalAxisWindow
        {
            get { return this.m_verticalCells.VerticalAxisWindow; }
        }

        /// <summary>
        /// Performs the initialization of parameters contained in this grouping.  
        /// </summary>  
        protected override void Initialize()
        {
            // Child creation, which needs m_measInfo, only runs when measurement information was
            // given.
            if (m_measInfo != null)
            {
                base.Initialize();
            }
        }

        /// <summary>
        /// Adds children into the collection of cells
        /// </summary>
        public override void CreateChildren()
        {
            base.CreateChildren();

            m_graphCells = new GraphCells(this.ISDB);
            this.AddChild(m_graphCells);

            // The limits are derived from the measurement's offset and scale ranges. For example,
            // with offsets from -10 to 10 and scales from 1 to 20, the first bound is -10 - 10 =
            // -20 and the second is 10 - 0.5 = 9.5.
            m_verticalCells = new VerticalCells(
                        this.ISDB,
                        m_measInfo.MinVerticalOffset - (m_measInfo.MaxVerticalScale / 2),
                        m_measInfo.MaxVerticalOffset - (m_measInfo.MinVerticalScale / 2),
                        m_measInfo.MinVerticalScale,
                        m_measInfo.MaxVerticalScale,
                        m_measInfo.MinVerticalOffset - (m_measInfo.MaxVerticalScale / 2),
                        m_measInfo.MaxVerticalOffset - (m_measInfo.MinVerticalOffset / 2),
                        m_measInfo.MinVerticalOffset,
                        m_measInfo.MaxVerticalOffset,
                        m_measInfo.VerticalUnits,
                        OffsetMode.Mid,
                        int.MaxValue);
            this.AddChild(m_verticalCells);            
        }

        /// <summary>
        /// Relates parameters to others so changes are reflected in one another.
        /// </summary>
        public override void CreateDependencies()
        {
            base.CreateDependencies();

            // GenericTraces is null in this base class, so a subclass that supplies the traces
            // must override it.
            m_verticalCells.ResultParameters = GenericTraces.Traces;
        }

        /// <summary>
        /// Set as primary measurement, not used for now.
        /// </summary>
        public override void SetPrimaryMeasurement(bool primary)
        {
        }

        /// <summary>
        /// Accessor to this parameter's ParameterForSettingChanged flag
        /// </summary>
        public override bool ParametersForSettingsChanged
        {
            get
            {
                ITransaction currentTransaction = null;
                bool parametersForSettingsChanged;

                try
                {
                    // Both flags are read inside one implicit transaction, so they reflect the
                    // same state of the database.
                    currentTransaction = this.ISDB.BeginImplicitTransaction();
                    parametersForSettingsChanged = base.ParametersForSettingsChanged;
                    bool sharedCellsParameterChanged = m_sharedCells.ParameterCells.ParametersForSettingsChanged;

                    parametersForSettingsChanged = parametersForSettingsChanged || sharedCellsParameterChanged;
                }
                finally
                {
                    if (currentTransaction != null)
                    {
                        currentTransaction.Dispose();
                    }
                }

                return parametersForSettingsChanged;
            }
        }

        /// <summary>
        /// Accessor to the measurement file extension when saving traces
        /// </summary>
        public override string SaveTraceFileExtension
        {
            get
            {
                return m_measInfo.SaveTraceFileExtension;
            }
        }

        /// <summary>
        /// Accessor to the measurement file extension when recalling traces
        /// </summary>
        public override string RecallTraceFileExtension
        {
            get
            {
                // Recall uses the same extension as save, so saved traces can be recalled.
                return m_measInfo.SaveTraceFileExtension;
            }
        }

        /// <summary>
        /// Perform any actions that are needed to restore values to this instance.
        /// </summary>
        /// <param name="archive">archive being restored.</param>
        /// <param name="restoreWhat">subset of values being restored.</param>
        public override void Restore(CellArchive archive, SaveSubset restoreWhat)
        {
            base.Restore(archive, restoreWhat);  

            // Autoscale handling runs after the base restore, so it sees the restored values.
            RestoreAutoScale();
        }

        /// <summary>
        /// Perform any actions that are needed to revert changes made to this instance.
        /// </summary>
        public override void MakeDefaultCurrent()
        {
            base.MakeDefaultCurrent();

            RestoreAutoScale();
        }

        /// <summary>
        /// Sets the result model corresponding to this parameter.
        /// </summary>
        public virtual SignalVsTimeResultCells ResultCells
        {
            set
            {
                IWaveformResult[] waveforms = new IWaveformResult[1];
                waveforms[0] = value.ResultTrace;

                SetResults(waveforms);
            }
        }

        /// <summary>
        /// Allows child classes to set the results appropriately
        /// </summary>
        /// <param name="results">Results to set</param>
        protected virtual void SetResults(IWaveformResult[] results)
        {
            // set the results on the vertical cells so autoscale works
            this.m_verticalCells.Results = results;
        }

        /// <summary>
        /// Gets the associated measurement information
        /// </summary>
        protected ISignalVsTimeMeasurementInformation MeasurementInfo
        {
            get
            {
                return m_measInfo;
            }
        }

        #region ISignalVsTimeParameters Members

        /// <summary>
        /// Determines whether to restore/remove any pending autoscale events
        /// </summary>
        void RestoreAutoScale()
        {
            // if we are restoring a setup, remove any pending autoscale events
            if (RestoringSetup)
            {
                m_verticalCells.RemovePendingAutoscale();
            }
            // otherwise we are restoring a measurement, force an autoscale event
            else
            {
                m_sharedCells.ResetTimeScale.Value = true;
                m_verticalCells.AutoScaleCell.Value = true;
            }
        }

        /// <summary>
        /// Accessor for the trace parameters associated with this instance - most analyses will return null
        /// </summary>
        public virtual ISignalVsTimeTraceParameters TraceParams
        {
            get
            {
                return null;
            }
        }

        /// <summary>
        /// Accessor for the generic parameters collection - most analyses will return null.
        /// </summary>
        public virtual ITraceParametersCollection GenericTraces
        {
            get
            {
                return null;
            }
        }

        #endregion
    }
}
