/*
 * Builds the constellation display data from a general-purpose digital demodulation measurement.
 * After each processing pass, ProcessResults reads IQ data (or frequency data for FSK) and scalar
 * results from the linked demod measurement. It scales them into waveforms and writes the
 * waveforms and scalars into ConstellationCells inside one database transaction. Initialize links
 * the demod measurement and parameters, CreateCells builds the parameter and result cells and the
 * marker trace, and CreationComplete watches the modulation type so marker extensions are
 * reattached when it changes. The waveform and array fields are reused on every pass.
 */
using System;
using System.Drawing;
using Zalrotor.RF.RSA.Shared;
using Zalrotor.RF.RSA.Server;
using Zalrotor.RF.Lancer.PluginsShared;
using Zalrotor.RF.Lancer.Sources;
using Zalrotor.RF.Lancer.DSPLWrapper;

namespace Zalrotor.RF.Lancer.GPDigitalDemodAnalysis
{
    internal class ConstellationMeasurement : GPDigitalDemodMeasurementBase, IConstellationMeasurement
    {
        private IRSASystem m_system;
        private ConstellationCells m_constCells;
        private ImplicitXWaveform  m_waveform;
        /// <summary>
        /// Same layout as m_waveform, but built from the IQ that the demod returns with Q offset
        /// removed. It is emptied for FSK or when that IQ isn't available.
        /// </summary>
        private ImplicitXWaveform  m_waveformRemovedQOffset;
        /// <summary>
        /// Reference IQ trace, filled only for ArbLibrary modulation and emptied on every other
        /// pass.
        /// </summary>
        private ImplicitXWaveform  m_refWaveform;
        /// <summary>
        /// Decoded symbol values, with x as the symbol index rather than time.
        /// </summary>
        private ImplicitXWaveform m_decodedSymbolWaveform;
        private GPDigitalDemodMeasurement m_demodMeasurement;
        private IGPDigitalDemodParameters m_demodAnalysis;
        private IsdbNotifyHelper m_notifyHelper;
        /// <summary>
        /// Scratch buffers refilled by the demod results on each pass. m_iq is overwritten by the
        /// Q-offset-removed request, so its first contents must be consumed before that call.
        /// </summary>
        private IQArray m_iq = new IQArray();
        private IQArray m_refIQ = new IQArray();
        private FloatArray m_freqArray = new FloatArray();
        private FloatArray m_freqDevMinArray = new FloatArray();
        private FloatArray m_freqDevMaxArray = new FloatArray();
        private FloatArray m_freqDevAveArray = new FloatArray();
        private ShortArray m_shortArray = new ShortArray();

        /// <summary>
        /// All four waveforms start empty with unitless y values, because their points are ratios
        /// to a symbol amplitude or deviation, or are symbol numbers.
        /// </summary>
        public ConstellationMeasurement( IRSASystem system )
            : base( system )
        {
            m_system = system;
            m_waveform = new ImplicitXWaveform( 0, true );
            m_waveform.YUnitsInternal = UnitsType.None;
            m_waveform.SetYUnits( UnitsType.None );
            m_waveformRemovedQOffset = new ImplicitXWaveform( 0, true );
            m_waveformRemovedQOffset.YUnitsInternal = UnitsType.None;
            m_waveformRemovedQOffset.SetYUnits( UnitsType.None );

            m_refWaveform = new ImplicitXWaveform( 0, true );
            m_refWaveform.YUnitsInternal = UnitsType.None;
            m_refWaveform.SetYUnits( UnitsType.None );
            m_decodedSymbolWaveform = new ImplicitXWaveform( 0, false);
            m_decodedSymbolWaveform.YUnitsInternal = UnitsType.None;
            m_decodedSymbolWaveform.SetYUnits(UnitsType.None);
        }

        internal static MeasurementViewInformation Information
        {
            get
            {
                return s_info;
            }
        }
        
