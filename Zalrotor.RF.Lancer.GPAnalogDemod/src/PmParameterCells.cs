/*
 * Holds the settings for the PM demodulation-versus-time measurement. `CreateChildren` adds a PM
 * bandwidth, a single trace, a y-axis wrap mode and a phase reference time. The phase reference is
 * tied to the analysis timing cells: it is a dependent of length and offset, and its step size is
 * proportional to the actual length. Whenever either timing value changes, its allowed range is
 * reset to span the analysis window, from the offset to the offset plus the length.
 * `CreateDependencies` must follow `CreateChildren` because it reads `m_trace`.
 */
using Zalrotor.RF.RSA.Server;
using Zalrotor.RF.RSA.Shared;
using Zalrotor.RF.Lancer.PluginsShared;

namespace Zalrotor.RF.Lancer.GPAnalogDemod
{
    public class PmParameterCells : AnalogDemodVsTimeParameterCells, IPmParameters
    {
        private TraceParametersCollection m_traceParameters;
        private AnalogDemodVsTimeTraceParameterCells m_trace;
        private EnumCell<PhaseWrap> m_phaseWrap;
        private NumericCell m_phaseReference;

        private NumericCell m_pmmeasBW;

        public PmParameterCells(InstrumentStateDatabase db, string name,
            IAnalysis analysis,
            IAnalogDemodVsTimeMeasurementInformation measurement)
            : base(db, name, analysis, measurement)
        {
        }

        public override void CreateChildren()
        {
            base.CreateChildren();

            // The default of 100000 Hz displays as 100 kHz. Fine steps are 0.01 proportional and
            // coarse steps use `Incr125`.
            m_pmmeasBW = new NumericCell(ISDB, "pmmeasBW", 100000, 100000);
            m_pmmeasBW.InitIncrementPolicy(IncrementPolicySet.Fine, IncrPolicy.IncrProportion);
            m_pmmeasBW.InitIncrementProportion(IncrementPolicySet.Fine, 0.01M);

            m_pmmeasBW.InitIncrementPolicy(IncrementPolicySet.Coarse, IncrPolicy.Incr125);
            m_pmmeasBW.SetDisplayAttributes(new DisplayAttributes("PM Measurement Bandwidth", UnitsType.Hz, MetricPrefix.k, RoundMode.Decimal, 4));
            m_pmmeasBW.SaveSubsetMembership |= SaveSubset.InheritedAnyAnalysisType | SaveSubset.InheritedSameAnalysisType;
            m_pmmeasBW.SaveSubsetMembershipDontInherit = SaveSubset.None;
            AddChild(m_pmmeasBW);
            
            m_trace = new AnalogDemodVsTimeTraceParameterCells(ISDB, "trace", MeasurementInfo.Trace1Name, TraceSelection.Trace1, MeasurementInfo.SaveTraceFileExtension, MeasurementInfo.SaveTraceFileExtension, true, true);
            AddChild(m_trace);
            
            m_traceParameters = new TraceParametersCollection(ISDB, new TraceCells[]
            {
                m_trace,
            });
            AddChild(m_traceParameters);

            // Phase wrap defaults to `ModuloPi`. It is registered for settings changes in
            // `CreateDependencies`, unlike the phase reference.
            m_phaseWrap = new EnumCell<PhaseWrap>(ISDB, "wrap", PhaseWrap.ModuloPi, PhaseWrap.ModuloPi);
            m_phaseWrap.SetDisplayAttributes("YAxis Wrap");
            AddChild(m_phaseWrap);

            // The phase reference is a time in seconds that starts at 0. Coarse steps are 1% and
            // fine steps are 0.1%, both proportional.
            m_phaseReference = new NumericCell(ISDB, "phaseRef", 0,0);
            m_phaseReference.InitIncrementPolicy(IncrementPolicySet.Coarse, IncrPolicy.IncrProportion);
            m_phaseReference.InitIncrementProportion(IncrementPolicySet.Coarse, 0.01M);
            m_phaseReference.InitIncrementPolicy(IncrementPolicySet.Fine, IncrPolicy.IncrProportion);
            m_phaseReference.InitIncrementProportion(IncrementPolicySet.Fine, 0.001M);

            // The proportion is applied to the actual analysis length. For example, a 10 ms length
            // gives a coarse step of 0.1 ms and a fine step of 10 µs.
            m_phaseReference.ProportionIncrementCell = AnalysisParameters.AnalysisTiming.LengthActual as NumericCell;
            m_phaseReference.SetDisplayAttributes(new DisplayAttributes("PhaseRef", "Phase Reference", UnitsType.s, MetricPrefix.k, RoundMode.Decimal, 3));
            // The dependency on length and offset lets `UpdatePhaseReference` run when the timing
            // changes. The update function is only assigned after these dependencies are declared.
            m_phaseReference.MakeDependentOn(AnalysisParameters.AnalysisTiming.LengthActual);
            m_phaseReference.MakeDependentOn(AnalysisParameters.AnalysisTiming.Offset);
            m_phaseReference.UpdateFunction = UpdatePhaseReference;
            // Sets the initial range from the current timing before the cell is added, so the 0
            // default is checked against a defined window.
            SetPhaseReferenceRange();
            AddChild(m_phaseReference);
        }

