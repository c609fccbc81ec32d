namespace Zalrotor.RF.RSA.Shared
{
	/// <summary>
	/// Interface to suggest default instrument settings when in server mode.
	/// The DEFAULT:ACQ? command will will use these when preset.
	/// </summary>
	public interface IProvideDefaultSettings
	{
		/// <summary>
		/// CF and Span are the defaults the DEFAULT:ACQ? command applies on preset in server mode.
		/// </summary>
		double CF { get; }
		double Span { get; }
	}
}
