using System;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using Zalrotor.RF.RSA.Server;
using Zalrotor.RF.RSA.Shared;
using Zalrotor.RF.Lancer;
using Zalrotor.RF.Lancer.PluginsShared;

namespace Zalrotor.RF.Lancer.GPDigitalDemodAnalysis
{
    /// <summary>
    /// All the results cells
    /// </summary>
    public class ConstellationResultCells : GPDemodResultCellsBase, IConstellationResults, ISymbolResult
    {
        // Waveform cells
        private WaveformCell m_trace;
        private WaveformCell m_decodedSymbols;
        private WaveformCell m_unwrappedTrace;
        private WaveformCell m_unwrappedTraceRemovedQOffset;
        private WaveformCell m_unwrappedRefTrace;
      
        // Temp new waveforms to use with SetValue
        private ImplicitXWaveform m_waveform;
        private ImplicitXWaveform m_copyWaveform;

        // Other results
        private ScalarResultCell m_pointsPerSymbol;
        private ScalarResultCell m_numberSymbols;
        private ScalarResultCell m_peak;
        private ScalarResultCell m_peakLocation;
        private ScalarResultCell m_rms;
        private ScalarResultCell m_freqErr;
        private EnumCell<GPFrequencyErrorType> m_freqErrType;
        private ScalarResultCell m_symbolOffset;
        private ScalarResultCell m_symbolOffsetPrimary; // This when the "Primary" range is chosen in Symbol Position setting. This is for trace display
        private ScalarResultCell m_fskunitdeviation;
        private FSKSymbolDeviationsCell m_fsksymboldeviations;
        private BooleanCell m_fskFrequencyDeviationAuto;
        private BooleanCell m_isRemovedQOffset;
        private ScalarResultCell m_pointsPerSymbolMark;
        private ScalarResultCell m_numberSymbolMarks;
        private EnumCell<GPModulationType> m_modType;

        // Reference to scratch measurement
        private GPDigitalDemodMeasurement m_measurement;

        // Reference to parameter cells
        private ConstellationParameterCells m_paramCells;

        // Cache symbol readout state
        private IEnumParameter<GPSymbolReadout> m_readout;

        #region Constructor
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="db">The database.</param>
        /// <param name="name">The cell name.</param>
        /// <param name="analysis">The analysis interface.</param>
        internal ConstellationResultCells(InstrumentStateDatabase db, string name, IAnalysis analysis, GPDigitalDemodMeasurement measurement, ConstellationParameterCells paramCells)
            : base(db, name, analysis, measurement)
        {
            // Scratch waveform used only to build the p4QPSK phase-scaled trace.
            m_waveform = new ImplicitXWaveform(0, true);
            m_measurement = measurement;
            m_paramCells = paramCells;
            Initialize();
        }
        #endregion

        /// <summary>
        /// Returns the symbol number for the specified constellation trace index.
        /// </summary>
        /// <param name="constellationTraceIndex">Constellation trace index</param>
        /// <param name="symbolNumber">The symbol number</param>
        /// <returns>Whether the symbol number was found or not.</returns>
        public bool GetSymbolNumber(int constellationTraceIndex, out int symbolNumber)
        {
            // -1 with a false return is the "no symbol" answer for every failure path.
            symbolNumber = -1;

            bool acquired = false;

            int decodedSymbolCount = this.DecodedSymbols.Count;

            if (0 < decodedSymbolCount)
            {
                // Read only after the count check, so an empty decoded-symbol result returns false
                // without touching the trace scaling.
                double symOffset = this.SymbolOffset.Value;

                // Symbol trace is time domain with a symbol offset for the output.
                if (m_trace.XUnits == UnitsType.Sym)
                {
                    // When the x axis is already in symbols, the offset is treated as zero before
                    // it is converted to an index.
                    symOffset = 0.0;
                }

                int traceCount = m_trace.Count;
                double xStart, xEnd;
                m_trace.GetXRange(out xStart, out xEnd);
                // Converts the symbol offset from x units into a trace index. For example, with
                // xStart = -2, xEnd = 8 and 101 points, the step is 0.1 per point, so an offset of
                // 0 lands on index (0 - -2) / 0.1 = 20.
                int symbolOffset = RSAMath.RoundInt((symOffset - xStart) / ((xEnd - xStart) / (traceCount - 1)));

                // Index distance from the offset point divided by points per symbol gives a
                // fractional symbol position. With offset index 20 and 4 points per symbol, index
                // 28 gives 2.0 and index 30 gives 2.5.
                double symbol = (constellationTraceIndex - symbolOffset) / m_pointsPerSymbol.Value;

                int calcedSymbol = RSAMath.RoundInt(symbol);

                // Check the symbol is valid.
                if (Math.Abs(symbol - calcedSymbol) <= double.Epsilon &&
                    0 <= calcedSymbol && calcedSymbol <= this.DecodedSymbols.Count - 1)
                {
                    symbolNumber = calcedSymbol;
                    acquired = true;
                }
            }

            return acquired;
        }

