using System;

namespace Zalrotor.RF.RSA.Shared
{
    /// <summary>
    /// Defines Hz constants to be used for attribute posHz; allows for offset mode customization capability in future
    /// </summary>
    [Serializable()]
    public enum OffsetMode
    {
        /// <summary>
        /// Values are ordinal codes, not Hz; Undefined marks no offset position.
        /// </summary>
        End = 0,
        Mid = 1,
        Beginning = 2,
        Undefined = 3
    }
}