        internal static string MeasId
        {
            get
            {
                return s_measurementId;
            }
        }

        #region IPluginMeasurement Members

        public override IMeasurementViewInformation Type
        {
            get { return Information; }
        }

        #endregion

        public override IMarkerTrace[] Traces
        {
            get { return m_markerTraces; }
        }

        protected override AvailableMarkerCapabilities MarkerSearchSupport
        {
            get { return AvailableMarkerCapabilities.MinimumMaximum; }
        }

        /// <summary>
        /// Besides the base traces, empties the FSK symbol deviation table. This step is skipped
        /// when the collection doesn't implement the internal interface.
        /// </summary>
        public override void ResetTraces()
        {
            base.ResetTraces ();
            // Reset FSK deviations
            IFSKSymbolDeviationsInternal markerTimes = Results.FSKSymbolDeviationCollection as IFSKSymbolDeviationsInternal;
            if (markerTimes != null)
                markerTimes.Clear ();
        }

        #region IConstellationMeasurement Members

        /// <summary>
        /// m_constCells is set only in CreateCells, so neither property may be read before the
        /// cells are built.
        /// </summary>
        public IConstellationParameters Parameters
        {
            get { return m_constCells.ParameterCells; }
        }

        public IConstellationResults Results
        {
            get { return m_constCells.ResultCells; }
        }

        #endregion

        /// <summary>
        /// The demod measurement and parameters are stored first, because CreateCells hands
        /// m_demodMeasurement to ConstellationCells. If Implementation isn't a
        /// GPDigitalDemodMeasurement, the field stays null and ProcessResults writes nothing.
        /// </summary>
        public override void Initialize(IAnalysis analysis)
        {
            MakeDisposable( m_notifyHelper = new IsdbNotifyHelper() );
            m_demodMeasurement = Implementation as GPDigitalDemodMeasurement;
            m_demodAnalysis = MeasurementsFactory.GetGPDigitalDemodParameters(analysis);
            
            base.Initialize( analysis);
        }

        protected override void CreateCells(InstrumentStateDatabase db, CompositeCell collection)
        {
            m_constCells = new ConstellationCells( m_system, db, Analysis, Type.MeasurementIdentifier, m_demodMeasurement );
            collection.AddChild( m_constCells.ParameterCells );
            collection.AddChild( m_constCells.ResultCells );
            SetMarkerTraces( m_constCells.ResultCells );
        }

        /// <summary>
        /// Must run after CreateCells, because Results reads m_constCells.
        /// </summary>
        public override void CreationComplete()
        {
            // Setup the notify helper to listen for the
            // ModulationType property changes, and then
            // trigger a call to reconnect measuremen markers
            // when it changes
            m_notifyHelper.Add(Results.ModulationType, ModulationTypeChanged, true);

            // Initalize our helper
            m_notifyHelper.Initialize();
            base.CreationComplete();
        }

        private static string s_measurementId = "constellation";
        private static MeasurementViewInformation s_info;
        private static Type[] s_supportSources;
        /// <summary>
        /// Sets up the measurement id, icon and display name once for the type. Only RF input
        /// source settings are listed as supported sources.
        /// </summary>
        static ConstellationMeasurement()
        {
            s_supportSources = new Type[] { typeof(IRFInputSourceSettings) };
            Icon icon = MeasurementBase.GetIcon(typeof(ConstellationView), "Zalrotor.RF.Lancer.GPDigitalDemodAnalysis.Measurements.Constellation.HI.constellation.ico");
            s_info = new MeasurementViewInformation(
                s_measurementId,
                0,
                "Constellation",
                icon,
                false);
        }

        private IMarkerTrace[] m_markerTraces;

        /// <summary>
        /// Exposes a single marker trace, the constellation result. The entry is null if that
        /// result isn't an IMarkerTrace.
        /// </summary>
        private void SetMarkerTraces( ConstellationResultCells results )
        {
            m_markerTraces = new IMarkerTrace[ 1 ];
            m_markerTraces[ 0 ] = results.Constellation as IMarkerTrace;
        }

