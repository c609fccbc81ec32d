using System.Windows.Forms;

namespace Zalrotor.RF.RSA.Shared
{
	/// <summary>
	/// For providing user interface for performing amplitude reference correction 
	/// </summary>
	public interface IProvideNormalizationSetupUI
	{	
		/// <summary>
		///  Virtual methods in which the caller wants the class to create its user interface
		/// Note that the Id will remain for the lifetime inside the method.
		/// </summary>
		Form CreateUI();
	}
}
