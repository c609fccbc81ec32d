using Zalrotor.RF.RSA.PiManagedLib;
using Zalrotor.RF.RSA.PiNativeWrapperdll;
using AnR.ProductOptions;
using PulseAnalysisShared;

namespace PulseAnalysis
{
    /// <summary>
    /// Plug-in entry type for the Pulse analysis; it holds no state and the constructor does
    /// nothing.
    /// </summary>
    public class PulseAnalyzer : IPI
    {
        public PulseAnalyzer()
        { }
    }    
}
