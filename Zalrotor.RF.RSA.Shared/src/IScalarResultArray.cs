namespace Zalrotor.RF.RSA.Shared
{ 
	/// <summary>
	/// A collection of scalar results
	/// </summary>
	public interface IScalarResultArray
	{
		/// <summary>
		/// Valid indexes run from 0 to Count - 1.
		/// </summary>
		IScalarResult GetElement(int index);
		int Count{get;}
		void Clear();
		/// <summary>
		/// Clear removes the elements; Invalidate keeps them but marks them invalid.
		/// </summary>
		void Invalidate();
	}
}
