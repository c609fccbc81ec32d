/*
 * Error System Shared Interfaces
 */

namespace Zalrotor.RF.RSA.Shared
{
    /// <summary>
    /// Register pairs a delegate of this shape with an errorContext object, and both this delegate
    /// and IErrorSystemClient.ProcessError receive an Error together with such a context.
    /// </summary>
    public delegate void ErrorSystemDelegate(Error error, object errorContext);

    public interface IErrorSystem
    {
        void Register(ErrorSystemDelegate d, object errorContext);
        void Unregister();
        void CreationComplete();
        void LogError(string message);
        void LogError(Error error);
    }

    public interface IErrorSystemClient
    {
        void ProcessError(Error error, bool broadcast, object errorContext);
    }
}
