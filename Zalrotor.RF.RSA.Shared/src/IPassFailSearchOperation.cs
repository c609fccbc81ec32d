namespace Zalrotor.RF.RSA.Shared
{
	/// <summary>
	/// A search operation that can search on pass fail results
	/// </summary>
	public interface IPassFailSearchOperation : ISearchOperationInternal
	{
		/// <summary>
		/// Nullable, so null means no comparison is set.
		/// </summary>
		PassFailLimitComparison? LimitComparison { get;}
	};
}
