using System;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.DSPLWrapper
{
    /// <summary>
    /// Plain stand-in: hardware IF/LF normalization calibrates the acquisition hardware, which is not
    /// here. The Apply/Set calls refuse; setup and release work.
    /// </summary>
    unsafe public partial class IFNormalization
    {
        internal const string NoHardware = "Hardware normalization is not available: no acquisition hardware here.";

        public void SetSourceResp(DoubleArray normSrcFreq, DoubleArray normSrcMag, DoubleArray normSrcPha, double minFreq, double maxFreq)
        {
            throw new NotSupportedException(NoHardware);
        }

        public void SetRFCalResp(FreqBandNo band, DoubleArray rfFreq, DoubleArray rfMag, DoubleArray rfPha, double minFreq, double maxFreq)
        {
            throw new NotSupportedException(NoHardware);
        }

        public virtual void GetFilterProperties(out double gain, out double groupDelay)
        {
            gain = 0;
            groupDelay = 0;
        }

        void ReleaseNative()
        {
            m_disposed = true;
            m_pDspl = null;
        }
    }
}
