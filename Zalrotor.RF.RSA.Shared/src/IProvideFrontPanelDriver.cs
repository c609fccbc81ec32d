namespace Zalrotor.RF.RSA.Shared
{
	/// <summary>
	/// This interface allows an object(typically an analysis) to provide access to its local
	/// IFrontPanelDriver instance to 3rd-party code. It's an experimental interface that will
	/// allow for automating the RSA2 software by meddling with hidden controls... The real solution
	/// is to make the MaskEditor/Pair filter controls non-modal forms that can be used to get a 
	/// Dialog result from. The reflection options causes problems with setting the labels and such in 
	/// the mask editor and pair filter editor because that code was running in the software and not on the
	/// right thread...This is a better solution.
	/// </summary>
	public interface IProvideFrontPanelDriver
	{
		/// <summary>
		/// Gives outside code the object's own front panel driver, so controls can be driven on the
		/// correct thread.
		/// </summary>
		IFrontPanelDriver GetFrontPanelDriver();
	}
}
