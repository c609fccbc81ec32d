/*
 * Groups the signal-quality results of a general-purpose digital demodulation measurement into one
 * result cell group. The cells cover EVM, MER, magnitude and phase error, frequency error, IQ
 * impairments and FSK figures, and are all created as children in the instrument state database.
 * Most scalar cells take their units and rounding from a static table of limit information. The
 * static constructor fills that table once, indexed by the private index fields. After the cells
 * exist, Update watches the modulation-type cell and switches each cell's Savable flag, so that
 * only results that apply to the current modulation are saved. A nested cell type formats the FSK
 * symbol timing error as a bound such as ">5%" when its status is not ValidComplete.
 */
#region Using directives
using System;
using Zalrotor.RF.RSA.Server;
using Zalrotor.RF.RSA.Shared;
using Zalrotor.RF.Lancer;


#endregion

namespace Zalrotor.RF.Lancer.GPDigitalDemodAnalysis
{
    /// <summary>
    /// Implements ISignalQualityResults by returning its child cells through read-only interface
    /// properties; every cell field stays null until CreateChildren has run.
    /// </summary>
    public class SignalQualityResultCells : GPDemodResultCellsBase, ISignalQualityResults
    {
        #region Members

        #region EVM
        /// <summary>
        /// Each EVM figure has a linear cell built from the limit table (percent) and a dB
        /// companion that only gets display attributes; the loc cells hold a location in seconds.
        /// </summary>
        private ScalarResultCell m_rmsevm;
        private ScalarResultCell m_rmsevmdb;
        private ScalarResultCell m_peakevm;
        private ScalarResultCell m_peakevmdb;
        private ScalarResultCell m_peakevmloc;
        private ScalarResultCell m_rmsOffsetevm;
        private ScalarResultCell m_rmsOffsetevmdb;
        private ScalarResultCell m_peakOffsetevm;
        private ScalarResultCell m_peakOffsetevmdb;
        private ScalarResultCell m_peakOffsetevmloc;
        #endregion
        #region MER
        /// <summary>
        /// RMS MER exists only as a dB cell and has no linear companion.
        /// </summary>
        private ScalarResultCell m_rmsmerdb;
        #endregion
        #region Magnitude Error
        private ScalarResultCell m_rmsmag;
        private ScalarResultCell m_rmsmagdb;
        private ScalarResultCell m_peakmag;
        private ScalarResultCell m_peakmagdb;
        private ScalarResultCell m_peakmagloc;
        #endregion
        #region Phase Error
        private ScalarResultCell m_rmsphase;
        private ScalarResultCell m_peakphase;
        private ScalarResultCell m_peakphaseloc;
        #endregion
        #region Frequency Error
        /// <summary>
        /// The frequency error cell and its type cell are never touched by Update, so the mode
        /// switch leaves their save state unchanged.
        /// </summary>
        private ScalarResultCell m_freqerror;
        private EnumCell<GPFrequencyErrorType> m_freqerrortype;
        #endregion
        #region Origin Offset
        /// <summary>
        /// Created under the cell name "originoffsetDB" but with the Gain Imbalance limit entry
        /// (dB).
        /// </summary>
        private ScalarResultCell m_gainimbalance;
        #endregion
        #region Quadrature Error
        private ScalarResultCell m_quadratureerror;
        #endregion
        #region Current Avg
        /// <summary>
        /// Has neither limit information nor display attributes; CreateChildren only assigns it a
        /// save subset.
        /// </summary>
        private ScalarResultCell m_currentavg;
        #endregion
        #region IQ
        private ScalarResultCell m_rho;
        /// <summary>
        /// Uses the limit entry displayed as "Origin Offset" in dB.
        /// </summary>
        private ScalarResultCell m_carrierfeedthrough;
        #endregion
        #region FSK
        private ScalarResultCell m_fskfreqdeviation;
        /// <summary>
        /// Uses the nested FSKScalarResultCell type so its text can show a threshold bound instead
        /// of a number.
        /// </summary>
        private FSKScalarResultCell m_fsksymtimingerror;
        private ScalarResultCell m_fskcalcsymbolrate;
        private ScalarResultCell m_peakfskerror;
        private ScalarResultCell m_rmsfskerror;
        /// <summary>
        /// Holds the per-symbol deviation collection, exposed through IFSKSymbolDeviations.
        /// </summary>
        private FSKSymbolDeviationsCell m_fsksymboldeviations;
        /// <summary>
        /// Always created non-savable, and Update never changes that.
        /// </summary>
        private BooleanCell m_fskSymTimSearch;
        /// <summary>
        /// Upper bound in percent for the symbol timing error text. The value is copied into the
        /// cell when CreateChildren runs, so changing this static field afterwards does not affect
        /// cells that already exist.
        /// </summary>
        static double s_fskSymTimErrorThreshold = 5.0;
        #endregion
        #region Extra Measured
        private ScalarResultCell m_numberSymbols;
        #endregion
        #region Modulation Type
        /// <summary>
        /// The one input whose change makes Update recompute every Savable flag; it is itself
        /// non-savable.
        /// </summary>
        private EnumCell<GPModulationType> m_modType;
        #endregion
        #region Symbol Offset Primary Channel
        private ScalarResultCell m_symbolOffsetPrimary;
        #endregion
        /// <summary>
        /// Kept so IsFSK and IsOQPSK can ask the measurement's parameters to classify a modulation
        /// type.
        /// </summary>
        private GPDigitalDemodMeasurement m_measurement;

