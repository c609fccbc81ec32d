using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.GPAnalogDemod
{
    internal abstract partial class AnalogDemodVsTimeMeasBase
    {
        /// <summary>The analysis' settings as the measurements read them (measurement frequency, bandwidth, reference level).</summary>
        protected new ILancerAnalysisParameters SystemParameters
        {
            get { return base.SystemParameters as ILancerAnalysisParameters; }
        }
    }
}