        /// <summary>
        /// Gets the symbol number of the specified symbol.
        /// </summary>
        /// <param name="symbolNumber">The symbol number</param>
        /// <param name="symbol">Returns the symbol</param>
        /// <returns>A bool indicating whether the symbol is valid or not.</returns>
        public bool GetSymbol(int symbolNumber, out short symbol)
        {
            bool acquired = false;
            symbol = 0;
            // An empty result makes the upper bound -1, so no index passes.
            if (0 <= symbolNumber && symbolNumber <= this.DecodedSymbols.Count - 1)
            {
                try
                {
                    // Each decoded symbol value is held in the point's yMaximum and truncated to
                    // short. Any exception from the indexer leaves symbol at 0 and returns false.
                    symbol = (short)this.DecodedSymbols[symbolNumber].yMaximum;
                    acquired = true;
                }
                catch { }
            }

            return acquired;
        }

        /// <summary>
        /// Gets the decoded symbols result
        /// </summary>
        public IWaveformResult DecodedSymbols { get { return m_decodedSymbols; } }

        /// <summary>
        /// Gets the unwrapped trace
        /// </summary>
        public IWaveformResult UnwrappedTrace { get { return m_unwrappedTrace; } }

        /// <summary>
        /// Gets the unwrapped trace with removing q offset, when RemoveQOffset is enabled.
        /// </summary>
        public IWaveformResult UnwrappedTraceRemovedQOffset { get { return m_unwrappedTraceRemovedQOffset; } }

        /// <summary>
        /// Gets the unwrapped reference trace, when CompensateInputPLLReference is enabled.
        /// </summary>
        public IWaveformResult UnwrappedRefTrace { get { return m_unwrappedRefTrace; } }

        /// <summary>
        /// Gets the constellation trace result.
        /// </summary>
        public IWaveformResult Constellation { get { return m_trace; } }

        /// <summary>
        /// Gets the points per symbol result.
        /// </summary>
        public IScalarResult PointsPerSymbol { get { return m_pointsPerSymbol; } }

        /// <summary>
        /// Gets the number of symbols result.
        /// </summary>
        public IScalarResult NumberSymbols { get { return m_numberSymbols; } }

        /// <summary>
        /// Gets the peak EVM
        /// </summary>
        public IScalarResult Peak { get { return m_peak; } }

        /// <summary>
        /// Gets the location of the peak EVM
        /// </summary>
        public IScalarResult PeakLocation { get { return m_peakLocation; } }

        /// <summary>
        /// Gets the RMS EVM
        /// </summary>
        public IScalarResult RMS { get { return m_rms; } }

        /// <summary>
        /// Gets the frequency error result
        /// </summary>
        public IScalarResult FrequencyError { get { return m_freqErr; } }

        /// <summary>
        /// Gets the frequency error result's type ( Receiver or Transmitter )
        /// </summary>
        public IEnumParameter<GPFrequencyErrorType> FrequencyErrorType { get { return m_freqErrType; } }

        /// <summary>
        /// Gets the symbol offset result
        /// </summary>
        public IScalarResult SymbolOffset { get { return m_symbolOffset; } }

        /// <summary>
        /// Gets the FSK Frequency Error result
        /// </summary>
        public IScalarResult FSKUnitDeviation { get { return m_fskunitdeviation; } }

        /// <summary>
        /// Gets FSK Symbol Frequency Errors result
        /// </summary>
        public IFSKSymbolDeviations FSKSymbolDeviationCollection { get { return m_fsksymboldeviations; } }