        /// <summary>
        /// These indices are both array positions in s_resultInfos and the result index stored
        /// inside each ResultLimitInformation. They must stay unique and cover 0..19 with no gaps,
        /// and NumberSymbolsIndex must remain the highest because it sizes the array.
        /// </summary>
        private static int RMSEvmIndex = 0;
        private static int PeakEvmIndex = 1;
        private static int RMSOffsetEvmIndex = 2;
        private static int PeakOffsetEvmIndex = 3;
        private static int RMSMagIndex = 4;
        private static int PeakMagIndex = 5;
        private static int RMSPhaseIndex = 6;
        private static int PeakPhaseIndex = 7;
        private static int FreqErrorIndex = 8;
        private static int GainImbalanceIndex = 9;
        private static int QuadErrorIndex = 10;
        private static int RhoIndex = 11;
        private static int CarrierFeedthroughIndex = 12;
        private static int RMSMerIndex = 13;
        private static int FSKFrequencyDeviationIndex = 14;
        private static int FSKSymbolTimingErrorIndex = 15;
        private static int FSKCalculatedSymbolRateIndex = 16;
        private static int PeakFSKErrorIndex = 17;
        private static int RMSFSKErrorIndex = 18;
        private static int NumberSymbolsIndex = 19;
        /// <summary>
        /// Shared by every instance; written only by the static constructor through SetResultInfo.
        /// </summary>
        private static ResultLimitInformation[] s_resultInfos;
#endregion

