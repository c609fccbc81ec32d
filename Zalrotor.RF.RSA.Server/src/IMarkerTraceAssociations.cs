using System;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.RSA.Server
{
    /// <summary>
    /// Provides information for associating markers to traces in a measurement view.
    /// </summary>
    public interface IMarkerTraceAssociations
    {
        /// <summary>
        /// Gets the trace source or result associated with the specified trace in the measurement view.
        /// </summary>
        /// <param name="measurementView">Measurement view in which to find associated trace.</param>
        /// <param name="trace">Trace to find associated trace object.</param>
        /// <returns>Associated IMarkerTrace instance.</returns>
        IMarkerTrace GetAssociatedTrace(string measurementView, TraceSelection trace);

        /// <summary>
        /// Gets all of the supported trace selections in the specified measurement view.
        /// </summary>
        /// <param name="measurementView">Measurement view in which to request supported traces.</param>
        /// <returns>Array of supported trace selections.</returns>
        TraceSelection[] GetSupportedTraceSelections(string measurementView);

        /// <summary>
        /// Gets the currently active trace selection in the specified measurement view.
        /// </summary>
        /// <param name="measurementView">Measurement view in which to request active trace selection.</param>
        /// <returns>Active trace selection.</returns>
        TraceSelection GetActiveTrace(string measurementView);
    }
}
