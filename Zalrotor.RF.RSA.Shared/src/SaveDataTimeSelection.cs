using System;
namespace Zalrotor.RF.RSA.Shared
{
    /// <summary>
    /// Save parameters for user defined data range
    /// </summary>
    [Serializable()]
    public enum SaveDataTimeSelection
    {
       /// <summary>
       /// Selection saves only the user-defined range of the record.
       /// </summary>
       EntireRecord = 0,
       Selection = 1
    }   
}