        #region Constructors
        /// <summary>
        /// Builds the limit information of each signal quality result.
        /// </summary>
        static SignalQualityResultCells()
        {
            // NumberSymbolsIndex + 1 gives 20 slots, one for each index from 0 to 19. An index
            // added above 19 would fall outside the array.
            s_resultInfos = new ResultLimitInformation[NumberSymbolsIndex + 1];

            // Percent and degree results use RoundMode.Decimal with 3 digits, so a value shows
            // three places after the point.
            SetResultInfo(RMSEvmIndex, new DisplayAttributes("RMS EVM", UnitsType.Percent, MetricPrefix.None, RoundMode.Decimal, 3));
            SetResultInfo(PeakEvmIndex, new DisplayAttributes("Peak EVM", UnitsType.Percent, MetricPrefix.None, RoundMode.Decimal, 3));
            SetResultInfo(RMSOffsetEvmIndex, new DisplayAttributes("RMS Offset EVM", UnitsType.Percent, MetricPrefix.None, RoundMode.Decimal, 3));
            SetResultInfo(PeakOffsetEvmIndex, new DisplayAttributes("Peak Offset EVM", UnitsType.Percent, MetricPrefix.None, RoundMode.Decimal, 3));
            SetResultInfo(RMSMagIndex, new DisplayAttributes("RMS MagError", UnitsType.Percent, MetricPrefix.None, RoundMode.Decimal, 3));
            SetResultInfo(PeakMagIndex, new DisplayAttributes("Peak MagError", UnitsType.Percent, MetricPrefix.None, RoundMode.Decimal, 3));
            SetResultInfo(RMSPhaseIndex, new DisplayAttributes("RMS PhaseError", UnitsType.deg, MetricPrefix.None, RoundMode.Decimal, 3));
            SetResultInfo(PeakPhaseIndex, new DisplayAttributes("Peak PhaseError", UnitsType.deg, MetricPrefix.None, RoundMode.Decimal, 3));
            // Frequency-like results use an automatic metric prefix with 4 significant digits
            // instead of fixed decimals, so kHz and MHz values keep the same precision.
            SetResultInfo(FreqErrorIndex, new DisplayAttributes("Frequency Error", UnitsType.Hz, MetricPrefix.Auto, RoundMode.Significant, 4));
            SetResultInfo(GainImbalanceIndex, new DisplayAttributes("Gain Imbalance", UnitsType.dB, MetricPrefix.None, RoundMode.Decimal, 3));
            SetResultInfo(QuadErrorIndex, new DisplayAttributes("Quadrature Error", UnitsType.deg, MetricPrefix.None, RoundMode.Decimal, 3));
            // Rho has no unit and is shown with 6 decimals.
            SetResultInfo(RhoIndex, new DisplayAttributes("Rho", UnitsType.None, MetricPrefix.None, RoundMode.Decimal, 6));
            SetResultInfo(CarrierFeedthroughIndex, new DisplayAttributes("Origin Offset", UnitsType.dB, MetricPrefix.None, RoundMode.Decimal, 3));
            SetResultInfo(RMSMerIndex, new DisplayAttributes("RMS MER", UnitsType.Percent, MetricPrefix.None, RoundMode.Decimal, 3));
            SetResultInfo(FSKFrequencyDeviationIndex, new DisplayAttributes("FSK Frequency Deviation", UnitsType.Hz, MetricPrefix.Auto, RoundMode.Significant, 4));
            SetResultInfo(FSKSymbolTimingErrorIndex, new DisplayAttributes("FSK Symbol Timing Error", UnitsType.Percent, MetricPrefix.None, RoundMode.Decimal, 3));
            SetResultInfo(FSKCalculatedSymbolRateIndex, new DisplayAttributes("FSK Calculated Symbol Rate", UnitsType.Hz, MetricPrefix.Auto, RoundMode.Significant, 4));
            SetResultInfo(PeakFSKErrorIndex, new DisplayAttributes("Peak FSK Error", UnitsType.Percent, MetricPrefix.None, RoundMode.Decimal, 3));
            SetResultInfo(RMSFSKErrorIndex, new DisplayAttributes("RMS FSK Error", UnitsType.Percent, MetricPrefix.None, RoundMode.Decimal, 3));
            // Zero decimals, because the symbol count is a whole number.
            SetResultInfo(NumberSymbolsIndex, new DisplayAttributes("Number of Symbols", UnitsType.Sym, MetricPrefix.None, RoundMode.Decimal, 0));
        }

        /// <summary>
        /// Constructor for the signal quality Result Cell Group.
        /// </summary>
        internal SignalQualityResultCells(InstrumentStateDatabase db, string name, IAnalysis analysis, GPDigitalDemodMeasurement measurement)
            : base(db, name, analysis, measurement)
        {
            // Assigned before Initialize runs, so the field is already set if anything Initialize
            // triggers calls IsFSK or IsOQPSK.
            m_measurement = measurement;
            Initialize();
        }


        #endregion

        /// <summary>
        /// Stores the limit information of the result at the given index.
        /// </summary>
        private static void SetResultInfo(int index, DisplayAttributes attributes)
        {
            // Every entry is tagged with the signal quality measurement's id and display name plus
            // its own index, so the entry identifies one result within that measurement.
            s_resultInfos[index] = new ResultLimitInformation(SignalQualityMeasurement.MeasId,
                                                              SignalQualityMeasurement.Information.DisplayName,
                                                              index,
                                                              attributes);
        }

        #region Properties
        internal static ResultLimitInformation[] ResultsInfo
        {
            // Returns the shared static array itself, not a copy, so all instances and callers see
            // the same entries.
            get { return s_resultInfos; }
        }

        /// <summary>
        /// RMS EVM Result
        /// Read Only
        /// </summary>
        public IScalarResult RMSEVM
        {
            // The property getters return the backing cells directly; each is null until
            // CreateChildren has created it.
            get { return m_rmsevm; }
        }

        /// <summary>
        /// RMS EVM dB Result
        /// Read Only
        /// </summary>
        public IScalarResult RMSEVMDB
        {
            get { return m_rmsevmdb; }
        }

        /// <summary>
        /// Peak EVM Result
        /// Read Only
        /// </summary>
        public IScalarResult PeakEVM
        {
            get { return m_peakevm; }
        }

        /// <summary>
        /// Peak EVM dB Result
        /// Read Only
        /// </summary>
        public IScalarResult PeakEVMDB
        {
            get { return m_peakevmdb; }
        }

        /// <summary>
        /// Peak EVM Location Result
        /// Read Only
        /// </summary>
        public IScalarResult PeakEVMLocation
        {
            get { return m_peakevmloc; }
        }

        /// <summary>
        /// RMS Offset EVM Result
        /// Read Only
        /// </summary>
        public IScalarResult RMSOffsetEVM
        {
            get { return m_rmsOffsetevm; }
        }

