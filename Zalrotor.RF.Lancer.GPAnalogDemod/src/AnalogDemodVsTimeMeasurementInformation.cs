#region



using Zalrotor.RF.RSA.Shared;

#endregion

namespace Zalrotor.RF.Lancer.GPAnalogDemod
{
    /// <summary>
    /// Enumerations for which analog demod vs. time measurement is being referenced
    /// </summary>
    public enum WhichAnalogDemodVsTimeMeasurement
    {
        /// <summary>
        /// Phase Modulation vs. Time
        /// </summary>
        Pm = 0,

        /// <summary>
        /// Frequency Modulation vs. Time
        /// </summary>
        Fm,

        /// <summary>
        /// Amplitude Modulation vs. Time
        /// </summary>
        Am
    }

    /// <summary>
    /// Interface describing the trace information depending on the vs. time measurement
    /// </summary>
    public interface IAnalogDemodVsTimeMeasurementInformation
    {
        /// <summary>
        /// Gets the analog demod vs. time measurement to which this interface applies
        /// </summary>
        WhichAnalogDemodVsTimeMeasurement Measurement { get; }
        
        /// <summary>
        /// Gets the name of the analog demod vs. time measurement to which this interface applies
        /// </summary>
        string Name { get; }
        
        /// <summary>
        /// Gets the name of first trace to which this interface applies
        /// </summary>
        string Trace1Name { get; }
        
        /// <summary>
        /// Gets the name of second trace to which this interface applies
        /// </summary>
        string Trace2Name { get; }

        /// <summary>
        /// Gets the name of third trace to which this interface applies
        /// </summary>
        string Trace3Name { get; }

        /// <summary>
        /// Gets the name of fourth trace to which this interface applies
        /// </summary>
        string Trace4Name { get; }
        
        /// <summary>
        /// Gets the file extension to save files for the trace
        /// </summary>
        string SaveTraceFileExtension { get; }
        
        /// <summary>
        /// Gets the file extension to save files for the math trace
        /// </summary>
        string MathSaveTraceFileExtension { get; }

        /// <summary>
        ///  Gets the minimum vertical offset
        /// </summary>
        decimal MinVerticalOffset { get; }

        /// <summary>
        ///  Gets the maximum vertical offset
        /// </summary>
        decimal MaxVerticalOffset { get; }

        /// <summary>
        ///  Gets the minimum vertical scale
        /// </summary>
        decimal MinVerticalScale { get; }

        /// <summary>
        ///  Gets the maximum vertical scale
        /// </summary>
        decimal MaxVerticalScale { get; }

        /// <summary>
        /// Gets the vertical unit type
        /// </summary>
        UnitsType VerticalUnits { get; }

        /// <summary>
        /// Gets the trace information (in <see cref="ResultLimitInformation"/> format)
        /// </summary>
        ResultLimitInformation TraceInfo { get; }

        /// <summary>
        /// Gets the 2nd trace information (in <see cref="ResultLimitInformation"/> format) if
        /// needed for a particular measurement; otherwise, null
        /// </summary>
        ResultLimitInformation Trace2Info { get; }

        /// <summary>
        /// Gets the 3rd trace information (in <see cref="ResultLimitInformation"/> format) if
        /// needed for a particular measurement; otherwise, null
        /// </summary>
        ResultLimitInformation Trace3Info { get; }

        /// <summary>
        /// Gets the 4th trace information (in <see cref="ResultLimitInformation"/> format) if
        /// needed for a particular measurement; otherwise, null
        /// </summary>
        ResultLimitInformation Trace4Info { get; }

        /// <summary>
        /// Gets the AM/FM/PM number of demod information (in <see cref="ResultLimitInformation"/> format) if
        /// needed for a particular measurement; otherwise, null
        /// </summary>
        ResultLimitInformation AmFmPmInfo { get; }

        /// <summary>
        /// Gets the Frequency Offset number of demod information (in <see cref="ResultLimitInformation"/> format) if
        /// needed for a particular measurement; otherwise, null
        /// </summary>
        ResultLimitInformation FreqOffsetInfo { get; }

        /// <summary>
        /// Gets the Average number of demod information (in <see cref="ResultLimitInformation"/> format) if
        /// needed for a particular measurement; otherwise, null
        /// </summary>
        ResultLimitInformation AverageInfo { get; }
        /// <summary>
        /// Gets the <see cref="MeasurementViewInformation"/> associated with this vs. time measurement
        /// </summary>
        MeasurementViewInformation MeasViewInformation { get; }
    }
}
