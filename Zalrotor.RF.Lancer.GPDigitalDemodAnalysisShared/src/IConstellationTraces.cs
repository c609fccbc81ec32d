namespace Zalrotor.RF.Lancer.GPDigitalDemodAnalysis
{
    using Zalrotor.RF.RSA.Shared;

    /// <summary>
    /// Describes the object that allows changing the constellation trace's settings.
    /// </summary>
    public interface IConstellationTraces
    {
        /// <summary>
        /// Gets the constellation trace settings.
        /// </summary>
        IConstellationTraceParameters ConstellationTrace { get; }

    }

}//end namespace