        /// <summary>
        /// RMS Offset EVM dB Result
        /// Read Only
        /// </summary>
        public IScalarResult RMSOffsetEVMDB
        {
            get { return m_rmsOffsetevmdb; }
        }

        /// <summary>
        /// Peak Offset EVM Result
        /// Read Only
        /// </summary>
        public IScalarResult PeakOffsetEVM
        {
            get { return m_peakOffsetevm; }
        }

        /// <summary>
        /// Peak Offset EVM dB Result
        /// Read Only
        /// </summary>
        public IScalarResult PeakOffsetEVMDB
        {
            get { return m_peakOffsetevmdb; }
        }

        /// <summary>
        /// Peak Offset EVM Location Result
        /// Read Only
        /// </summary>
        public IScalarResult PeakOffsetEVMLocation
        {
            get { return m_peakOffsetevmloc; }
        }

        /// <summary>
        /// RMS Modulation Error Ratio dB Result
        /// Read Only
        /// </summary>
        public IScalarResult RMSMERDB
        {
            get { return m_rmsmerdb; }
        }

        /// <summary>
        /// RMS Magnitude Error Result
        /// Read Only
        /// </summary>
        public IScalarResult RMSMagnitudeError
        {
            get { return m_rmsmag; }
        }

        /// <summary>
        /// RMS Magnitude Error dB Result
        /// Read Only
        /// </summary>
        public IScalarResult RMSMagnitudeErrorDB
        {
            get { return m_rmsmagdb; }
        }

        /// <summary>
        /// Peak Magnitude Error Result
        /// Read Only
        /// </summary>
        public IScalarResult PeakMagnitudeError
        {
            get { return m_peakmag; }
        }

        /// <summary>
        /// Peak Magnitude Error dB Result
        /// Read Only
        /// </summary>
        public IScalarResult PeakMagnitudeErrorDB
        {
            get { return m_peakmagdb; }
        }

        /// <summary>
        /// Peak Magnitude Error Location Result
        /// Read Only
        /// </summary>
        public IScalarResult PeakMagnitudeErrorLocation
        {
            get { return m_peakmagloc; }
        }

        /// <summary>
        /// RMS Phase Error Result
        /// Read Only
        /// </summary>
        public IScalarResult RMSPhaseError
        {
            get { return m_rmsphase; }
        }

        /// <summary>
        /// Peak Phase Error Result
        /// Read Only
        /// </summary>
        public IScalarResult PeakPhaseError
        {
            get { return m_peakphase; }
        }

        /// <summary>
        /// Peak Phase Error Location Result
        /// Read Only
        /// </summary>
        public IScalarResult PeakPhaseErrorLocation
        {
            get { return m_peakphaseloc; }
        }

        /// <summary>
        /// Frequency Error Result
        /// Read Only
        /// </summary>
        public IScalarResult FrequencyError
        {
            get { return m_freqerror; }
        }

        /// <summary>
        /// Frequency Error Type Result
        /// Read Only
        /// </summary>
        public IEnumParameter<GPFrequencyErrorType> FrequencyErrorType
        {
            get { return m_freqerrortype; }
        }

        /// <summary>
        /// Gain Imbalance Result
        /// Read Only
        /// </summary>
        public IScalarResult GainImbalance
        {
            get { return m_gainimbalance; }
        }

        /// <summary>
        /// Quadrature Error Result
        /// Read Only
        /// </summary>
        public IScalarResult QuadratureError
        {
            get { return m_quadratureerror; }
        }

        /// <summary>
        /// Current Average Result
        /// Read Only
        /// </summary>
        public IScalarResult CurrentAverage
        {
            get { return m_currentavg; }
        }

        /// <summary>
        /// Rho Result
        /// Read Only
        /// </summary>
        public IScalarResult RHO
        {
            get { return m_rho; }
        }

        /// <summary>
        /// Carrier Feedthrough Result
        /// Read Only.
        /// </summary>
        public IScalarResult CarrierFeedthrough
        {
            get { return m_carrierfeedthrough; }
        }

        /// <summary>
        /// FSK Frequency Deviation Result
        /// Read Only.
        /// </summary>
        public IScalarResult FSKFrequencyDeviation
        {
            get { return m_fskfreqdeviation; }
        }

        /// <summary>
        /// FSK Symbol Timing Error Result
        /// Read Only.
        /// </summary>
        public IScalarResult FSKSymbolTimingError
        {
            get { return m_fsksymtimingerror; }
        }

