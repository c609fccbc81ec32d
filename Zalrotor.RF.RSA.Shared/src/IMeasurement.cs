namespace Zalrotor.RF.RSA.Shared
{
    using System;

    /// <summary>
    /// Public view of one measurement within an analysis.
    /// </summary>
    public interface IMeasurement : IDisposable
    {
        Identifier ID { get; }
        IMeasurementViewInformation Type { get; }
        IAnalysis Analysis { get; }

        event EventHandler Disposed;

        /// <summary>
        /// Selects which data stream the measurement reads.
        /// </summary>
        int DataStreamIndex { get; set;}

        /// <summary>
        /// Indicates that certain measurements have lost
        /// some of their functionality.
        /// </summary>
        bool Optimized { get; }

        /// <summary>
        /// Indicates that a measurement is an overview of another measurement.
        /// </summary>
        bool IsOverview { get; }

        /// <summary>
        /// Indicates that a measurement is an overview of spectrum.
        /// </summary>
        bool IsSpectrumOverview { get; }

        event EventHandler OptimizedChanged;

        /// <summary>
        /// Describes the acquired data this measurement works on.
        /// </summary>
        IAcquisitionDataProperties AcquisitionDataProperties { get; }
    }
}