        public IBooleanParameter FSKFrequencyDeviationAuto { get { return this.m_fskFrequencyDeviationAuto; } }

        /// <summary>
        /// Returns whether modulation type is FSK or not
        /// </summary>
        public bool IsFSK(GPModulationType modType)
        {
            return m_measurement.Parameters.IsFSK(modType);
        }

        /// <summary>
        /// Returns the FSK number of the modulation type.
        /// If modulation type is not FSK, returns -1.
        /// </summary>
        public int GetFSKNumber(GPModulationType modType)
        {
            return m_measurement.Parameters.GetFSKNumber(modType);
        }

        /// <summary>
        /// Gets whether Removed Q Offset was performed or not.
        /// </summary>
        public IBooleanParameter IsRemovedQOffset { get { return m_isRemovedQOffset; } }

        /// <summary>
        /// Gets Points/Symbol Mark
        /// </summary>
        public IScalarResult PointsPerSymbolMark { get { return m_pointsPerSymbolMark; } }

        /// <summary>
        /// Gets Number of Symbol Marks
        /// </summary>
        public IScalarResult NumberSymbolMarks { get { return m_numberSymbolMarks; } }


        /// <summary>
        /// Gets the modulation type
        /// </summary>
        public IEnumParameter<GPModulationType> ModulationType { get { return m_modType; } }

        #region Cell Methods