        /// <summary>
        /// FSK Calculated Symbol Rate Result
        /// Read Only.
        /// </summary>
        public IScalarResult FSKCalculatedSymbolRate
        {
            get { return m_fskcalcsymbolrate; }
        }

        /// <summary>
        /// FSK Peak Error Result
        /// Read Only.
        /// </summary>
        public IScalarResult PeakFSKError
        {
            get { return m_peakfskerror; }
        }

        /// <summary>
        /// FSK RMS Error Result
        /// Read Only.
        /// </summary>
        public IScalarResult RMSFSKError
        {
            get { return m_rmsfskerror; }
        }

        /// <summary>
        /// FSK Symbol Deviations
        /// Read Only.
        /// </summary>
        public IFSKSymbolDeviations FSKSymbolDeviationCollection
        {
            get { return m_fsksymboldeviations; }
        }

        /// <summary>
        /// FSK Symbol Timing Search
        /// Read Only.
        /// </summary>
        public IBooleanParameter FSKSymbolTimingSearch
        {
            get { return m_fskSymTimSearch; }
        }

        /// <summary>
        /// FSK Symbol Timing Error Threshold
        /// Read Only.
        /// </summary>
        public double FSKSymbolTimingErrorThreshold
        {
            // Instance accessor over the static threshold; CreateChildren reads it to set the
            // upper bound of the timing error cell.
            get { return s_fskSymTimErrorThreshold; }
        }

        /// <summary>
        /// Determines Whether modulation is FSK
        /// </summary>
        /// <param name="modType">The Modulation to use to determine if is fsk</param>
        public bool IsFSK(GPModulationType modType)
        {
            // Delegates to the measurement's parameters, so the set of types treated as FSK is
            // decided there.
            return m_measurement.Parameters.IsFSK(modType);
        }

        /// <summary>
        /// Offset-QPSK counterpart of IsFSK; Update uses it alone to decide whether the offset EVM
        /// cells are savable.
        /// </summary>
        public bool IsOQPSK(GPModulationType modType)
        {
            return m_measurement.Parameters.IsOffsetQPSK(modType);
        }

        /// <summary>
        /// Number Symbols Result
        /// Read Only
        /// </summary>
        public IScalarResult NumberSymbols
        {
            get { return m_numberSymbols; }
        }

        /// <summary>
        /// Modulation Type Result
        /// Read Only
        /// </summary>
        public IEnumParameter<GPModulationType> ModulationType
        {
            get { return m_modType; }
        }

        /// <summary>
        /// Symbol Offset Primary Result
        /// Read Only
        /// </summary>
        public IScalarResult SymbolOffsetPrimary
        {
            get { return m_symbolOffsetPrimary; }
        }

        #endregion

        /// <summary>
        /// Link dependencies within this class (action cell to inputs).
        /// </summary>
        public override void CreateDependencies()
        {
            base.CreateDependencies();

            // Runs after the base links are in place. It ties the group to the modulation-type
            // cell, whose change reason Update then tests.
            this.MakeDependentOn(m_modType);
        }

