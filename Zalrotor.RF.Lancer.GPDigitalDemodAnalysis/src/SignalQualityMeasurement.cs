/*
 * Turns the demodulator's scalar results into Signal Quality result cells. After each processing
 * pass, ProcessResults reads one GPDemodScalarResults snapshot from the linked
 * GPDigitalDemodMeasurement. It then follows either the FSK path or the other-modulation path, and
 * writes every result cell inside one ISDB transaction. Cells that do not apply to the chosen path
 * are written as ScalarResult.InvalidValue. Initialize must capture the demod measurement and
 * parameters first, CreateCells then builds the cell set that Results exposes, and ResetTraces
 * also empties the FSK per-symbol deviation collection.
 */
using System;
using System.Security;
using System.Security.Permissions;
using System.Windows.Forms;

using Zalrotor.RF.Lancer;
using Zalrotor.RF.Lancer.DSPLWrapper;
using Zalrotor.RF.Lancer.PluginsShared;
using Zalrotor.RF.Lancer.Sources;
using Zalrotor.RF.RSA.Server;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.GPDigitalDemodAnalysis
{
    /// <summary>
    /// Signal Quality measurement class
    /// </summary>
    internal class SignalQualityMeasurement : GPDigitalDemodMeasurementBase,
        ISignalQualityMeasurement
    {
        #region Private members

        private const int samples = 1024;

        /// <summary>
        /// Kept so that CreateCells can pass the system to SignalQualityCells.
        /// </summary>
        private IRSASystem m_system;
        private SignalQualityCells m_cells;
        /// <summary>
        /// The demod measurement this one reads from, taken from Implementation in Initialize.
        /// While it is null, ProcessResults writes nothing.
        /// </summary>
        private GPDigitalDemodMeasurement m_demodMeasurement;
        /// <summary>
        /// Demod parameters that decide the FSK or non-FSK path, the offset-QPSK check and the
        /// expected FSK symbol count. While they are null, ProcessResults writes nothing.
        /// </summary>
        private IGPDigitalDemodParameters m_demodAnalysisParams;

        private static string s_measurementId = "signalquality";
        /// <summary>
        /// Built once by the static constructor and shared by every instance through Information
        /// and Type.
        /// </summary>
        private static MeasurementViewInformation s_info;
        private static Type[] s_supportSources = new Type[] { typeof(IRFInputSourceSettings) };

        /// <summary>
        /// Reused buffers that GetFreqDevStat fills on each FSK pass with the per-symbol minimum,
        /// maximum and average deviation.
        /// </summary>
        private FloatArray m_freqDevMinArray = new FloatArray();
        private FloatArray m_freqDevMaxArray = new FloatArray();
        private FloatArray m_freqDevAveArray = new FloatArray();
        /// <summary>
        /// One snapshot object that GetScalarResults refills on every pass, so all values written
        /// in a pass come from the same call.
        /// </summary>
        private GPDemodScalarResults m_scalarResults = new GPDemodScalarResults();
        #endregion

        #region Constructor
        public SignalQualityMeasurement(IRSASystem system)
            : base(system)
        {
            m_system = system;
        }
        #endregion

        #region Internal methods/properties/classes/enums

        /// <summary>
        /// Returns the static view information, which already exists before any instance because
        /// the static constructor sets it.
        /// </summary>
        internal static MeasurementViewInformation Information { get { return s_info; } }

        internal static string MeasId { get { return s_measurementId; } }

        #endregion

        #region Protected methods/properties/classes/enums

        /// <summary>
        /// The measurement identifier from this object is also passed to SignalQualityCells in
        /// CreateCells.
        /// </summary>
        public override IMeasurementViewInformation Type { get { return Information; } }

        protected override AvailableMarkerCapabilities MarkerSearchSupport
        {
            // This measurement offers no marker search.
            get { return AvailableMarkerCapabilities.None; }
        }

        /// <summary>
        /// Separate Call to <see cref=ResetTraces/> so we can add IFSKSymbolDeviationCollection reset logic to Signal Quality
        /// </summary>
        public override void ResetTraces()
        {
            // The base reset runs first. The FSK deviation collection is then cleared, because the
            // base reset is not shown to empty it.
            base.ResetTraces();
            // The clear only happens when the collection implements the internal interface.
            // Otherwise the cast gives null and that step is skipped.
            IFSKSymbolDeviationsInternal symbolDeviationsInternal = Results.FSKSymbolDeviationCollection as IFSKSymbolDeviationsInternal;
            if (symbolDeviationsInternal != null)
            {
                symbolDeviationsInternal.Clear();
            }
        }
        #endregion

        #region ISignalQualityMeasurement Members

        /// <summary>
        /// Public interface to reach Cell Collection contained within this measurement
        /// </summary>
        public ISignalQualityResults Results
        {
            // This is valid only after CreateCells has assigned m_cells. Until then, reading
            // Results throws NullReferenceException.
            get { return m_cells.ResultCells; }
        }
        #endregion

        #region IMeasurement Methods
        public override void Initialize(IAnalysis analysis)
        {
            // The cast yields null if Implementation is not a GPDigitalDemodMeasurement, and
            // ProcessResults then skips all work.
            m_demodMeasurement = Implementation as GPDigitalDemodMeasurement;

            m_demodAnalysisParams = MeasurementsFactory.GetGPDigitalDemodParameters(analysis);

            // Both fields are assigned before the base initialization runs, and CreateCells reads
            // m_demodMeasurement when it builds the cells.
            base.Initialize(analysis);
        }

        protected override void CreateCells(InstrumentStateDatabase db, CompositeCell collection)
        {
            // The cells are tied to the demod measurement so they can use its results, and keyed
            // by this measurement's identifier.
            m_cells = new SignalQualityCells(m_system, db, Analysis, Type.MeasurementIdentifier, m_demodMeasurement);

            // The parameter cells and result cells are attached as separate children of the
            // supplied composite.
            collection.AddChild(m_cells.ParameterCells);
            collection.AddChild(m_cells.ResultCells);
        }
        #endregion

        /// <summary>
        /// Sets the shared view information once per type, with its identifier, its title and an
        /// icon loaded from an embedded resource.
        /// </summary>
        static SignalQualityMeasurement()
        {
            s_info = new MeasurementViewInformation(s_measurementId, 0, "Signal Quality", MeasurementBase.GetIcon(typeof(SignalQualityView), "Zalrotor.RF.Lancer.GPDigitalDemodAnalysis.Measurements.SignalQuality.HI.signalquality.ico"), false);
        }

        #region ProcessResults

        /// <summary>
        /// Writes cells only for full or partial completion. Any other result is passed back
        /// unchanged and leaves the cells untouched.
        /// </summary>
        protected override ProcessDataResult ProcessResults(ProcessDataResult result)
        {
            // Every value starts invalid so that fields not used by the chosen path are still
            // written, as InvalidValue.
            double signalQualityRMSEVM = ScalarResult.InvalidValue;
            double signalQualityRMSEVMDB = ScalarResult.InvalidValue;
            double signalQualityPeakEVM = ScalarResult.InvalidValue;
            double signalQualityPeakEVMDB = ScalarResult.InvalidValue;
            double signalQualityPeakEVMLocation = ScalarResult.InvalidValue;
            double signalQualityRMSOffsetEVM = ScalarResult.InvalidValue;
            double signalQualityRMSOffsetEVMDB = ScalarResult.InvalidValue;
            double signalQualityPeakOffsetEVM = ScalarResult.InvalidValue;
            double signalQualityPeakOffsetEVMDB = ScalarResult.InvalidValue;
            double signalQualityPeakOffsetEVMLocation = ScalarResult.InvalidValue;
            double signalQualityRMSMERDB = ScalarResult.InvalidValue;
            double signalQualityRMSMagnitudeError = ScalarResult.InvalidValue;
            double signalQualityRMSMagnitudeErrorDB = ScalarResult.InvalidValue;
            double signalQualityPeakMagnitudeError = ScalarResult.InvalidValue;
            double signalQualityPeakMagnitudeErrorDB = ScalarResult.InvalidValue;
            double signalQualityPeakMagnitudeErrorLocation = ScalarResult.InvalidValue;
            double signalQualityRMSPhaseError = ScalarResult.InvalidValue;
            double signalQualityPeakPhaseError = ScalarResult.InvalidValue;
            double signalQualityPeakPhaseErrorLocation = ScalarResult.InvalidValue;
            double signalQualityFrequencyError = ScalarResult.InvalidValue;
            double signalQualityGainImbalance = ScalarResult.InvalidValue;
            double signalQualityQuadratureError = ScalarResult.InvalidValue;
            double signalQualityRHO = ScalarResult.InvalidValue;
            double signalQualityCarrierFeedthrough = ScalarResult.InvalidValue;
            double signalQualityRMSFSKError = ScalarResult.InvalidValue;
            double signalQualityPeakFSKError = ScalarResult.InvalidValue;
            double signalQualityFSKFrequencyDeviation = ScalarResult.InvalidValue;
            double signalQualityFSKSymbolTimingError = ScalarResult.InvalidValue;
            double signalQualityFSKCalculatedSymbolRate = ScalarResult.InvalidValue;
            bool signalQualityFSKSymbolTimingSearch = false;
            // Stays empty unless the FSK deviation counts match, so an empty set is written in
            // that case.
            FSKSymbolDeviationValue[] signalQualityFSKSymbolDeviationArray = new FSKSymbolDeviationValue[0];
            double signalQualityNumberSymbols = ScalarResult.InvalidValue;
            // Default modulation type, used only if no demod results are read.
            GPModulationType signalQualityModulationType = GPModulationType.ArbLibrary;

            // Both completion states are handled the same way.
            if (result == ProcessDataResult.FullResultsComplete ||
                result == ProcessDataResult.PartialResultsComplete)
            {
                // Without both objects no cells are written, but the incoming result is still
                // returned.
                if (m_demodMeasurement != null &&
                    m_demodAnalysisParams != null)
                {
                    IGPDemodResults demodResults = m_demodMeasurement.Results;
                    // Fills the shared snapshot that both paths read from.
                    demodResults.GetScalarResults(m_scalarResults);

                    signalQualityModulationType = demodResults.GetResultsModulationType();
                    signalQualityNumberSymbols = m_scalarResults.DataLength;
                    // Uses the modulation type reported with the results, not the configured
                    // parameter, to pick FSK or non-FSK.
                    if (m_demodAnalysisParams.IsFSK(signalQualityModulationType))
                    {
                        // FSK
                        signalQualityRMSFSKError = m_scalarResults.RmsFreqError;
                        signalQualityPeakFSKError = m_scalarResults.PeakFreqError;
                        signalQualityRMSMagnitudeError = m_scalarResults.RmsMag;
                        signalQualityPeakMagnitudeError = m_scalarResults.PeakMag;

                        // For FSK output, use the overall FrequencyError instead of FreqErrorRMS which tends to be small compared to total expected result.
                        signalQualityFrequencyError = m_scalarResults.FrequencyError;

                        signalQualityFSKFrequencyDeviation = m_scalarResults.FrequencyDeviation;
                        // A deviation of exactly zero makes the method return NoResults before the
                        // transaction, so no cell is updated on this pass.
                        if (signalQualityFSKFrequencyDeviation == 0.0)
                        {
                            return ProcessDataResult.NoResults;
                        }

                        double symbolPeriod = m_scalarResults.SymbolPeriod;
                        double symbolRate = demodResults.GetResultsSymbolRate();

                        signalQualityFSKSymbolTimingSearch = demodResults.GetResultsFSKSymbolTimingSearch();
                        // Timing error needs symbol timing search to be on and a nonzero period
                        // and rate. Otherwise both timing outputs stay invalid.
                        if (signalQualityFSKSymbolTimingSearch && symbolPeriod != 0.0 && symbolRate != 0.0)
                        {
                            // Calculate user-friendly symbol rate (Hz) from period
                            double calculatedSymbolRate = 1.0 / symbolPeriod;

                            // Percent difference between the measured and expected rate. For
                            // example, a period of 1e-6 s gives 1,000,000 Hz, and against a rate
                            // of 990,000 Hz the error is 10,000 / 990,000 × 100 ≈ 1.01.
                            signalQualityFSKSymbolTimingError = ((calculatedSymbolRate - symbolRate) / symbolRate) * 100.0;

                            // Clear the calculated symbol rate to no result if there was too much error
                            if (Math.Abs(signalQualityFSKSymbolTimingError) <= Results.FSKSymbolTimingErrorThreshold)
                            {
                                // The calculated rate is reported only when the absolute timing
                                // error is within the threshold held by the results. Otherwise it
                                // stays invalid while the error itself is still reported.
                                signalQualityFSKCalculatedSymbolRate = 1.0 / symbolPeriod;
                            }
                        }

                        // Refills the three reused arrays with one entry per FSK symbol.
                        demodResults.GetFreqDevStat(m_freqDevMinArray, m_freqDevMaxArray, m_freqDevAveArray);

                        // The number of FSK symbols allowed is determined in DownConvertDemodTask.h#uses GPDM_MAX_FSK_NUMBER.
                        int expectedNumFSK = m_demodAnalysisParams.GetFSKNumber(signalQualityModulationType);
                        // The per-symbol table is built only when all three arrays hold exactly
                        // the symbol count expected for this modulation. For example, three
                        // entries against an expected four leaves the table empty.
                        if (m_freqDevMinArray.Count == expectedNumFSK &&
                            m_freqDevMaxArray.Count == expectedNumFSK &&
                            m_freqDevAveArray.Count == expectedNumFSK)
                        {
                            signalQualityFSKSymbolDeviationArray = new FSKSymbolDeviationValue[expectedNumFSK];
                            for (int fskIndex = 0; fskIndex < expectedNumFSK; fskIndex++)
                            {
                                FSKSymbolDeviationValue fskSymbolDeviationValue = signalQualityFSKSymbolDeviationArray[fskIndex] = new FSKSymbolDeviationValue();
                                fskSymbolDeviationValue.Min = m_freqDevMinArray[fskIndex];
                                fskSymbolDeviationValue.Max = m_freqDevMaxArray[fskIndex];
                                fskSymbolDeviationValue.Avg = m_freqDevAveArray[fskIndex];
                            }
                        }
                    }
                    else
                    {
                        // QAM

                        signalQualityRMSEVM = m_scalarResults.RmsEVM;
                        // Converts a percentage to dB as 20·log10(percent/100). For example, 1%
                        // gives 20·log10(0.01) = −40 dB. The same formula is used for every dB
                        // value below.
                        signalQualityRMSEVMDB = Math.Log10(signalQualityRMSEVM / 100.0) * 20.0;

                        signalQualityPeakEVM = m_scalarResults.PeakEVM;
                        signalQualityPeakEVMDB = Math.Log10(signalQualityPeakEVM / 100.0) * 20.0;

                        // peak symbol index can be between 0 & 1 indicating where peak is within resultBlockLength.
                        signalQualityPeakEVMLocation = m_demodMeasurement.SymbolOffsetPrimary + m_scalarResults.PeakEVMIndex / m_scalarResults.SymbolFrequency;

                        // metrics for EVM computed using offset-QPSK reference IF modulation type is offset-QPSK
                        if (m_demodAnalysisParams.IsOffsetQPSK(m_demodAnalysisParams.ModulationType.Value))
                        {
                            // Offset EVM is filled only when the configured modulation type, not
                            // the one reported with the results, is offset-QPSK. Otherwise all
                            // three offset values stay invalid.
                            signalQualityRMSOffsetEVM = m_scalarResults.RmsOffsetEVM;
                            signalQualityRMSOffsetEVMDB = Math.Log10(signalQualityRMSOffsetEVM / 100.0) * 20.0;

                            signalQualityPeakOffsetEVM = m_scalarResults.PeakOffsetEVM;
                            signalQualityPeakOffsetEVMDB = Math.Log10(signalQualityPeakOffsetEVM / 100.0) * 20.0;

                            // peak symbol index can be between 0 & 1 indicating where peak is within resultBlockLength.
                            signalQualityPeakOffsetEVMLocation = m_demodMeasurement.SymbolOffsetPrimary + m_scalarResults.PeakOffsetEVMIndex / m_scalarResults.SymbolFrequency;
                        }

                        // MER is copied as reported, with no dB conversion.
                        signalQualityRMSMERDB = m_scalarResults.RmsMER;

                        signalQualityRMSMagnitudeError = m_scalarResults.RmsMag;
                        signalQualityRMSMagnitudeErrorDB = Math.Log10(signalQualityRMSMagnitudeError / 100.0) * 20.0;

                        signalQualityPeakMagnitudeError = m_scalarResults.PeakMag;
                        signalQualityPeakMagnitudeErrorDB = Math.Log10(signalQualityPeakMagnitudeError / 100.0) * 20.0;

                        // peak symbol index can be between 0 & 1 indicating where peak is within resultBlockLength.
                        signalQualityPeakMagnitudeErrorLocation = m_demodMeasurement.SymbolOffsetPrimary + m_scalarResults.PeakMagIndex / m_scalarResults.SymbolFrequency;

                        signalQualityRMSPhaseError = m_scalarResults.RmsPhase;
                        signalQualityPeakPhaseError = m_scalarResults.PeakPhase;
                        // peak symbol index can be between 0 & 1 indicating where peak is within resultBlockLength.
                        signalQualityPeakPhaseErrorLocation = m_demodMeasurement.SymbolOffsetPrimary + m_scalarResults.PeakPhaseIndex / m_scalarResults.SymbolFrequency;

                        signalQualityFrequencyError = m_scalarResults.FrequencyError;


                        #region Clean up the outgoing variables so they can be serialized.
                        // Ensure results are serializable
                        signalQualityGainImbalance = m_scalarResults.IQGainImbalance;
                        // A reported value of exactly 999 is replaced by InvalidValue before it is
                        // written. The quadrature error below is handled the same way.
                        if (m_scalarResults.IQGainImbalance == 999.0f)
                        {
                            signalQualityGainImbalance = ScalarResult.InvalidValue;
                        }

                        signalQualityQuadratureError = m_scalarResults.IQQuadratureError;
                        if (m_scalarResults.IQQuadratureError == 999.0f)
                        {
                            signalQualityQuadratureError = ScalarResult.InvalidValue;
                        }

                        signalQualityRHO = m_scalarResults.Rho;
                        // Rho and carrier feedthrough are copied without conversion.
                        signalQualityCarrierFeedthrough = m_scalarResults.OriginOffsetIndB;
                        #endregion
                    }

                    // Create a new time span for our results since we are now creating a dependance on 
                    // the symbol offset cell.
                    using (ITransaction transaction = Sys.ISDB.BeginTransaction())
                    {
                        // create the new time span to be used for our results
                        AcquisitionTimeSpan ts = new AcquisitionTimeSpan(m_demodMeasurement.TimeSpan.TimeReference, m_demodMeasurement.TimeOffset, m_demodMeasurement.ScalarResults.DataLength * m_demodMeasurement.ScalarResults.PointsPerSymbol * m_demodMeasurement.SecondsPerResultPoint, m_demodMeasurement.TimeSpan.RecordId, m_demodMeasurement.TimeSpan.RecordSetId);

                        // This cell keeps the demod cell's own value and time span. Every other
                        // time-stamped cell below uses ts, which begins at the demod TimeOffset
                        // and spans DataLength × PointsPerSymbol × SecondsPerResultPoint, so 100
                        // symbols × 4 points × 1e-6 s gives 4e-4 s.
                        Results.SymbolOffsetPrimary.SetValue(m_demodMeasurement.ResultCells.SymbolOffsetPrimary.Value, m_demodMeasurement.ResultCells.SymbolOffsetPrimary.TimeSpan);

                        // All results are written within one transaction, including the invalid
                        // ones for the path not taken.
                        Results.RMSEVM.SetValue(signalQualityRMSEVM, ts);
                        Results.RMSEVMDB.SetValue(signalQualityRMSEVMDB, ts);
                        Results.PeakEVM.SetValue(signalQualityPeakEVM, ts);
                        Results.PeakEVMDB.SetValue(signalQualityPeakEVMDB, ts);
                        Results.PeakEVMLocation.SetValue(signalQualityPeakEVMLocation, ts, UnitsType.Samples);
                        Results.RMSOffsetEVM.SetValue(signalQualityRMSOffsetEVM, ts);
                        Results.RMSOffsetEVMDB.SetValue(signalQualityRMSOffsetEVMDB, ts);
                        Results.PeakOffsetEVM.SetValue(signalQualityPeakOffsetEVM, ts);
                        Results.PeakOffsetEVMDB.SetValue(signalQualityPeakOffsetEVMDB, ts);
                        Results.PeakOffsetEVMLocation.SetValue(signalQualityPeakOffsetEVMLocation, ts, UnitsType.Samples);
                        Results.RMSMERDB.SetValue(signalQualityRMSMERDB, ts);
                        Results.RMSMagnitudeError.SetValue(signalQualityRMSMagnitudeError, ts);
                        Results.RMSMagnitudeErrorDB.SetValue(signalQualityRMSMagnitudeErrorDB, ts);
                        Results.PeakMagnitudeError.SetValue(signalQualityPeakMagnitudeError, ts);
                        Results.PeakMagnitudeErrorDB.SetValue(signalQualityPeakMagnitudeErrorDB, ts);
                        Results.PeakMagnitudeErrorLocation.SetValue(signalQualityPeakMagnitudeErrorLocation, ts, UnitsType.Samples);
                        Results.RMSPhaseError.SetValue(signalQualityRMSPhaseError, ts);
                        Results.PeakPhaseError.SetValue(signalQualityPeakPhaseError, ts);
                        Results.PeakPhaseErrorLocation.SetValue(signalQualityPeakPhaseErrorLocation, ts, UnitsType.Samples);
                        Results.FrequencyError.SetValue(signalQualityFrequencyError, ts);
                        // The frequency error type comes from the parameters and is written
                        // without a time span.
                        Results.FrequencyErrorType.SetValue(m_demodAnalysisParams.FrequencyErrorType.Value);
                        Results.GainImbalance.SetValue(signalQualityGainImbalance, ts);
                        Results.QuadratureError.SetValue(signalQualityQuadratureError, ts);
                        Results.RHO.SetValue(signalQualityRHO, ts);
                        Results.CarrierFeedthrough.SetValue(signalQualityCarrierFeedthrough, ts);
                        Results.RMSFSKError.SetValue(signalQualityRMSFSKError, ts);
                        Results.PeakFSKError.SetValue(signalQualityPeakFSKError, ts);
                        Results.FSKFrequencyDeviation.SetValue(signalQualityFSKFrequencyDeviation, ts);
                        Results.FSKSymbolTimingError.SetValue(signalQualityFSKSymbolTimingError, ts);
                        Results.FSKCalculatedSymbolRate.SetValue(signalQualityFSKCalculatedSymbolRate, ts);
                        Results.FSKSymbolTimingSearch.SetValue(signalQualityFSKSymbolTimingSearch);

                        // The deviation table is stored only if the collection implements the
                        // internal interface, matching the check in ResetTraces.
                        IFSKSymbolDeviationsInternal symbolDeviationsInternal = Results.FSKSymbolDeviationCollection as IFSKSymbolDeviationsInternal;
                        if (symbolDeviationsInternal != null)
                        {
                            symbolDeviationsInternal.SetDeviations(signalQualityFSKSymbolDeviationArray, ts);
                        }

                        Results.NumberSymbols.SetValue(signalQualityNumberSymbols, ts);
                        // Modulation type and symbol count let the readers of these cells tell
                        // which path produced the values.
                        Results.ModulationType.SetValue(signalQualityModulationType);
                    }
                }
            }

            // On success, the incoming completion state is returned as received.
            return result;
        }
        #endregion
    }
}
