/*
 * Holds the symbol-table results for a GP digital demod measurement: a waveform of decoded
 * symbols, the sync word's position and length, and a symbol offset copied from the measurement's
 * own result cells. SetResultPointInfo supplies the time per result point, an offset, and the
 * number of points per symbol. When the symbol offset changes, Update rescales the decoded
 * waveform's time axis to one symbol per point. The same values drive marker snapping to result
 * points. CreateChildren builds the cells. CreateDependencies must follow it, because it wires
 * those cells to the readout, modulation type and symbol position parameters.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using Zalrotor.RF.Lancer.PluginsShared;
using Zalrotor.RF.RSA.Server;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.GPDigitalDemodAnalysis
{
    public class SymbolTableResultCells : GPDemodResultCellsBase, 
                                               ISymbolTableResults, ISymbolResult
    {
        #region Member Variables

        private WaveformCell m_decodedSymbols;
        private ScalarResultCell m_syncWordPosition;
        private ScalarResultCell m_syncWordLength;
        private ScalarResultCell m_symbolOffset;
        /// <summary>
        /// Seconds between result points, as given to SetResultPointInfo. A value of 0 or less
        /// turns off marker quantization.
        /// </summary>
        private double m_secPerResultPoint;
        /// <summary>
        /// Set by SetResultPointInfo, and overwritten by the symbol offset value in Update.
        /// </summary>
        private double m_resultPointOffset;
        /// <summary>
        /// Points per symbol. When the scale is positive, this must be nonzero, because the marker
        /// quantization takes a modulo by it.
        /// </summary>
        private int m_numResultPoints;

        private IEnumParameter<GPSymbolReadout> m_readout;
        private GPDigitalDemodMeasurement m_measurement;

        /// <summary>
        /// Buffer reused by Update to copy, rescale and write back the decoded symbol waveform.
        /// </summary>
        private ImplicitXWaveform m_copyWaveform;

        #endregion

        #region Construction

        [SuppressMessage ("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "2")]
        internal SymbolTableResultCells(InstrumentStateDatabase db, 
            string name, IAnalysis analysis, 
            GPDigitalDemodMeasurement measurement)
            : base(db, name, analysis, measurement)
        {
            m_measurement = measurement;
            Initialize();
        }

        #endregion

        #region ISymbolTableResult Members

        public void SetResultPointInfo(double scale, double offset, int pointsPerSymbol)
        {
            using (ISDB.BeginImplicitTransaction())
            {
                m_secPerResultPoint = scale;
                m_resultPointOffset = offset;
                m_numResultPoints = pointsPerSymbol;
            }
        }

        /// <summary>
        /// Gets the symbol value at the argument symbol number.
        /// </summary>
        /// <param name="symbolNumber">The argument symbol number.</param>
        /// <param name="symbol">The symbol value as an override value.</param>
        /// <returns>false if we cannot get a symbol at the argument index.</returns>
        internal bool GetSymbol(int symbolNumber, out Int16 symbol)
        {
            bool result = false;
            symbol = 0;
            // Only indices from 0 to Count - 1 are read. Outside that range, symbol stays 0 and
            // the result is false.
            if ((0 <= symbolNumber) && (symbolNumber <= m_decodedSymbols.Count - 1))
            {
                try
                {
                    // The symbol value is stored in the point's yMaximum. Any exception while
                    // reading it leaves symbol at 0 and returns false.
                    symbol = (Int16)m_decodedSymbols[symbolNumber].yMaximum; 
                    result = true;
                }
                catch
                {
                }
            }
            return result;
        }

        /// <summary>
        /// Gets the symbol for the argument trace index.
        /// </summary>
        /// <param name="traceIndex">The index into the trace for the requested symbol.</param>
        /// <param name="symbolNumber">The number of the argument trace index.</param>
        /// <returns>true if we found a solution.</returns>
        /// <remarks>
        /// This notion requires clarification. Currently it is in terms of index into the 
        /// internal data waveform.
        /// </remarks>
        [SuppressMessage ("Microsoft.Usage", "CA1801:ReviewUnusedParameters", MessageId = "1#")]  
        public bool GetSymbolNumber(int traceIndex, out int symbolNumber)
        {
            bool result = false;
            symbolNumber = -1;
            // A trace index maps to the same symbol number when it lies within the decoded
            // symbols. Otherwise the result is -1 and false.
            if ((0 <= traceIndex) && (traceIndex <= m_decodedSymbols.Count - 1))
            {
                result = true;
                symbolNumber = traceIndex;
            }
            return result;
        }

        /// <summary>
        /// Gets the decoded symbol array.
        /// </summary>
        public IWaveformResult Symbols
        {
            get
            {
                return m_decodedSymbols;
            }
        }

        [SuppressMessage("Microsoft.Usage", "CA2202:Do not dispose objects multiple times", MessageId = "baseTransaction")]  
        public bool GetMarkerLocationQuantizedToResultPoints(IMeasurementMarkerParameter measMarker, out double xValue, out bool onSym)
        {
            bool result = false;
            onSym = false;
            xValue = 0.0;
            using (ISDB.BeginImplicitTransaction())  
            {
                // Without a positive scale from SetResultPointInfo, the result is false and both
                // outputs stay at 0.
                if (m_secPerResultPoint > 0.0)
                {
                    double currentTimeRelative = measMarker.MarkerParent.Xs[MarkerX.Time].XValue;
                    // Example: scale 1e-6 s, offset 0, 4 points per symbol. A marker at 10e-6 s
                    // gives point 10; 10 % 4 is 2, so onSym is false, and xValue is 10e-6. A
                    // marker at 12e-6 s gives point 12, which lies on a symbol.
                    int resultPointNumber = RSAMath.RoundInt((currentTimeRelative - m_resultPointOffset) / m_secPerResultPoint);
                    onSym = ((resultPointNumber % m_numResultPoints) == 0);
                    xValue = resultPointNumber * m_secPerResultPoint + m_resultPointOffset;
                    result = true;
                }
            }
            return result;
        }

        public IScalarResult SyncWordPosition
        {
            get { return m_syncWordPosition; }
        }
        
        public IScalarResult SyncWordLength
        {
            get { return m_syncWordLength; }
        }

        public IScalarResult SymbolOffset { get { return m_symbolOffset; } }

        #endregion

        #region GPDemodResultCellsBase Members

        public override void CreateChildren()
        {
            base.CreateChildren();

            // Transient save subset mask.
            ChildrenInheritSaveSubsetMembership = true;
            // Children inherit screen-subset save membership. The sync word cells set it
            // themselves through SaveSubsetMembershipDontInherit.
            SaveSubsetMembership = SaveSubset.Screen;

            DecodedSymbolWaveform waveform = new DecodedSymbolWaveform(0);
            waveform.YUnitsInternal = UnitsType.None;
            waveform.SetYUnits(UnitsType.None);

            TraceCells traceParams = new TraceCells(ISDB, "symbolTableTrace", "Symbol Table Trace", TraceSelection.Default, true, true);
            m_decodedSymbols = new WaveformCell(ISDB, "decodedSyms", waveform, MarkerX.Time, traceParams);
            m_decodedSymbols.SetDisplayAttributes("Decoded Symbols");
            m_decodedSymbols.SearchHelper = new MarkerFeatureSearch(this);
            // When the readout or modulation type changes, this update function refreshes the
            // waveform's formatting settings.
            m_decodedSymbols.UpdateFunction = this.UpdateDecodedSymbols;
            AddChild(m_decodedSymbols);

            m_syncWordPosition = new ScalarResultCell(ISDB, "syncPosn");
            m_syncWordPosition.SaveSubsetMembershipDontInherit = SaveSubset.Screen;
            AddChild(m_syncWordPosition);

            m_syncWordLength = new ScalarResultCell(ISDB, "syncLen");
            m_syncWordLength.SaveSubsetMembershipDontInherit = SaveSubset.Screen;
            AddChild(m_syncWordLength);

            m_symbolOffset = new ScalarResultCell(ISDB, "symOffset");
            // Copies the measurement's own symbol offset value when the symbol position parameter
            // changes. It is not saved, so it is always derived.
            m_symbolOffset.UpdateFunction = UpdateSymbolOffset;
            m_symbolOffset.Savable = false;
            AddChild(m_symbolOffset);

            EnumCell<AnalysisTimeUnits> timeUnits =
                Measurement.Parameters.TimeUnits as EnumCell<AnalysisTimeUnits>;
            NumericCell symbolRate = Measurement.Parameters.SymbolRate as NumericCell;
            // Ties the decoded symbols cell and the symbol offset cell to the analysis time-units
            // and symbol-rate parameters.
            TimeDynamicUnitsCellAdaptor tdup = new TimeDynamicUnitsCellAdaptor(ISDB, timeUnits, symbolRate, m_symbolOffset, false);
            tdup.Add(m_decodedSymbols);
            AddChild(tdup);

            // Formatter/copy helper objects
            m_copyWaveform = Symbols.GetValue() as ImplicitXWaveform;
        }

        public override void CreateDependencies()
        {
            base.CreateDependencies();
            // m_readout is kept so that Update can test whether the readout changed.
            m_readout = MeasurementsFactory.
                GetGPDigitalDemodParameters(Analysis).SymbolReadout;
            MakeDependentOn((IParameter)m_readout);
            // Makes this container depend on the offset cell, so an offset change reaches Update,
            // where the time axis is rescaled.
            MakeDependentOn(m_symbolOffset);
            m_symbolOffset.MakeDependentOn(Measurement.Parameters.SymbolPositionLocation);
            m_decodedSymbols.MakeDependentOn(Measurement.Parameters.ModType);
            m_decodedSymbols.MakeDependentOn(Measurement.Parameters.SymbolReadout);
         }

        [SuppressMessage("Microsoft.Usage", "CA1806:DoNotIgnoreMethodResults", MessageId = "syncPosInSym=RSAMath.RoundInt((syncWordPosition-symOff)/symLenInSec)")]  
        public override void Update()
        {
            base.Update();

            // Update decoded symbols.
            if (ISDB.ParameterChangeReasonIncludes(m_readout, ChangeReason.ValueChanged))
            {
                m_decodedSymbols.WaveformChanged(ChangeReason.ValueChanged);
            }

            // Update symbol offset cell. 
            if (ISDB.ParameterChangeReasonIncludes(m_symbolOffset,
                                                   ChangeReason.ValueChanged) &&
                m_symbolOffset.Status != ResultStatus.Invalid)
            {
                m_resultPointOffset = m_symbolOffset.Value;
                m_decodedSymbols.GetValue(m_copyWaveform);
                int nLen = m_copyWaveform.Count;
                // Spaces points one symbol apart. Example: 5 points, 1e-6 s per result point and 4
                // points per symbol give an axis from offset to offset + 16e-6 s.
                m_copyWaveform.SetXScaling(m_resultPointOffset,
                                           m_resultPointOffset +
                                           ((nLen - 1) * (m_secPerResultPoint *
                                                          m_numResultPoints)),
                                           UnitsType.s);

                AcquisitionTimeSpan time = m_decodedSymbols.TimeSpan;
                // Writes the rescaled copy back with the cell's existing acquisition time span.
                Symbols.SetValue(m_copyWaveform, time);
            }
        }

        #endregion

        #region Private Methods

        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0")]
        private void UpdateSymbolOffset(Cell _cell)
        {
            // The _cell argument is not used. The value and time span come straight from the
            // measurement's result cells.
            if (ISDB.ParameterChangeReasonIncludes(Measurement.Parameters.SymbolPositionLocation, ChangeReason.ValueChanged)) 
            {
                // _cell was already assigned to m_symbolOffset at Cell creation.
                m_symbolOffset.SetValue(
                    Measurement.ResultCells.SymbolOffset.Value,
                    Measurement.ResultCells.SymbolOffset.TimeSpan);
            }
        }

        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0")]
        private void UpdateDecodedSymbols(Cell _cell)
        {
            // Either change leaves the bit count, digit count and readout setting on the waveform
            // out of date, so all three are refreshed together.
            if (ISDB.ParameterChangeReasonIncludes(Measurement.Parameters.SymbolReadout, ChangeReason.ValueChanged) ||
                ISDB.ParameterChangeReasonIncludes(Measurement.Parameters.ModType, ChangeReason.ValueChanged))
            {
                // _cell was already assigned to m_decodedSymbols at Cell creation.
                DecodedSymbolWaveform waveform = m_decodedSymbols.Waveform as DecodedSymbolWaveform;
                waveform.BitsPerSymbol = Measurement.Parameters.BitsPerSymbol;
                waveform.DigitsPerSymbol = Measurement.Parameters.DigitsPerSymbol;
                waveform.SymbolReadout = Measurement.Parameters.SymbolReadout.Value;
            }
        }

        #endregion
    }
}
