using System;

namespace Zalrotor.RF.RSA.Shared
{
    public partial class IsdbNotifyHelper
    {
        /// <summary>
        /// Subscribes the local handler to the named event and, like <see cref="Add(object, EventHandler)"/>,
        /// calls it on <see cref="Initialize"/>.
        /// </summary>
        public IDisposable Add(object parameter, string eventName, EventHandler localHandler)
        {
            return Add(parameter, eventName, localHandler, true);
        }
    }
}
