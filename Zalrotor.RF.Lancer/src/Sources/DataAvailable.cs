namespace Zalrotor.RF.Lancer.Sources
{
   using System;
   using Zalrotor.RF.RSA.Shared;

   /// <summary>
   /// Enum of Continuous Time Source data available to Analysis.
   /// </summary>
   [Flags]
   public enum DataAvailable
   {
      /// <summary>
      /// Frequency DPSA data.
      /// </summary>
      FrequencyDPSA = 1
   }
    /// <summary>
    /// Enum supported Data Cache method 
    /// </summary>
    public enum DataCacheMode
    {
        /// <summary>
        /// Use file operation with in memory overflow handling
        /// </summary>
        FileWithInMemoryOperation,
        /// <summary>
        /// Use file operation with out memory overflow handling
        /// </summary>
        FileWithOutMemoryOperation,
        /// <summary>
        /// Use in memory operation only
        /// </summary>
        InMemoryCache
    }
    /// <summary>
    /// Interface to data comming from the CTSource.
    /// </summary>
    public interface ICTSourceDataRecord : IRecord
    {
        /// <summary>
        /// Gets the enumerates of data available.
        /// </summary>
        DataAvailable DataTypesAvailable { get; }

        /// <summary>
        /// Gets data related to Frequency Dpx acquisiion.
        /// </summary>
        IFrequencyDPSAData FrequencyDPSAData { get; }
    }


    /// <summary>
    /// Interface to the ContinousTime Data Settings
    /// </summary>
    public interface ICTDataSettings
    {
       /// <summary>
       /// Gets the Frequency DPSA Data Settings.
       /// </summary>
       IFrequencyDPSADataSettings FrequencyDPSADataSettings { get; }
    }
}