        /// <summary>
        /// Create children for the result cell group.
        /// </summary>
        public override void CreateChildren()
        {
            base.CreateChildren();

            // Non-savable, and Update never changes that; its value feeds the time-units adaptor
            // built below.
            m_symbolOffsetPrimary = new ScalarResultCell(ISDB, "symOffsetPrimary");
            m_symbolOffsetPrimary.Savable = false;
            AddChild(m_symbolOffsetPrimary);

            BasicFeatureSearch search = new BasicFeatureSearch(AnalysisParameters.Markers);

            // The time-units and symbol-rate parameters are combined with m_symbolOffsetPrimary
            // into one adaptor cell. That adaptor later receives the four peak-location cells.
            EnumCell<AnalysisTimeUnits> timeUnitsCell = Measurement.Parameters.TimeUnits as EnumCell<Lancer.AnalysisTimeUnits>;
            NumericCell symbolRateCell = Measurement.Parameters.SymbolRate as NumericCell;
            TimeDynamicUnitsCellAdaptor offsetCell = new TimeDynamicUnitsCellAdaptor(ISDB, timeUnitsCell, symbolRateCell, m_symbolOffsetPrimary, false);
            AddChild(offsetCell);

            // Cells given an s_resultInfos entry take their name, units and rounding from the
            // static table. The dB companions instead get an explicit DisplayAttributes with
            // UnitsType.dB.
            m_rmsevm = new ScalarResultCell(ISDB, "rmsevm", s_resultInfos[RMSEvmIndex]);
            AddChild(m_rmsevm);
            m_rmsevmdb = new ScalarResultCell(ISDB, "rmsevmdb");
            m_rmsevmdb.SetDisplayAttributes(new DisplayAttributes("RMS EVM", UnitsType.dB, MetricPrefix.None, RoundMode.Decimal, 3));
            AddChild(m_rmsevmdb);
            m_peakevm = new ScalarResultCell(ISDB, "peakevm", s_resultInfos[PeakEvmIndex]);
            AddChild(m_peakevm);
            m_peakevmdb = new ScalarResultCell(ISDB, "peakevmdb");
            m_peakevmdb.SetDisplayAttributes(new DisplayAttributes("Peak EVM", UnitsType.dB, MetricPrefix.None, RoundMode.Decimal, 3));
            AddChild(m_peakevmdb);
            // Location cells are created in seconds with only a label; their units are handled
            // together through the adaptor at the end of this method.
            m_peakevmloc = new ScalarResultCell(ISDB, "peakevmloc", UnitsType.s);
            m_peakevmloc.SetDisplayAttributes(new DisplayAttributes("Peak EVM location"));
            AddChild(m_peakevmloc);
            m_rmsOffsetevm = new ScalarResultCell(ISDB, "rmsOffsetevm", s_resultInfos[RMSOffsetEvmIndex]);
            AddChild(m_rmsOffsetevm);
            m_rmsOffsetevmdb = new ScalarResultCell(ISDB, "rmsOffsetevmdb");
            m_rmsOffsetevmdb.SetDisplayAttributes(new DisplayAttributes("RMS Offset EVM", UnitsType.dB, MetricPrefix.None, RoundMode.Decimal, 3));
            AddChild(m_rmsOffsetevmdb);
            m_peakOffsetevm = new ScalarResultCell(ISDB, "peakOffsetevm", s_resultInfos[PeakOffsetEvmIndex]);
            AddChild(m_peakOffsetevm);
            m_peakOffsetevmdb = new ScalarResultCell(ISDB, "peakOffsetevmdb");
            m_peakOffsetevmdb.SetDisplayAttributes(new DisplayAttributes("Peak Offset EVM", UnitsType.dB, MetricPrefix.None, RoundMode.Decimal, 3));
            AddChild(m_peakOffsetevmdb);
            m_peakOffsetevmloc = new ScalarResultCell(ISDB, "peakOffsetevmloc", UnitsType.s);
            m_peakOffsetevmloc.SetDisplayAttributes(new DisplayAttributes("Peak Offset EVM location"));
            AddChild(m_peakOffsetevmloc);
            m_rmsmerdb = new ScalarResultCell(ISDB, "rmsmerdb");
            m_rmsmerdb.SetDisplayAttributes(new DisplayAttributes("RMS MER", UnitsType.dB, MetricPrefix.None, RoundMode.Decimal, 3));
            AddChild(m_rmsmerdb);
            m_rmsmag = new ScalarResultCell(ISDB, "rmsmag", s_resultInfos[RMSMagIndex]);
            AddChild(m_rmsmag);
            m_rmsmagdb = new ScalarResultCell(ISDB, "rmsmagdb");
            m_rmsmagdb.SetDisplayAttributes(new DisplayAttributes("RMS MagError", UnitsType.dB, MetricPrefix.None, RoundMode.Decimal, 3));
            AddChild(m_rmsmagdb);
            m_peakmag = new ScalarResultCell(ISDB, "peakmag", s_resultInfos[PeakMagIndex]);
            AddChild(m_peakmag);
            m_peakmagdb = new ScalarResultCell(ISDB, "peakmagdb");
            m_peakmagdb.SetDisplayAttributes(new DisplayAttributes("Peak MagError", UnitsType.dB, MetricPrefix.None, RoundMode.Decimal, 3));
            AddChild(m_peakmagdb);
            m_peakmagloc = new ScalarResultCell(ISDB, "peakmagloc", UnitsType.s);
            m_peakmagloc.SetDisplayAttributes(new DisplayAttributes("Peak MagError location"));
            AddChild(m_peakmagloc);
            m_rmsphase = new ScalarResultCell(ISDB, "rmsphase", s_resultInfos[RMSPhaseIndex]);
            AddChild(m_rmsphase);
            m_peakphase = new ScalarResultCell(ISDB, "peakphase", s_resultInfos[PeakPhaseIndex]);
            AddChild(m_peakphase);
            m_peakphaseloc = new ScalarResultCell(ISDB, "peakphaseloc", UnitsType.s);
            m_peakphaseloc.SetDisplayAttributes(new DisplayAttributes("Peak PhaseErr location"));
            AddChild(m_peakphaseloc);
            m_freqerror = new ScalarResultCell(ISDB, "freqerror", s_resultInfos[FreqErrorIndex]);
            AddChild(m_freqerror);
            // Non-savable, and not touched by Update.
            m_freqerrortype = new EnumCell<GPFrequencyErrorType>(ISDB, "freqerrortype");
            m_freqerrortype.Savable = false;
            AddChild(m_freqerrortype);
            m_gainimbalance = new ScalarResultCell(ISDB, "originoffsetDB", s_resultInfos[GainImbalanceIndex]);
            AddChild(m_gainimbalance);
            m_quadratureerror = new ScalarResultCell(ISDB, "quaderr", s_resultInfos[QuadErrorIndex]);
            AddChild(m_quadratureerror);
            m_currentavg = new ScalarResultCell(ISDB, "currentavg");
            // Places this cell in the SelectedTrace save subset without inheriting membership from
            // its parent.
            m_currentavg.SaveSubsetMembershipDontInherit = SaveSubset.SelectedTrace;
            AddChild(m_currentavg);
            m_rho = new ScalarResultCell(ISDB, "rho", s_resultInfos[RhoIndex]);
            AddChild(m_rho);
            m_carrierfeedthrough = new ScalarResultCell(ISDB, "carrierfeedthrough", s_resultInfos[CarrierFeedthroughIndex]);
            AddChild(m_carrierfeedthrough);
            m_fskfreqdeviation = new ScalarResultCell(ISDB, "fskfreqdeviation", s_resultInfos[FSKFrequencyDeviationIndex]);
            AddChild(m_fskfreqdeviation);
            // The lower bound is double.MinValue, so the "<" branch in ToString cannot match any
            // finite value; only the upper bound, the 5.0 threshold, produces a bound string.
            m_fsksymtimingerror = new FSKScalarResultCell(ISDB, "fsksymtimingerror", s_resultInfos[FSKSymbolTimingErrorIndex], double.MinValue, FSKSymbolTimingErrorThreshold);
            AddChild(m_fsksymtimingerror);
            m_fskcalcsymbolrate = new ScalarResultCell(ISDB, "fskcalcsymbolrate", s_resultInfos[FSKCalculatedSymbolRateIndex]);
            AddChild(m_fskcalcsymbolrate);
            m_peakfskerror = new ScalarResultCell(ISDB, "peakfskerror", s_resultInfos[PeakFSKErrorIndex]);
            AddChild(m_peakfskerror);
            m_rmsfskerror = new ScalarResultCell(ISDB, "rmsfskerror", s_resultInfos[RMSFSKErrorIndex]);
            AddChild(m_rmsfskerror);
            m_fsksymboldeviations = new FSKSymbolDeviationsCell(ISDB, "fsksymboldeviations");
            AddChild(m_fsksymboldeviations);
            m_fskSymTimSearch = new BooleanCell(ISDB, "fskSymTimSearch");
            m_fskSymTimSearch.Savable = false;
            AddChild(m_fskSymTimSearch);
            m_numberSymbols = new ScalarResultCell(ISDB, "numberSymbols", s_resultInfos[NumberSymbolsIndex]);
            AddChild(m_numberSymbols);
            // Created last among the cells; CreateDependencies and Update both rely on this field
            // being set.
            m_modType = new EnumCell<GPModulationType>(ISDB, "modType");
            m_modType.Savable = false;
            AddChild(m_modType);

            // Must come after all four location cells are assigned. Called earlier, it would pass
            // null field values, because the fields start as null.
            offsetCell.Add(m_peakevmloc,
                       m_peakmagloc,
                       m_peakphaseloc,
                       m_peakOffsetevmloc);
        }


