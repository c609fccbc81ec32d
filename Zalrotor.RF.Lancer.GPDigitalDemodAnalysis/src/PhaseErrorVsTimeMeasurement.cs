using Zalrotor.RF.RSA;
using Zalrotor.RF.RSA.Server;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.GPDigitalDemodAnalysis
{
  /// <summary>
  /// Represents the phase error vs time measurement.
  /// </summary>
  internal class PhaseErrorVsTimeMeasurement : ErrorVsTimeMeasBase
  {
    /// <summary>
    /// Initializes a new instance of the PhaseErrorVsTimeMeasurement class.
    /// </summary>
    /// <param name="system">the RSA system object.</param>
    public PhaseErrorVsTimeMeasurement(IRSASystem system) : base(system, new PhaseErrorInformation()) { }
  }
}
