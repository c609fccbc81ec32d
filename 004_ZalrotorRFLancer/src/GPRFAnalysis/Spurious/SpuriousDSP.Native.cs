using Zalrotor.RF.Lancer.DSPLWrapper;

namespace Zalrotor.RF.Lancer.GPRFAnalysis.Spurious
{
    /// <summary>
    /// The spurious engine calls are filled by the plug-in issue (GP RF analysis); here are the
    /// filter-to-window mapping and the release.
    /// </summary>
    public partial class SpuriousDSP
    {
        static DSPL.WindowType ConvertToWindowType(Filter filter)
        {
            switch (filter)
            {
                case Filter.MIL6dB:
                    return DSPL.WindowType.Mil6dB;
                case Filter.CISPR:
                    return DSPL.WindowType.CISPR;
                default:
                    return DSPL.WindowType.Gaussian;
            }
        }

        unsafe void DisposeNative()
        {
            if (!disposed)
            {
                disposed = true;
                DSPL.Delete(pDSP);
                DSPL.Free(pRangeSettings);
                DSPL.VecCplx32.Delete(vecCplx32);
                DSPL.VecReal32.Delete(vecReal32);
                pDSP = null;
                pRangeSettings = null;
            }
        }
    }
}
