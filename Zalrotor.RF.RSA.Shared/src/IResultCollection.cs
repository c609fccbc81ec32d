namespace Zalrotor.RF.RSA.Shared
{
	/// <summary>
	/// Collection of results
	/// </summary>
	public interface IResultCollection
	{	
		/// <summary>
		/// Invalidate all results in the collection
		/// </summary>
		void Invalidate();
	}
}
