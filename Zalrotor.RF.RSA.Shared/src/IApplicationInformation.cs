/*
 * Read-only description of the application: icon, splash image, product type and name, main window
 * name, application files directory and options classification.
 */
namespace Zalrotor.RF.RSA.Shared
{
    using System.Drawing;

    public interface IApplicationInformation
    {
        Icon AppIcon { get;}
        Image SplashImage { get; }
        string ProductType {  get; }
        string MainWindowName { get; }
        string AppFilesDirectory { get; }
        string ProductName { get; }
        ProductClassification OptionsClassification { get; }
        
    }
}
