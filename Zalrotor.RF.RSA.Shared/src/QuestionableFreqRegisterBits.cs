using System;

namespace Zalrotor.RF.RSA.Shared
{
    /// <summary>
    /// Info:     Defines QuestionableFreq Register bits
    /// Purpose:  To be used with NSStateMgr: GetBit waveform to determine the status of the particular QuestionableFreq bit
    /// </summary>
    [Serializable()]
    public enum QuestionableFreqRegisterBits
    {
        /// <summary>
        /// Value is bit position 9 in the QuestionableFreq register, so its mask is 1 &lt;&lt; 9.
        /// </summary>
        LockedToExternalRef = 9
    }
}