        public override void CreateChildren()
        {
            base.CreateChildren();

            this.m_fskunitdeviation = new ScalarResultCell(ISDB, "fskunitdeviation");
            this.m_fskunitdeviation.SetDisplayAttributes(new DisplayAttributes("FSK Unit Deviation", UnitsType.None, MetricPrefix.u, RoundMode.None, 4));
            this.m_fskunitdeviation.Savable = false;

            this.AddChild(this.m_fskunitdeviation);

            ImplicitXWaveform waveform = new ImplicitXWaveform(0, true);
            m_trace = new WaveformCell(ISDB, "trace", waveform, MarkerX.Time, m_paramCells.TraceSettings.ConstellationTrace);
            // Initialize the trace's y units to FSKUnitDeviation
            this.m_trace.InitializeDynamicYUnits(new FSKResultConverter(m_fskunitdeviation), UnitsType.None);
            m_trace.SetYDisplayAttributes(new DisplayAttributes(string.Empty, UnitsType.None, MetricPrefix.u, RoundMode.None, 3));
            m_trace.SetXDisplayAttributes(new DisplayAttributes(string.Empty, UnitsType.s, MetricPrefix.u, RoundMode.Decimal, 2));
            m_trace.SearchHelper = new MarkerFeatureSearch(this);
            m_trace.SetYUnits(UnitsType.None);
            m_trace.UpdateFunction = UpdateTrace;
            
            AddChild(m_trace);

            m_pointsPerSymbol = new ScalarResultCell(ISDB, "ptsPerSym");
            m_pointsPerSymbol.SetDisplayAttributes("Symbol Increment");
            AddChild(m_pointsPerSymbol);

            m_numberSymbols = new ScalarResultCell(ISDB, "numSym");
            m_numberSymbols.SetDisplayAttributes("Number of Symbols");
            // The symbol count is kept only in the Python save subset, regardless of the parent's
            // subset.
            m_numberSymbols.SaveSubsetMembershipDontInherit = SaveSubset.Result;
            AddChild(m_numberSymbols);

            m_peak = new ScalarResultCell(ISDB, "peak");
            m_peak.SetDisplayAttributes(new DisplayAttributes("Peak EVM", UnitsType.Percent, MetricPrefix.None, RoundMode.Decimal, 3));
            AddChild(m_peak);

            // This is a temporary unit (SymbolTime) is chosen.
            // Once the cell is created, this cell is then added as a child to TimeDynamicUnitsCellAdaptor cell,
            // so the unit is changed to auto selected ( i.e. RBW or User-specified Unit for Time Domain traces ).
            m_peakLocation = new ScalarResultCell(ISDB, "peakLoc", UnitsType.s);
            m_peakLocation.SetDisplayAttributes(new DisplayAttributes("Peak Location"));
            AddChild(m_peakLocation);

            m_rms = new ScalarResultCell(ISDB, "rms");
            m_rms.SetDisplayAttributes(new DisplayAttributes("RMS EVM", UnitsType.Percent, MetricPrefix.None, RoundMode.Decimal, 3));
            AddChild(m_rms);

            m_freqErr = new ScalarResultCell(ISDB, "freqErr");
            m_freqErr.SetDisplayAttributes(new DisplayAttributes("Frequency Error", UnitsType.None, MetricPrefix.u, RoundMode.None, 4));
            m_freqErr.Savable = false;
            AddChild(m_freqErr);

            // Default is used for both value arguments. The real type is set elsewhere from
            // measurement results.
            m_freqErrType = new EnumCell<GPFrequencyErrorType>(ISDB, "freqErrType", default(GPFrequencyErrorType), default(GPFrequencyErrorType));
            m_freqErrType.Savable = false;
            AddChild(m_freqErrType);

            m_symbolOffset = new ScalarResultCell(ISDB, "symOffset");
            m_symbolOffset.UpdateFunction = UpdateSymbolOffset;
            m_symbolOffset.Savable = false;
            AddChild(m_symbolOffset);

            m_symbolOffsetPrimary = new ScalarResultCell(ISDB, "symOffsetPrimary");
            m_symbolOffsetPrimary.Savable = false;
            AddChild(m_symbolOffsetPrimary);

            m_pointsPerSymbolMark = new ScalarResultCell(ISDB, "ptsPerSymMark");
            m_pointsPerSymbolMark.SetDisplayAttributes("Symbol Mark Increment");
            m_pointsPerSymbolMark.Savable = false;
            AddChild(m_pointsPerSymbolMark);

            m_numberSymbolMarks = new ScalarResultCell(ISDB, "numSymMark");
            m_numberSymbolMarks.SetDisplayAttributes("Number of Symbol Marks");
            AddChild(m_numberSymbolMarks);

            waveform = new ImplicitXWaveform(0, false);
            m_decodedSymbols = new WaveformCell(ISDB, "decodedSyms", waveform, MarkerX.Time, new TraceCells(ISDB, "decodedSymbolsTrace", "Decoded Symbols Trace", TraceSelection.Trace4, false, true));
            AddChild(m_decodedSymbols);

            waveform = new ImplicitXWaveform(0, true);
            m_unwrappedTrace = new WaveformCell(ISDB, "unwrappedTrace", waveform, MarkerX.Time, new TraceCells(ISDB, "unwrappedTrace", "Unwrapped Trace", TraceSelection.Trace4, false, true));
            m_unwrappedTrace.SaveSubsetMembershipDontInherit = SaveSubset.Result;
            AddChild(m_unwrappedTrace);

            waveform = new ImplicitXWaveform(0, true);
            m_unwrappedTraceRemovedQOffset = new WaveformCell(ISDB, "unwrappedTraceRemovedQOffset", waveform, MarkerX.Time, new TraceCells(ISDB, "unwrappedTraceRemovedQOffset", "Unwrapped Trace Removed Q Offset", TraceSelection.Trace4, false, true));
            m_unwrappedTraceRemovedQOffset.SaveSubsetMembershipDontInherit = SaveSubset.Result;
            AddChild(m_unwrappedTraceRemovedQOffset);

            waveform = new ImplicitXWaveform(0, true);
            m_unwrappedRefTrace = new WaveformCell(ISDB, "unwrappedRefTrace", waveform, MarkerX.Time, new TraceCells(ISDB, "unwrappedRefTrace", "Unwrapped Reference Trace", TraceSelection.Trace4, false, true));
            m_unwrappedRefTrace.SaveSubsetMembershipDontInherit = SaveSubset.Result;
            AddChild(m_unwrappedRefTrace);
            
            m_fsksymboldeviations = new FSKSymbolDeviationsCell(ISDB, "fsksymboldeviations");
            AddChild(m_fsksymboldeviations);

            // Starts false and is not saved. It reflects a result state rather than a user
            // setting.
            m_fskFrequencyDeviationAuto = new BooleanCell(ISDB, "fskFrequencyDeviationAuto", false, false);
            m_fskFrequencyDeviationAuto.Savable = false;
            this.AddChild(m_fskFrequencyDeviationAuto);

            m_isRemovedQOffset = new BooleanCell(ISDB, "isRemovedQOffset", false, false);
            m_isRemovedQOffset.Savable = false;
            AddChild(m_isRemovedQOffset);

            m_modType = new EnumCell<GPModulationType>(ISDB, "modType", default(GPModulationType), default(GPModulationType));
            m_modType.Savable = false;
            AddChild(m_modType);

            // Get the x units and symbol rate cells from the measurement parameters
            EnumCell<AnalysisTimeUnits> timeUnits = this.Measurement.Parameters.TimeUnits as EnumCell<AnalysisTimeUnits>;
            NumericCell symbolRate = this.Measurement.Parameters.SymbolRate as NumericCell;
            
            // Add time units adaptor cell
            TimeDynamicUnitsCellAdaptor timeUnitsAdaptor;

            // The trace's time units use the symbol offset that follows the Symbol Position
            // setting.
            timeUnitsAdaptor = new TimeDynamicUnitsCellAdaptor(ISDB, timeUnits, symbolRate, this.m_symbolOffset, false);
            timeUnitsAdaptor.Add(m_trace);
            AddChild(timeUnitsAdaptor);

            // The peak location uses the primary-range offset instead, so its time readout is
            // referenced to the primary position.
            timeUnitsAdaptor = new TimeDynamicUnitsCellAdaptor(ISDB, timeUnits, symbolRate, this.m_symbolOffsetPrimary, false);
            timeUnitsAdaptor.Add(this.m_peakLocation);
            AddChild(timeUnitsAdaptor);

            // m_copyWaveform is the trace's own waveform object. This line must stay after m_trace
            // is created, and it is reused as the copy buffer in Update.
            m_copyWaveform = this.Constellation.GetValue() as ImplicitXWaveform;
        }

