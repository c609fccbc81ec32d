using System;

namespace Zalrotor.RF.RSA.Shared
{
    /// <summary>
    /// Info:     Defines QuestionableCal Register bits
    /// Purpose:  To be used with NSStateMgr: GetBit waveform to determine the status of the particular QuestionableCal bit
    /// </summary>
    [Serializable()]
    public enum QuestionableCalRegisterBits
    {
        /// <summary>
        /// Value is bit position 14 in the QuestionableCal register, so its mask is 1 &lt;&lt; 14.
        /// </summary>
        AlignmentNeeded = 14
    }
}
