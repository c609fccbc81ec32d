namespace Zalrotor.RF.Lancer.GPAnalogDemod
{
  using Zalrotor.RF.RSA.Shared;
  /// <summary>
  /// Adds only the carrier amplitude detection mode to the shared demodulation settings.
  /// </summary>
  public interface IAmParameters : IAnalogDemodVsTimeParameters, IDefaultable
  {
      /// <summary>
      /// Gets carrier indication mode parameter
      /// </summary>
      IEnumParameter<CarrierAmplitudeDetect> CarrierAmplitudeDetectType { get; }

  }

  
}
