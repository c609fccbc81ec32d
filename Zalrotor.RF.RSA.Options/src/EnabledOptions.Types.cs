/*
 * Constructor part of EnabledOptions: it keeps the software and hardware option enum types and
 * starts a hardware mask with every bit cleared.
 */
using System;

namespace Zalrotor.RF.RSA.Options
{
    public partial class EnabledOptions
    {
        /// <param name="swOptionsEnum">Software option enumeration</param>
        /// <param name="hwOptionsEnum">Hardware option enumeration</param>
        public unsafe EnabledOptions(Type swOptionsEnum, Type hwOptionsEnum)
        {
            m_swType = swOptionsEnum;
            m_hwType = hwOptionsEnum;
            m_hwmask = OptionMask.Create();
        }
    }
}
