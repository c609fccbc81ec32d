/*
 * Computes instantaneous frequency over time from IQ data, and keeps the vertical scale limit in
 * step with the RF span range. AddSource casts the source settings, measurement information and
 * parameter cells to their frequency-specific types. Only when all three casts succeed does it
 * subscribe to span range changes. From then on, OnSpanRangeChanged recomputes the maximum
 * vertical scale and resets the vertical ranges.
 */
using System;
using Zalrotor.RF.RSA.Shared;
using Zalrotor.RF.Lancer.Sources;

namespace Zalrotor.RF.Lancer.Measurements
{
    internal class FrequencyVsTimeMeasurement : SignalVsTimeMeasurement
    {
        private IRFInputSourceSettings m_rfSettings;
        private FrequencyVsTimeInformation m_freqInfo;
        private FrequencyVsTimeParameterCells m_freqParamCells;
        private IsdbNotifyHelper helper = new IsdbNotifyHelper();

        public FrequencyVsTimeMeasurement(IRSASystem system )
            : base( system, new FrequencyVsTimeInformation() )
        {
        }

        #region protected functions

        /// <summary>
        /// Call the ProcessResult function.
        /// </summary>
        protected override void ProcessResult( double sampleRate, FloatArray resultArray,
                                          IQArray data, int start, int length,
                                          AcquisitionTimeSpan timeSpan )
        {
            // The sample rate is narrowed to float for the DSP call; the frequency values for
            // samples start to start + length are written into resultArray.
            m_dsplMeas.Frequency( resultArray, data, (float)sampleRate, start, length );
        }

        #endregion

        #region IMeasurement Initialization

        /// <summary>
        /// Adds a source to the current collection of available sources.
        /// </summary>
        /// <param name="source">The <see cref="IAcquisitionSourceInternal"/> to add.</param>
        /// <param name="sourceSettings">The <see cref="ISourceSettings"/> that control <paramref name="source"/>.</param>
        public override void AddSource(IAcquisitionSourceInternal source, ISourceSettings sourceSettings)
        {
            base.AddSource(source, sourceSettings);

            // Each 'as' cast yields null when the object is of another type, and then the span
            // subscription below is skipped.
            m_rfSettings = sourceSettings as IRFInputSourceSettings;
            m_freqInfo = m_measurement as FrequencyVsTimeInformation;
            m_freqParamCells = m_paramCells as FrequencyVsTimeParameterCells;
            if (m_rfSettings != null && m_freqInfo != null && m_freqParamCells != null)
            {
                helper.Add(m_rfSettings.Span, "RangeChanged", OnSpanRangeChanged, true);
                helper.Initialize();
            }
        }

        public override void Dispose()
        {
            base.Dispose();
            // The base is disposed before the helper that holds the span range subscription.
            helper.Dispose();
        }

        #endregion

        #region Event handling

        private void OnSpanRangeChanged(object sender, EventArgs e)
        {
            // m_freqParamCells is not tested here, but this handler is only registered after all
            // three casts succeeded.
            if (m_rfSettings != null && m_freqInfo != null)
            {
                double min, max;
                m_rfSettings.Span.GetRange(out min, out max);
                // The limit stays at 120 MHz unless the span maximum exceeds 200 MHz. For example,
                // a maximum of 180e6 leaves 120e6, while 500e6 sets 500e6.
                double newMaxVerticalScale = 120.0E6;
                if (max > 200.0E6)
                {
                    newMaxVerticalScale = max;
                }

                m_freqInfo.SetMaxVerticalScale( newMaxVerticalScale );
                // The ranges are reset after the new maximum is stored, so the reset sees the
                // updated limit.
                m_freqParamCells.ResetVerticalRanges();
            }
        }
        #endregion
    }
}
