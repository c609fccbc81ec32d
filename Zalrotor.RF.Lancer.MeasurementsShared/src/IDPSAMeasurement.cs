namespace Zalrotor.RF.Lancer.Measurements
{
    using System;
    using Zalrotor.RF.RSA.Shared;

    /// <summary>
    /// Interface to the DPSA (DPX) measurement.
    /// </summary>
    public interface IDPSAMeasurement : IMeasurement, IDisposable
    {
        IDPSAParameters Parameters { get; }

        IDPSAResults Results { get; }
    }
}
