/*
 * Base parameter cells for signal-versus-time measurements: graph cells, vertical scale and offset
 * cells sized from the measurement information, and an integer decimation factor. Subclasses
 * supply the traces by overriding TraceParams and GenericTraces, which return null here.
 * CreateDependencies hands GenericTraces.Traces to the vertical cells, so it needs a subclass that
 * returns a collection. Reset, restore and make-default all end in RestoreAutoScale. That method
 * either requests a fresh vertical autoscale or, while a setup is being restored, cancels a
 * pending one.
 */
using Zalrotor.RF.RSA.Server;
using Zalrotor.RF.Lancer.GPAnalogDemod;
using Zalrotor.RF.RSA.Shared;
using Zalrotor.RF.Lancer.PluginsShared;

namespace Zalrotor.RF.Lancer.Measurements
{
	public class SignalVsTimeParameterCells : ParameterCellsBase, ISignalVsTimeParameters
	{
		#region Fields
		protected VerticalCells m_verticalCells;
		GraphCells m_graphCells = null;
		NumericCell m_decimationFactor = null;
		ISignalVsTimeMeasurementInformation m_measurement = null;
		#endregion
		#region Constructors
		/// <summary>
		/// The field is assigned before Initialize is called, because the override skips base
		/// initialization whenever the measurement is null.
		/// </summary>
		internal SignalVsTimeParameterCells(InstrumentStateDatabase db, string name, IAnalysis analysis, ISignalVsTimeMeasurementInformation measurement)
			: base(db, name, analysis)
		{
			m_measurement = measurement;
			Initialize();
		}

		protected override void Initialize()
		{
			if (m_measurement != null)
			{
				base.Initialize();
			}
		}

		public override void CreateChildren()
		{
			base.CreateChildren ();

			m_graphCells = new GraphCells(base.ISDB);
			base.AddChild(m_graphCells);

			// With OffsetMode.Mid the offset is the centre of the graph, so the bottom and top
			// limits are built from offsets shifted by half a vertical scale.
			m_verticalCells = new VerticalCells(
				base.ISDB,
				MeasurementInfo.MinVerticalOffset - MeasurementInfo.MaxVerticalScale/2, //MIN Bottom of Graph
				MeasurementInfo.MaxVerticalOffset - MeasurementInfo.MinVerticalScale/2, //MAX Top of Graph
				MeasurementInfo.MinVerticalScale, //MIN scale
				MeasurementInfo.MaxVerticalScale, //MAX scale
				MeasurementInfo.MinVerticalOffset - MeasurementInfo.MaxVerticalScale/2, //MIN Bottom of Graph
				MeasurementInfo.MaxVerticalOffset - MeasurementInfo.MinVerticalOffset/2, //MAX Top of Graph
				MeasurementInfo.MinVerticalOffset, //MIN offset
				MeasurementInfo.MaxVerticalOffset, //MAX offset
				MeasurementInfo.VerticalUnits, //eg. dbm
				OffsetMode.Mid,
				int.MaxValue);
			AddChild(m_verticalCells);

			// The decimation factor starts at 1 and accepts only whole numbers.
			m_decimationFactor = new NumericCell(
				base.ISDB,
				"decFactor",
				1,
				1);
			m_decimationFactor.IntegerMode = true;
			m_decimationFactor.SetDisplayAttributes("Decimation factor");
			base.AddChild(m_decimationFactor);
		} 

		#endregion
		#region Instance Methods
		public override void CreateDependencies()
		{
			base.CreateDependencies ();

			// The vertical cells get the trace list here rather than in CreateChildren, because
			// subclasses create their traces only after the base children exist.
			m_verticalCells.ResultParameters = GenericTraces.Traces;

			AddParameterForSettingsChange(base.AnalysisParameters.AnalysisTiming.StartReference);
			AddParameterForSettingsChange(base.AnalysisParameters.MeasurementFrequency);
			AddParameterForSettingsChange(base.AnalysisParameters.MeasurementBandwidth);
            // The maximum trace points cell is shared through the measurements factory, not owned
            // by this instance.
            AddParameterForSettingsChange(MeasurementsFactory.SignalVTimeParamCells.MaxTracePointsCell);
        }

		
		public override string SaveTraceFileExtension
		{
			get { return m_measurement.SaveTraceFileExtension; }
		}

