/*
 * Builds and exposes the result cells of an error-versus-time demodulation measurement: an error
 * trace, scalar results such as peak, peak location, RMS, frequency error, symbol count and
 * trigger position, and a few unsaved parameters such as modulation type and analysis start. The
 * constructor stores the measurement information, measurement and parameter cells before calling
 * Initialize, because the overrides read them. CreateChildren creates every cell and attaches the
 * time-valued ones to adaptors tied to the measurement's time-units and symbol-rate parameters.
 * CreateDependencies links this object to the modulation type and the symbol offset to the symbol
 * position location. Update then adjusts savability for FSK, and UpdateSymbolOffset copies the
 * measurement's symbol offset.
 */
#region Using Directives

using System;

using Zalrotor.RF.RSA.Shared;
using Zalrotor.RF.RSA.Server;


using Zalrotor.RF.Lancer;

#endregion

namespace Zalrotor.RF.Lancer.GPDigitalDemodAnalysis
{
    /// <summary>
    /// Result cells for the Error Vector Magnitude Versus Time measurement
    /// </summary>
    public class ErrorVsTimeResultCells : GPDemodResultCellsBase, IErrorVsTimeResults
    {
        #region Constructors

        internal ErrorVsTimeResultCells(InstrumentStateDatabase db, string name, 
                                            IAnalysis analysis, IErrorVsTimeMeasurementInformation measInfo,
                                            GPDigitalDemodMeasurement measurement, ErrorVsTimeParameterCells paramCells)
            : base(db, name, analysis, measurement)
        {
            // These assignments must come before Initialize, since CreateChildren and the other
            // overrides dereference m_measInfo, m_measurement and m_paramCells.
            m_measInfo = measInfo;
            m_measurement = measurement;
            m_paramCells = paramCells;
            Initialize();
        }

        #endregion

        #region Interface Implementation

        /// <summary>
        /// Error Versus Time Trace
        /// </summary>
        public IWaveformResult Trace
        {
            get { return m_trace; }
        }

        /// <summary>
        /// Points per Symbol
        /// </summary>
        public IScalarResult PointsPerSymbol
        {
            get { return m_pointsPerSymbol; }
        }

        /// <summary>
        /// Number of Symbols in Measurememnt
        /// </summary>
        public IScalarResult NumberSymbols
        {
            get { return m_numberSymbols; }
        }

        /// <summary>
        /// Peak Error Vector
        /// </summary>
        public IScalarResult Peak
        {
            get { return m_peak; }
        }

        /// <summary>
        /// Peak Error Vector Location
        /// </summary>
        public IScalarResult PeakLocation
        {
            get { return m_peakLocation; }
        }

        /// <summary>
        /// RMS Error Vector.  Thie value is in percent for PSK/QAM and Hz for FSK.
        /// </summary>
        public IScalarResult RMS
        {
            get { return m_rms; }
        }

        /// <summary>
        /// Frequency Error in Hz
        /// </summary>
        public IScalarResult FrequencyError
        {
            get { return m_freqErr; }
        }

        /// <summary>
        /// Frequency Error Type (AC/DC Coupled)
        /// </summary>
        public IEnumParameter<GPFrequencyErrorType> FrequencyErrorType
        {
            get { return m_freqErrType; }
        }

        /// <summary>
        /// The parameter for setting the start of analysis, in seconds.
        /// </summary>
        public INumericParameter AnalysisStart
        {
            get { return m_analysisStart; }
        }

        /// <summary>
        /// Trigger Position, in seconds
        /// </summary>
        public IScalarResult TriggerPosition
        {
            get { return m_triggerPos; }
        }

        /// <summary>
        /// Returns true if the selected modulation type is FSK, false otherwise
        /// </summary>
        public bool IsFSK(GPModulationType modType)
        {
            // Delegates to the measurement parameters; the type tested is the argument, which need
            // not be the current value of ModulationType.
            return m_measurement.Parameters.IsFSK(modType);
        }

        /// <summary>
        /// Modulation Type
        /// </summary>
        public IEnumParameter<GPModulationType> ModulationType
        {
            get { return m_modType; }
        }

        /// <summary>
        /// Ideal Symbol Offset
        /// </summary>
        public IScalarResult SymbolOffset
        {
            get { return m_symbolOffset; }
        }

        /// <summary>
        /// Ideal Symbol Offset for the primary channel
        /// </summary>
        public IScalarResult SymbolOffsetPrimary
        {
            get { return m_symbolOffsetPrimary; }
        }

