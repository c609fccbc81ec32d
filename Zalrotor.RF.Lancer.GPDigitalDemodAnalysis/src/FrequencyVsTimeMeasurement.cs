using System;
using Zalrotor.RF.RSA.Shared;
using Zalrotor.RF.Lancer.DSPLWrapper;

namespace Zalrotor.RF.Lancer.GPDigitalDemodAnalysis
{
    /// <summary>
    /// This class implments the Frequency Vs Time measurement
    /// </summary>
    internal class FrequencyVsTimeMeasurement : SignalVsTimeMeasBase, ISignalVsTimeMeasurement, IGPDigitalDemodMeasurementBase
    {
        private FrequencyVsTimeCells m_cells;
        private ImplicitXWaveform m_waveform;
        private FloatArray m_freqArray = new FloatArray();
        private Zalrotor.RF.Lancer.Sources.IRFInputSourceSettings m_rfSettings;
        private FrequencyVsTimeInformation m_freqInfo;
        private FrequencyVsTimeParameterCells m_freqParamCells;

        /// <summary>
        /// The frequency vs. time mesurement constructor
        /// </summary>
        /// <param name="system">The RSAX system object</param>
        public FrequencyVsTimeMeasurement(IRSASystem system)
            : base(system, new FrequencyVsTimeInformation())
        {
        }

        /// <summary>
        /// The frequency vs. time measurement initialize when a measurement's
        /// database is initialized
        /// </summary>
        /// <param name="analysis">The database analysis object</param>
        public override void Initialize(IAnalysis analysis)
        {
            // initialize the waveform to have a sample count of 0
            // this is necessary so the Setcount function can be called later.
            m_waveform = new ImplicitXWaveform(0, false);
            // The waveform is created before base initialization, so it already exists when
            // ProcessResults uses it.
            base.Initialize(analysis);
        }

