using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.GPDigitalDemodAnalysis
{
    /// <summary>
    /// View of the phase error vs time measurement.
    /// </summary>
    internal class PhaseErrorVsTimeView : ErrorVsTimeView
    {
        public PhaseErrorVsTimeView(IRSASystem system, IMeasurement measurement, int viewId)
            : base(system, measurement, viewId)
        {
        }
    }
}
