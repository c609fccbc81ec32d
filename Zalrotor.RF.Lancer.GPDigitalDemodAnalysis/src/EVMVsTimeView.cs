using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.GPDigitalDemodAnalysis
{
    /// <summary>
    /// View of the EVM vs time measurement.
    /// </summary>
    internal class EVMVsTimeView : ErrorVsTimeView
    {
        public EVMVsTimeView(IRSASystem system, IMeasurement measurement, int viewId)
            : base(system, measurement, viewId)
        {
        }
    }
}
