/*
 * Holds the settings for the FM demodulation-versus-time measurement. The constructor tunes the
 * increments of the inherited vertical offset and scale. `CreateChildren` adds an FM measurement
 * bandwidth and a single trace, and `CreateDependencies` registers those for settings changes.
 * `MakeDefaultCurrent` sets the vertical scale from the measurement's maximum when that
 * information is present. `ResetVerticalRanges` recomputes the vertical cell limits from the same
 * measurement information.
 */
using Zalrotor.RF.RSA.Server;
using Zalrotor.RF.RSA.Shared;
using Zalrotor.RF.Lancer.PluginsShared;


namespace Zalrotor.RF.Lancer.GPAnalogDemod
{
    public class FmParameterCells : AnalogDemodVsTimeParameterCells
    {
        private TraceParametersCollection m_traceParameters;
        private AnalogDemodVsTimeTraceParameterCells m_trace;
        private NumericCell m_fmmeasBW;
        
        public FmParameterCells(InstrumentStateDatabase db, string name,
            IAnalysis analysis,
            IAnalogDemodVsTimeMeasurementInformation measurement)
            : base(db, name, analysis, measurement)
        {

            // Offset steps are fixed in hertz: 200 Hz for fine and 2000 Hz for coarse.
            VerticalOffset.SetIncrementSize(IncrementPolicySet.Fine, 200, UnitsType.Hz);
            VerticalOffset.SetIncrementSize(IncrementPolicySet.Coarse, 2000, UnitsType.Hz);

            (VerticalScale as NumericCell).SetIncrementPolicy(IncrementPolicySet.Coarse, IncrPolicy.Incr125);
            // The fine scale step is 1% of the scale value at construction time; for example, a
            // value of 1e6 gives a step of 10000. The constructor computes it once and nothing
            // here updates it later.
            VerticalScale.SetIncrementSize(IncrementPolicySet.Fine, VerticalScale.Value * 0.01);
        }

        /// <summary>
        /// Passes limits derived from `MeasurementInfo` to `m_verticalCells.SetRanges`. Several
        /// bounds subtract half of a scale or offset limit from an offset limit. `MeasurementInfo`
        /// must be non-null here.
        /// </summary>
        public void ResetVerticalRanges()
        {
            m_verticalCells.SetRanges(
                MeasurementInfo.MinVerticalOffset - MeasurementInfo.MaxVerticalScale / 2,
                MeasurementInfo.MaxVerticalOffset - MeasurementInfo.MinVerticalScale / 2,
                MeasurementInfo.MinVerticalScale,
                MeasurementInfo.MaxVerticalScale,
                MeasurementInfo.MinVerticalOffset - MeasurementInfo.MaxVerticalScale / 2,
                MeasurementInfo.MaxVerticalOffset - MeasurementInfo.MinVerticalOffset / 2,
                MeasurementInfo.MinVerticalOffset,
                MeasurementInfo.MaxVerticalOffset,
                false);
        }

        public override void CreateChildren()
        {
            base.CreateChildren();

            // The default is 100000 Hz, shown as 100 kHz. Fine steps are proportional with a
            // factor of 0.01, and coarse steps use `Incr125`.
            m_fmmeasBW = new NumericCell(ISDB, "fmmeasBW", 100000, 100000);
            m_fmmeasBW.InitIncrementPolicy(IncrementPolicySet.Fine, IncrPolicy.IncrProportion);
            m_fmmeasBW.InitIncrementProportion(IncrementPolicySet.Fine, 0.01M);

            m_fmmeasBW.InitIncrementPolicy(IncrementPolicySet.Coarse, IncrPolicy.Incr125);
            m_fmmeasBW.SetDisplayAttributes(new DisplayAttributes("FM Measurement Bandwidth", UnitsType.Hz, MetricPrefix.k, RoundMode.Decimal, 4));
            m_fmmeasBW.SaveSubsetMembership |= SaveSubset.InheritedAnyAnalysisType | SaveSubset.InheritedSameAnalysisType;
            m_fmmeasBW.SaveSubsetMembershipDontInherit = SaveSubset.None;
            AddChild(m_fmmeasBW);
            
            m_trace = new AnalogDemodVsTimeTraceParameterCells(ISDB, "trace", MeasurementInfo.Trace1Name, TraceSelection.Trace1, MeasurementInfo.SaveTraceFileExtension, MeasurementInfo.SaveTraceFileExtension, true, true);
            // Unlike the AM and PM versions, the FM trace cell itself joins both inherited save
            // subsets.
            m_trace.SaveSubsetMembership |= SaveSubset.InheritedAnyAnalysisType | SaveSubset.InheritedSameAnalysisType;
            AddChild(m_trace);

            m_traceParameters = new TraceParametersCollection(ISDB, new TraceCells[]
            {
                m_trace,
            });
            AddChild(m_traceParameters);

            // Only the phase settings are excluded from saving. FM still exposes the frequency and
            // burst parameters that AM nulls out.
            SaveSubsetNonePhaseDetection();
            SaveSubsetNonePhaseOffset();
        }

        /// <summary>
        /// Like the other variants, this must run after `CreateChildren` because it reads members
        /// of `m_trace`.
        /// </summary>
        public override void CreateDependencies()
        {
            base.CreateDependencies();

            AddParameterForSettingsChange(m_trace.MultiTraceProcessing);
            AddParameterForSettingsChange(m_trace.NumberOfProcessedTraces);
            AddParameterForSettingsChange(m_trace.Detection);
            AddParameterForSettingsChange(m_fmmeasBW);
        }

        public override void MakeDefaultCurrent()
        {
            if (Defaultable)
            {
                VerticalOffset.SetValue(0);
                // 60e6 is the fallback scale. When `MeasurementInfo` exists, the scale is
                // overwritten with half its maximum; for example, a maximum of 100e6 gives 50e6.
                VerticalScale.SetValue(60e6);

                if (MeasurementInfo != null)
                {
                    VerticalScale.SetValue((double)(MeasurementInfo.MaxVerticalScale / 2));
                }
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

        /// <summary>
        /// FM reports no phase detection or phase offset; callers receive null.
        /// </summary>
        public override IBooleanParameter PhaseDetection
        {
            get { return null; }
        }

        public override INumericParameter PhaseOffset
        {
            get { return null; }
        }

        public override INumericParameter MeasurementBandwidth
        {
            get { return m_fmmeasBW; }
        }
    }
}
