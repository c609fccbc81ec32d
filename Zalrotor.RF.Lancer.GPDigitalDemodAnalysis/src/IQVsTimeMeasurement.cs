using System;
using System.Windows.Forms;
using Zalrotor.RF.RSA.Shared;
using Zalrotor.RF.RSA.Server;
using Zalrotor.RF.Lancer.DSPLWrapper;

namespace Zalrotor.RF.Lancer.GPDigitalDemodAnalysis
{
    /// <summary>
    /// This class implements the I/Q vs. Time measurement
    /// </summary>
    internal class IQVsTimeMeasurement : SignalVsTimeMeasBase, IIQVsTimeMeasurement, IGPDigitalDemodMeasurementBase
    {
        /// <summary>
        /// Created by CreateParamAndResultCells. Parameters and Results read through it, so it must
        /// exist before either property is used.
        /// </summary>
        private IQVsTimeCells m_cells;
        private ImplicitXWaveform m_waveform;
        /// <summary>
        /// Holds Q values and shares its point count and time axis with m_waveform, which holds I.
        /// </summary>
        private ImplicitXWaveform m_waveformQ;
        private ImplicitXWaveform m_waveformRemovedQOffset;
        private ImplicitXWaveform m_waveformQRemovedQOffset;
        private IQArray m_iq = new IQArray();

        /// <summary>
        /// Constructor for the IQ vs. Time measurement
        /// </summary>
        /// <param name="system">The RSAX system object</param>
        public IQVsTimeMeasurement(IRSASystem system)
            : base(system, new IQVsTimeInformation())
        {
        }

        /// <summary>
        /// The I/Q vs. Time measurement initialize when a measurement's
        /// database is initialized
        /// </summary>
        /// <param name="analysis">The database analysis object</param>
        public override void Initialize(IAnalysis analysis)
        {
            // initialize the waveform to have a sample count of 0
            // this is necessary so the Setcount function can be called later.
            m_waveform = new ImplicitXWaveform(0, false);
            // All four waveforms start empty. The Q-offset-removed pair stays empty on any run
            // where that variant is not available.
            m_waveformQ = new ImplicitXWaveform(0, false);
            m_waveformRemovedQOffset = new ImplicitXWaveform(0, false);
            m_waveformQRemovedQOffset = new ImplicitXWaveform(0, false);
            base.Initialize(analysis);
        }

        /// <summary>
        /// Creates the I/Q vs. Time parameter and result cells
        /// </summary>
        /// <param name="paramCells">The parameter cells to be created</param>
        /// <param name="resultCells">The result cells to be created</param>
        protected override void CreateParamAndResultCells(out SignalVsTimeParameterCells paramCells, out SignalVsTimeResultCells resultCells)
        {
            // m_demodMeasurement is passed as it stands at this moment.
            // SignalVsTimeMeasBase.Initialize assigns it before calling its own base Initialize.
            m_cells = new IQVsTimeCells(Sys, Analysis, this.Type.MeasurementIdentifier, m_measInfo, m_demodMeasurement);
            paramCells = m_cells.ParameterCells;
            resultCells = m_cells.ResultCells;
        }

