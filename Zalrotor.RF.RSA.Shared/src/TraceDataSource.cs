/*
 * Picks where trace data comes from, with Off at 3 for none.
 */
using System;

namespace Zalrotor.RF.RSA.Shared
{
    [Serializable()]
    public enum TraceDataSource
    {
        CurrentAcquisition = 0,
        RestoreFromFile = 1,
        File = 2,
        Off = 3
    }
}
