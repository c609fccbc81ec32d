namespace Zalrotor.RF.Lancer.Measurements
{
	using System;
	using Zalrotor.RF.Lancer.DSPLWrapper;
	using Zalrotor.RF.RSA.Shared;
    using Zalrotor.RF.Lancer;
	using Hashtable = System.Collections.Hashtable;

    /// <summary>
    /// Reports a status condition by error code and value, switched on or off, with a failure
    /// message.
    /// </summary>
    public delegate void SetStatusCondition(int err, double val, bool enable, string analysisFailureMessage);
    public delegate bool Aborting();
	/// <summary>
	/// Returns true to abandon a SetLineRange preparation.
	/// </summary>
	public delegate bool AbortPrepare();

	/// <summary>
	/// Provide buffering of lines.
	/// </summary>
    public interface ISpectrogramLineCollection : IDisposable
    {
        /// <summary>
        /// Write-only cap on buffered frames.
        /// </summary>
        int MaxNumberFrames { set; }
        /// <summary>
        /// Line numbers are long, so the count may pass int range, while display lines in
        /// IMapSpectrogramLine are int.
        /// </summary>
        long Count { get; }
        long MaxCount { get; }
        ZoomMode ZoomFactorMode { get; set; }
        DetectorType Detector { get; set; }
        INumericParameter ZoomInParameter { set; }
        INumericParameter ZoomOutParameter { set; }
        int ZoomFactor { get; set; }
        int AnalysisLength { get; }
        void SetZoomFactorRange();
        int MaxZoomIn { get; }
        /// <summary>
        /// Only its getter is declared, so the interface gives no way to set MaxZoomOut.
        /// </summary>
        int MaxZoomOut { get; } SteppedSpectrumMCpp SpectrumDSP { set; }
        SteppedSpectrumMCpp DSPForSettings { set; }
        IBooleanParameter OverlapEnableParameter { set; }
        double SamplingFrequency { get; set; }
        IAnalysisTimingParameters TimingParameters { set; }
        int FrameLength { get; set; }
        INumericParameter OverlapAmountParameter { set; }
        SetStatusCondition StatusConditionDelegate { get; set; }
        bool MultiAcq { get; set; }
        int NumberLinesPerRecord { get; }
        LineRange CurrentLineRange { get; }
        TimeStamp LatestTimestamp { get; }
        TimeStamp EarliestTimestamp { get; }
        IRecordSetCollection RecordSets { get; set; }
        Aborting AbortingDelegate { set; }
        ITraceCorrector TraceCorrector { set; }

        void SetOverlapAmount();
        /// <summary>
        /// The line is meaningful only when Success is returned.
        /// </summary>
        LinesStatus GetLine(long lineNumber, out SpectrogramLine line);
        long GetLineNumber(TimeStamp timestamp);
        /// <summary>
        /// Out values report how many lines the record added, the analysis length actually used,
        /// and whether the newest line was changed.
        /// </summary>
        LinesStatus NewRecord(Zalrotor.RF.Lancer.Sources.IIQData record, int segmentIndex, bool segmentValid, int cisprPieceIndex, int numCisprPieces, out int numberNewLines, out int actualAnalysisLength, out bool latestLineChanged);
        /// <summary>
        /// The newest line while it is still being filled.
        /// </summary>
        SpectrogramLine GetIncompleteLatestLine();
        LinesStatus SetLineRange(LineRange lineRange, AbortPrepare abortDelegate);
        void Clear();
        void SetAnalysisWindow(int analysisStart, int analysisLength);
        int GetAutoScaleZoomOut(int numberLines);
    }

	#region ISpectrogramLineCollection related types
	/// <summary>
	/// Specifies a zoom mode.
	/// </summary>
	public enum ZoomMode
	{
		/// <summary>
		/// Zoom in mode
		/// </summary>
		In,
		
		/// <summary>
		/// Zoom out mode
		/// </summary>
		Out,
		
		/// <summary>
		/// No zoom mode. In here only for backwards compatibility with 
		/// the spectrogram ocx
		/// </summary>
		None,
		
		/// <summary>
		/// Not a defined zoom mode. This is simply used as an initial value.
		/// </summary>
		Undefined
	}
	
	/// <summary>
	/// Indicates the result of a line request operation.
	/// </summary>
	public enum LinesStatus
	{
		/// <summary>
		/// Could not get the IQ data needed to perform this operation
		/// </summary>
		CantGetIQData,
		
		/// <summary>
		/// An error occurred when computing spectrum on the IQ data.
		/// </summary>
		AnalysisFailure,
		
		/// <summary>
		/// Operation aborted
		/// </summary>
		Aborted,
		
		/// <summary>
		/// It did not work
		/// </summary>
		Failure,
		
		/// <summary>
		/// It Worked
		/// </summary>
		Success
	}

    /// <summary>
    /// Spectrum status conditions used by the spectrum and spectrogram measurements.
    /// </summary>
    public enum SpectrumStatusConditions
    {
        /// <summary>
        /// The codes start at 100, apart from the LinesStatus values.
        /// </summary>
        None = 100,
        AnalysisFailure = 101,
        RBWRestricted = 102
    }
    
	#endregion
}
