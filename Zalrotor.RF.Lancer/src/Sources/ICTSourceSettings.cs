namespace Zalrotor.RF.Lancer.Sources
{
   using Zalrotor.RF.RSA.Shared;

   /// <summary>
   /// Interface to the ContinousTime Source
   /// </summary>
   public interface ICTSourceSettings : ISourceSettings
   {
      /// <summary>
      /// Gets the mode the source is in.
      /// </summary>
      IEnumSetting<ContinuousTimeMode> Mode { get;}

      /// <summary>
      /// Gets the frequency dpx source settings.
      /// </summary>
      IFrequencyDPSASettings FrequencyDPSA { get; }
      
      /// <summary>
      /// Gets the frequency dpx source capabilities.
      /// </summary>
      IFrequencyDPSACapabilities FrequencyDPSACapabilities { get; }

      /// <summary>
      /// Gets multiple acq parameter.
      /// </summary>
      IBooleanSetting CTMultipleAcquisitions { get; }
   }
}
