using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.Measurements
{
    /// <summary>
    /// Create an interface for all of the different signal vs. time measurement's
    /// static data that can be instantiated on each measurement.
    /// </summary>
	public interface ISignalVsTimeMeasurementInformation
	{
        /// <summary>
        /// Returns an identifier for the signal type.
        /// </summary>
	    WhichSignalVsTimeMeasurement Measurement { get; }

        /// <summary>
        /// Returns the name of this measurement.
        /// </summary>
		string Name { get;}

        /// <summary>
        /// Returns the name of the primary trace.
        /// </summary>
        string Trace1Name { get; }

        /// <summary>
        /// Returns the name of the secondary trace.
        /// </summary>
        string Trace2Name { get; }

        /// <summary>
        /// Returns the name of the tertiary trace.
        /// </summary>
        string Trace3Name { get; }

        /// <summary>
        /// Returns the name of the quarternary trace.
        /// </summary>
        string Trace4Name { get;}

        /// <summary>
        /// Returns the file extension for saving the trace.
        /// </summary>
        string SaveTraceFileExtension { get; }

        /// <summary>
        /// Returns the file extension for saving the math trace.
        /// </summary>
        string MathSaveTraceFileExtension { get; }

        /// <summary>
        /// Returns the minimum offset used for the Trace's vertical offset parameter.
        /// </summary>
        decimal MinVerticalOffset { get; }

        /// <summary>
        /// Returns the maximum offset used for the Trace's vertical offset parameter.
        /// </summary>
        decimal MaxVerticalOffset { get; }

        /// <summary>
        /// Returns the minimum scale used for the Trace's vertical scale parameter.
        /// </summary>
        decimal MinVerticalScale { get; }

        /// <summary>
        /// Returns the maximum scale used for the Trace's vertical scale parameter.
        /// </summary>
        decimal MaxVerticalScale { get; }

        /// <summary>
        /// Returns the units used to specify the trace's vertical parameters.
        /// </summary>
        UnitsType VerticalUnits { get; }

        /// <summary>
        /// Returns information about the decimation limit for the primary Trace.
        /// </summary>
        ResultLimitInformation TraceInfo { get; }

        /// <summary>
        /// Returns information about the decimation limit for the secondary Trace.
        /// </summary>
        ResultLimitInformation Trace2Info { get; }

        /// <summary>
        /// Returns information about the decimation limit for the tertiary Trace.
        /// </summary>
        ResultLimitInformation Trace3Info { get; }

        /// <summary>
        /// Returns information about the decimation limit for the quarternary Trace.
        /// </summary>
        ResultLimitInformation Trace4Info { get; }

        /// <summary>
        /// Returns information about the result limit for the Max Trace.
        /// </summary>
        ResultLimitInformation MaxInfo { get; }

        /// <summary>
        /// Returns information about the result limit for the Min Trace.
        /// </summary>
        ResultLimitInformation MinInfo { get; }

        /// <summary>
        /// Returns information about the result limit for the Average Trace.
        /// </summary>
        ResultLimitInformation AverageInfo { get; }

        /// <summary>
        /// Returns information about the measurement's views.
        /// </summary>
		MeasurementViewInformation MeasViewInformation { get; }
    }

    /// <summary>
    /// Create an enumeration to distinguish between the different signal vs. time
    /// measurement types.
    /// </summary>
    public enum WhichSignalVsTimeMeasurement
    {
        /// <summary>
        /// Selects which signal-versus-time measurement a set of information describes.
        /// </summary>
        Phase,
        Frequency,
        Magnitude,
        IQ
    }
}
