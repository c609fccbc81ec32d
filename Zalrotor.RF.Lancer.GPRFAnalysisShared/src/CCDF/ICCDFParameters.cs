/*
 * Holds the CCDF measurement settings: measurement bandwidth, how measurement time is set, the
 * time values, a reset-accumulation flag, graph and trace settings, and an X readout value.
 */
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.GPRFAnalysis.CCDF
{
    public interface ICCDFParameters: IDefaultable
    {
        INumericParameterEx MeasurementBandwidth { get; }
        IEnumParameter<MeasurementTimeMethodType> MeasTimeMethodType { get; }
        INumericParameter TotalTime { get; }
        INumericParameter ReadoutTotalTime { get; }
        INumericParameter MeasTime { get; }

        IBooleanParameter ResetAccumulating { get; }

        IGraphParameters Graph { get; }
        ICCDFTraces Traces { get; }
        ITraceParametersCollection GenericTraces { get; }

        INumericParameter ReadoutX { get; }
    }
}
