/*
 * Holds the settings for the AM demodulation-versus-time measurement as cells in the instrument
 * state database. The base class calls `CreateChildren` to build the cells and
 * `CreateDependencies` to register them for settings changes; `CreateChildren` must run first,
 * because `CreateDependencies` reads members of `m_trace`. AM adds a carrier amplitude detect type
 * and an AM measurement bandwidth. The phase, frequency-offset, burst and load-from-marker
 * parameters inherited from the base return null here. The `ResultCells` setter passes four result
 * traces to the base through `SetResults`.
 */
using System;
using Zalrotor.RF.RSA.Server;
using Zalrotor.RF.RSA.Shared;
using Zalrotor.RF.Lancer.PluginsShared;

namespace Zalrotor.RF.Lancer.GPAnalogDemod
{
    public class AmParameterCells : AnalogDemodVsTimeParameterCells, IAmParameters
    {
        private EnumCell<CarrierAmplitudeDetect> m_carrierAmplitudeDetectType;
        private TraceParametersCollection m_traceParameters;
        private AnalogDemodVsTimeTraceParameterCells m_trace;
        private NumericCell m_ammeasBW;

        public AmParameterCells(InstrumentStateDatabase db, string name,
            IAnalysis analysis,
            IAnalogDemodVsTimeMeasurementInformation measurement)
            : base(db, name,analysis, measurement)
        {
        }

        /// <summary>
        /// Returns null until `CreateChildren` has built the collection.
        /// </summary>
        public override ITraceParametersCollection GenericTraces
        {
            get { return m_traceParameters; }
        }

        public override IAnalogDemodVsTimeTraceParameters TraceParams
        {
            get { return m_trace; }
        }

        public override void CreateChildren()
        {
            base.CreateChildren();

            // Default and initial value are both `Average`.
            m_carrierAmplitudeDetectType = new EnumCell<CarrierAmplitudeDetect>(ISDB, "CarrierAmplitudeDetectType", CarrierAmplitudeDetect.Average, CarrierAmplitudeDetect.Average);
            m_carrierAmplitudeDetectType.SetDisplayAttributes("Carrier Amplitude Detect Type");
            // The `|=` adds both inherited subsets to any membership the cell already has.
            // `DontInherit` is then cleared to `None`, so the setting is carried between analyses.
            m_carrierAmplitudeDetectType.SaveSubsetMembership |= SaveSubset.InheritedAnyAnalysisType | SaveSubset.InheritedSameAnalysisType;
            m_carrierAmplitudeDetectType.SaveSubsetMembershipDontInherit = SaveSubset.None;
            AddChild(m_carrierAmplitudeDetectType);

            // The 10000 Hz default is displayed with the kilo prefix, so it appears as 10 kHz with
            // up to four decimals.
            m_ammeasBW = new NumericCell(ISDB, "ammeasBW", 10000, 10000);
            // Fine steps use a proportional policy with a factor of 0.01. Coarse steps use the
            // `Incr125` policy instead of a fixed size.
            m_ammeasBW.InitIncrementPolicy(IncrementPolicySet.Fine, IncrPolicy.IncrProportion);
            m_ammeasBW.InitIncrementProportion(IncrementPolicySet.Fine, 0.01M);

            m_ammeasBW.InitIncrementPolicy(IncrementPolicySet.Coarse, IncrPolicy.Incr125);
            m_ammeasBW.SetDisplayAttributes(new DisplayAttributes("AM Measurement Bandwidth", UnitsType.Hz, MetricPrefix.k, RoundMode.Decimal, 4));
            m_ammeasBW.SaveSubsetMembership |= SaveSubset.InheritedAnyAnalysisType | SaveSubset.InheritedSameAnalysisType;
            m_ammeasBW.SaveSubsetMembershipDontInherit = SaveSubset.None;
            AddChild(m_ammeasBW);

            // The trace cell must exist before the collection below wraps it. Both `GenericTraces`
            // and `TraceParams` return these same objects.
            m_trace = new AnalogDemodVsTimeTraceParameterCells(ISDB, "trace", MeasurementInfo.Trace1Name, TraceSelection.Trace1, MeasurementInfo.SaveTraceFileExtension, MeasurementInfo.SaveTraceFileExtension, true, true);
            AddChild(m_trace);
            
            m_traceParameters = new TraceParametersCollection(ISDB, new TraceCells[]
            {
                m_trace
            });
            AddChild(m_traceParameters);

            // Applies the base class's `SaveSubsetNone` helpers to the five features that this
            // class reports as null further down.
            SaveSubsetNoneCarrierFrequencyDetection();
            SaveSubsetNoneFrequencyOffset();
            SaveSubsetNonePhaseDetection();
            SaveSubsetNonePhaseOffset();
            SaveSubsetNoneBurstDetectThreshold();
        }

        /// <summary>
        /// Registers three trace options and the AM bandwidth with the base's settings-change list.
        /// It dereferences `m_trace`, so it throws if `CreateChildren` has not run yet.
        /// </summary>
        public override void CreateDependencies()
        {
            base.CreateDependencies();
            AddParameterForSettingsChange(m_trace.MultiTraceProcessing);
            AddParameterForSettingsChange(m_trace.NumberOfProcessedTraces);
            AddParameterForSettingsChange(m_trace.Detection);
            AddParameterForSettingsChange(m_ammeasBW);
        }

        /// <summary>
        /// The AM defaults (offset 0, scale 200) are written only when the cells are `Defaultable`.
        /// They are set before the base runs its own defaulting.
        /// </summary>
        public override void MakeDefaultCurrent()
        {
            if (Defaultable)
            {
                VerticalOffset.SetValue(0);
                VerticalScale.SetValue(200);
            }

            base.MakeDefaultCurrent();
        }

        /// <summary>
        /// `value` must not be null, because its traces are read directly. The four traces reach
        /// `SetResults` in order: `ResultTrace`, then 2, then 3, then 4.
        /// </summary>
        public override AnalogDemodVsTimeResultCells ResultCells
        {
            set
            {
                resultCell = value;
                SetResults(new IWaveformResult[]
                    {
                        value.ResultTrace,
                        value.ResultTrace2,
                        value.ResultTrace3,
                        value.ResultTrace4,
                    });
            }
        }

        /// <summary>
        /// These overrides return null to report that AM has no burst threshold, carrier-frequency
        /// or phase detection, offsets, or load-from-marker settings. Callers must check for null.
        /// </summary>
        public override INumericParameter BurstDetectThreshold
        {
            get { return null; }
        }

        public override IBooleanParameter CarrierFrequencyDetection
        {
            get { return null; }
        }

        public override IBooleanParameter PhaseDetection
        {
            get { return null; }
        }

        public override INumericParameter FrequencyOffset
        {
            get { return null; }
        }

        public override INumericParameter PhaseOffset
        {
            get { return null; }
        }

        public override IBooleanParameter LoadFromMarker
        {
            get { return null; }
        }

        public override IEnumParameter<LoadFromMarkerPIStatusType> LoadFromMarkerPI
        {
            get { return null; }
        }

        public override IEnumParameter<LoadFromMarkerPIStatusType> LoadFromMarkerPhasPI
        {
            get { return null; }
        }

        /// <summary>
        /// Exposes the AM-specific bandwidth cell through the base class's generic bandwidth
        /// property.
        /// </summary>
        public override INumericParameter MeasurementBandwidth
        {
            get { return m_ammeasBW; }
        }

        public IEnumParameter<CarrierAmplitudeDetect> CarrierAmplitudeDetectType
        {
            get { return m_carrierAmplitudeDetectType; }
        }
    }
}
