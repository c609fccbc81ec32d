namespace Zalrotor.RF.Lancer.Measurements
{
    using Zalrotor.RF.RSA.Shared;

    /// <summary>
    /// Interface to an internal representation of a line indicated
    /// by a Marker on the Spectrogram.
    /// </summary>
    public interface IMarkerLineInternal
    {
        /// <summary>
        /// Gets the Marker associated with the line.  When this is non-null
        /// it indicates that this MarkerLine is being used to store the
        /// SpectrogramLine for any MeasurementsMarker which is set in
        /// Domain.Time.
        /// </summary>
        IMeasurementMarkerParameter Marker { get; }

        /// <summary>
        /// Gets or sets a value indicating whether or not the LineNumber property is valid,
        /// or during a transaction is about to become valid.
        /// </summary>
        bool Valid { get; set; }

        /// <summary>
        /// Gets or sets the LineNumber of the line indicated by the Marker.  Should
        /// only be meaningful when Valid is true.
        /// </summary>
        long LineNumber { get; set; }

        /// <summary>
        /// Gets the Timestamp of the line, if known.  Note that it is possible
        /// that the Spectrogram record is present, but the actual Time of the
        /// line is not known.
        /// </summary>
        TimeStamp Timestamp { get; }
    }
}
