namespace Zalrotor.RF.Lancer.GPRFAnalysis.PhaseNoise
{
    /// <summary>
    /// No measurement calls the phase noise engine (its cells and controls only compile); only the release is here.
    /// </summary>
    public partial class PhaseNoiseWrapper
    {
        unsafe void DisposeNative()
        {
            DSPL.Delete(pDSP);
            DSPL.VecCplx32.Delete(m_cplxVector);
            DSPL.VecReal32.Delete(m_real32Vector);
            pDSP = null;
            m_cplxVector = null;
            m_real32Vector = null;
        }
    }
}
