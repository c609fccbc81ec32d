namespace Zalrotor.RF.RSA.Shared
{
    using System;
    using System.ComponentModel;
    using Zalrotor.RF.Lancer;

    /// <summary>
    /// Describes the interface of the Markers user preference object
    /// shared across all instances of the RSA application.
    /// </summary>
    public interface IMarkers : IParameter, IDisposed2, IDefaultable
    {
        /// <summary>
        /// X domains that markers can be placed in.
        /// </summary>
        IXDomainDescription[] XDomains { get; }

        /// <summary>
        /// Gets the marker object used for the reference marker.
        /// </summary>
        /// <value>A <see cref="FrequencyMarker"/> object.</value>
        IMarkerParameter ReferenceMarker { get; }

        /// <summary>
        /// Gets the active marker.
        /// </summary>
        /// <value>A <see cref="FrequencyMarker"/> object.</value>
        IMarkerParameter ActiveMarker { get; }

        /// <summary>
        /// Gets the non-reference markers.
        /// </summary>
        /// <value>
        /// An array of <see cref="FrequencyMarker"/> objects.
        /// </value>
        /// <remarks>
        /// This array always includes all <see cref="MaximumNumberOfMarkers"/>.
        /// If the <see cref="MarkerMode"/> is <see cref="MarkerMode.Off"/> 
        /// the markers will not be enabled.
        /// </remarks>
        IMarkerParameter[] Markers { get; }

        /// <summary>
        /// Gets the total number of markers.
        /// </summary>
        int Count { get; }

        /// <summary>
        /// Turning the mode off disables the markers but leaves them in Markers.
        /// </summary>
        IEnumParameter<MarkerMode> Mode { get; }

        INumericParameter PeakThreshold { get; }

        INumericParameter PeakExcursion { get; }

        /// <summary>
        /// The DPx members are separate peak-search settings from PeakThreshold and PeakExcursion.
        /// </summary>
        INumericParameter DPxThreshold { get; }

        INumericParameter DPxExcursion { get; }

        INumericParameter DPxSmoothing { get; }

        IBooleanParameter DPxDensityMode { get; }

        /// <summary>
        /// Gets the list of measurements that have marker objects.
        /// </summary>
        [Browsable(false)]
        [Hidden]
        string[] Measurements { get; }

        /// <summary>
        /// Number of markers currently enabled.
        /// </summary>
        int EnabledMarkerCount { get; }

        /// <summary>
        /// Adds marker containers for a measurement.
        /// </summary>
        /// <param name="measurementIdentifier">
        /// The string identifier of the measurement (from the
        /// <see cref="Analysis.Measurements"/> property).
        /// </param>
        void AddMeasurement(string measurementIdentifier,
            IMarkerTrace[] traces);

        /// <summary>
        /// Removes the marker containers for a measurement.
        /// </summary>
        void RemoveMeasurement(string measurementIdentifier);

        /// <summary>
        /// Looks a marker up by its index in the collection.
        /// </summary>
        IMarkerParameter GetMarker(int index);

        /// <summary>
        /// Restricts what markers can do for the given measurement.
        /// </summary>
        void SetAvailableMarkerCapabilities(
            string measurementIdentifier,
            AvailableMarkerCapabilities enabledModes);

        /// <summary>
        /// Enables the next disabled marker.
        /// </summary>
        void EnableNextMarker();

        /// <summary>
        /// Disables the last enabled marker.
        /// </summary>
        void DisableLastMarker();

        /// <summary>
        /// Disables every marker, as opposed to DisableLastMarker, which disables one.
        /// </summary>
        void DisableAllMarkers();

        event EventHandler ActiveMarkerChanged;
        event EventHandler MarkersAdded;
        event EventHandler MarkersRemoved;
    }
}