        /// <summary>
        /// Output is produced only for full or partial completion; any other result passes through
        /// untouched. Each early NoResults return comes before the transaction, so nothing reaches
        /// the result cells on those paths.
        /// </summary>
        protected override ProcessDataResult ProcessResults(ProcessDataResult result)
        {
            // Values a branch doesn't compute keep these defaults. For example, the EVM values
            // stay invalid for FSK, and the unit deviation stays invalid for non-FSK signals.
            int pointsPerSymbol = 0;                     // the number of raw points per symbol
            int symbolsProcessed = 0;                    // the number of symbols processed for this analysis
            double withVectorPeakEvm = ScalarResult.InvalidValue;        // in percent
            double withVectorPeakEvmLoc = ScalarResult.InvalidValue;     // in seconds
            double withVectorRmsEvm = ScalarResult.InvalidValue;         // in percent
            double withVectorFrequencyError = ScalarResult.InvalidValue; // in Hertz
            bool isWithVectorFrequencyDeviationAuto = false;
            double withVectorUnitDeviationInHz = ScalarResult.InvalidValue;
            var symbolDeviations = new FSKSymbolDeviationValue[0];
            GPModulationType withVectorModulationType = GPModulationType.ArbLibrary; 
            

            if(result == ProcessDataResult.FullResultsComplete || result == ProcessDataResult.PartialResultsComplete)
            {
                if(m_demodMeasurement != null && m_demodAnalysis != null)
                {
                    IGPDemodResults results = m_demodMeasurement.Results;
                    withVectorModulationType = results.GetResultsModulationType();
                    // count is assigned in both branches below; refcount is used only for
                    // ArbLibrary.
                    int count,refcount = 0;
                    if (m_demodAnalysis.IsFSK(withVectorModulationType))
                    {
                        results.GetFrequencyAtResultPoints(m_freqArray);
                        count = m_freqArray.Count;
                    }
                    else
                    {
                        results.GetIQAtResultPoints(m_iq);
                        count = m_iq.Count;
                        // Arb library reference IQ must line up point for point with the measured
                        // IQ, otherwise the pass produces no result.
                        if (withVectorModulationType == GPModulationType.ArbLibrary)
                        {
                            results.GetRefIQAtResultPoints(m_refIQ);
                            refcount = m_refIQ.Count;
                            if (count != refcount)
                                return ProcessDataResult.NoResults;
                        }
                    }

                    if(count == 0)
                        return ProcessDataResult.NoResults;
                    
                    GPDemodScalarResults scalarResults = m_demodMeasurement.ScalarResults;
                    pointsPerSymbol = scalarResults.PointsPerSymbol;
                    symbolsProcessed = scalarResults.DataLength;
                    withVectorFrequencyError = scalarResults.FrequencyError;
                    // X runs from ArrayOffset in steps of SecondsPerResultPoint. For example, 801
                    // points at 1 µs from offset 0 span 0 to 800 µs.
                    m_waveform.SetCount(count);
                    m_waveform.SetXScaling(
                        m_demodMeasurement.ArrayOffset,
                        m_demodMeasurement.ArrayOffset + (count - 1) * m_demodMeasurement.SecondsPerResultPoint,
                        UnitsType.s);
                    WaveformPoint tempWaveformPoint = new WaveformPoint();
                    // Cleared up front, so the reference trace stays empty unless the ArbLibrary
                    // branch refills it.
                    m_refWaveform.SetCount(0);
                    if (m_demodAnalysis.IsFSK(withVectorModulationType))
                    {
                        // Divide freq trace by freq dev to give a phase-based y-axis
                        double freqDev = scalarResults.FrequencyDeviation;
                        // Dividing by a zero unit deviation would make every point meaningless, so
                        // the pass stops here instead.
                        if (freqDev == 0)
                            return ProcessDataResult.NoResults;
                        int fskDimensions = m_demodAnalysis.GetFSKNumber(withVectorModulationType);
                        // For example, 4-FSK with a FrequencyDeviation of 3000 Hz gives 3000 / 3 =
                        // 1000 Hz per unit, so a point at 1500 Hz plots at 1.5.
                        withVectorUnitDeviationInHz = freqDev / (fskDimensions - 1);
                        for (int i = 0; i < count; i++)
                        {
                            // Infinite samples become invalid points instead of infinite y values;
                            // the same rule applies in every loop below.
                            if (!float.IsInfinity(m_freqArray[i]))
                                tempWaveformPoint.yMaximum = (float)(m_freqArray[i] / withVectorUnitDeviationInHz);
                            else
                                tempWaveformPoint.yMaximum = WaveformPoint.InvalidValue;
                            m_waveform.SetPoint(i, tempWaveformPoint);
                        }
                        m_waveformRemovedQOffset.SetCount(0);
                        // FSK Freq Devs
                        results.GetFreqDevStat(m_freqDevMinArray, m_freqDevMaxArray, m_freqDevAveArray);
                        // The deviation table is filled only when all three statistics arrays have
                        // exactly one entry per FSK level. Otherwise the empty array created at
                        // the start is written.
                        if (m_freqDevMinArray.Count == fskDimensions
                            && m_freqDevMaxArray.Count == fskDimensions
                            && m_freqDevAveArray.Count == fskDimensions)
                        {
                            symbolDeviations = new FSKSymbolDeviationValue[fskDimensions];
                            for (int i = 0; i < fskDimensions; ++i)
                            {
                                FSKSymbolDeviationValue entry = symbolDeviations[i] =
                                    new FSKSymbolDeviationValue();
                                entry.Min = m_freqDevMinArray[i];
                                entry.Max = m_freqDevMaxArray[i];
                                entry.Avg = m_freqDevAveArray[i];
                            }
                        }
                        isWithVectorFrequencyDeviationAuto = results.GetResultsFSKFrequencyDeviationAuto();
                    }
                    else
                    {
                        // An IQ point whose magnitude equals SymbolAmplitude plots at distance 1
                        // from the origin.
                        for (int i = 0; i < count; i++)
                        {
                            if (!float.IsInfinity(m_iq[i].I))
                                tempWaveformPoint.yMaximum = m_iq[i].I / scalarResults.SymbolAmplitude;
                            else
                                tempWaveformPoint.yMaximum = WaveformPoint.InvalidValue;
                            if (!float.IsInfinity(m_iq[i].Q))
                                tempWaveformPoint.yMinimum = m_iq[i].Q / scalarResults.SymbolAmplitude;
                            else
                                tempWaveformPoint.yMinimum = WaveformPoint.InvalidValue;
                            m_waveform.SetPoint(i, tempWaveformPoint);
                        }

                        // Reuses m_iq, which is safe only because m_waveform has already been
                        // built from its earlier contents. This trace gets its own x start,
                        // ArrayOffsetRemovedQOffset.
                        if (results.GetIQAtResultPoints(m_iq, true))
                        {
                            int count_removed_qoff = m_iq.Count;
                            // Returning here also drops the m_waveform just built, because the
                            // cells are written only at the end of the pass.
                            if (count_removed_qoff == 0)
                                return ProcessDataResult.NoResults;
                            m_waveformRemovedQOffset.SetCount(count_removed_qoff);
                            m_waveformRemovedQOffset.SetXScaling(
                                m_demodMeasurement.ArrayOffsetRemovedQOffset,
                                m_demodMeasurement.ArrayOffsetRemovedQOffset + (count_removed_qoff - 1) * m_demodMeasurement.SecondsPerResultPoint,
                                UnitsType.s);
                            for (int i = 0; i < count_removed_qoff; i++)
                            {
                                if (!float.IsInfinity(m_iq[i].I))
                                    tempWaveformPoint.yMaximum = m_iq[i].I / scalarResults.SymbolAmplitude;
                                else
                                    tempWaveformPoint.yMaximum = WaveformPoint.InvalidValue;
                                if (!float.IsInfinity(m_iq[i].Q))
                                    tempWaveformPoint.yMinimum = m_iq[i].Q / scalarResults.SymbolAmplitude;
                                else
                                    tempWaveformPoint.yMinimum = WaveformPoint.InvalidValue;
                                m_waveformRemovedQOffset.SetPoint(i, tempWaveformPoint);
                            }
                        }
                        else
                        {
                            m_waveformRemovedQOffset.SetCount(0);
                        }
                        // The reference trace uses the same x scaling and amplitude scaling as the
                        // measured trace, so the two overlay point for point.
                        if (withVectorModulationType == GPModulationType.ArbLibrary)
                        {
                            m_refWaveform.SetCount(count);
                            m_refWaveform.SetXScaling(
                                m_demodMeasurement.ArrayOffset,
                                m_demodMeasurement.ArrayOffset + (count - 1) * m_demodMeasurement.SecondsPerResultPoint,
                                UnitsType.s);
                            for (int i = 0; i < count; i++)
                            {
                                if (!float.IsInfinity(m_refIQ[i].I))
                                    tempWaveformPoint.yMaximum = m_refIQ[i].I / scalarResults.SymbolAmplitude;
                                else
                                    tempWaveformPoint.yMaximum = WaveformPoint.InvalidValue;
                                if (!float.IsInfinity(m_refIQ[i].Q))
                                    tempWaveformPoint.yMinimum = m_refIQ[i].Q / scalarResults.SymbolAmplitude;
                                else
                                    tempWaveformPoint.yMinimum = WaveformPoint.InvalidValue;
                                m_refWaveform.SetPoint(i, tempWaveformPoint);
                            }
                        } 
                    }
                    // Decoded symbols are required for every modulation; with fewer than two, the
                    // pass ends without results. X is the symbol index, so 100 symbols span 0 to
                    // 99.
                    results.GetDecodedSymbols(m_shortArray);
                    count = m_shortArray.Count;
                    if (count < 2)
                        return ProcessDataResult.NoResults;
                    m_decodedSymbolWaveform.SetCount(count);
                    m_decodedSymbolWaveform.SetXScaling(0, count - 1);
                    for (int i = 0; i < count; i++)
                    {
                        tempWaveformPoint.yMaximum = m_shortArray[i];
                        m_decodedSymbolWaveform.SetPoint(i, tempWaveformPoint);
                    }

                    // Peak EVM location is SymbolOffsetPrimary plus PeakEVMIndex /
                    // SymbolFrequency. For example, 1 ms + 50 / 100000 Hz = 1.5 ms.
                    if (!m_demodAnalysis.IsFSK(withVectorModulationType))
                    {
                        // Ignore these for FSK signals
                        withVectorPeakEvm = scalarResults.PeakEVM;                               

                        // Peak Evm Location, in seconds
                        withVectorPeakEvmLoc = m_demodMeasurement.SymbolOffsetPrimary + (scalarResults.PeakEVMIndex/scalarResults.SymbolFrequency);
                        
                        // RMS Evm
                        withVectorRmsEvm = scalarResults.RmsEVM;                           
                    }                    
                }
                // All results are written in one transaction, so readers see one consistent set.
                // This block runs only when m_demodMeasurement and m_demodAnalysis are set, since
                // the span reads m_demodMeasurement directly.
                if (m_demodMeasurement != null && m_demodAnalysis != null)
                using (var db = Sys.ISDB.BeginTransaction())
                {
                    // Get the time reference
                    var reference = new AcquisitionTimeSpan(m_demodMeasurement.TimeSpan.TimeReference, m_demodMeasurement.TimeOffset,
                        (m_demodMeasurement.ScalarResults.DataLength * m_demodMeasurement.ScalarResults.PointsPerSymbol) * m_demodMeasurement.SecondsPerResultPoint,
                        m_demodMeasurement.TimeSpan.RecordId, m_demodMeasurement.TimeSpan.RecordSetId);

                    // Stuff in the scalhar values
                    this.Results.FSKFrequencyDeviationAuto.SetValue(isWithVectorFrequencyDeviationAuto);
                    // Every value is tagged with a reference span that starts at TimeOffset and
                    // lasts DataLength × PointsPerSymbol × SecondsPerResultPoint, e.g. 100 × 8 × 1
                    // µs = 800 µs.
                    this.Results.FSKUnitDeviation.SetValue(withVectorUnitDeviationInHz, reference);
                    var markerTimes = this.Results.FSKSymbolDeviationCollection as IFSKSymbolDeviationsInternal;
                    if (markerTimes != null)
                        markerTimes.SetDeviations(symbolDeviations, reference);
                    // A change written here is what the notify helper registered in
                    // CreationComplete reacts to, reattaching marker extensions.
                    this.Results.ModulationType.SetValue(withVectorModulationType);
                    this.Results.PointsPerSymbol.SetValue(pointsPerSymbol, reference);
                    this.Results.NumberSymbols.SetValue(symbolsProcessed, reference);
                    this.Results.Peak.SetValue(withVectorPeakEvm, reference);
                    this.Results.PeakLocation.SetValue(withVectorPeakEvmLoc, reference, UnitsType.s);
                    this.Results.RMS.SetValue(withVectorRmsEvm, reference);
                    this.Results.FrequencyError.SetValue(withVectorFrequencyError, reference);
                    // The frequency error type is copied from the demod parameters rather than
                    // computed from this pass.
                    this.Results.FrequencyErrorType.SetValue(this.m_demodAnalysis.FrequencyErrorType.Value);

                    // Stuff the traces in
                    this.m_constCells.ResultCells.DecodedSymbols.SetValue(m_decodedSymbolWaveform, reference);
                    this.m_constCells.ResultCells.UnwrappedRefTrace.SetValue(m_refWaveform, reference);
                    this.m_constCells.ResultCells.UnwrappedTraceRemovedQOffset.SetValue(m_waveformRemovedQOffset, reference);
                    this.m_constCells.ResultCells.UnwrappedTrace.SetValue(m_waveform, reference);
                }
            }
            // The incoming result is returned unchanged, whether or not anything was written.
            return result;
        }