        /// <summary>
        /// Processes the results of the front end and digital processing
        /// </summary>
        /// <param name="result">The processing result</param>
        /// <returns>The measurement process data result</returns>
        protected override ProcessDataResult ProcessResults(ProcessDataResult result)
        {
            int pointsPerSymbol = 0;
            int dataLength = 0;
            double frequencyError = ScalarResult.InvalidValue;

            // Only full or partial completion is processed. Any other outcome is returned
            // unchanged and nothing is published.
            if (result == ProcessDataResult.FullResultsComplete ||
                result == ProcessDataResult.PartialResultsComplete)
            {
                // If either object is missing, the incoming result is returned and no cell is
                // written.
                if (m_demodMeasurement != null && m_demodAnalysisParams != null)
                {
                    IGPDemodResults demodResults = m_demodMeasurement.Results;
                    // Fills m_iq with one I/Q sample per result point for the current record.
                    demodResults.GetIQAtResultPoints(m_iq);

                    // A count of zero ends processing with ErrorEncountered before any waveform or
                    // result cell is changed.
                    int iqCount = m_iq.Count;

                    // check for valid measurement, otherwise measurement is invalid
                    if (iqCount == 0) return ProcessDataResult.ErrorEncountered;

                    // These scalars are copied into locals for publishing. The time span further
                    // down reads DataLength and PointsPerSymbol from ScalarResults again.
                    GPDemodScalarResults scalar = m_demodMeasurement.ScalarResults;
                    pointsPerSymbol = scalar.PointsPerSymbol;
                    dataLength = scalar.DataLength;
                    frequencyError = scalar.FrequencyError;

                    m_waveform.SetCount(iqCount);
                    m_waveformQ.SetCount(iqCount);

                    // The first point sits at ArrayOffset and the last at ArrayOffset + (count −
                    // 1) × SecondsPerResultPoint. For example, an offset of 0 with 5 points at
                    // 1e-6 s spans 0 to 4e-6 s.
                    m_waveform.SetXScaling(m_demodMeasurement.ArrayOffset,
                        m_demodMeasurement.ArrayOffset + (iqCount - 1) * m_demodMeasurement.SecondsPerResultPoint, UnitsType.s);
                    m_waveformQ.SetXScaling(m_demodMeasurement.ArrayOffset,
                        m_demodMeasurement.ArrayOffset + (iqCount - 1) * m_demodMeasurement.SecondsPerResultPoint, UnitsType.s);
                    WaveformPoint value = new WaveformPoint();
                    
                    for (int i = 0; i < iqCount; i++)
                    {
                        // An infinite sample is stored as WaveformPoint.InvalidValue instead of
                        // its value. The Q test below follows the same rule.
                        if (!float.IsInfinity(m_iq[i].I))
                        {
                            value.yMaximum = m_iq[i].I;
                        }
                        else
                        {
                            value.yMaximum = WaveformPoint.InvalidValue;
                        }

                        m_waveform.SetPoint(i, value);

                        if (!float.IsInfinity(m_iq[i].Q))
                        {
                            value.yMaximum = m_iq[i].Q;
                        }
                        else
                        {
                            value.yMaximum = WaveformPoint.InvalidValue;
                        }

                        m_waveformQ.SetPoint(i, value);
                    }

                    // removed Q Offset
                    int waveformRemovedQOffset;

                    // Passing true asks for the Q-offset-removed samples. The returned flag
                    // decides whether this pair is filled or cleared.
                    bool validResults = demodResults.GetIQAtResultPoints(m_iq, true);
                    if(validResults)
                    {
                        // This count can differ from iqCount, which is why the pair is sized and
                        // scaled on its own.
                        waveformRemovedQOffset = m_iq.Count;

                        // check for valid measurement, otherwise measurement is invalid
                        if (waveformRemovedQOffset == 0) return ProcessDataResult.ErrorEncountered;

                        m_waveformRemovedQOffset.SetCount(waveformRemovedQOffset);
                        m_waveformQRemovedQOffset.SetCount(waveformRemovedQOffset);

                        // The time axis starts at ArrayOffsetRemovedQOffset but uses the same
                        // SecondsPerResultPoint step as the plain pair.
                        m_waveformRemovedQOffset.SetXScaling(m_demodMeasurement.ArrayOffsetRemovedQOffset,
                            m_demodMeasurement.ArrayOffsetRemovedQOffset + (waveformRemovedQOffset - 1) * m_demodMeasurement.SecondsPerResultPoint, UnitsType.s);
                        m_waveformQRemovedQOffset.SetXScaling(m_demodMeasurement.ArrayOffsetRemovedQOffset,
                            m_demodMeasurement.ArrayOffsetRemovedQOffset + (waveformRemovedQOffset - 1) * m_demodMeasurement.SecondsPerResultPoint, UnitsType.s);

                        for (int i = 0; i < waveformRemovedQOffset; i++)
                        {
                            if (!float.IsInfinity(m_iq[i].I))
                            {
                                value.yMaximum = m_iq[i].I;
                            }
                            else
                            {
                                value.yMaximum = WaveformPoint.InvalidValue;
                            }

                            m_waveformRemovedQOffset.SetPoint(i, value);

                            if (!float.IsInfinity(m_iq[i].Q))
                            {
                                value.yMaximum = m_iq[i].Q;
                            }
                            else
                            {
                                value.yMaximum = WaveformPoint.InvalidValue;
                            }

                            m_waveformQRemovedQOffset.SetPoint(i, value);
                        }
                    }
                    else
                    {
                        // Zeroing the count stops samples from an earlier run from being published
                        // with this record.
                        m_waveformRemovedQOffset.SetCount(0);
                        m_waveformQRemovedQOffset.SetCount(0);
                    }

                    // Send some values out via SCPI
                    using (ITransaction trans = Sys.ISDB.BeginTransaction())
                    {
                        // The span's length is DataLength × PointsPerSymbol ×
                        // SecondsPerResultPoint, which depends on the symbol count and not on
                        // iqCount. For example, 100 symbols at 8 points per symbol and 1e-6 s
                        // gives 8e-4 s.
                        AcquisitionTimeSpan timeSpan = new AcquisitionTimeSpan(m_demodMeasurement.TimeSpan.TimeReference, m_demodMeasurement.TimeOffset,
                            m_demodMeasurement.ScalarResults.DataLength * m_demodMeasurement.ScalarResults.PointsPerSymbol * m_demodMeasurement.SecondsPerResultPoint, m_demodMeasurement.TimeSpan.RecordId, m_demodMeasurement.TimeSpan.RecordSetId);

                        Results.PointsPerSymbol.SetValue(pointsPerSymbol, timeSpan);
                        Results.NumberSymbols.SetValue(dataLength, timeSpan);

                        Results.FrequencyError.SetValue(frequencyError, timeSpan);
                        // FrequencyErrorType is the only value here that is set without the time
                        // span.
                        Results.FrequencyErrorType.SetValue(m_demodAnalysisParams.FrequencyErrorType.Value);

                        Results.TriggerPosition.SetValue((double)m_demodMeasurement.TriggerPosition, timeSpan, UnitsType.s);
                        
                        // Both Q-offset-removed buffers are always written, even when empty, so
                        // readers see that no such data exists for this record.
                        m_cells.ResultCells.ITraceBufferRemovedQOffset.SetValue(m_waveformRemovedQOffset, timeSpan);
                        m_cells.ResultCells.QTraceBufferRemovedQOffset.SetValue(m_waveformQRemovedQOffset, timeSpan);
                        
                        m_cells.ResultCells.ITraceBuffer.SetValue(m_waveform, timeSpan);
                        m_cells.ResultCells.QTraceBuffer.SetValue(m_waveformQ, timeSpan);
                    }
                }
            }

            // On success the incoming result is passed back unchanged.
            return result;
        }

        #region IIQVsTimeResult Members

        /// <summary>
        /// Gets the I/Q vs. Time parameters
        /// </summary>
        public IIQVsTimeParameters Parameters
        {
            get { return m_cells.ParameterCells; }
        }

        /// <summary>
        /// Gets the I/Q vs. Time results
        /// </summary>
        public IIQVsTimeResults Results
        {
            get { return m_cells.ResultCells; }
        }

        #endregion
    }
}
