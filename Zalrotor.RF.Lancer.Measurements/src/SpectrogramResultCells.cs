/*
 * Holds the spectrogram measurement's result cells in the instrument state database: an actual-RBW
 * scalar and a spectrogram waveform cell built from the spectrogram parameter cells.
 * CreateChildren builds and wires the cells. CreateDependencies then makes the trace depend on
 * power units and on the vertical, overlap, selected-line and trace-processing parameters.
 * UpdateTrace, the trace's update callback, checks which of those inputs changed and reacts to
 * each. The selected-line result is read from the shared spectrum-analyzer result cells, not from
 * this object.
 */
using System;
using Zalrotor.RF.RSA.Server;
using Zalrotor.RF.RSA.Shared;
using Zalrotor.RF.Lancer.PluginsShared;

namespace Zalrotor.RF.Lancer.Measurements
{
    public class SpectrogramResultCells : ResultCellsBase, ISpectrogramResults
    {
        #region Private Data Memebers

        /// <summary>
        /// Set in the constructor before Initialize runs, because CreateChildren and
        /// CreateDependencies dereference it.
        /// </summary>
        SpectrogramParameterCells m_paramCells;
        SpectrogramWaveformCell m_trace;
        MeasurementsSharedCells m_sharedCells;
        ScalarResultCell m_actualRbw;

        #endregion

        internal SpectrogramResultCells(InstrumentStateDatabase db, string name, IAnalysis analysis,
            SpectrogramParameterCells paramCells,
            MeasurementsSharedCells sharedCells)
            : base(db, name, analysis)
        {
            m_paramCells = paramCells;
            m_sharedCells = sharedCells;
            Initialize();
        }

        #region ISpectrogramResults Members

        public ISpectrogramResult Trace
        {
            get { return m_trace; }
        }

        public IWaveformResult SelectedLineResult
        {
            get { return m_sharedCells.SpecanResultCells.SelectedSpectrogramTrace; }
        }

        public IScalarResult ActualResolutionBandwidth
        {
            get { return m_actualRbw; }
        }


        #endregion

        protected override void Initialize()
        {
            // Null parameter cells skip base initialization entirely.
            if (m_paramCells != null)
                base.Initialize();
        }

        public override void CreateChildren()
        {
            base.CreateChildren();

            m_actualRbw = new ScalarResultCell(ISDB, "actualRBW");
            m_actualRbw.SetDisplayAttributes("Actual RBW");
            AddChild(m_actualRbw);

            // Tied to the spectrogram measurement id and the parameter cells' trace settings; the
            // assignments below link it to selected line, line offset, timing, acquisition history
            // and UpdateTrace.
            m_trace = new SpectrogramWaveformCell(ISDB, "ogram", SpectrogramMeasurement.MeasId,
                m_paramCells.Traces.Trace,
                1500);
            m_trace.FrequencySearchHelper = new BasicFeatureSearch(AnalysisParameters.Markers);

            // Time shows in seconds to three significant digits and frequency in hertz; Y units
            // start as seconds until UpdateTraceForNewUnits sets the power-based Y display
            // attributes.
            m_trace.SetTimeDisplayAttributes(new DisplayAttributes(string.Empty, UnitsType.s, MetricPrefix.None, RoundMode.Significant, 3));
            m_trace.SetFrequencyDisplayAttributes(new DisplayAttributes("Spectrogram", UnitsType.Hz, MetricPrefix.None, RoundMode.Significant, 0));

            m_trace.SetDisplayAttributes("Power", "Trace");
            m_trace.SaveSubsetMembership = SaveSubset.Result | SaveSubset.AcquisitionData;
            m_trace.InitializeYUnits(UnitsType.s);

            m_trace.SelectedLineParameter = m_paramCells.SelectedLineNumber;
            m_trace.SelectedLineTime = m_paramCells.SelectedLineTime;
            m_trace.LineOffsetParameter = m_paramCells.VerticalOffset;
            m_trace.TimingParameters = base.AnalysisParameters.AnalysisTiming;
            m_trace.UpdateFunction = UpdateTrace;
            m_trace.AcquisitionHistory = AnalysisParameters.AcquisitionHistoryProvider;
            AddChild(m_trace);
        }