        /// <summary>
        /// Gives each marker that has a measurement marker for this measurement id a new extension
        /// bound to these results and the current demod parameters. Markers without one are left
        /// alone.
        /// </summary>
        private void ConnectMeasurementMarkerExtension()
        {
            IGPDigitalDemodParameters demodParameters = MeasurementsFactory.GetGPDigitalDemodParameters(Analysis);
            foreach (IMarkerParameter marker in Analysis.SystemParameters.Markers.Markers)
            {
                IMeasurementMarkerParameter measureMarker = marker.GetMeasurementMarker(s_info.MeasurementIdentifier);
                if (measureMarker != null)
                {
                    measureMarker.Extension = new ConstellationMeasurementMarkerExtension(Results,demodParameters);
                }
            }
            // Sets the marker mode to the other value and then back, so the final mode is
            // unchanged but cells depending on it see two changes after the new extensions are
            // attached.
            var cached = Analysis.SystemParameters.Markers.Mode.Value;
            Analysis.SystemParameters.Markers.Mode.SetValue(cached == MarkerMode.Absolute ? MarkerMode.Delta : MarkerMode.Absolute);
            Analysis.SystemParameters.Markers.Mode.SetValue(cached);
        }

        private void ModulationTypeChanged(object sender, System.EventArgs e)
        {
            ConnectMeasurementMarkerExtension();
        }
    }
}
