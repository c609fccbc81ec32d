namespace Zalrotor.RF.RSA.Shared
{
    using System;

    /// <summary>
    /// Interface that unifies the frequency and time domain specific marker 
    /// parameters <see cref="ITimeMarker"/> and <see cref="IFrequencyMarker"/>.
    /// </summary>
    public interface IMarkerParameter : IParameter, IDisposed2, IDefaultable
    {
        /// <summary>
        /// Returns a <see cref="MeasurementMarkerParameter"/> for the specified measuremnt index.
        /// </summary>
        /// <param name="measurementViewIdentifier">The view index of the measurement.</param>
        /// <returns>A <see cref="MeasurementMarkerParameter"/>.</returns>
        IMeasurementMarkerParameter GetMeasurementMarker(
            string measurementViewIdentifier);

        /// <summary>
        /// Makes this marker the <see cref="Markers.ActiveMarker"/> parameter.
        /// </summary>
        void Activate();

        /// <summary>
        /// True when this marker is the collection's active marker.
        /// </summary>
        bool Active { get; }

        /// <summary>
        /// Controls whether the resulting markers are displayed or resulting triggers
        /// are considered.
        /// </summary>
        /// <value>true = enabled, false = disabled.</value>
        bool Enabled { get; set;}

        /// <summary>
        /// True for the reference marker, against which delta values are taken.
        /// </summary>
        bool Reference { get; }

        bool Delta { get; }

        /// <summary>
        /// Position of the marker within its collection.
        /// </summary>
        int MarkerNumber { get; }

        string MarkerLabel { get; }

        /// <summary>
        /// X positions of this marker, one for each X domain.
        /// </summary>
        IMarkerXDomainCollection Xs { get; }

        /// <summary>
        /// The collection this marker is a member of.
        /// </summary>
        /// <value>A reference to the <see cref="Markers"/> object this marker is a member of.</value>
        IMarkers ParentCollection { get; }

        event EventHandler ActiveChanged;
        event EventHandler EnabledChanged;
        event EventHandler XValueChanged;
        /// <summary>
        /// Raised when the reference-tracking state of the marker changes.
        /// </summary>
        event EventHandler TrackReferenceChanged;
    }
}
