using System;

using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.Sources
{
    /// <summary>
    /// Serializable acquisition settings for an RF input source; every property is stored as given,
    /// with no range checks.
    /// </summary>
    [Serializable()]
    public class RFDataSettings : IRFInputDataSettings, IAcquisitionDataProperties
    {
        private uint acqSamples;
        private uint preAcqSamples;
        private uint postAcqSamples;
        private double atten;
        private double cf;
        private double acqCF;
        private bool dither;
        private bool preamp;
        private double refLevel;
        private double span;
        private double samplingFreq;
        private double acqBW;
        private double maxSamplFreq;
        private double maxSpan;
        private bool multiAcq;
        private bool hiResMode;

        #region IRFInputDataSettings Members

        /// <summary>
        /// Number of samples in one acquisition
        /// </summary>
        public uint AcquisitionSamples
        {
            get
            {
                return acqSamples;
            }
            set
            {
                acqSamples = value;
            }
        }

        /// <summary>
        /// Number of samples prior to an acquisition
        /// </summary>
        public uint PreAcquisitionSamples
        {
            get
            {
                return preAcqSamples;
            }
            set
            {
                preAcqSamples = value;
            }
        }

        /// <summary>
        /// Number of samples after an acquisition
        /// </summary>
        public uint PostAcquisitionSamples
        {
            get
            {
                return postAcqSamples;
            }
            set
            {
                postAcqSamples = value;
            }
        }

        /// <summary>
        /// Attenuation value of the RF Input signal
        /// </summary>
        public double Attenuation
        {
            get
            {
                return atten;
            }
            set
            {
                atten = value;
            }
        }

        /// <summary>
        /// Center frequency value of the RF Input signal
        /// </summary>
        public double CenterFrequency
        {
            get
            {
                return cf;
            }
            set
            {
                // Setting the center frequency always overwrites the acquisition center frequency
                // as well; the two can only differ if acqCF changes elsewhere.
                acqCF = cf = value;
            }
        }

        /// <summary>
        /// Acquisition Center frequency, set together with the Center frequency.
        /// </summary>
        public double AcquisitionCenterFrequency
        {
            // Read-only here; it follows CenterFrequency.
            get
            {
                return acqCF;
            }
        }

        /// <summary>
        /// Dither state of the source
        /// </summary>
        public bool DitherOn
        {
            get
            {
                return dither;
            }
            set
            {
                dither = value;
            }
        }

        /// <summary>
        /// Preamp state of the source
        /// </summary>
        public bool Preamp
        {
            get
            {
                return preamp;
            }
            set
            {
                preamp = value;
            }
        }

        /// <summary>
        /// Reference level of the RF source
        /// </summary>
        public double ReferenceLevel
        {
            get
            {
                return refLevel;
            }
            set
            {
                refLevel = value;
            }
        }

        /// <summary>
        /// Span value of the RF Input signal
        /// </summary>
        public double Span
        {
            get
            {
                return span;
            }
            set
            {
                span = value;
            }
        }

        /// <summary>
        /// Current sampling frequency of the RF Input source
        /// </summary>
        public double SamplingFrequency
        {
            get
            {
                return samplingFreq;
            }
            set
            {
                samplingFreq = value;
            }
        }

        /// <summary>
        /// Acquisition bandwidth of the source
        /// </summary>
        public double AcquisitionBandwidth
        {
            get
            {
                return acqBW;
            }
            set
            {
                acqBW = value;
            }
        }

        /// <summary>
        /// Maximum sampling frequency of the input source
        /// </summary>
        public double MaxBoardSamplingFrequency
        {
            get
            {
                return maxSamplFreq;
            }
            set
            {
                maxSamplFreq = value;
            }
        }

        /// <summary>
        /// Maximum span of the input source
        /// </summary>
        public double MaxBoardSpan
        {
            get
            {
                return maxSpan;
            }
            set
            {
                maxSpan = value;
            }
        }

        /// <summary>
        /// Flag indicating whether continous multi-acquisition is on or not
        /// </summary>
        public bool MultipleAcquisitions
        {
            get
            {
                return multiAcq;
            }
            set
            {
                multiAcq = value;
            }
        }

        /// <summary>
        /// Always reports true; no setting here is ever checked.
        /// </summary>
        public bool ValidSettings
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// Flag indicating if the source is in hi resolution mode or not
        /// </summary>
        public bool HiResolutionMode
        {
            get
            {
                return hiResMode;
            }
            set
            {
                hiResMode = value;
            }
        }
        #endregion

        #region IAcquisitionDataProperties Members

        /// <summary>
        /// The settings the record was acquired with, one "name: value" line each.
        /// </summary>
        public override string ToString()
        {
            FormattedDoubleNumber f = new FormattedDoubleNumber();
            return "Center frequency: " + f.ToString(cf, UnitsType.Hz) + "\r\n" +
                "Span: " + f.ToString(span, UnitsType.Hz) + "\r\n" +
                "Acquisition bandwidth: " + f.ToString(acqBW, UnitsType.Hz) + "\r\n" +
                "Sampling frequency: " + f.ToString(samplingFreq, UnitsType.Hz) + "\r\n" +
                "Acquisition samples: " + acqSamples + "\r\n" +
                "Reference level: " + f.ToString(refLevel, UnitsType.dBm) + "\r\n" +
                "Attenuation: " + f.ToString(atten, UnitsType.dB);
        }
        #endregion
    }
}
