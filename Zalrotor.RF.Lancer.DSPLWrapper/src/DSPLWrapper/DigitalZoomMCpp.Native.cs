namespace Zalrotor.RF.Lancer.DSPLWrapper
{
    /// <summary>
    /// Plain stand-in: only its release is here; its engine in the DSPL replacement is a bare type.
    /// </summary>
    unsafe public partial class DigitalZoomMCpp
    {
        void ReleaseNative()
        {
            m_disposed = true;
            DSPL.Delete(pDZ);
            pDZ = null;
        }
    }
}
