namespace Zalrotor.RF.Lancer.Sources
{
   using System;
   using Zalrotor.RF.RSA.Shared;

   /// <summary>
   /// Enum of Continuous Time modes.
   /// </summary>
   public enum ContinuousTimeMode
   {
      /// <summary>
      /// Frequency DPSA Mode
      /// </summary>
      FrequencyDPSA,

      /// <summary>
      /// Source in inactive state.
      /// </summary>
      Inactive
   }

   /// <summary>
   /// Explicit values keep the codes stable when stored or compared as integers. PartiallyWritten
   /// lies between NotWritten and Completed, so an ordered comparison reads as progress.
   /// </summary>
   public enum PhysicalFileStatus
   {
      /// <summary>
      /// Nothing written yet.
      /// </summary>
      NotWritten = 0,
      /// <summary>
      /// Writing has started but is not finished.
      /// </summary>
      PartiallyWritten = 1,
      /// <summary>
      /// All data written.
      /// </summary>
      Completed = 2
   }
}
