namespace Zalrotor.RF.RSA.Shared
{
    using System;

    /// <summary>
    /// Interface that defines the "mapping" of a marker onto
    /// a waveform. A waveform can have more than one representation of data
    /// (x domain and y domain combo)
    /// </summary>
    public interface IMarkerTrace
    {
        /// <summary>
        /// Gets the string "Trace 1", "Trace 2", "Trace 3", "Math"
        /// </summary>
        string Name { get; }

        /// <summary>
        /// Gets the "actual" trace that the mapping refers to
        /// </summary>
        /// <remarks>
        /// All the members of the mapping will be based on this trace's
        /// specific information
        /// </remarks>
        TraceSelection Trace { get; }

        /// <summary>
        /// A marker on a disabled trace has nothing to read from.
        /// </summary>
        bool TraceEnabled { get; }

        bool TraceActive { get; }

        /// <summary>
        /// Gets the units used to describe the Y domain of "Trace".
        /// <example>dBm</example>
        /// </summary>
        UnitsType YUnits { get; }

        /// <summary>
        /// Gets the supported X domain representations, with information about traces.
        /// </summary>
        IMarkerTraceXUnits[] XUnits { get; }

        /// <summary>
        /// Returns the power for the provided point in the trace.
        /// </summary>
        WaveformValue this[long index]{ get; }

        /// <summary>
        /// Get all available x domains
        /// </summary>
        IXDomainDescription[] SupportedDomains { get; }

        /// <summary>
        /// Fills val with the X value at traceIndex for the given marker.
        /// </summary>
        void GetXValue(int markerNumber, long traceIndex, IMarkerXValue val);

        /// <summary>
        /// Returns the Y value at the given X positions, together with the trace index it resolved
        /// to.
        /// </summary>
        void GetValue(int  markerNumber, IMarkerXValue[] xValues, out WaveformValue val, out long traceIndex);

        /// <returns>true if the PeakSearch is succesful</returns>
        bool LocalPeakSearch(int markerNumber, IMarkerXValue[] currentXValues,
            double searchWidth, IMarkerXValue[] newXValues);

        /// <returns>true if the PeakSearch is succesful</returns>
        bool PeakSearch(int markerNumber, IMarkerXValue[] currentXValues,
            IMarkerXValue[] newXValues);

        /// <summary>
        /// Searches for the next peak based on the current X values.
        /// </summary>
        /// <param name="mode">
        /// The search mode: left, right, above threshold, excursion.
        /// </param>
        /// <param name="currentXValues">
        /// The x values to start at. (Only one element in this array matters.)
        /// </param>
        /// <param name="newXValues">The new x values.</param>
        /// <returns>true for a successful trace peak search.</returns>
        bool NextPeak(int markerNumber, MarkerNextPeakMode mode,
            IMarkerXValue[] currentXValues,
            IMarkerXValue[] newXValues);

        /// <param name="proposedNewValues">
        /// If invalid; a search will be done internally.  (Generally, 
        /// the trace x value should be provided because that will avoid
        /// an additional search and be more efficient.)
        /// </param>
        /// <returns>
        /// True if successful; for example, if no valid x values could
        /// be set this will fail.
        /// </returns>
        bool SetXValue(int markerNumber, IMarkerXValue[] proposedNewValues, 
            IMarkerXValue[] newXValues, out bool quantized);

        /// <summary>
        /// Increments this marker's position in the trace to the right.
        /// </summary>
        /// <remarks>
        /// Since not all traces have the same frequency span and data
        /// density, the resulting value may differ depending on the trace
        /// current x value.
        /// </remarks>
        IMarkerXValue[] IncrementXValue(int markerNumber, long incrementAmount, IXDomainDescription domain,
            IMarkerXValue[] currentXValues);

        /// <summary>
        /// Decrements this marker's position in the trace to the left.
        /// </summary>
        /// <remarks>
        /// Since not all traces have the same frequency span and data
        /// density, the resulting value may differ depending on the trace
        /// current x value.
        /// </remarks>
        IMarkerXValue[] DecrementXValue(int markerNumber, long decrementAmount, IXDomainDescription domain,
            IMarkerXValue[] currentXValues);

        /// <summary>
        /// Formats a value as display strings selected by the attribute.
        /// </summary>
        string[] ToStrings(int markerNumber, double val, MarkerAttribute attribute);

        string[] ToStrings(int markerNumber, IMarkerXValue val, MarkerAttribute attribute);

        /// <summary>
        /// Helper function to convert x values from one units type to another for
        /// traces.
        /// </summary>
        /// <remarks>
        /// For example, if the marker represents a time domain and
        /// a frequency domain, this function can convert a
        /// time value to an equivalent frequency value.
        /// </remarks>
        double ConvertXFromTrace(int markerNumber, IMarkerXValue x, UnitsType toUnits);

        /// <summary>
        /// Inverse of ConvertXFromTrace.
        /// </summary>
        double ConvertXToTrace(int markerNumber, IMarkerXValue x, UnitsType fromUnits);
 
        double ConvertX(int markerNumber, IMarkerXValue x, UnitsType fromUnits, UnitsType toUnits);

        event EventHandler ValueChanged;
        /// <summary>
        /// Raised when the available X units change.
        /// </summary>
        event EventHandler XUnitsChanged2;
        event EventHandler TraceEnabledChanged;
    }
}
