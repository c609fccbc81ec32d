namespace Zalrotor.RF.RSA.Shared
{
	/// <summary>
	/// A read-only interface for a point in a table editor.
	/// </summary>
	public interface IReadOnlyInternalTableEditorPoint
	{		
		// Properties 
		INumericParameter X{get;}
		/// <summary>
		/// Z is the third column; it is used only by tables that have three values.
		/// </summary>
		INumericParameter Y{get;}
		INumericParameter Z{get;}
	}
}
