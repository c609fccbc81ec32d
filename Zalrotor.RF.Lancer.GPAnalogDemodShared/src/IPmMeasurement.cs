/*
 * Disposable PM measurement with phase-specific parameters but the shared demodulation result set.
 */
using Zalrotor.RF.RSA.Shared;
using System;

namespace Zalrotor.RF.Lancer.GPAnalogDemod
{
    public interface IPmMeasurement : IMeasurement, IDisposable
    {
        IPmParameters Parameters { get; }

        IAnalogDemodVsTimeResults Results { get; }
    }
}
