/*
 * Ties an ACPR measurement to its parameter set and its results, and makes it disposable.
 */
using System;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.GPRFAnalysis.ACPR
{
    public interface IACPRMeasurement : IMeasurement, IDisposable
    {
        IACPRParameters Parameters { get; }
        IACPRResults Results { get; }
    }
}
