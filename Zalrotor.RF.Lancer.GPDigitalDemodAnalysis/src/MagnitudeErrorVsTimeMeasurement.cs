using Zalrotor.RF.RSA;
using Zalrotor.RF.RSA.Server;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.GPDigitalDemodAnalysis
{
  /// <summary>
  /// Represents the Mag error vs time measurement.
  /// </summary>
  internal class MagnitudeErrorVsTimeMeasurement : ErrorVsTimeMeasBase
  {
    /// <summary>
    /// Initializes a new instance of the MagnitudeErrorVsTimeMeasurement class.
    /// </summary>
    /// <param name="system">the RSA system.</param>
    public MagnitudeErrorVsTimeMeasurement(IRSASystem system) : base(system, new MagnitudeErrorInformation()) { }
  }
}
