/*
 * Lets a client report whether data or a picture should be saved, receive the action to run, and
 * signal completion.
 */
namespace Zalrotor.RF.Lancer.Sources.SaveOnTrigger
{
   using System.Windows.Forms;

   using Zalrotor.RF.RSA.Shared;

   public interface ISaveOnTriggerClient
   {
      bool ShouldSaveData(string fileExtension);
      bool ShouldSavePicture(ImageFileFormat format);
      void ActionComplete();
      MethodInvoker PerformActionDelegate
      {
         set;
      }
   }
}
