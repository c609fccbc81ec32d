namespace Zalrotor.RF.Lancer.Measurements
{
	using Zalrotor.RF.RSA.Shared;
	
	/// <summary>
	/// Provides the ability to compress data from multiple lines into one.
	/// </summary>
	public interface ISpectrogramLineCompression
	{
		/// <summary>
		/// Add a line of data to a cumulative data line.
		/// </summary>
		/// <param name="addedSpectrum">Line of spectrum data</param>
		/// <param name="cumulativeLine">The cumulative line</param>
		/// <param name="numberAdded">The number of lines that have already been combined</param>
		void AddLine(FloatArray addedSpectrum, SpectrogramLine cumulativeLine, int numberAdded);
	}

	/// <summary>
	/// Describes different compression styles.
	/// </summary>
	public enum LineCompressionMethod
	{
		/// <summary>
		/// No compression.
		/// </summary>
		None,
		
		/// <summary>
		/// Maximum hold.
		/// </summary>
		MaxHold,
		
		/// <summary>
		/// Minimum hold.
		/// </summary>
		MinHold,
		
		/// <summary>
		/// Averaging.
		/// </summary>
		Average,
		
		/// <summary>
		/// Undefined compression.
		/// </summary>
		Undefined
	}
}
