using Zalrotor.RF.Lancer.DSPLWrapper;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.GPRFAnalysis.ACPR
{
    /// <summary>
    /// The half of ACPRDSP that creates the DSPL channel power engine and runs it.
    /// </summary>
    unsafe public partial class ACPRDSP
    {
        DSPL.VecCplx32* m_iq;

        public ACPRDSP()
        {
            pAcprDsp = DSPL.ACLR.New();
            m_iq = DSPL.VecCplx32.New(0);
        }

        /// <summary>
        /// Spectrum trace (dBm, tracePoints over span around the IQ center) and the power (W) of each channel
        /// given by its offset from the center and its bandwidth, through the channel filter; averaged as set
        /// by SetAverageCount. Returns the actual RBW.
        /// </summary>
        public double Compute(IQArray iq, double sampleRate, double rbw, double span, double[] offsets, double[] bandwidths,
            ACPRFilterType filter, double rolloff, double chipRate, FloatArray trace, double[] channelPowers)
        {
            Helper.CopyIQ32(iq, m_iq, 0, iq.Count);
            float[] t = new float[trace.Count];
            double actualRbw;
            DSPL.Engine<DSPL.ACLREngine>(pAcprDsp).Compute(m_iq, sampleRate, rbw, t.Length, span, offsets, bandwidths,
                filter == ACPRFilterType.RootRaisedCosine, rolloff, chipRate, t, channelPowers, out actualRbw);
            for (int i = 0; i < t.Length; i++)
            {
                trace[i] = t[i];
            }
            return actualRbw;
        }
    }
}
