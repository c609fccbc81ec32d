using System;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.GPDigitalDemodAnalysis
    {
    /// <summary>
    /// Setting for how the full measurement bandwidth is determined
    /// </summary>
    [System.SerializableAttribute()]
    public enum MeasurementBWType
        {
        /// <summary>
        /// Values are explicit because the enum is serializable; renumbering changes stored
        /// settings.
        /// </summary>
        Manual = 0,
        Auto = 1,
        /// <summary>
        /// Display text differs from the member name.
        /// </summary>
        [ValueDescriptionAttribute("Link to Span")]
        LinkToSpan = 2,
        }
    }
