/*
 * Implements the channel power measurement shared by the single-carrier and multi-carrier layouts.
 * Setup snapshots the channel offsets and bandwidths, the RBW, filter, trace-point and averaging
 * settings, then sizes the span to cover the farthest channel edge plus an RBW guard and
 * configures the RF source. Setup must run before records arrive, because processing uses only
 * that snapshot. Each record is cut to the analysis window and handed to ACPRDSP for the spectrum
 * and channel powers. The results are then written to the result cells in one transaction.
 */
using System;
using Zalrotor.RF.Lancer.DSPLWrapper;
using Zalrotor.RF.Lancer.PluginsShared;
using Zalrotor.RF.Lancer.Sources;
using Zalrotor.RF.RSA.Server;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.GPRFAnalysis.ACPR
{
    /// <summary>
    /// The channel power measurement shared by Chan Power and ACPR (one main channel) and MCPR
    /// (several): acquires the span that holds every channel, computes the RBW spectrum and the power
    /// of each channel, and gives each channel relative to the reference channel.
    /// </summary>
    internal abstract class ACPRMeasurementBase : MeasurementBase, IACPRMeasurement
    {
        /// <summary>
        /// Indexed by the NumberTracePoints enum value cast to int. That enum's integer values must
        /// therefore run 0 to 4, in this order.
        /// </summary>
        static readonly int[] s_tracePoints = { 801, 2401, 4001, 8001, 10401 };
        ACPRParameterCells m_parameters;
        ACPRResultCells m_results;
        ACPRDSP m_dsp;
        IQArray m_iq = new IQArray();
        FloatArray m_trace = new FloatArray();
        ImplicitXWaveform m_waveform = new ImplicitXWaveform(0, false);

        /// <summary>
        /// Snapshots taken in Setup. m_offsets[i] and m_bandwidths[i] belong to m_channels[i], and
        /// the DSP call and the result loop rely on the three having equal length.
        /// </summary>
        IACPRChannelParameters[] m_channels = new IACPRChannelParameters[0];
        double[] m_offsets = new double[0], m_bandwidths = new double[0];
        double m_cf, m_span, m_rbw, m_rolloff, m_chipRate;
        int m_referenceChannel, m_tracePoints;
        ACPRFilterType m_filter;
        /// <summary>
        /// Set in Setup when there is no RF input source or no channel at all; while it is set,
        /// every record returns NoResults.
        /// </summary>
        bool m_setupFailure;

        protected ACPRMeasurementBase(IRSASystem system)
            : base(system)
        {
        }

        public IACPRParameters Parameters { get { return m_parameters; } }

        public IACPRResults Results { get { return m_results; } }

        protected override ParameterCellsBase ParameterCells { get { return m_parameters; } }

        public override void Initialize(IAnalysis analysis)
        {
            InitializeMeasurementStatusConditions(new StatusConditionInformation[0]);
            MakeDisposable(m_dsp = new ACPRDSP());
            base.Initialize(analysis);
        }

        protected override void CreateCells(InstrumentStateDatabase db, CompositeCell collection)
        {
            // The layout is multi-carrier only when the concrete measurement is MCPRMeasurement;
            // this choice sets the default main count and pair count.
            m_parameters = new ACPRParameterCells(db, "parameters", Analysis, this is MCPRMeasurement);
            m_results = new ACPRResultCells(db, "results", Analysis, m_parameters);
            collection.AddChild(m_parameters);
            collection.AddChild(m_results);
        }

        public override void ResetTraces()
        {
            base.ResetTraces();
            // Also clears the DSP's running average, so a trace reset starts averaging from
            // scratch.
            m_dsp.ResetAveraging();
        }

        /// <summary>
        /// Reads the channels and settings, and asks the source for a span holding every channel plus
        /// the RBW filter guard on each side.
        /// </summary>
        public override void Setup()
        {
            base.Setup();
            int averages;
            // All parameter reads share one transaction. The copies taken here are what
            // InternalProcessRecord and Compute use until the next Setup.
            using (Sys.ISDB.BeginTransaction())
            {
                m_channels = m_parameters.ChannelParametersCollection.ChannelParameters;
                m_offsets = new double[m_channels.Length];
                m_bandwidths = new double[m_channels.Length];
                for (int i = 0; i < m_channels.Length; i++)
                {
                    m_offsets[i] = m_channels[i].FrequencyOffset.Value;
                    m_bandwidths[i] = m_channels[i].Bandwidth.Value;
                }
                m_referenceChannel = (int)m_parameters.ReferenceChannel.Value;
                m_cf = m_parameters.CenterFrequency.Value;
                m_rbw = m_parameters.RBW.Value;
                m_filter = m_parameters.ChannelFilter.Value;
                m_rolloff = m_parameters.RRCRolloff.Value;
                m_chipRate = m_parameters.ChipRate.Value;
                m_tracePoints = s_tracePoints[(int)m_parameters.NumberTracePoints.Value];
                // Averaging off means an average count of 1; otherwise the Averages value is
                // truncated to int.
                averages = m_parameters.AverageMode.Value == ACPRAverageMode.Off ? 1 : (int)m_parameters.Averages.Value;
            }
            double extent = 0;
            for (int i = 0; i < m_channels.Length; i++)
            {
                // Extent is the farthest channel edge from the center. In the default
                // single-carrier layout, Upper2 sits at 10 MHz with a 3.84 MHz bandwidth, giving
                // 10e6 + 1.92e6 = 11.92 MHz.
                extent = Math.Max(extent, Math.Abs(m_offsets[i]) + m_bandwidths[i] / 2);
            }
            m_dsp.SetAverageCount(averages);
            m_dsp.ResetAveraging();
            // The span is twice the extent plus the guard, counted in RBW multiples. With an 11.92
            // MHz extent, a 30 kHz RBW and guard factor g, the span is 2 × (11.92e6 + g × 30e3)
            // Hz.
            m_span = 2 * (extent + m_dsp.GetRBWGuardFactor() * m_rbw);

            SourceInterfaces rfSource = GetSource(typeof(IRFInputSourceSettings));
            m_setupFailure = rfSource == null || m_channels.Length == 0;
            if (!m_setupFailure)
            {
                IRFInputSourceSettings settings = rfSource.Settings as IRFInputSourceSettings;
                // About ten RBW filter lengths, so the spectrum is averaged over several frames.
                SetAnalysisLength(25.0 / m_rbw, 0.0);
                settings.CenterFrequency.Value = m_cf;
                settings.Span.Value = m_span;
                settings.MultipleAcquisitions.Value = false;
            }
        }

        protected override ProcessDataResult InternalProcessRecord(string dataSourceType, int dataSourceIndex,
            IRecordSetCollection recordSets, IRecordInformation recordInfo, bool singleShot, bool recordSet, out bool lastInRecordSet)
        {
            lastInRecordSet = false;
            if (m_setupFailure)
            {
                return ProcessDataResult.NoResults;
            }
            // The recordset is requested at m_span, the same width Setup gave the source.
            IIQData iqData = GetIQDataFromRecordset(recordSets, recordInfo, recordSet, m_span);
            IRFInputDataSettings settings = iqData == null ? null : iqData.GetDataSettingsObject() as IRFInputDataSettings;
            // A zero sampling frequency would make 1 / fs and the analysis duration infinite, so
            // it is treated as no data.
            if (settings == null || settings.SamplingFrequency == 0.0)
            {
                return ProcessDataResult.NoResults;
            }
            double fs = settings.SamplingFrequency;
            int acqStart, acqLength, analysisStart, analysisLength, measStart, symbols;
            bool shorter;
            double analysisStartTime;
            // If no analysis window fits in the acquired samples, the record gives no results.
            if (!GetAnalysisWindow(iqData, 1.0 / fs, (int)settings.AcquisitionSamples, 0, 20, -1, out acqStart, out acqLength,
                out analysisStart, out analysisLength, out measStart, out symbols, out shorter, out analysisStartTime, 0.0))
            {
                return ProcessDataResult.NoResults;
            }
            // Samples are read from the acquisition start plus the analysis offset into the reused
            // m_iq buffer.
            if (!iqData.GetData(acqStart + analysisStart, analysisLength, m_iq))
            {
                return ProcessDataResult.NoResults;
            }
            AcquisitionTimeSpan timeSpan = new AcquisitionTimeSpan(iqData.Timestamp, analysisStartTime, analysisLength / fs, iqData.ID, iqData.RecordSetID);
            Compute(m_iq, fs, timeSpan);
            // Each record yields a complete result by itself, so it is reported as the last one in
            // its record set.
            lastInRecordSet = true;
            return ProcessDataResult.FullResultsComplete;
        }

        /// <summary>
        /// Spectrum and channel powers of IQ samples at the center frequency into the results: the
        /// reference channel in watts, the others as power ratios to it.
        /// </summary>
        internal void Compute(IQArray iq, double fs, AcquisitionTimeSpan timeSpan)
        {
            // The DSP fills the powers in channel order, matching m_offsets and m_bandwidths.
            double[] powers = new double[m_channels.Length];
            m_trace.Count = m_tracePoints;
            // The DSP fills m_trace with m_tracePoints spectrum points across the span. It returns
            // the RBW it actually used, which is reported apart from the requested one.
            double actualRbw = m_dsp.Compute(iq, fs, m_rbw, m_span, m_offsets, m_bandwidths, m_filter, m_rolloff, m_chipRate, m_trace, powers);
            m_waveform.SetCount(m_tracePoints);
            for (int i = 0; i < m_tracePoints; i++)
            {
                m_waveform.setYMax(i, m_trace[i]);
            }
            // The x axis runs from the center minus half the span to the center plus half. For
            // example, a 1 GHz center with a 24 MHz span maps the points from 988 MHz to 1012 MHz.
            m_waveform.SetXScaling(m_cf - m_span / 2, m_cf + m_span / 2, UnitsType.Hz);
            // An out-of-range reference index leaves reference as NaN, which makes every
            // non-reference ratio NaN as well.
            double reference = m_referenceChannel >= 0 && m_referenceChannel < powers.Length ? powers[m_referenceChannel] : double.NaN;
            using (Sys.ISDB.BeginTransaction())
            {
                m_results.SpectrumTrace.SetValue(m_waveform, timeSpan);
                m_results.ReferencePower.SetValue(reference, timeSpan, UnitsType.W);
                m_results.ActualResolutionBandwidth.SetValue(actualRbw, timeSpan);
                for (int i = 0; i < m_channels.Length; i++)
                {
                    // Result cells are looked up by channel name; a channel without a cell is
                    // skipped.
                    IScalarResult cell = m_results.GetChannelPower(m_channels[i].Name);
                    if (cell != null)
                    {
                        if (i == m_referenceChannel)
                        {
                            cell.SetValue(powers[i], timeSpan, UnitsType.W);
                        }
                        else
                        {
                            // For example, a 1e-3 W reference and a channel at 1e-6 W store the
                            // unitless ratio 1e-3, which is −30 dB.
                            cell.SetValue(powers[i] / reference, timeSpan, UnitsType.None);
                        }
                    }
                }
            }
        }
    }
}
