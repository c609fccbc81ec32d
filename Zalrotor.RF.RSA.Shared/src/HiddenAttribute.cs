using System;

namespace Zalrotor.RF.RSA.Shared
{
    /// <summary>
    /// Hides a member from the programmatic (remote) interface.
    /// </summary>
    [AttributeUsage(AttributeTargets.All)]
    public sealed class HiddenAttribute : Attribute
    {
    }
}
