/*
 * Declares a contract whose implementers expose an IPulseParameters instance through a get-only
 * property.
 */
using System.Xml.Serialization;

using Zalrotor.RF.RSA;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.PulseAnalysis
{
    public interface IPulseMeasurementBase
    {
        IPulseParameters SharedParameters { get; }
    }
}