        /// <summary>
        /// the cell update method.
        /// </summary>
        public override void Update()
        {
            // The base update runs first; the flags below change only when the modulation type's
            // value changed, so other updates leave the save state as it was.
            base.Update();

            if (ISDB.ParameterChangeReasonIncludes(m_modType, ChangeReason.ValueChanged))
            {
                // RMS and Peak EVM should not be shown on FSK signals
                bool isFSK = IsFSK(m_modType.Value);
                // Only the exact Gfsk value counts here, and it is independent of what IsFSK
                // reports. For example, a non-Gfsk type that IsFSK accepts gives isFSK true and
                // isGFSK false.
                bool isGFSK = (m_modType.Value == GPModulationType.Gfsk);
                // With isFSK true, all EVM, MER, phase, IQ-impairment and current-average cells
                // stop being savable.
                m_rmsevm.Savable = !isFSK;
                m_rmsevmdb.Savable = !isFSK;
                m_peakevm.Savable = !isFSK;
                m_peakevmdb.Savable = !isFSK;
                m_peakevmloc.Savable = !isFSK;

                // These offset EVM assignments are superseded a few lines down, where isOQPSK
                // decides the final value.
                m_rmsOffsetevm.Savable = !isFSK;
                m_rmsOffsetevmdb.Savable = !isFSK;
                m_peakOffsetevm.Savable = !isFSK;
                m_peakOffsetevmdb.Savable = !isFSK;
                m_peakOffsetevmloc.Savable = !isFSK;

                m_rmsmerdb.Savable = !isFSK;
                // The linear magnitude error cells test !isGFSK rather than !isFSK. For a non-Gfsk
                // FSK type, RMS and Peak MagError therefore stay savable while their dB and
                // location cells do not.
                m_rmsmag.Savable = !isGFSK;
                m_rmsmagdb.Savable = !isFSK;
                m_peakmag.Savable = !isGFSK;
                m_peakmagdb.Savable = !isFSK;
                m_peakmagloc.Savable = !isFSK;
                m_rmsphase.Savable = !isFSK;
                m_peakphase.Savable = !isFSK;
                m_peakphaseloc.Savable = !isFSK;
                m_gainimbalance.Savable = !isFSK;
                m_quadratureerror.Savable = !isFSK;
                m_currentavg.Savable = !isFSK;
                m_rho.Savable = !isFSK;
                m_carrierfeedthrough.Savable = !isFSK;

                // RMS and Peak Offset EVM only for OQPSK types
                bool isOQPSK = IsOQPSK(m_modType.Value);
                // Assigned after the FSK block, so for the offset EVM cells only isOQPSK counts.
                // An offset-QPSK type makes all five savable, whatever IsFSK reports.
                m_rmsOffsetevm.Savable = isOQPSK;
                m_rmsOffsetevmdb.Savable = isOQPSK;
                m_peakOffsetevm.Savable = isOQPSK;
                m_peakOffsetevmdb.Savable = isOQPSK;
                m_peakOffsetevmloc.Savable = isOQPSK;

                // FSK measurements
                m_fskfreqdeviation.Savable = isFSK;
                // Timing error, calculated symbol rate, peak FSK error and the deviation
                // collection need isFSK and not Gfsk. For example, with isFSK true and isGFSK
                // false they become savable, and for Gfsk they do not.
                m_fsksymtimingerror.Savable = isFSK && !isGFSK;
                m_fskcalcsymbolrate.Savable = isFSK && !isGFSK;
                m_peakfskerror.Savable = isFSK && !isGFSK;
                m_rmsfskerror.Savable = isFSK;
                m_fsksymboldeviations.Savable = isFSK && !isGFSK;

                // Only GFSK signals have Number of Symbols
                m_numberSymbols.Savable = isGFSK;
            }
        }

