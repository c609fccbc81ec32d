namespace Zalrotor.RF.Lancer.DigitizerSource
{
    using System;

    /// <summary>
    /// Creates the control and data objects of one kind of digitizer. DigitizerProxy looks for
    /// implementations among the assemblies in the DigitizerSourceFactories plug-in folder.
    /// </summary>
    public interface IDigitizerFactory : IDisposable
    {
        /// <summary>
        /// Gets a value indicating whether this digitizer is present and usable.
        /// </summary>
        bool IsSupported { get; }

        /// <summary>
        /// Gets the name of the digitizer.
        /// </summary>
        string DigitizerName { get; }

        ITimeData CreateDataObject();

        IAcqControl CreateControlObject();
    }
}
