/*
 * Builds and exposes the result cells of an analog demodulation versus time measurement: up to
 * four waveform traces, peak, RMS, peak-to-peak and half peak-to-peak scalars, a trigger position,
 * a frequency offset and a carrier detection flag. The constructor stores the measurement
 * information and the trace parameters. Initialize then passes on to the base only once those are
 * set. CreateChildren builds each cell from the matching ResultLimitInformation and registers it
 * with AddChild. The properties return the stored cells, so they read null until CreateChildren
 * has run. AmResultCells reuses all of this, relabels the peak cells for AM, and hides the cells
 * AM does not report and stops them being saved.
 */
using Zalrotor.RF.Lancer.PluginsShared;
using Zalrotor.RF.RSA.Server;
using Zalrotor.RF.RSA.Shared;
using Zalrotor.RF.RSA.HI;

using UnitsType = Zalrotor.RF.RSA.Shared.UnitsType;

namespace Zalrotor.RF.Lancer.GPAnalogDemod
{
    public class AnalogDemodVsTimeResultCells : ResultCellsBase, IAnalogDemodVsTimeResults
    {
        /// <summary>
        /// The fields are assigned before Initialize is called because the Initialize override
        /// checks m_measInfo, and CreateChildren reads both m_measInfo and m_traceParameters. The
        /// length of parameters.GenericTraces.Traces fixes how many trace cells can exist.
        /// </summary>
        internal AnalogDemodVsTimeResultCells(
                InstrumentStateDatabase db, string name,
                IAnalysis analysis, IAnalogDemodVsTimeParameters parameters,
                IAnalogDemodVsTimeMeasurementInformation measInfo)
            : base(db, name, analysis)
        {
            m_measInfo = measInfo;
            m_traceParameters = parameters.GenericTraces.Traces;

            Initialize();
        }

        public IWaveformResult ResultTrace
        {
            get
            {
                return m_trace;
            }
        }

        public virtual IScalarResult PkPls
        {
            get
            {
                return m_pkPls;
            }
        }

        public virtual IScalarResult PkNeg
        {
            get
            {
                return m_pkNeg;
            }

        }

        public virtual IScalarResult RMS_or_TotalAM
        {
            get
            {
                return m_rms;
            }
        }

        public virtual IScalarResult PkPk
        {
            get
            {
                return m_pkPk;
            }
        }

        public virtual IScalarResult PkPk_2
        {
            get
            {
                return m_pkPk_2;
            }
        }

        public virtual IScalarResult TriggerPosition
        {
            get
            {
                return m_triggerPosition;
            }
        }

        /// <summary>
        /// CreateChildren builds no phase offset cell, so this property returns null, and the AM
        /// override does the same.
        /// </summary>
        public virtual IScalarResult PhaseOffset
        {
            get
            {
                return null;
            }
        }

        public virtual IScalarResult FrequencyOffsetOut
        {
            get
            {
                return m_frequencyOffsetOut;
            }
        }

        public virtual IBooleanParameter CarrierFrequencyDetectionOut
        {
            get
            {
                return m_carrierFrequencyDetectionOut;
            }
        }
        
        #region IAnalogDemodVsTimeResults Members


        /// <summary>
        /// Trace2 to Trace4 stay null unless the trace parameter array has at least two, three or
        /// four entries.
        /// </summary>
        public IWaveformResult ResultTrace2
        {
            get { return m_trace2; }
        }

        public IWaveformResult ResultTrace3
        {
            get { return m_trace3; }
        }

        public IWaveformResult ResultTrace4
        {
            get { return m_trace4; }
        }

        #endregion

        /// <summary>
        /// The null check turns any call made before the constructor has assigned m_measInfo into a
        /// no-op, so base initialization only happens once the measurement information is in place.
        /// </summary>
        protected override void Initialize()
        {
            if(m_measInfo != null)
            {
                base.Initialize();
            }
        }

