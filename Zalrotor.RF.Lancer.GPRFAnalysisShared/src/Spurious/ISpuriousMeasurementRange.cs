using Zalrotor.RF.Lancer.GPRFAnalysis;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.GPRFAnalysis.Spurious
{
    /// <summary>
    /// One spur search range: its filter, detector and the absolute and relative limit lines across it.
    /// </summary>
    public interface ISpuriousMeasurementRange : IMeasurementRange
    {
        INumericParameter FilterBandwidth { get; }
        IBooleanParameter VideoBandwidthEnable { get; }
        INumericParameter VideoBandwidth { get; }
        IEnumParameter<Filter> FilterShape { get; }
        IEnumParameter<DetectorType> Detector { get; }
        IBooleanParameter CISPRMode { get; }
        IEnumParameter<LimitType> LimitTypeSelection { get; }
        INumericParameter AbsoluteLimitStart { get; }
        INumericParameter AbsoluteLimitStop { get; }
        INumericParameter RelativeLimitStart { get; }
        INumericParameter RelativeLimitStop { get; }
    }
}