        #endregion

        #region Cell Overrides

        protected override void Initialize()
        {
            // With no measurement information, base initialization is skipped; CreateChildren
            // reads m_measInfo's units and attributes without a null check.
            if (m_measInfo != null)
            {
                base.Initialize();
            }
        }

        /// <summary>
        /// Create Child Cells for the Demodulation Analysis Application
        /// </summary>
        public override void CreateChildren()
        {
            base.CreateChildren();
            // Only this offset cell gets an update function; the primary-channel offset created
            // next has none here, so its value must be set from elsewhere.
            m_symbolOffset = new ScalarResultCell(ISDB, "symOffset");
            m_symbolOffset.UpdateFunction = new Cell.CellUpdateFunction(UpdateSymbolOffset);
            m_symbolOffset.Savable = false;
            this.AddChild(m_symbolOffset);
            m_symbolOffsetPrimary = new ScalarResultCell(ISDB, "symOffsetPrimary");
            m_symbolOffsetPrimary.Savable = false;
            this.AddChild(m_symbolOffsetPrimary);

            // One marker-based feature search, built on the analysis markers, is handed to the
            // trace as its search helper.
            IFeatureSearch search = new BasicFeatureSearch(AnalysisParameters.Markers);

            // The as casts give null if these parameters are not of these cell types; the adaptors
            // receive them unchecked.
            EnumCell<AnalysisTimeUnits> timeUnits = Measurement.Parameters.TimeUnits as EnumCell<AnalysisTimeUnits>;
            NumericCell symbolRate = Measurement.Parameters.SymbolRate as NumericCell;
            // The first adaptor takes the symbol offset, trace, analysis start and trigger
            // position; the second takes the primary-channel symbol offset and peak location.
            TimeDynamicUnitsCellAdaptor sym = new TimeDynamicUnitsCellAdaptor(ISDB, timeUnits, symbolRate, m_symbolOffset, false);
            this.AddChild(sym);
            TimeDynamicUnitsCellAdaptor sym2 = new TimeDynamicUnitsCellAdaptor(ISDB, timeUnits, symbolRate, m_symbolOffsetPrimary, false);
            this.AddChild(sym2);

            // The trace's Y units come from the measurement information, while its X axis is shown
            // in seconds with a milli prefix rounded to 3 significant digits.
            ImplicitXWaveform waveform = new ImplicitXWaveform(0, false);
            waveform.YUnitsInternal = m_measInfo.VerticalUnits;
            m_trace = new WaveformCell(ISDB, "trace", waveform, MarkerX.Time, m_paramCells.Traces.Trace, m_measInfo.TraceInfo);
            sym.Add(m_trace);
            m_trace.SetXDisplayAttributes(new DisplayAttributes(String.Empty, UnitsType.s, MetricPrefix.m, RoundMode.Significant, 3));
            m_trace.SetYDisplayAttributes(m_measInfo.TraceInfo.ResultAttributes);
            m_trace.SearchHelper = search;
            this.AddChild(m_trace);

            m_pointsPerSymbol = new ScalarResultCell(ISDB, "ptsPerSym");
            m_pointsPerSymbol.SetDisplayAttributes("Symbol Increment");
            this.AddChild(m_pointsPerSymbol);

            m_numberSymbols = new ScalarResultCell(ISDB, "numSym");
            m_numberSymbols.SetDisplayAttributes("Number of Symbols");
            // SaveSubset.All with AcquisitionData cleared keeps the symbol count in every save
            // subset except acquisition data; frequency error and trigger position use the same
            // mask below.
            m_numberSymbols.SaveSubsetMembershipDontInherit = SaveSubset.All & ~SaveSubset.AcquisitionData;
            this.AddChild(m_numberSymbols);

            m_peak = new ScalarResultCell(ISDB, "peak", m_measInfo.PeakInfo);
            this.AddChild(m_peak);

            m_peakLocation = new ScalarResultCell(ISDB, "peakLoc", UnitsType.s);
            m_peakLocation.SetDisplayAttributes("Peak Location");
            sym2.Add(m_peakLocation);
            this.AddChild(m_peakLocation);

            m_rms = new ScalarResultCell(ISDB, "rms", m_measInfo.RMSInfo);
            this.AddChild(m_rms);

            m_freqErr = new ScalarResultCell(ISDB, "freqErr");
            m_freqErr.SetDisplayAttributes(new DisplayAttributes("Frequency Error", UnitsType.Hz, MetricPrefix.m, default(RoundMode), 4));
            m_freqErr.SaveSubsetMembershipDontInherit = SaveSubset.All & ~SaveSubset.AcquisitionData;
            this.AddChild(m_freqErr);

            // Default and initial value are both Auto, and the setting is not saved.
            m_freqErrType = new EnumCell<GPFrequencyErrorType>(ISDB, "freqErrType", GPFrequencyErrorType.Auto, GPFrequencyErrorType.Auto);
            m_freqErrType.Savable = false;
            this.AddChild(m_freqErrType);

            // Starts at 0; per the property comment the value is in seconds, and it is added to
            // the first adaptor so it follows the selected time units.
            m_analysisStart = new NumericCell(ISDB, "EVMAnalysisStart", 0, 0);
            m_analysisStart.Savable = false;
            sym.Add(m_analysisStart);
            this.AddChild(m_analysisStart);

            m_triggerPos = new ScalarResultCell(ISDB, "triggerPos", UnitsType.s);
            m_triggerPos.SaveSubsetMembershipDontInherit = SaveSubset.All & ~SaveSubset.AcquisitionData;
            sym.Add(m_triggerPos);
            this.AddChild(m_triggerPos);

            // Defaults to QPSK and is not saved; this object is made dependent on it in
            // CreateDependencies so a change reaches Update.
            m_modType = new EnumCell<GPModulationType>(ISDB, "modType", GPModulationType.QPSK, GPModulationType.QPSK);
            m_modType.Savable = false;
            this.AddChild(m_modType);
        }

