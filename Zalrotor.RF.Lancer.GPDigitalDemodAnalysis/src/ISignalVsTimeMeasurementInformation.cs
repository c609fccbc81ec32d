using System;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.GPDigitalDemodAnalysis
{
    public enum WhichSignalVsTimeMeasurement
    {
        Frequency,
        IQ,
    }

    /// <summary>
    /// Describes a signal-versus-time measurement, either frequency or IQ, with up to four traces.
    /// </summary>
    public interface ISignalVsTimeMeasurementInformation
    {
        WhichSignalVsTimeMeasurement Measurement { get; }
        String Name { get; }
        String Trace1Name { get; }
        String Trace2Name { get; }
        String Trace3Name { get; }
        String Trace4Name { get; }
        String SaveTraceFileExtension { get; }

        /// <summary>
        /// The minimum that this can be set to on the grid
        /// </summary>
        decimal MinVerticalOffset { get; }
        /// <summary>
        /// The maximum that this can be set to on the grid
        /// </summary>
        decimal MaxVerticalOffset { get; }
        /// <summary>
        /// The minimum that this can be set to on the grid
        /// </summary>
        decimal MinVerticalScale { get; }
        /// <summary>
        /// The maximum that this can be set to on the grid
        /// </summary>
        decimal MaxVerticalScale { get; }
        /// <summary>
        /// Units that this measurement is set to for vertical
        /// </summary>
        UnitsType VerticalUnits { get; }
        ResultLimitInformation TraceInfo { get; }
        ResultLimitInformation Trace2Info { get; }
        ResultLimitInformation Trace3Info { get; }
        ResultLimitInformation Trace4Info { get; }

        MeasurementViewInformation MeasViewInformation { get; }
    }

}
