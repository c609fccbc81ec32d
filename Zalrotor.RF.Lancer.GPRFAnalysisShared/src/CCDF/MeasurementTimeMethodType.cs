/*
 * Lists the CCDF measurement time choices: single, total time, or continuous.
 */
using System;

namespace Zalrotor.RF.Lancer.GPRFAnalysis.CCDF
{
    [Serializable]
    public enum MeasurementTimeMethodType
    {
        Single,
        TotalTime,
        Continuous
    }
}
