namespace Zalrotor.RF.Lancer.GPDigitalDemodAnalysis
{
    using Zalrotor.RF.RSA.Shared;
    using System;

    /// <summary>
    /// Describes the object that provides access to the constellation.
    /// </summary>
    public interface IConstellationMeasurement : IMeasurement, IDisposable
    {
        /// <summary>
        /// The parameters that control the behavior of the constellation results.
        /// </summary>
        IConstellationParameters Parameters { get; }

        /// <summary>
        /// Gets the results available from the constellation.
        /// </summary>
        IConstellationResults Results { get; }
    }

}//end namespace
