using System;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.GPDigitalDemodAnalysis
{
    public enum ErrorVsTimeMeasurement
    {
        PhaseError,
        MagnitudeError,
        EVM,
    }

    /// <summary>
    /// Describes an error-versus-time measurement: its grid limits, units, and the limits of its
    /// trace, peak and RMS results.
    /// </summary>
    public interface IErrorVsTimeMeasurementInformation
    {
        ErrorVsTimeMeasurement Measurement { get; }
        String Name { get; }
        String SaveTraceFileExtension { get; }

        /// <summary>
        /// The minimum that this can be set to on the grid
        /// </summary>
        decimal MinVerticalStart { get; }

        /// <summary>
        /// The maximum that this can be set to on the grid
        /// </summary>
        decimal MaxVerticalStart { get; }

        /// <summary>
        /// The minimum that this can be set to on the grid
        /// </summary>
        decimal MinVerticalPerDiv { get; }

        /// <summary>
        /// The maximum that this can be set to on the grid
        /// </summary>
        decimal MaxVerticalPerDiv { get; }

        /// <summary>
        /// Units that this measurement is set to for vertical
        /// </summary>
        UnitsType VerticalUnits { get; }
        ResultLimitInformation TraceInfo { get; }
        ResultLimitInformation PeakInfo { get; }
        ResultLimitInformation RMSInfo { get; }
        MeasurementViewInformation MeasViewInformation { get; }
    }
}
