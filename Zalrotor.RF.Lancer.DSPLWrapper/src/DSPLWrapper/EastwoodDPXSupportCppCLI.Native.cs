namespace Zalrotor.RF.Lancer.DSPLWrapper
{
    /// <summary>
    /// Plain stand-in: only its release is here; its engine in the DSPL replacement is a bare type.
    /// </summary>
    unsafe public partial class EastwoodDPXSupportCppCLI
    {
        void ReleaseNative()
        {
            DSPL.Delete(m_pDPXSupport);
            m_pDPXSupport = null;
        }
    }
}
