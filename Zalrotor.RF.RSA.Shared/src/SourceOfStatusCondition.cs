using System;

namespace Zalrotor.RF.RSA.Shared
{
    /// <summary>
    /// MSMT = measurement source of error, SRC = Source source of error, DAT = acquisition data source of error.
    /// </summary>
    [Serializable]
    public enum SourceOfStatusCondition
    {
        /// <summary>
        /// SourcePlugin is zero, so an uninitialized value reads as the source plug-in.
        /// </summary>
        SourcePlugin = 0,
        Measurement = 1,
        AcquisitionData = 2,
        None = 3
    }
}