        /// <summary>
        /// FSK Symbol Timing Error result cell -- holds thresholds for text string retrieval.
        /// </summary>
        private class FSKScalarResultCell : ScalarResultCell
        {
            // minimum threshold
            private double m_min;
            // maximum threshold
            private double m_max;

            /// <summary>
            /// Constructs the FSK Symbol Timing Error and its minimum and maximum thresholds.
            /// </summary>
            public FSKScalarResultCell(InstrumentStateDatabase db, string name, ResultLimitInformation info, double min, double max)
                : base(db, name, info)
            {
                // The bounds are kept only for ToString; they do not limit the stored Value.
                m_min = min;
                m_max = max;
            }

            /// <summary>
            /// Returns a string based on FSK Symbol Timing Error value and its status.
            /// If its status is not valid, returns
            /// "<[minimum]%" if the value is below the minimum threshold or
            /// ">[maximum]%" if the value is above the maximum threshold.
            /// Otherwise returns the base string.
            /// </summary>
            public override string ToString()
            {
                // Bounds are shown only when the status is not ValidComplete. A valid result
                // always prints the base text. For example, with bounds (double.MinValue, 5.0) and
                // a non-valid status, Value 7.2 prints ">5%", while Value 3 falls through to the
                // base text.
                if (Status != ResultStatus.ValidComplete)
                {
                    if (Value < m_min)
                    {
                        // The bound is formatted with default numeric formatting, so 5.0 appears
                        // as "5".
                        return string.Format("<{0}%", m_min);
                    }
                    else if (m_max < Value)
                    {
                        return string.Format(">{0}%", m_max);
                    }
                }
                // Reached for valid results and for invalid ones whose value lies within the
                // bounds.
                return base.ToString();
            }
        }
    }
}
