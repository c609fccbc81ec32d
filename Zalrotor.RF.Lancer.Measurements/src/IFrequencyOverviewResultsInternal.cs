namespace Zalrotor.RF.Lancer.Measurements
{
    /// <summary>
    /// This interface provides the ability for communicating results
    /// from the Overview measurement. It expands
    /// on the interface provided by the Overview results.    
	/// </summary>
    public interface IFrequencyOverviewResultsInternal : IFrequencyOverviewResults
    {
		/// <summary>
		/// Sets the range of spectrogram lines for which the analysis is
		/// being performed.
		/// </summary>
        /// <param name="range">
        /// A LineRange object containing time range information.
        /// </param>
		void SetAnalysisTimeRange(LineRange range);

		/// <summary>
		/// Sets the range of spectrogram lines for which the spectrum is
		/// specified.
		/// </summary>
        /// <param name="range">
        /// A LineRange object containing time range information.
        /// </param>
		void SetSpectrumTimeRange(LineRange range);

		/// <summary>
		/// Sets the range of spectrogram lines that the spectrogram analysis
		/// exactly spans.
		/// </summary>
        /// <param name="range">
        /// A LineRange object containing time range information.
        /// </param>
		void SetResultsTimeRange(LineRange range);
    }
}