        /// <summary>
        /// Creates the Frequency vs. time parameter and result cells
        /// </summary>
        /// <param name="paramCells">The parameter cells to be created</param>
        /// <param name="resultCells">The result cells to be created</param>
        protected override void CreateParamAndResultCells(out SignalVsTimeParameterCells paramCells, out SignalVsTimeResultCells resultCells)
        {
            // The cells are built with m_demodMeasurement, so this runs after the base Initialize
            // has set that field.
            m_cells = new FrequencyVsTimeCells(Sys, Analysis, this.Type.MeasurementIdentifier, m_measInfo, m_demodMeasurement);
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

            // Only Normal and AcquisitionDataDiscarded produce results; any other status is
            // returned unchanged and nothing is published.
            if (result == ProcessDataResult.FullResultsComplete ||
                result == ProcessDataResult.PartialResultsComplete)
            {
                if (m_demodMeasurement != null && m_demodAnalysisParams != null)
                {
                    IGPDemodResults demodResults = m_demodMeasurement.Results;

                    demodResults.GetResultsModulationType();

                    // The same array is refilled on every call; its Count sets the trace length
                    // below.
                    demodResults.GetFrequencyAtResultPoints(m_freqArray);

                    int frequencyCount = m_freqArray.Count;

                    // check for valid measurement, otherwise measurement is invalid
                    if (frequencyCount == 0) return ProcessDataResult.ErrorEncountered;

                    GPDemodScalarResults scalar = m_demodMeasurement.ScalarResults;
                    pointsPerSymbol = scalar.PointsPerSymbol;
                    dataLength = scalar.DataLength;
                    frequencyError = scalar.FrequencyError;

                    m_waveform.SetCount(frequencyCount);
                    // The X axis starts at ArrayOffset and steps SecondsPerResultPoint per point;
                    // for example, 100 points at 1 µs starting at 0 span 0 to 99 µs.
                    m_waveform.SetXScaling(m_demodMeasurement.ArrayOffset,
                        m_demodMeasurement.ArrayOffset + (frequencyCount - 1) * m_demodMeasurement.SecondsPerResultPoint, UnitsType.s);

                    WaveformPoint value = new WaveformPoint();
                    for (int i = 0; i < frequencyCount; i++)
                    {
                        // Infinite samples are written as InvalidValue so the trace shows a gap at
                        // that point instead of an infinite value.
                        if (!float.IsInfinity(m_freqArray[i]))
                        {
                            value.yMaximum = m_freqArray[i];
                        }
                        else
                        {
                            value.yMaximum = WaveformPoint.InvalidValue;
                        }

                        m_waveform.SetPoint(i, value);
                    }

                    // Send some values out via SCPI
                    using (ITransaction trans = Sys.ISDB.BeginTransaction())
                    {
                        // The time span length is symbols × points per symbol × seconds per point;
                        // for example, 100 × 8 × 1 µs = 800 µs.
                        AcquisitionTimeSpan timeSpan = new AcquisitionTimeSpan(m_demodMeasurement.TimeSpan.TimeReference, m_demodMeasurement.TimeOffset,
                            m_demodMeasurement.ScalarResults.DataLength * m_demodMeasurement.ScalarResults.PointsPerSymbol * m_demodMeasurement.SecondsPerResultPoint, m_demodMeasurement.TimeSpan.RecordId, m_demodMeasurement.TimeSpan.RecordSetId);

                        Results.PointsPerSymbol.SetValue(pointsPerSymbol,timeSpan);
                        Results.NumberSymbols.SetValue(dataLength,timeSpan);
                        
                        Results.FrequencyError.SetValue(frequencyError, timeSpan);
                        Results.FrequencyErrorType.SetValue(m_demodAnalysisParams.FrequencyErrorType.Value);

                        Results.TriggerPosition.SetValue((double)m_demodMeasurement.TriggerPosition, timeSpan, UnitsType.s);
                        // SymbolOffset keeps the time span of its source cell rather than the one
                        // built above.
                        Results.SymbolOffset.SetValue(m_demodMeasurement.ResultCells.SymbolOffset.Value, m_demodMeasurement.ResultCells.SymbolOffset.TimeSpan);
                        Results.ResultTrace.SetValue(m_waveform, timeSpan);
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Adds the source interface providing the data to measurement, as well as its settings
        /// </summary>
        /// <param name="source">The sorces providing the acquired data</param>
        /// <param name="sourceSettings">the source settings from the source</param>
        public override void AddSource(IAcquisitionSourceInternal source, ISourceSettings sourceSettings)
        {
            base.AddSource(source, sourceSettings);

            m_rfSettings = sourceSettings as Lancer.Sources.IRFInputSourceSettings;

            m_freqInfo = m_measInfo as FrequencyVsTimeInformation;
            m_freqParamCells = m_paramCells as FrequencyVsTimeParameterCells;

            if (m_rfSettings != null && m_freqInfo != null && m_freqParamCells != null)
            {
                // Rescales the vertical range whenever the RF span range changes; the final
                // argument also covers the current range.
                helper.Add(m_rfSettings.Span, "RangeChanged", new EventHandler(OnSpanRangeChanged), true);
                helper.Initialize();
            }

        }

        /// <summary>
        /// Holds the span subscription added in AddSource and is disposed with the measurement.
        /// </summary>
        IsdbNotifyHelper helper = new IsdbNotifyHelper();

        public override void Dispose()
        {
            base.Dispose();
            helper.Dispose();
        }

        #region ISignalVsTimeMeasurement Members

        /// <summary>
        /// Gets the I/Q vs. Time parameters
        /// </summary>
        public ISignalVsTimeParameters Parameters
        {
            get { return m_cells.ParameterCells; }
        }

        /// <summary>
        /// Gets the I/Q vs. Time results
        /// </summary>
        public ISignalVsTimeResults Results
        {
            get { return m_cells.ResultCells; }
        }

        #endregion

        private void OnSpanRangeChanged(object sender, EventArgs e)
        {
            if (m_rfSettings != null && m_freqInfo != null && m_freqParamCells!= null)
            {
                double minFrequency, maxFrequency;
                // Only the upper bound of the span range is used.
                m_rfSettings.Span.GetRange(out minFrequency, out maxFrequency);

                // 120 MHz is the default vertical scale for the measurement
                double frequency = 120e6;

                // check if the high range scaling is valid
                if (maxFrequency > 200e6)
                {
                    frequency = maxFrequency;
                }

                // set the high range with the current bandwidth
                m_freqInfo.SetMaxVerticalScale(frequency );

                // notify the measurement of the new scaling so it can update.
                m_freqParamCells.ResetVerticalRanges();
            }
        }
    }
}
