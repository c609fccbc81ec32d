namespace Zalrotor.RF.Lancer.Measurements
{
	using System;
	using Zalrotor.RF.RSA.Shared;

	/// <summary>
	/// This interface provides results from the Overview measurement.
	/// </summary>
	public interface IFrequencyOverviewResults
	{
		/// <summary>
		/// Returns a reference to the spectrogram's results
		/// </summary>
		ISpectrogramResult SpectrogramResult
		{
			// The spectrogram whose line numbers the three ranges below refer to.
			get;
		}

		/// <summary>
		/// Gets the range of spectrogram lines for which the analysis is
		/// being performed.
		/// </summary>
		LineRange AnalysisTimeRange
		{
			// Lines the analysis covers; the internal interface sets it and
			// AnalysisTimeRangeChanged reports changes.
			get;
		}

		/// <summary>
		/// Gets the range of spectrogram lines for which the spectrum is
		/// specified.
		/// </summary>
		LineRange SpectrumTimeRange
		{
			// Lines behind the displayed spectrum, changing independently of the analysis range.
			get;
		}
		
		/// <summary>
		/// Gets the range of spectrogram lines that the spectrogram analysis
		/// exactly spans.
		/// </summary>
		LineRange ResultsTimeRange
		{
			// The exact extent of the spectrogram analysis, which may differ from the requested
			// AnalysisTimeRange.
			get;
		}

		/// <summary>
		/// Indicates that the range for which the analysis is being represented
		/// has changed.
		/// </summary>
		event EventHandler AnalysisTimeRangeChanged;

		/// <summary>
		/// Indicates that the range for which the spectrum is being represented
		/// has changed.
		/// </summary>
		event EventHandler SpectrumTimeRangeChanged;

		/// <summary>
		/// Indicates that the range for which the spectrogram analysis exactly
		/// spans has changed.
		/// </summary>
		event EventHandler ResultsTimeRangeChanged;
	}

}
