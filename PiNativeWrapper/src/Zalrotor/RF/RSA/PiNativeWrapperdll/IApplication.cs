namespace Zalrotor.RF.RSA.PiNativeWrapperdll
{
    /// <summary>The application a PI plug-in is opened in.</summary>
    public interface IApplication
    {
    }
}