        public override void CreateDependencies()
        {
            base.CreateDependencies();

            m_readout = MeasurementsFactory.GetGPDigitalDemodParameters(this.Analysis).SymbolReadout;
            MakeDependentOn(m_readout);
            MakeDependentOn(m_modType);
            MakeDependentOn(m_paramCells.ConstellationPhaseMultiplier);
            MakeDependentOn(Measurement.Parameters.RemoveQOffset);
            MakeDependentOn(m_unwrappedTrace);
            // The trace is made dependent on itself so that its own measurement changes run
            // UpdateTrace and refresh the y display units.
            m_trace.MakeDependentOn(m_trace);
            m_trace.MakeDependentOn(m_modType);
            m_trace.MakeDependentOn(m_fskunitdeviation);
            // The symbol offset cell is updated by UpdateSymbolOffset when the symbol position
            // location changes.
            m_symbolOffset.MakeDependentOn(this.Measurement.Parameters.SymbolPositionLocation);
        }

        /// <summary>
        /// Called to update the cell state.
        /// </summary>
        public override void Update()
        {
            base.Update();

            // A new symbol readout setting forces the trace to report a changed waveform, so
            // dependents re-read it.
            if (this.ISDB.ParameterChangeReasonIncludes(m_readout, ChangeReason.ValueChanged))
            {
                m_trace.WaveformChanged(ChangeReason.ValueChanged);
            }

            if (this.ISDB.CellChangeReasonIncludes(m_modType, ChangeReason.ValueChanged))
            {
                // Only the results that apply to the current modulation family are saved. EVM
                // results are saved for non-FSK, and symbol deviations for FSK.
                bool isFSK = this.IsFSK(m_modType.Value);
                m_peak.Savable = !isFSK;
                m_peakLocation.Savable = !isFSK;
                m_rms.Savable = !isFSK;
                m_fsksymboldeviations.Savable = isFSK;
            }

            // The symbol offsets are copied from the measurement's results whenever a new
            // unwrapped trace arrives, together with its time span.
            if (this.ISDB.ParameterChangeReasonIncludes(m_unwrappedTrace, ChangeReason.ValueChanged))
            {
                // Set the symbol offset and locations
                m_symbolOffset.SetValue(this.Measurement.ResultCells.SymbolOffset.Value, ((ResultCellBase)this.Measurement.ResultCells.SymbolOffset).TimeSpan);
                m_symbolOffsetPrimary.SetValue(this.Measurement.ResultCells.SymbolOffsetPrimary.Value, ((ResultCellBase)this.Measurement.ResultCells.SymbolOffsetPrimary).TimeSpan);
            }
            
            // The trace is rebuilt when the phase multiplier, the Q-offset setting or the
            // unwrapped trace changes for a measurement.
            if (this.ISDB.ParameterChangeReasonIncludes(m_paramCells.ConstellationPhaseMultiplier, ChangeReason.ValueChanged) ||
                this.ISDB.ParameterChangeReasonIncludes(Measurement.Parameters.RemoveQOffset, ChangeReason.ValueChanged) ||
                this.ISDB.ParameterChangeReasonIncludes(m_unwrappedTrace, ChangeReason.ValueChanged))
            {
                //only update if already valid
                if (this.m_unwrappedTrace.Status == ResultStatus.Invalid)
                {
                    // Nothing is rebuilt from an invalid unwrapped trace. The trace and mark
                    // results keep their previous values.
                    return;
                }

                
                // We could have used DComm externals to get the measurement results but instead created duplicate
                // result cells. To avoid having DComm in our demod was a simpler solution.
                double pointsPerSymbol = m_pointsPerSymbol.Value;
                double numberSymbols = m_numberSymbols.Value;

                // QPSK is a special case for now, we generate our own unwrapped trace.
                if (m_modType.Value == GPModulationType.PIOverFourDQPSK)
                {
                	AcquisitionTimeSpan timeSpan = m_unwrappedTrace.TimeSpan;

                    // Q-offset removal is always reported off for this modulation, and the symbol
                    // marks use the unscaled points per symbol.
                    this.m_isRemovedQOffset.SetValue(false);
                    this.m_pointsPerSymbolMark.SetValue(pointsPerSymbol, timeSpan);
                    this.m_numberSymbolMarks.SetValue(numberSymbols, timeSpan);

                    int count = this.m_unwrappedTrace.Count;
                    double xStart, xEnd;
                    m_unwrappedTrace.GetXRange(out xStart, out xEnd);
                    // m_waveform is a scratch buffer reused on every update. Resizing and
                    // rescaling it here keeps it matching the current unwrapped trace.
                    this.m_waveform.SetCount(count);
                    this.m_waveform.SetXScaling(xStart, xEnd, UnitsType.s);
                    // The multiplier is truncated to an integer before the phase is scaled.
                    int constellationMultiplier = (int)this.m_paramCells.ConstellationPhaseMultiplier.Value;

                    WaveformPoint point = new WaveformPoint();
                    for (int i = 0; i < count; i++)
                    {
                        double i1 = m_unwrappedTrace[i].yMaximum;
                        double q1 = m_unwrappedTrace[i].yMinimum;

                        // The reference trace is indexed with the measured trace's count, so both
                        // traces are expected to have the same number of points.
                        double i2 = m_unwrappedRefTrace[i].yMaximum;
                        double q2 = m_unwrappedRefTrace[i].yMinimum;

                        // Transfer to polar data.
                        double r = Math.Sqrt(i1 * i1 + q1 * q1);
                        double theta1 = Math.Atan2(q1, i1);
                        double theta2 = Math.Atan2(q2, i2);

                        // Scale it by the Constellation Phase.
                        double theta = theta1 - theta2;
                        // Algebraically this is theta1 + (multiplier - 1) * theta2. The reference
                        // phase is scaled by the multiplier while the measured deviation from it
                        // is kept. For example, with multiplier 4, theta1 = 0.5 and theta2 = 0.4,
                        // the result is 0.5 + 3 * 0.4 = 1.7 rad. With multiplier 1 the original
                        // phase theta1 is returned unchanged.
                        double scaledTheta = constellationMultiplier * theta2 + theta;

                        double scaledI = r * Math.Cos(scaledTheta);
                        double scaledQ = r * Math.Sin(scaledTheta);

                        point.yMaximum = (float)scaledI;
                        point.yMinimum = (float)scaledQ;

                        this.m_waveform.SetPoint(i, point);
                    }

					// The return skips the Q-offset branches, which would otherwise overwrite the
					// trace with a plain copy.
					this.m_trace.SetValue(m_waveform, timeSpan);
                    return;
                }

                // The Q-offset-removed trace is used only when the setting is on and that trace
                // actually holds points. Otherwise the code falls back to the plain unwrapped
                // trace.
                if (this.Measurement.Parameters.RemoveQOffset.Value && 0 < this.m_unwrappedTraceRemovedQOffset.Count)
                {
                    AcquisitionTimeSpan timeSpan = m_unwrappedTraceRemovedQOffset.TimeSpan;

                    this.m_isRemovedQOffset.SetValue(true);
                    this.m_pointsPerSymbolMark.SetValue(pointsPerSymbol, timeSpan);
                    this.m_numberSymbolMarks.SetValue(numberSymbols, timeSpan);

                    // Copies into the shared m_copyWaveform instance instead of allocating a new
                    // waveform on every update.
                    this.m_unwrappedTraceRemovedQOffset.GetValue(this.m_copyWaveform);
                    this.m_trace.SetValue(this.m_copyWaveform, timeSpan);
                }
                else
                {
                    AcquisitionTimeSpan timeSpan = m_unwrappedTrace.TimeSpan;

                    this.m_isRemovedQOffset.SetValue(false);

                    // The Q-offset-removed data is present but not used here. Marks are then
                    // doubled in number at half the spacing. For example, 8 points per symbol over
                    // 100 symbols becomes marks every 4 points over 200 marks.
                    if (0 < m_unwrappedTraceRemovedQOffset.Count)
                    {
                        // When Removed Q Offset is ON, points per symbol mark must be #points/symbol
                        this.m_pointsPerSymbolMark.SetValue(pointsPerSymbol / 2.0, timeSpan);
                        this.m_numberSymbolMarks.SetValue(numberSymbols * 2.0, timeSpan);
                    }
                    else
                    {
                        this.m_pointsPerSymbolMark.SetValue(pointsPerSymbol, timeSpan);
                        this.m_numberSymbolMarks.SetValue(numberSymbols, timeSpan);
                    }

                    this.m_unwrappedTrace.GetValue(this.m_copyWaveform);
                    this.m_trace.SetValue(this.m_copyWaveform, timeSpan);
                }
            }       
        }
        
