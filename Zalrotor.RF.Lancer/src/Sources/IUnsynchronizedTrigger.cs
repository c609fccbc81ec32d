namespace Zalrotor.RF.Lancer.Sources
{
   /// <summary>
   /// Exposes the sub-sample trigger position remainder that is left over when the trigger source
   /// runs on a different time base than the data path.
   /// </summary>
   public interface IUnsynchronizedTrigger
   {
      /// <summary>
      /// The fractional difference remaining after computing the difference in trigger event positions between FPGA and the DDC ddc210.StatusTriggerDelta
      /// It includes any additional hardware trigger delays in FPGA based triggers sources not compensated for in the DDC
      /// It is fractional sample remainder of the trigger position between DDC resolution (1/2 sample) and sample resolution when FPGA triggers are used
      /// This value can be added to trigger position to calculate more exact time difference between trigger and aquired samples
      /// Computed where [positive TriggerPositionSubsampleRemainder is FPGA FINER than DDC] 
      /// </summary>
      decimal TriggerPositionSubsampleRemainder { get; }
   }
}
