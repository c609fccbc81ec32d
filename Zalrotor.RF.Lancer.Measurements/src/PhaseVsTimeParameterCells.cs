/*
 * Builds the parameter cells for a phase-versus-time measurement on top of the signal-versus-time
 * base: one trace, a trace collection wrapping it, a phase wrap setting and a phase reference
 * time. CreateChildren must run before CreateDependencies, because the latter reads members of
 * m_trace, which stays null until the trace is created. The phase reference is held inside the
 * analysis window, from Offset to Offset plus LengthActual in seconds. Its update function
 * re-applies that range whenever either timing cell changes value. Its step size scales with the
 * analysis length.
 */
using Zalrotor.RF.RSA.Server;
using Zalrotor.RF.Lancer.GPAnalogDemod;
using Zalrotor.RF.RSA.Shared;
using Zalrotor.RF.Lancer.PluginsShared;

namespace Zalrotor.RF.Lancer.Measurements
{
	public class PhaseVsTimeParameterCells : SignalVsTimeParameterCells, IPhaseVsTimeParameters
	{
		// Fields
		TraceParametersCollection m_traceParameters = null;        
		
		SignalVsTimeTraceParameterCells m_trace = null;
		EnumCell<PhaseWrap> m_phaseWrap = null;

		NumericCell m_phaseReference;

		// Constructors
		public PhaseVsTimeParameterCells(InstrumentStateDatabase db, string name, IAnalysis analysis, ISignalVsTimeMeasurementInformation measurement)
			: base(db, name, analysis, measurement)
		{
		}

		// Create Children
		public override void CreateChildren()
		{
			base.CreateChildren();

			// The trace is created active and enabled by default.
			m_trace = new SignalVsTimeTraceParameterCells(base.ISDB, "trace", MeasurementInfo.Trace1Name,
			                                                TraceSelection.Trace1, 
                                                            this.MeasurementInfo.SaveTraceFileExtension,
                                                            this.MeasurementInfo.SaveTraceFileExtension,
			                                                true,
			                                                true);
			AddChild(m_trace);

			// This collection holds only this one trace; GenericTraces returns it, and the base
			// CreateDependencies passes its traces to the vertical cells.
			m_traceParameters = new TraceParametersCollection(base.ISDB, new TraceCells[]{m_trace});
			base.AddChild(m_traceParameters);

			m_phaseWrap = new EnumCell<PhaseWrap>(
				base.ISDB,
				"wrap",
				PhaseWrap.PhaseUnwrapped,
				PhaseWrap.PhaseUnwrapped);
			m_phaseWrap.SetDisplayAttributes("YAxis Wrap");
			base.AddChild(m_phaseWrap);

			m_phaseReference = new NumericCell(
				base.ISDB,
				"phaseRef",
				0,
				0);
			
			// Coarse and fine steps are proportions of the actual analysis length; for a 10 µs
			// length that gives 100 ns coarse and 10 ns fine steps.
			m_phaseReference.InitIncrementPolicy(IncrementPolicySet.Coarse, IncrPolicy.IncrProportion);
			m_phaseReference.InitIncrementProportion(IncrementPolicySet.Coarse, 0.01M);
			m_phaseReference.InitIncrementPolicy(IncrementPolicySet.Fine, IncrPolicy.IncrProportion);
			m_phaseReference.InitIncrementProportion(IncrementPolicySet.Fine, 0.001M);
			m_phaseReference.ProportionIncrementCell = base.AnalysisParameters.AnalysisTiming.LengthActual as NumericCell;
			m_phaseReference.SetDisplayAttributes(new DisplayAttributes("PhaseRef", "Phase Reference", UnitsType.s, MetricPrefix.p, RoundMode.Decimal, 3));
			// These dependencies make UpdatePhaseReference run when the analysis length or offset
			// changes.
			m_phaseReference.MakeDependentOn(AnalysisParameters.AnalysisTiming.LengthActual);
			m_phaseReference.MakeDependentOn(AnalysisParameters.AnalysisTiming.Offset);
			m_phaseReference.UpdateFunction = UpdatePhaseReference;
			// The range is set before the cell is added, so it starts inside the current analysis
			// window.
			SetPhaseReferenceRange();
			base.AddChild(m_phaseReference);
		} 

		// Create Dependencies
		public override void CreateDependencies()
		{
			base.CreateDependencies();
			AddParameterForSettingsChange(m_trace.MultiTraceProcessing);
			AddParameterForSettingsChange(m_trace.NumberOfProcessedTraces);
            AddParameterForSettingsChange(m_trace.Detection);
			AddParameterForSettingsChange(m_phaseWrap);
		}

		// Update Functions
		void UpdatePhaseReference(Cell _cell)
		{
			// Only a value change moves the window; other change reasons leave the range as it is.
			if (ISDB.ParameterChangeReasonIncludes(AnalysisParameters.AnalysisTiming.LengthActual, ChangeReason.ValueChanged) ||
				ISDB.ParameterChangeReasonIncludes(AnalysisParameters.AnalysisTiming.Offset, ChangeReason.ValueChanged))
			{
				SetPhaseReferenceRange();
			}
		}

		// Public Properties
		public override ITraceParametersCollection GenericTraces
		{
			get { return m_traceParameters; }
		}

		public override ISignalVsTimeTraceParameters TraceParams
		{
			get { return m_trace; }
		}

		public IEnumParameter<PhaseWrap> YAxisBehaviour
		{
			get {return m_phaseWrap;}
		}

		public INumericParameter PhaseReference
		{
			get { return m_phaseReference; }
		}


		private void SetPhaseReferenceRange()
		{
			// Offset 2 µs and length 10 µs give an allowed range of 2 µs to 12 µs.
			decimal lowPhaseReferenceAllow = AnalysisParameters.AnalysisTiming.Offset.GetValueDecimal(UnitsType.s);
			decimal highPhaseReferenceAllow = AnalysisParameters.AnalysisTiming.LengthActual.GetValueDecimal(UnitsType.s) + lowPhaseReferenceAllow;
			m_phaseReference.SetRangeDecimal(lowPhaseReferenceAllow, highPhaseReferenceAllow);
		}
	}
}
