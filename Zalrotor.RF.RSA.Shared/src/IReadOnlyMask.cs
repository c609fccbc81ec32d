using System;

namespace Zalrotor.RF.RSA.Shared
{
	/// <summary>
	/// Encapsulates a read-only container of IReadOnlyMaskPoints
	/// </summary>
	/// <remarks>This interface is used for pass fail criteria searching. Users choose
	/// a mask or trace to use for comparison. Because of this mask information needs
	/// to be exposed, but does not need to have write access.
	/// </remarks>
	public interface IReadOnlyMask
	{
		/// <summary>
		/// Valid indexes run from 0 to Count - 1.
		/// </summary>
		IReadOnlyMaskPoint this[int index]{get;}
		int Count{get;}

		/// <summary>
		/// Writable even on the read-only interface; only the points themselves cannot be changed.
		/// </summary>
		int SelectedIndex {get;set;}

		event EventHandler ValueChanged;
	};
}
