namespace Zalrotor.RF.Lancer.GPRFAnalysis.PhaseNoise
{
    /// <summary>
    /// The phase noise engine is filled by the plug-in issue (GP RF analysis); only the release is here.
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
