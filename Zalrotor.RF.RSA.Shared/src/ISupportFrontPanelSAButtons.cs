namespace Zalrotor.RF.RSA.Shared
{
	/// <summary>
	/// This interface allows an app can communicate with a SA measurement that is driving 
	/// a PC (Remote) Hosted RSA and Provides the needed state update methods to support the front
	/// panel SA Buttons
	/// </summary>
	public interface ISupportFrontPanelSAButtons
	{
		// press
		void SpanPress();
		void BWPress();

		// hold
		void SpanHold();
		void BWHold();
	}
}
