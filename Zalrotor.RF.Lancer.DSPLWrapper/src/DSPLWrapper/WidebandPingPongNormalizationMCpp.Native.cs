/*
 * Apply throws NotSupportedException with IFNormalization's NoHardware message; Wrap_Finalize
 * marks the object disposed and clears m_pDspl without calling DSPL.Delete.
 */
using System;

namespace Zalrotor.RF.Lancer.DSPLWrapper
{
    /// <summary>Plain stand-in (see IFNormalization): no hardware here.</summary>
    public unsafe partial class WidebandPingPongNormalizationMCpp
    {
        public void Apply(int[] coeff, int dataBits, int filterTaps, double minFreq, double maxFreq)
        {
            throw new NotSupportedException(IFNormalization.NoHardware);
        }

        void Wrap_Finalize()
        {
            m_disposed = true;
            m_pDspl = null;
        }
    }
}
