/*
 * Disposable measurement that pairs the shared demodulation-versus-time parameters with the shared
 * result set.
 */
using Zalrotor.RF.RSA.Shared;
using System;

namespace Zalrotor.RF.Lancer.GPAnalogDemod
{
    public interface IAnalogDemodVsTimeMeasurement : IMeasurement, IDisposable
    {
        IAnalogDemodVsTimeParameters Parameters { get; }

        IAnalogDemodVsTimeResults Results { get; }

    }
}
