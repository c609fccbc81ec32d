using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.GPDigitalDemodAnalysis
{
    /// <summary>
    /// View of the magnitude error vs time measurement.
    /// </summary>
    internal class MagnitudeErrorVsTimeView : ErrorVsTimeView
    {
        public MagnitudeErrorVsTimeView(IRSASystem system, IMeasurement measurement, int viewId)
            : base(system, measurement, viewId)
        {
        }
    }
}
