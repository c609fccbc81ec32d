/*
 * Holds one snapshot of the acquisition parameters (center frequencies, reference level, span,
 * bandwidth, sample counts, sampling rates and board limits) behind read-only getters, so
 * consumers read a fixed copy while the live settings keep changing. Values change only through
 * the three setters. SetValues fills the full frequency and sample set. SetSampleValues refreshes
 * just the sample counts and rate limits, keeping the frequency and level values from the last
 * SetValues call. SetValid flags the snapshot as usable, independently of the values it carries.
 */
using System;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.Sources
{
    /// <summary>
    /// Class from which settings will be copied at the start of a measurement and uses to avoid
    /// synchronization issues going to the instrument.
    /// </summary>
    public class RFInputDataSettings : IRFInputDataSettings
    {
        #region Fields

        private double m_attenuation;
        private double m_cf;
        private double m_acqCF;
        private double m_refLevel;
        private double m_span;
        private double m_acqBW;
        private uint m_acqSamples;
        private uint m_preAcqSamples;
        private uint m_postAcqSamples;
        private double m_sampleFreq;
        private double m_sampleClock;
        private double m_maxSpan;
        private bool m_ditherOn;
        private bool m_preamp;
        private bool m_multipleAcquisitions;
        /// <summary>
        /// Starts false, so a newly built instance reports invalid until SetValid(true) is called;
        /// SetValues and SetSampleValues do not touch it.
        /// </summary>
        private bool m_valid;

        #endregion

        #region Constructors

        public RFInputDataSettings()
        {
        }

        #endregion

        public bool ValidSettings
        {
            get { return m_valid; }
        }

        #region IRFInputDataSettings Members

        /// <summary>
        /// Explicit interface implementation: this flag, Preamp and DitherOn can be read only
        /// through an IRFInputDataSettings reference, not on the class type itself.
        /// </summary>
        bool IRFInputDataSettings.MultipleAcquisitions
        {
            get { return m_multipleAcquisitions; }
        }

        bool IRFInputDataSettings.Preamp
        {
            get { return m_preamp; }
        }

        bool IRFInputDataSettings.DitherOn
        {
            get { return m_ditherOn; }
        }

        public double CenterFrequency
        {
            get { return m_cf; }
        }

        public double AcquisitionCenterFrequency
        {
            get { return m_acqCF; }
        }

        public double ReferenceLevel
        {
            get { return m_refLevel; }
        }

        public double Span
        {
            get { return m_span; }
        }

        public double AcquisitionBandwidth
        {
            get { return m_acqBW; }
        }

        public uint AcquisitionSamples
        {
            get { return m_acqSamples; }
        }

        public uint PreAcquisitionSamples
        {
            get { return m_preAcqSamples; }
        }

        public uint PostAcquisitionSamples
        {
            get { return m_postAcqSamples; }
        }

        public double SamplingFrequency
        {
            get { return m_sampleFreq; }
        }

        /// <summary>
        /// Returns the maxBoardSamplingFreq argument last passed to SetValues or SetSampleValues,
        /// which is kept in m_sampleClock.
        /// </summary>
        public double MaxBoardSamplingFrequency
        {
            get { return m_sampleClock; }
        }


        public double MaxBoardSpan
        {
            get
            {
                return m_maxSpan;
            }
        }

        public double Attenuation
        {
            get { return m_attenuation; }
        }

        /// <summary>
        /// Overwrites every frequency, level and sample field in one call and also forces dither
        /// on; attenuation, preamp, multiple-acquisition and the valid flag keep their previous
        /// values.
        /// </summary>
        public void SetValues(
            double cf, double acqCF, double refLevel,
            double span, double acqBW, uint numAcqSamples,
            uint numPreAcqSamples,
            uint numPostAcqSamples,
            double sampleFreq, double maxBoardSamplingFreq, double maxBoardSpan)
        {
            m_cf = cf;
            m_acqCF = acqCF;
            m_refLevel = refLevel;
            m_span = span;
            m_acqBW = acqBW;
            m_acqSamples = numAcqSamples;
            m_preAcqSamples = numPreAcqSamples;
            m_postAcqSamples = numPostAcqSamples;
            m_sampleFreq = sampleFreq;
            m_sampleClock = maxBoardSamplingFreq;
            m_maxSpan = maxBoardSpan;
            m_ditherOn = true;
        }
        /// <summary>
        /// Updates only the sample counts, sampling frequency and board limits, leaving center
        /// frequencies, reference level, span, bandwidth and dither as the last SetValues call left
        /// them.
        /// </summary>
        public void SetSampleValues(
            uint numAcqSamples,
            uint numPreAcqSamples,
            uint numPostAcqSamples,
            double sampleFreq, double maxBoardSamplingFreq, double maxBoardSpan)
        {
            m_acqSamples = numAcqSamples;
            m_preAcqSamples = numPreAcqSamples;
            m_postAcqSamples = numPostAcqSamples;
            m_sampleFreq = sampleFreq;
            m_sampleClock = maxBoardSamplingFreq;
            m_maxSpan = maxBoardSpan;
        }
        public void SetValid(bool valid)
        {
            m_valid = valid;
        }
        #endregion
    }
}
