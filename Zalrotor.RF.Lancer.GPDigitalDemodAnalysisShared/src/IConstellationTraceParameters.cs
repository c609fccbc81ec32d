namespace Zalrotor.RF.Lancer.GPDigitalDemodAnalysis
{
    using Zalrotor.RF.RSA.Shared;

    /// <summary>
    /// Describes the object that allows changing the constellation trace settings.
    /// </summary>
    public interface IConstellationTraceParameters : ISavableTraceParameters, ITraceParameters
    {
        /// <summary>
        /// Gets the property which sets the drawing style of the Constellation traces.
        /// </summary>
        IEnumParameter<ConstellationTraceDrawing> ConstellationDrawing { get; }
    }
}//end namespace
