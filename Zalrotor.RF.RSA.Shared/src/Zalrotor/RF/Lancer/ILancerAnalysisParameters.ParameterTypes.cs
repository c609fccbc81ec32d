using System;
using System.IO;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer
{
    /// <summary>
    /// Time units for trace such as status, timing, results, etc.
    /// </summary>
    public interface IAnalysisTimingParameters
    {
        /// <summary>
        /// Record the offset
        /// </summary>
        INumericParameter Offset
        {
            // Only a getter. Callers change a setting through the returned parameter object rather
            // than replacing it.
            get;
        }

        /// <summary>
        /// Record the stop
        /// </summary>
        INumericParameter Stop
        {
            get;
        }

        /// <summary>
        /// Record the requested length
        /// </summary>
        INumericParameter LengthRequested
        {
            // Requested and actual lengths are separate parameters; read LengthActual for the
            // length in effect.
            get;
        }

        /// <summary>
        /// Record the actual length
        /// </summary>
        INumericParameter LengthActual
        {
            get;
        }

        /// <summary>
        /// Record the spectrum offset
        /// </summary>
        INumericParameter SpectrumOffset
        {
            get;
        }

        /// <summary>
        /// Record the spectrum stop
        /// </summary>
        INumericParameter SpectrumStop
        {
            get;
        }

        /// <summary>
        /// Record the spectrume length requested
        /// </summary>
        INumericParameter SpectrumLengthRequested
        {
            // This is the spectrum counterpart of LengthRequested, and SpectrumLengthActual pairs
            // with it the same way.
            get;
        }

        /// <summary>
        /// Record the actual spectrum length
        /// </summary>
        INumericParameter SpectrumLengthActual
        {
            get;
        }

        /// <summary>
        /// Record the spectrum mode
        /// </summary>
        IEnumParameter<SpectrumAnalysisTimeMode> SpectrumMode
        {
            // Common makes all spectrum-time displays share one offset and window; Independent
            // lets each display have its own.
            get;
        }

        /// <summary>
        /// Time the trigger stopped
        /// </summary>
        IEnumParameter<TimingReference> StartReference
        {
            // The value is AcquisitionStart, TriggerPoint or EXT2RisingEdge.
            get;
        }

        /// <summary>
        /// The requested acq time, including time for pad and calc
        /// </summary>
        INumericParameter AcquisitionLengthRequested
        {
            // This covers the pad and calc time as well as the measured span, so it is separate
            // from LengthRequested.
            get;
        }

        /// <summary>
        /// Result with Start and Stop for the main result
        /// </summary>
        ITimeWindowResult PrimaryMeasurementResultsTimeWindow
        {
            // Returned as an ITimeWindowResult rather than a plain TimeWindow, so callers can
            // subscribe to ValueChanged.
            get;
        }
    }

    /// <summary>
    /// Keep track of the measurement window.
    /// </summary>
    public interface ITimeWindowResult
    {

        /// <summary>
        /// Occurs when [value changed].
        /// </summary>
        event EventHandler ValueChanged;

        /// <summary>
        /// Gets or sets the value.
        /// </summary>
        /// <value>The value.</value>
        TimeWindow Value
        {
            get;
            // The TimeWindow is replaced as a whole through this setter. Listeners follow changes
            // through ValueChanged.
            set;
        }
    }

    /// <summary>
    /// Enumeration of trace correction interpolation types.
    /// </summary>
    [Serializable]
    public enum TraceCorrectionInterpolationType
    {
        /// <summary>
        /// Linear in absolute value.
        /// </summary>
        Linear,

        /// <summary>
        /// Linear in log scale.
        /// </summary>
        Logarithmic
    }

    /// <summary>
    /// Suports limit mask specific parameters.
    /// </summary>
    public interface IAnalysisHIParameters
    {
        /// <summary>
        /// Sets the mask editor margins with units.
        /// </summary>
        /// <param name="xUnits">Horizontal units</param>
        /// <param name="xRange">Horizontal range</param>
        /// <param name="yUnits">Vertical units</param>
        /// <param name="yRange">Vertical range</param>
        void SetMaskEditorMarginUnits(UnitsType xUnits, double xRange, UnitsType yUnits, double yRange);

        /// <summary>
        /// Gets the horizontal mask editor margin.
        /// </summary>
        /// <value>The horizontal margin.</value>
        INumericParameter MaskEditorXMargin { get; }

        /// <summary>
        /// Gets the vertical mask editor margin.
        /// </summary>
        /// <value>The vertical margin.</value>
        INumericParameter MaskEditorYMargin { get; }
    }

    /// <summary>
    /// Enumeration of external correction types.
    /// </summary>
    [Serializable]
    public enum ExternalCorrectionType
    {
        /// <summary>
        /// Apply correction around a fixed measurement frequency.
        /// </summary>
        Trace,

        /// <summary>
        /// Apply correction constantly.
        /// </summary>
        Data
    }

    /// <summary>
    /// Interface to covert trace data to be corrected.
    /// </summary>
    public interface ITraceCorrector : IDisposable
    {
        /// <summary>
        /// Samples the correction tables over the provided frequency span and
        /// corrects the array of values sampled evenly in frequency across the span.
        /// </summary>
        /// <param name="trace">The trace to correct</param>
        /// <param name="yUnits">The Y-Units of the data to be corrected used in conjunction with the tables to determine trace correction</param>
        /// <param name="startFreq">The start frequency of the trace</param>
        /// <param name="stopFreq">The stop frequency of the trace</param>
        void Correct(FloatArray trace, UnitsType yUnits, double startFreq, double stopFreq);

        /// <summary>
        /// Samples the correction tables at a single provided frequency, and corrects an entire trace by that value.
        /// </summary>
        /// <param name="trace">The trace to correct</param>
        /// <param name="yUnits">The Y-Units of the data to be corrected used in conjunction with the tables to determine trace correction</param>
        /// <param name="freq">The frequnecy at which to sample the table</param>
        void Correct(FloatArray trace, UnitsType yUnits, double freq);
    }

    /// <summary>
    /// Access to a single correction table.
    /// </summary>
    public interface ICorrectionTable : ITableInformation
    {
        /// <summary>
        /// Gets the enabled state.
        /// </summary>
        /// <value>The enabled state.</value>
        IBooleanParameter Enabled { get; }

        /// <summary>
        /// Gets the label.
        /// </summary>
        /// <value>The label.</value>
        IStringParameter Label { get; }

        /// <summary>
        /// Gets the values array.
        /// </summary>
        /// <value>The values array.</value>
        IArrayParameter<CorrectionTableElement> Value { get; }

        /// <summary>
        /// Enumeration of the interpolation type.
        /// </summary>
        IEnumParameter<TraceCorrectionInterpolationType> Interpolation { get; }

        /// <summary>
        /// Store this table to an xml file
        /// </summary>
        /// <param name="fileName">File name</param>
        /// <param name="table">Table containing values to store</param>
        void Store(string fileName, Table table);

        /// <summary>
        /// Store this table to an xml file
        /// </summary>
        /// <param name="fileName">File name</param>
        void StoreTable(string fileName);

        /// <summary>
        /// Load previously stored values from an xml into the dictionary
        /// </summary>
        /// <param name="fileName">The name of the file to load from</param>
        Table Load(string fileName);

        /// <summary>
        /// Impl for LoadTable command. Don't use the load parameter as it won't call the execute method.
        /// </summary>
        /// <param name="fileName">The file name to read</param>
        /// <returns>SetVal.OK if OK.  SetVal.Other if ok with correction turned off.
        /// SetVal.Coerced if file not found. SetVal.Unhandled if not able to read per the format.</returns>
        SetVal LoadTable(string fileName);

        /// <summary>
        /// Gets the range of frequencies for which the table has entries. 
        /// </summary>
        /// <returns></returns>
        Table GetDefaultTable();

        /// <summary>
        /// Get the values in the correction table, sorted by ascending frequency.
        /// </summary>
        /// <returns></returns>
        Table GetTable();

        /// <summary>
        /// Set the values into the correction table.
        /// </summary>
        /// <param name="table">Table to copy into internal array.</param>
        /// <returns></returns>
        SetVal SetTable(Table table);
    }

    /// <summary>
    /// External corrections.
    /// </summary>
    public interface IExternalCorrections
    {
        /// <summary>
        /// Gets the in use state.
        /// </summary>
        /// <value>The in use state.</value>
        IBooleanParameter TraceCorrectionsInUse {get;}

        /// <summary>
        /// Gets a value indicating whether data corrections are available.
        /// </summary>
        /// <value>Availability.</value>
        bool DataCorrectionsAvailable {get;}

        /// <summary>
        /// Correction tables that are disaplyed.
        /// </summary>
        ICorrectionTable[] CorrectionTables { get; }

        /// <summary>
        /// Gain correction that is always applied to trace or data.
        /// </summary>
        INumericParameter GainCorrection { get; }

        /// <summary>
        /// Determines whether a gain is enabled (applied).
        /// </summary>
        IBooleanParameter GainCorrectionEnabled { get; }

        /// <summary>
        /// Enumeration of external correction types.
        /// </summary>
        IEnumParameter<ExternalCorrectionType> CorrectionType { get; }

        /// <summary>
        /// Gets the minimum table frequency.
        /// </summary>
        /// <value>The minimum frequency.</value>
        double MinTableFrequency { get; }

        /// <summary>
        /// Gets the maximum table frequency.
        /// </summary>
        /// <value>The maximum frequency.</value>
        double MaxTableFrequency { get; }

        /// <summary>
        /// Gets the maximum table points.
        /// </summary>
        /// <value>The maximum table points.</value>
        int MaxTablePoints { get; }

        /// <summary>
        /// Gets the corrections changed state.
        /// </summary>
        /// <value>Change state.</value>
        IBooleanParameter CorrectionsChanged { get; }
    }

    /// <summary>
    /// Internal External Correction impls.
    /// </summary>
    public interface IExternalCorrectionsInternal : IExternalCorrections
    {
        /// <summary>
        /// Gets the trace corrector object.
        /// </summary>
        /// <returns></returns>
        ITraceCorrector GetTraceCorrector();
    }

    /// <summary>
    /// Defines the analysis time modes.
    /// </summary>
    [Serializable]
    public enum SpectrumAnalysisTimeMode
    {
        /// <summary>
        /// Common mode for all spectrum-time displays.
        /// </summary>
        Common,

        /// <summary>
        /// Spectrum-time displays can have different offsets and windows.
        /// </summary>
        Independent,
    }

    /// <summary>
    /// What the timing reference is.
    /// </summary>
    [Serializable]
    public enum TimingReference
    {
        /// <summary>
        /// Start of acquisition.
        /// </summary>
        [ValueDescription("Acquisition Start")]
        AcquisitionStart,

        /// <summary>
        /// Trigger point.
        /// </summary>
        [ValueDescription("Trigger")]
        TriggerPoint,

        /// <summary>
        /// External Trigger rising edge
        /// </summary>
        EXT2RisingEdge
    }
}
