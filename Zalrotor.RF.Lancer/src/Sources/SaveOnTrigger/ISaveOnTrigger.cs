/*
 * Groups the settings for saving on a trigger: whether to save data in a chosen format, whether to
 * save a picture, and an optional cap on saves.
 */
namespace Zalrotor.RF.Lancer.Sources.SaveOnTrigger
{
   using Zalrotor.RF.RSA.Shared;

   public interface ISaveOnTrigger
   {
      IBooleanParameter SaveData { get; }
      IArrayParameter<string> AvailableSaveDataFormats { get; }
      INumericParameter SelectedSaveDataFormat { get; }
      IBooleanParameter SavePicture { get; }
      IEnumParameter<ImageFileFormat> SavePictureFormat { get; }
      IBooleanParameter EnableMaxSaves { get; }
      INumericParameter MaxSaves { get; }
   }
}
