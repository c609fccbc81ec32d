namespace Zalrotor.RF.RSA.Shared
{
	/// <summary>
	/// Read only interface for a MaskPoint
	/// </summary>
	/// <remarks>Used for pass fail criteria gathering</remarks>
	public interface IReadOnlyMaskPoint
	{		
		/// <summary>
		/// X and Y expose only the read-only setting interface.
		/// </summary>
		IReadOnlyNumericSetting X{get;} 
		IReadOnlyNumericSetting Y{get;}
	}
}