        public override void CreateDependencies()
        {
            base.CreateDependencies();
            AddParameterForSettingsChange(m_trace.MultiTraceProcessing);
            AddParameterForSettingsChange(m_trace.NumberOfProcessedTraces);
            AddParameterForSettingsChange(m_trace.Detection);
            AddParameterForSettingsChange(m_pmmeasBW);
            AddParameterForSettingsChange(m_phaseWrap);
        }

        public override void MakeDefaultCurrent()
        {
            if (Defaultable)
            {
                VerticalOffset.SetValue(0);
                // PM defaults: offset 0 and scale 250. They are written only when `Defaultable`,
                // and before the base's own defaulting.
                VerticalScale.SetValue(250);
            }

            base.MakeDefaultCurrent();
        }

        public override ITraceParametersCollection GenericTraces
        {
            get { return m_traceParameters; }
        }

        public override IAnalogDemodVsTimeTraceParameters TraceParams
        {
            get { return m_trace; }
        }

        public override INumericParameter MeasurementBandwidth
        {
            get { return m_pmmeasBW; }
        }

        public IEnumParameter<PhaseWrap> YAxisBehaviour
        {
            get { return m_phaseWrap; }
        }

        public INumericParameter PhaseReference
        {
            get { return m_phaseReference; }
        }

        /// <summary>
        /// Recomputes the range only when the change reason for length or offset includes
        /// `ValueChanged`. Other reasons leave the existing limits in place.
        /// </summary>
        private void UpdatePhaseReference(Cell _cell)
        {
            if (ISDB.ParameterChangeReasonIncludes(AnalysisParameters.AnalysisTiming.LengthActual, ChangeReason.ValueChanged) ||
                ISDB.ParameterChangeReasonIncludes(AnalysisParameters.AnalysisTiming.Offset, ChangeReason.ValueChanged))
            {
                SetPhaseReferenceRange();
            }
        }

        /// <summary>
        /// The window runs from the offset to the offset plus the actual length. For example, an
        /// offset of 1 ms and a length of 10 ms give a range of 0.001 s to 0.011 s.
        /// </summary>
        private void SetPhaseReferenceRange()
        {
            // Values are taken as decimals in seconds to match the cell's unit.
            var offset = AnalysisParameters.AnalysisTiming.Offset.GetValueDecimal(UnitsType.s);
            var analysisLength = AnalysisParameters.AnalysisTiming.LengthActual.GetValueDecimal(UnitsType.s) + offset;

            m_phaseReference.SetRangeDecimal(offset, analysisLength);
        }
    }
}
