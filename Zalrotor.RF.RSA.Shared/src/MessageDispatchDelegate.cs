namespace Zalrotor.RF.RSA.Shared
{
    /// <summary>
    /// Delivers a message to a listener.
    /// </summary>
    public delegate void MessageDispatchDelegate(string message);
}