        public override void CreateDependencies()
        {

            // Must run after CreateChildren, since every following line dereferences m_trace.
            base.CreateDependencies();
            
            m_trace.MakeDependentOn(m_trace);
            m_trace.MakeDependentOn(AnalysisParameters.PowerUnits);
            m_trace.MakeDependentOn(m_paramCells.VerticalScale);
            m_trace.MakeDependentOn(m_paramCells.VerticalOffset);
            m_trace.MakeDependentOn(m_paramCells.VerticalRange);
            m_trace.MakeDependentOn(m_paramCells.OverlapEnable);
            m_trace.MakeDependentOn(m_paramCells.SelectedLineNumber);
            m_trace.MakeDependentOn(m_paramCells.Traces.Trace.TraceContent);
            m_trace.MakeDependentOn(m_paramCells.Traces.Trace.ResetProcessing);

            
            // Applies the current power units once, so the Y display attributes are correct before
            // any change arrives.
            UpdateTraceForNewUnits();

        }

        protected override Cell SelectedTrace
        {
            get { return m_trace; }
        }

        void UpdateTraceForNewUnits()
        {
            UnitsType units;
            MetricPrefix metricPrefix;
            RoundMode roundmode;
            int digits;
            // Splits the current power units into units, prefix, rounding and digit count; the Y
            // label keeps the trace's short name.
            PowerUnitsFormatHelper.GetFormatParameters(AnalysisParameters.PowerUnits.Value, out units, out metricPrefix, out roundmode, out digits);

            m_trace.SetYDisplayAttributes(new DisplayAttributes(m_trace.ShortName, units, metricPrefix, roundmode, digits));
        }
        void UpdateTrace(Cell _this)
        {
            // Each check tests one input's change reason; several can match in one update and then
            // run in this order, so a scale reset is followed by the offset-based range when range
            // or offset also changed.
            if (ISDB.ParameterChangeReasonIncludes(AnalysisParameters.PowerUnits, ChangeReason.ValueChanged))
            {
                UpdateTraceForNewUnits();
            }

            
            if (ISDB.ParameterChangeReasonIncludes(m_paramCells.VerticalScale, ChangeReason.ValueChanged) ||
                ISDB.ParameterChangeReasonIncludes(m_paramCells.OverlapEnable, ChangeReason.ValueChanged))
            {
                // Scale or overlap changes reset the line range without forcing it.
                m_trace.ResetRangeOfLines(false);
            }
            if (ISDB.ParameterChangeReasonIncludes(m_paramCells.VerticalRange, ChangeReason.ValueChanged) ||
                ISDB.ParameterChangeReasonIncludes(m_paramCells.VerticalOffset, ChangeReason.ValueChanged))
            {
                SetRangeOfLinesFromRangeOffset(true);
            }
            if (ISDB.ParameterChangeReasonIncludes(m_paramCells.SelectedLineNumber, ChangeReason.ValueChanged))
            {
                m_trace.SelectedLineNumber = (int)m_paramCells.SelectedLineNumber.Value;
            }

            if (ISDB.ParameterChangeReasonIncludes(m_trace, ChangeReason.Change7))
            {
                // Settings listeners are notified only while a marker is active, that is,
                // ActiveMarkerNumber is zero or greater.
                if (m_trace.ActiveMarkerNumber >= 0)
                {
                    m_paramCells.FireSettingsChangedEvent(false);
                }
            }
            if (ISDB.ParameterChangeReasonIncludes(m_trace, ChangeReason.Change10) || ISDB.ParameterChangeReasonIncludes(m_trace, ChangeReason.Change11))
            {
                m_paramCells.FireSettingsChangedEvent(false);
            }

            if (ISDB.ParameterChangeReasonIncludes(m_paramCells.Traces.Trace.TraceContent, ChangeReason.ValueChanged)
                && m_paramCells.Traces.Trace.TraceContent.Value == TraceDataSource.CurrentAcquisition)
            {
                // Switching trace content to the current acquisition clears the trace, reapplies
                // the offset-based range and notifies listeners; other content values are not
                // handled here.
                m_trace.Clear(false);
                SetRangeOfLinesFromRangeOffset(true);
                m_paramCells.FireSettingsChangedEvent(false);
            }

            if (ISDB.ParameterChangeReasonIncludes(m_paramCells.Traces.Trace.ResetProcessing, ChangeReason.ValueChanged))
            {
                // A reset only sets this flag on the trace; nothing is cleared in this method.
                m_trace.OutstandingRequestClear = true;
            }

        }

        private void SetRangeOfLinesFromRangeOffset(bool force)
        {

            int rangeOffset = (int)m_paramCells.VerticalOffset.Value;
            int lastLine = Math.Max(0, rangeOffset) + (int)m_paramCells.VerticalRange.Value - 1;


            m_trace.SetRangeOfLines(new LineRange(rangeOffset, lastLine), force);

        }
    }
}
