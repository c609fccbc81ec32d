using Zalrotor.RF.RSA;
using Zalrotor.RF.RSA.Server;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.GPDigitalDemodAnalysis
{
  /// <summary>
  /// Represents the Error vs Time EVM measurement.
  /// </summary>
  internal class EVMVsTimeMeasurement : ErrorVsTimeMeasBase
  {
    /// <summary>
    /// Initializes a new instance of the EVMVsTimeMeasurement class.
    /// </summary>
    /// <param name="system">the RSA system object.</param>
    public EVMVsTimeMeasurement(IRSASystem system) : base(system, new EVMVsTimeInformation()) { }
  }
}