		public override string RecallTraceFileExtension
		{
			get { return m_measurement.SaveTraceFileExtension; }
		}

		public override void ResetToDefaults()
		{
			base.ResetToDefaults();
	
			// The bandwidth, frequency step and shared signal-versus-time defaults are reset
			// together inside one implicit transaction, with constraint resolution suspended.
			using (ITransaction tr = base.ISDB.BeginImplicitTransaction())
			{
                base.ISDB.SuspendConstraintResolution = true;
				((Cell)(base.AnalysisParameters.MeasurementBandwidth)).MakeDefaultCurrent();
                ((Cell)(base.AnalysisParameters.MeasurementFrequencyStepSize)).MakeDefaultCurrent();
                base.AnalysisParameters.ResetTimeScale.Value = true;

                // The shared cells' Defaultable flag is saved and written back around
                // MakeDefaultCurrent, so the reset does not change it.
                bool Defaultable = MeasurementsFactory.SignalVTimeParamCells.Defaultable;
                MeasurementsFactory.SignalVTimeParamCells.MakeDefaultCurrent();
                MeasurementsFactory.SignalVTimeParamCells.Defaultable = Defaultable;
			}

		}

		public override void Restore(CellArchive archive, SaveSubset restoreWhat)
		{
			base.Restore(archive, restoreWhat);
			RestoreAutoScale();
		}

		public override void MakeDefaultCurrent()
		{
			base.MakeDefaultCurrent();

			RestoreAutoScale();
		}
		#endregion
		#region Public Properties
		/// <summary>
		/// Write-only; it wraps the single result trace in an array, and subclasses can override
		/// SetResults to pass more results.
		/// </summary>
		public virtual SignalVsTimeResultCells ResultCells
		{
			set
			{
				SetResults(new IWaveformResult[] { value.ResultTrace });
			}
		}

		protected virtual void SetResults(IWaveformResult[] results)
		{
			m_verticalCells.Results = results;
		}

		public INumericParameter DecimationFactorParameter
		{
			get { return m_decimationFactor; }
		}
		#endregion
		#region Subclass Hooks
		/// <summary>
		/// Call this when restoring or making the cells default current to reset the 
		/// vertical autoscale flags.
		/// </summary>
		private void RestoreAutoScale()
		{
            // Outside a setup restore, the time scale reset and vertical autoscale are both
            // requested. During a restore, any pending autoscale is cancelled so the restored
            // vertical settings stay as saved.
            if (this.RestoringSetup == false)
            {
                AnalysisParameters.ResetTimeScale.Value = true;
               
                m_verticalCells.AutoScaleCell.Value = true;
            }
            else
            {
                m_verticalCells.RemovePendingAutoscale();
            }
		}

		#endregion

		#region public properties
		public IGraphParameters Graph
		{
			get { return m_graphCells; }
		}

		#endregion
		#region Public Properties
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

        public virtual IEnumParameter<MaxTracePoints> MaximumTracePoints
        {
            get { return MeasurementsFactory.SignalVTimeParamCells.MaxTracePointsCell; }
        }

		public virtual IReadOnlyNumericSetting DecimationFactor
		{
			get { return m_decimationFactor; }
		}
		#endregion

        protected ISignalVsTimeMeasurementInformation MeasurementInfo
        {
            get { return m_measurement; }
        }


        /// <summary>
        /// Returns null here; subclasses that own a trace override it.
        /// </summary>
        public virtual ISignalVsTimeTraceParameters TraceParams
        {
            get { return null; }
        }

        public virtual ITraceParametersCollection GenericTraces
        {
            get { return null; }
        }
    }
}