        /// <summary>
        /// Index 0 of m_traceParameters is read without a length check, so at least one trace
        /// parameter is required. For example, three trace parameters produce trace, trace2 and
        /// trace3, and m_trace4 stays null.
        /// </summary>
        public override void CreateChildren()
        {
            base.CreateChildren();

            m_trace = CreateTraceCell("trace", m_traceParameters[0], m_measInfo.TraceInfo);
            AddChild(m_trace);

            if (m_traceParameters.Length >= 2)
            {
                m_trace2 = CreateTraceCell("trace2", m_traceParameters[1], m_measInfo.Trace2Info);
                AddChild(m_trace2);
            }

            if (m_traceParameters.Length >= 3)
            {
                m_trace3 = CreateTraceCell("trace3", m_traceParameters[2], m_measInfo.Trace3Info);
                AddChild(m_trace3);
            }

            if (m_traceParameters.Length >= 4)
            {
                m_trace4 = CreateTraceCell("trace4", m_traceParameters[3], m_measInfo.Trace4Info);
                AddChild(m_trace4);
            }

            // The five statistics share AmFmPmInfo for units and limits and differ only in their
            // labels. Subclasses can relabel them afterwards through the
            // changeSetDisplayAttributes helpers.
            m_pkPls = CreateScalarResultCell("+pk", m_measInfo.AmFmPmInfo);
            m_pkPls.SetDisplayAttributes(" +Pk");
            AddChild(m_pkPls);

            m_pkNeg = CreateScalarResultCell("-pk", m_measInfo.AmFmPmInfo);
            m_pkNeg.SetDisplayAttributes(" -Pk");
            AddChild(m_pkNeg);

            m_rms = CreateScalarResultCell("rMS", m_measInfo.AmFmPmInfo);
            m_rms.SetDisplayAttributes("RMS");
            AddChild(m_rms);

            m_pkPk = CreateScalarResultCell("pk-Pk", m_measInfo.AmFmPmInfo);
            m_pkPk.SetDisplayAttributes("Pk-Pk");
            AddChild(m_pkPk);

            m_pkPk_2 = CreateScalarResultCell("pk-Pk/2", m_measInfo.AmFmPmInfo);
            m_pkPk_2.SetDisplayAttributes("Pk-Pk/2");
            AddChild(m_pkPk_2);

            // Built directly with seconds as units rather than from the measurement information,
            // and kept out of saved state by setting Savable to false.
            m_triggerPosition = new ScalarResultCell(ISDB, "triggerPos", UnitsType.s);
            m_triggerPosition.Savable = false;
            AddChild(m_triggerPosition);
            

            m_frequencyOffsetOut = CreateScalarResultCell("frequencyOffsetOut", m_measInfo.FreqOffsetInfo);
            m_frequencyOffsetOut.SetDisplayAttributes("FrequencyOffsetOut");
            // The |= adds the Result subset to whatever membership the cell already has instead of
            // replacing it. SaveSubsetNoneFrequencyOffsetOut later overwrites it with None.
            m_frequencyOffsetOut.SaveSubsetMembership |= SaveSubset.Result;
            AddChild(m_frequencyOffsetOut);

            // Not savable, and exposed as an IBooleanParameter rather than as a scalar result.
            m_carrierFrequencyDetectionOut = new BooleanCell(ISDB, "CarrierFrequencyDetectionTypeOut", true, true);
            m_carrierFrequencyDetectionOut.SetDisplayAttributes("CarrierFrequencyDetectionTypeOut");
            m_carrierFrequencyDetectionOut.Savable = false;
            AddChild(m_carrierFrequencyDetectionOut);
        }

        /// <summary>
        /// These helpers act on cells created in CreateChildren. Called before it, the target cell
        /// is null and the call throws NullReferenceException.
        /// </summary>
        public virtual void changeSetDisplayAttributesPkPls(string name)
        {
            m_pkPls.SetDisplayAttributes(name);
        }

      public virtual void changeSetDisplayAttributesPkNeg(string name)
        {
            m_pkNeg.SetDisplayAttributes(name);
        }

      public virtual void changeSetDisplayAttributesPkPk_2(string name)
        {
            m_pkPk_2.SetDisplayAttributes(name);
        }

      /// <summary>
      /// Assigning None replaces the whole membership, including any subset added earlier, such as
      /// Result on the frequency offset.
      /// </summary>
      public virtual void SaveSubsetNoneCarrierPkPk()
        {
            m_pkPk.SaveSubsetMembership = SaveSubset.None;
        }

      public virtual void SaveSubsetNoneCarrierPkPk_2()
        {
            m_pkPk_2.SaveSubsetMembership = SaveSubset.None;
        }

      public virtual void SaveSubsetNoneFrequencyOffsetOut()
        {
            m_frequencyOffsetOut.SaveSubsetMembership = SaveSubset.None;
        }

        /// <summary>
        /// The Y units come from the limit information's base units, the X axis is shown in seconds
        /// with 3 decimal digits, and the search helper works from AnalysisParameters.Markers. The
        /// method is virtual so subclasses can return a different WaveformCell type.
        /// </summary>
        protected virtual WaveformCell CreateTraceCell(string name, ITraceParameters trace, ResultLimitInformation info)
        {
            ImplicitXWaveform termWave = new ImplicitXWaveform(0, false);
            termWave.YUnitsInternal = info.ResultAttributes.BaseUnits;
            WaveformCell newCell = new WaveformCell(ISDB, name, termWave, MarkerX.Time, trace, info);
            newCell.SetXDisplayAttributes(new DisplayAttributes(string.Empty, UnitsType.s, MetricPrefix.None, RoundMode.Decimal, 3));

            newCell.SearchHelper = new BasicFeatureSearch(AnalysisParameters.Markers);

            return newCell;
        }

        /// <summary>
        /// Factory for every scalar built from a ResultLimitInformation; an override can return a
        /// specialised ScalarResultCell.
        /// </summary>
        protected virtual ScalarResultCell CreateScalarResultCell(string name, ResultLimitInformation info)
        {
            return new ScalarResultCell(ISDB, name, info);
        }

        private ScalarResultCell m_triggerPosition;