        /// <summary>
        /// Update the trace waveform
        /// </summary>
        /// <param name="_cell">cell that needs update</param>
        private void UpdateTrace(Cell _cell)
        {
            if (this.ISDB.ParameterChangeReasonIncludes(this.m_trace, ChangeReason.ValueChanged) ||
                this.ISDB.ParameterChangeReasonIncludes(this.m_modType, ChangeReason.ValueChanged) ||
                this.ISDB.ParameterChangeReasonIncludes(this.m_fskunitdeviation, ChangeReason.ValueChanged))
            {
                // The FSK unit deviation scale is shown only when the modulation is FSK and a
                // valid unit deviation exists. Otherwise EVM per symbol units are kept.
                if (this.IsFSK(this.m_modType.Value) && this.m_fskunitdeviation.Value != ScalarResult.InvalidValue)
                {
                    this.m_trace.SetYDisplayAttributes(new DisplayAttributes(string.Empty, UnitsType.None,
                        MetricPrefix.u, RoundMode.Decimal, 3));
                }
                else
                {
                    this.m_trace.SetYDisplayAttributes(new DisplayAttributes(string.Empty, UnitsType.None,
                        MetricPrefix.u, RoundMode.None, 3));
                }
            }
        }

        /// <summary>
        /// Update symbol offset
        /// </summary>
        /// <param name="_cell">cell that needs update</param>
        private void UpdateSymbolOffset(Cell _cell)
        {
            // The offset is refreshed only when the symbol position setting changes for a
            // measurement. New unwrapped traces are handled in Update.
            if (this.ISDB.ParameterChangeReasonIncludes(Measurement.Parameters.SymbolPositionLocation, ChangeReason.ValueChanged))
            {
                this.m_symbolOffset.SetValue(this.Measurement.ResultCells.SymbolOffset.Value, ((ResultCellBase)this.Measurement.ResultCells.SymbolOffset).TimeSpan);
            }
        }

        #endregion // Cell Methods
    }
}
