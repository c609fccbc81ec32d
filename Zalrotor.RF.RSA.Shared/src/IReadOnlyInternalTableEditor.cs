namespace Zalrotor.RF.RSA.Shared
{
	/// <summary>
	/// A interface that specifically allows read-only access to a TableEditor. One usage
	/// of this class is implementation of custom data accessor classes so that there is 
	/// a clear indications that these classes should only be reading properties from the
	/// table editor.
	/// </summary>
	public interface IReadOnlyInternalTableEditor
	{		
		/// <summary>
		/// Indexes points; each point gives X, Y and Z parameters.
		/// </summary>
		IReadOnlyInternalTableEditorPoint this[int index1]{get;}

		/// <summary>
		/// Get the selected segment without setting it
		/// </summary>
		int SelectedSegmentReadOnly
		{
			get;
		}
		/// <summary>
		/// Get the selected index without setting it
		/// </summary>
		int SelectedIndexReadOnly
		{
			get;
		}
	}
}
