using System;

namespace Zalrotor.RF.RSA.Shared
{
	/// <summary>
	/// A series of operations that don't cause notifies until transaction begin and end
	/// </summary>
	public interface ITransaction : IDisposable
	{
		/// <summary>
		/// Ends the transaction and sends the notifications held back since it began.
		/// </summary>
		void End();
	}
}