        protected WaveformCell m_trace = null,
                               m_trace2 = null,
                               m_trace3 = null,
                               m_trace4 = null;
        private ITraceParameters[] m_traceParameters;
        protected ScalarResultCell m_pkPls = null;
        protected ScalarResultCell m_pkNeg = null;
        protected ScalarResultCell m_pkPk = null;
        protected ScalarResultCell m_rms = null;
        protected ScalarResultCell m_pkPk_2 = null;
        protected AcquisitionTimeSpan m_timeSpan = AcquisitionTimeSpan.InvalidTimeSpan;
        protected TraceSelection m_activeTrace = TraceSelection.Trace1;
        protected IAnalogDemodVsTimeMeasurementInformation m_measInfo;
        protected ScalarResultCell m_phaseOffset;

        protected ScalarResultCell m_frequencyOffsetOut = null;
        protected BooleanCell m_carrierFrequencyDetectionOut = null;
    }

    public class AmResultCells : AnalogDemodVsTimeResultCells, IAmResults
    {
        /// <summary>
        /// base(...) runs first, while m_paramCells is still null, so the Initialize override skips
        /// its work there. The explicit Initialize call after the assignment is the one that
        /// reaches the base initialization.
        /// </summary>
        public AmResultCells(InstrumentStateDatabase db, string name, IAnalysis analysis, 
                             AmParameterCells paramCells, IAnalogDemodVsTimeMeasurementInformation measInfo)
            : base(db, name, analysis, paramCells, measInfo)
        {
            m_paramCells = paramCells;
            Initialize();
        }

        #region IAmResults Members

        public IWaveformResult Trace1
        {
            get
            {
                return m_trace;
            }
        }

        public IWaveformResult Trace2
        {
            get
            {
                return m_trace2;
            }
        }

        public IWaveformResult Trace3
        {
            get
            {
                return m_trace3;
            }
        }

        public IWaveformResult Trace4
        {
            get
            {
                return m_trace4;
            }
        }

        /// <summary>
        /// The pk-Pk, frequency offset and carrier detection cells are still created by the base
        /// CreateChildren and remain children. These overrides return null, so the cells are not
        /// exposed through the result interfaces.
        /// </summary>
        public override IScalarResult PkPk
        {
            get
            {
                return null;
            }
        }

        public override IScalarResult PhaseOffset
        {
            get
            {
                return null;
            }
        }
        
        public override IScalarResult FrequencyOffsetOut
        {
            get
            {
                return null;
            }
        }

        public override IBooleanParameter CarrierFrequencyDetectionOut
        {
            get
            {
                return null;
            }
        }

        #endregion

        /// <summary>
        /// base.CreateChildren must run first because the helpers act on the cells it creates.
        /// After it, +Pk and -Pk become +AM and -AM, the half peak-to-peak reads as Mod Depth, and
        /// pk-Pk and frequency offset leave every save subset.
        /// </summary>
        public override void CreateChildren()
        {
            base.CreateChildren();
            base.changeSetDisplayAttributesPkPls(" +AM");
            base.changeSetDisplayAttributesPkNeg(" -AM");
            base.changeSetDisplayAttributesPkPk_2("Mod Depth");
            base.SaveSubsetNoneCarrierPkPk();
            base.SaveSubsetNoneFrequencyOffsetOut();
        }

        /// <summary>
        /// Guards against the call made from the base constructor, where m_paramCells has not been
        /// assigned yet.
        /// </summary>
        protected override void Initialize()
        {
            if(m_paramCells != null)
            {
                base.Initialize();
            }
        }

        /// <summary>
        /// Trace4 gets the ordinary base cell. Every other trace gets a PowerWaveformCell whose Y
        /// units convert through AmplitudeConverter and follow AnalysisParameters.PowerUnits.
        /// </summary>
        private WaveformCell CreateTraceCell_NOTUSE(string name, ITraceParameters trace, ResultLimitInformation info)
        {
            if(trace.Trace == TraceSelection.Trace4)
            {
                return base.CreateTraceCell(name, trace, info);
            }
            
            ImplicitXWaveform termWave = new ImplicitXWaveform(0, false);
            termWave.InitializeDynamicYUnits(new AmplitudeConverter(), info.ResultAttributes.BaseUnits);
            termWave.XUnitsInternal = UnitsType.s;
            WaveformCell newCell = new PowerWaveformCell(AnalysisParameters.PowerUnits, ISDB, name, termWave, MarkerX.Time, trace, info);
            newCell.SetXDisplayAttributes(new DisplayAttributes(string.Empty, UnitsType.s, MetricPrefix.None, RoundMode.Decimal, 3));
            
            newCell.SearchHelper = new BasicFeatureSearch(AnalysisParameters.Markers);

            return newCell;
        }

        /// <summary>
        /// Builds a scalar cell whose units follow AnalysisParameters.PowerUnits.
        /// </summary>
        private ScalarResultCell CreateScalarResultCell_NOTUSE(string name, ResultLimitInformation info)
        {
            return new PowerScalarResultCell(AnalysisParameters.PowerUnits, ISDB, name, info);
        }

        private AmParameterCells m_paramCells = null;
    }
}
