/*
 * Settings of the DPSA bitmap trace beyond the processed trace settings: color range, color
 * autoscale and gamma, dot persistence enable, mode and variable amount, density support and
 * intensity.
 */
namespace Zalrotor.RF.Lancer.Measurements
{
    using Zalrotor.RF.RSA.Shared;

    /// <summary>
    /// Interface to the parameters of the DPSA bitmap trace
    /// </summary>
    public interface IDPSABitmapParameters : IProcessedTraceParameters
    {
        INumericParameter ColorMin { get; }

        INumericParameter ColorMax { get; }

        IBooleanParameter ColorAutoscale { get; }

        INumericParameter ColorGamma { get; }

        IBooleanParameter DotPersistenceEnable { get; }

        IEnumParameter<DotPersistenceType> DotPersistence { get; }

        INumericParameter VariableDotPersistence { get; }

        IBooleanParameter SupportsDensity { get; }

        INumericParameter Intensity { get; }
    }
}