        public override void CreateDependencies()
        {
            base.CreateDependencies();
            // Without this dependency Update would not see modulation-type changes, and without
            // the next one UpdateSymbolOffset would not see symbol position location changes.
            MakeDependentOn(m_modType);
            m_symbolOffset.MakeDependentOn(Measurement.Parameters.SymbolPositionLocation);
        }

        public override void Update()
        {
            base.Update();
            // Acts only when the modulation type value changed: switching to an FSK type makes
            // peak, peak location and RMS unsavable, and switching back makes them savable again.
            // Frequency error is left unchanged.
            if (ISDB.ParameterChangeReasonIncludes(m_modType, ChangeReason.ValueChanged))
            {
                bool fsk = IsFSK(m_modType.Value);
                m_peak.Savable = !fsk;
                m_peakLocation.Savable = !fsk;
                m_rms.Savable = !fsk;
            }
        }

        private void UpdateSymbolOffset(Cell _cell)
        {
            // The offset is copied, value and time span together, from the measurement's own
            // SymbolOffset result only when the symbol position location value changed; otherwise
            // the cell keeps its previous value.
            if (ISDB.ParameterChangeReasonIncludes(Measurement.Parameters.SymbolPositionLocation, ChangeReason.ValueChanged))
            {
                m_symbolOffset.SetValue(Measurement.ResultCells.SymbolOffset.Value, Measurement.ResultCells.SymbolOffset.TimeSpan);
            }
        }

        #endregion

        #region Data Elements

        /// <summary>
        /// All cell fields stay null until CreateChildren assigns them, so the properties return
        /// null before then.
        /// </summary>
        private ScalarResultCell m_symbolOffset = null;
        private ScalarResultCell m_symbolOffsetPrimary = null;
        private WaveformCell m_trace = null;
        private ScalarResultCell m_pointsPerSymbol = null;
        private ScalarResultCell m_numberSymbols = null;
        private ScalarResultCell m_peak = null;
        private ScalarResultCell m_peakLocation = null;
        private ScalarResultCell m_rms = null;
        private ScalarResultCell m_freqErr = null;
        private EnumCell<GPFrequencyErrorType> m_freqErrType = null;
        private NumericCell m_analysisStart = null;
        private ScalarResultCell m_triggerPos = null;

        private EnumCell<GPModulationType> m_modType = null;

        /// <summary>
        /// Holds the measurement information for this measurement
        /// </summary>
        private IErrorVsTimeMeasurementInformation m_measInfo;

        /// <summary>
        /// Holds the measurement object this is part of
        /// </summary>
        private GPDigitalDemodMeasurement m_measurement;

        /// <summary>
        /// Measurement parameters
        /// </summary>
        private ErrorVsTimeParameterCells m_paramCells;

        #endregion
    }
}
