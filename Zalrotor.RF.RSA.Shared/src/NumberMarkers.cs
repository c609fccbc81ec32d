/*
 * Value n sits beside the name Num_2^(n+2): Num_4 is 0 and Num_128 is 5.
 */
using System;
namespace Zalrotor.RF.RSA.Shared
{
    [Serializable()]
    public enum NumberMarkers
    {
        Num_4 = 0,
        Num_8 = 1,
        Num_16 = 2,
        Num_32 = 3,
        Num_64 = 4,
        Num_128 = 5
    }
}
