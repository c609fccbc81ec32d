using System;

namespace Zalrotor.RF.RSA.Shared
{
    /// <summary>
    /// Info:     Defines OPER Register bits
    /// Purpose:  To be used with NSStateMgr: GetBit waveform to determine the status of the particular OPER bit
    /// </summary>
    [Serializable()]
    public enum OperationRegisterBits
    {
        /// <summary>
        /// Value is a bit index within the OPER register, not a mask.
        /// </summary>
        Aligning = 0
    }
}
