using System.Windows.Forms;

namespace Zalrotor.RF.RSA.Shared
{
	/// <summary>
	/// provides the user interface for the specific program class (i.e. a measurement).
	/// </summary>
	public interface IProvideStatusBar
	{
		/// <summary>
		/// The id identifies the measurement that owns the bar.
		/// </summary>
		StatusBar CreateStatusBar(Identifier id);
	}
}
