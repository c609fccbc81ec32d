namespace Zalrotor.RF.RSA.PiNativeWrapperdll
{
    /// <summary>The application object of a PI plug-in, opened in the host application.</summary>
    public interface IPlugInApplication
    {
        void Open(IApplication app);
    }
}
