/*
 * Ties a CCDF measurement to its parameter set and its results, and makes it disposable.
 */
using System;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.GPRFAnalysis.CCDF
{
    public interface ICCDFMeasurement: IMeasurement, IDisposable
    {
        ICCDFParameters Parameters { get; }
        ICCDFResults Results { get; }
    }
}
