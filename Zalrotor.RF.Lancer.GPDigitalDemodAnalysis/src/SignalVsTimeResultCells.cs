/*
 * Builds the result cells for a signal versus time demodulation view: a symbol offset taken from
 * the measurement's own results, one to four waveform trace cells, and scalar results for symbol
 * increment, number of symbols, frequency error and trigger position. The constructor stores the
 * measurement information, parameter cells and their generic trace parameters, then calls
 * Initialize, which builds the children only when measurement information was given.
 * CreateChildren registers the traces and the trigger position with a time units adaptor driven by
 * the measurement's time units and symbol rate. CreateDependencies then ties the symbol offset to
 * the symbol position location parameter, whose value changes UpdateSymbolOffset copies in.
 */
using System;

using Zalrotor.RF.Lancer;
using Zalrotor.RF.Lancer.DSPLWrapper;
using Zalrotor.RF.RSA.Server;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.GPDigitalDemodAnalysis
{
    /// <summary>
    /// Exposes its cells through ISignalVsTimeResults; the second to fourth trace accessors return
    /// null when fewer trace parameters exist, and SignalVsTimeMeasBase reads them only up to the
    /// trace count.
    /// </summary>
    public class SignalVsTimeResultCells : GPDemodResultCellsBase, ISignalVsTimeResults
    {
        #region Private members

        /// <summary>
        /// Not saved, and only written by UpdateSymbolOffset.
        /// </summary>
        protected ScalarResultCell m_symbolOffset;

        /// <summary>
        /// m_trace is created whenever children are built; m_trace2 to m_trace4 are created only
        /// when the trace parameter array is long enough.
        /// </summary>
        protected WaveformCell m_trace;
        protected WaveformCell m_trace2;
        protected WaveformCell m_trace3;
        protected WaveformCell m_trace4;

        /// <summary>
        /// These four fields are set in the constructor before Initialize, because CreateChildren
        /// reads them.
        /// </summary>
        protected ISignalVsTimeMeasurementInformation m_measInfo;
        protected GPDigitalDemodMeasurement m_measurement;
        protected SignalVsTimeParameterCells m_paramCells;
        protected ITraceParameters[] m_traceParameters;

        private ScalarResultCell m_pointsPerSymbol;
        private ScalarResultCell m_numberSymbols;
        private ScalarResultCell m_freqErr;
        /// <summary>
        /// Starts at Auto and is not saved, so it does not come back from a restored setup.
        /// </summary>
        private EnumCell<GPFrequencyErrorType> m_freqErrType;
        private ScalarResultCell m_triggerPos;
        #endregion

        #region Constructor
        /// <summary>
        /// paramCells must not be null and its GenericTraces must not be null, or the constructor
        /// throws when reading the trace parameters.
        /// </summary>
        internal SignalVsTimeResultCells(InstrumentStateDatabase db,
            String name,
            IAnalysis analysis,
            ISignalVsTimeMeasurementInformation measInfo,
            GPDigitalDemodMeasurement measurement,
            SignalVsTimeParameterCells paramCells)
            : base(db, name, analysis, measurement)
        {
            m_measInfo = measInfo;
            m_measurement = measurement;
            m_paramCells = paramCells;

            // These trace parameters must be in place before Initialize builds the children, since
            // the trace cells are created from them.
            m_traceParameters = paramCells.GenericTraces.Traces;
            Initialize();
        }
        #endregion

        #region ISignalVsTimeResults Members
        /// <summary>
        /// Public interface to trace result cell
        /// </summary>
        public IWaveformResult ResultTrace
        {
            // Null if Initialize skipped child creation because the measurement information was
            // null.
            get { return m_trace; }
        }

        public IScalarResult PointsPerSymbol
        {
            get { return m_pointsPerSymbol; }
        }

        public IScalarResult NumberSymbols
        {
            get { return m_numberSymbols; }
        }

        public IScalarResult FrequencyError
        {
            get { return m_freqErr; }
        }

        public IEnumParameter<GPFrequencyErrorType> FrequencyErrorType
        {
            get { return m_freqErrType; }
        }

        public IScalarResult TriggerPosition
        {
            get { return m_triggerPos; }
        }

        public IScalarResult SymbolOffset
        {
            get { return m_symbolOffset; }
        }

        /// <summary>
        /// Null unless at least two trace parameters were present when the children were built.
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

        protected override void Initialize()
        {
            // With no measurement info, base initialization and CreateChildren are skipped, and
            // every cell stays null.
            if (m_measInfo != null)
            {
                base.Initialize();
            }
        }

        public override void CreateChildren()
        {
            base.CreateChildren();

            // Not savable, since its value is recopied from the measurement whenever the symbol
            // position location changes.
            m_symbolOffset = new ScalarResultCell(ISDB, "symOffset");
            m_symbolOffset.UpdateFunction = UpdateSymbolOffset;
            m_symbolOffset.Savable = false;
            AddChild(m_symbolOffset);

            IFeatureSearch searchHelper = new BasicFeatureSearch(AnalysisParameters.Markers);

            // Both casts yield null when the measurement's parameters are not of these cell types,
            // and the adaptor is then built with a null source.
            EnumCell<AnalysisTimeUnits> timeUnits = Measurement.Parameters.TimeUnits as EnumCell<AnalysisTimeUnits>;
            NumericCell symbolRate = Measurement.Parameters.SymbolRate as NumericCell;
            
            // The adaptor ties the symbol offset to the chosen time units and symbol rate; the
            // traces and trigger position are added to it below.
            TimeDynamicUnitsCellAdaptor symOffsetTimeAdaptor = new TimeDynamicUnitsCellAdaptor(ISDB,
                timeUnits,
                symbolRate,
                m_symbolOffset,
                false); 

            AddChild(symOffsetTimeAdaptor);

            // This needs at least one trace parameter, or the index throws.
            m_trace = CreateTraceCell(true, "trace", m_traceParameters[0], m_measInfo.TraceInfo);
            AddChild(m_trace);

            if (m_traceParameters.Length >= 2)
            {
                // Each extra trace takes its limit information from the matching TraceNInfo of the
                // measurement information.
                m_trace2 = CreateTraceCell(true, "trace2", m_traceParameters[1], m_measInfo.Trace2Info);
                AddChild(m_trace2);
            }

            if (m_traceParameters.Length >= 3)
            {
                m_trace3 = CreateTraceCell(true, "trace3", m_traceParameters[2], m_measInfo.Trace3Info);
                AddChild(m_trace3);
            }

            if (m_traceParameters.Length >= 4)
            {
                m_trace4 = CreateTraceCell(true, "trace4", m_traceParameters[3], m_measInfo.Trace4Info);
                AddChild(m_trace4);
            }
            
            // Only lengths 1 to 4 attach traces to the time adaptor; other lengths leave every
            // trace unattached.
            switch (m_traceParameters.Length)
            {
                case 1:
                    symOffsetTimeAdaptor.Add(m_trace);
                    break;

                case 2:
                    symOffsetTimeAdaptor.Add(m_trace, m_trace2);
                    break;

                case 3:
                    symOffsetTimeAdaptor.Add(m_trace, m_trace2, m_trace3);
                    break;

                case 4:
                    symOffsetTimeAdaptor.Add(m_trace, m_trace2, m_trace3, m_trace4);
                    break;
            }

            m_pointsPerSymbol = new ScalarResultCell(ISDB, "ptsPerSym");
            // The cell is named for points per symbol but displayed as "Symbol Increment".
            m_pointsPerSymbol.SetDisplayAttributes("Symbol Increment");
            AddChild(m_pointsPerSymbol);

            m_numberSymbols = new ScalarResultCell(ISDB, "numSym");
            m_numberSymbols.SetDisplayAttributes("Number of Symbols");
            // Saved only as part of the Result subset, unlike the symbol offset and the frequency
            // error type, which are not saved at all.
            m_numberSymbols.SaveSubsetMembershipDontInherit = SaveSubset.Result;
            AddChild(m_numberSymbols);

            m_freqErr = new ScalarResultCell(ISDB, "freqErr");
            // Frequency error is shown in hertz with a giga prefix and four digits.
            m_freqErr.SetDisplayAttributes(new DisplayAttributes("Frequency Error", UnitsType.Hz, MetricPrefix.G, RoundMode.None, 4));
            m_freqErr.SaveSubsetMembershipDontInherit = SaveSubset.Result;
            AddChild(m_freqErr);

            m_freqErrType = new EnumCell<GPFrequencyErrorType>(ISDB, "freqErrType", GPFrequencyErrorType.Auto, GPFrequencyErrorType.Auto);
            m_freqErrType.Savable = false;
            AddChild(m_freqErrType);

            // The trigger position is held in samples.
            m_triggerPos = new ScalarResultCell(ISDB, "triggerPos", UnitsType.Samples);
            m_triggerPos.SaveSubsetMembershipDontInherit = SaveSubset.Result;
            // The trigger position follows the same time-unit adaptor as the traces.
            symOffsetTimeAdaptor.Add(m_triggerPos);
            AddChild(m_triggerPos);
        }

        public override void CreateDependencies()
        {
            base.CreateDependencies();
            
            // The symbol offset is recalculated when the symbol position location parameter
            // changes.
            m_symbolOffset.MakeDependentOn(this.Measurement.Parameters.SymbolPositionLocation);
        }

        void UpdateSymbolOffset(Cell _cell)
        {
            // The offset is copied only when the symbol position location parameter's value
            // actually changed; other updates keep the old offset.
            if (ISDB.ParameterChangeReasonIncludes(Measurement.Parameters.SymbolPositionLocation, ChangeReason.ValueChanged))
            {
                // The value and its time span are both copied, so this view's offset matches the
                // measurement's result offset at the moment of the change.
                this.m_symbolOffset.SetValue(this.Measurement.ResultCells.SymbolOffset.Value, this.Measurement.ResultCells.SymbolOffset.TimeSpan);
            }
        }

        /// <summary>
        /// Create waveform cell for this measurement view
        /// </summary>
        /// <param name="minMax">support min/max</param>
        /// <param name="name">name of the trace cell</param>
        /// <param name="trace">trace parameters</param>
        /// <param name="info">trace result information</param>
        /// <returns>waveform cell</returns>
        protected virtual WaveformCell CreateTraceCell(bool minMax,
            string name,
            ITraceParameters trace,
            ResultLimitInformation info)
        {
            // Starts as an empty implicit-X waveform; with minMax set it also holds min and max.
            ImplicitXWaveform waveform = new ImplicitXWaveform(0, minMax);
            // The Y units come from the result information; with PhaseErrorInformation's trace
            // info the base units are degrees, so the waveform is in degrees.
            waveform.YUnitsInternal = info.ResultAttributes.BaseUnits;

            // Markers on this cell use time as their X axis, and the trace parameters and limit
            // information travel with the cell.
            WaveformCell resultCell = new WaveformCell(ISDB,
                name,
                waveform,
                MarkerX.Time,
                trace,
                info);

            // The X axis is displayed in samples with an empty label and three digits.
            resultCell.SetXDisplayAttributes(new DisplayAttributes(String.Empty,
                UnitsType.Samples,
                MetricPrefix.G,
                RoundMode.BaseUnits,
                3));

            // Each trace cell gets its own search helper over the analysis markers, which serves
            // the marker searches listed in SignalVsTimeMeasBase.
            resultCell.SearchHelper = new BasicFeatureSearch(AnalysisParameters.Markers);
            
            return resultCell;
        }

        /// <summary>
        /// Create a scalar result cell
        /// </summary>
        /// <param name="name">name given to the cell</param>
        /// <param name="info">cell result information</param>
        /// <returns>new scalar result cell</returns>
        protected virtual ScalarResultCell CreateScalarResultCell(string name,
            ResultLimitInformation info)
        {
            // Builds a scalar result whose name and limits come from the given result information;
            // derived classes can override it.
            ScalarResultCell resultCell = new ScalarResultCell(ISDB,
                name,
                info);

            return resultCell;
        }
    }
}
