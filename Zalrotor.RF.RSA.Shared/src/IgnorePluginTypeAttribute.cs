using System;

namespace Zalrotor.RF.RSA.Shared
{
    /// <summary>
    /// This attribute tells the plugin loader to ignore the type it's attached to,
    /// if it is not listed in the RemoteLoaderParameters list of included types.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class IgnorePluginTypeAttribute : Attribute
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="IgnorePluginTypeAttribute"/> class.
        /// </summary>
        public IgnorePluginTypeAttribute()
        {
        }
    }
}
