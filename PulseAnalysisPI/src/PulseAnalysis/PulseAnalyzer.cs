/*
 * Declares PulseAnalyzer as an IPI implementation with an empty parameterless constructor.
 */
using Zalrotor.RF.RSA.PiNativeWrapperdll;
using Zalrotor.RF.Lancer.PulseAnalysis;

namespace PulseAnalysis
{
    public class PulseAnalyzer : IPI
    {
        public PulseAnalyzer()
        { }
    }    
}
