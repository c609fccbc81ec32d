namespace Zalrotor.RF.Lancer.Measurements
{
	/// <summary>
	/// Maps a spectogram line number between display (y) values and spectrogram
	/// line numbers.
	/// </summary>
	public interface IMapSpectrogramLine
	{
		/// <summary>
		/// Maps a spectrogram line number to a display line number.
		/// </summary>
		/// <param name="line">Line number to map</param>
		/// <returns>the mapped line</returns>
		int MapSpectrogramLineToDisplayLine( long line );

		/// <summary>
		/// Maps a display line number to a spectrogram line number.
		/// </summary>
		/// <param name="line">Line number to map</param>
		/// <returns>the mapped line</returns>
		long MapDisplayLineToSpectrogramLine( int line );
	}
}
