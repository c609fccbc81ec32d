/*
 * A search operation that tests scalar results against a numeric limit; the comparison may be
 * unset.
 */
namespace Zalrotor.RF.RSA.Shared
{
	public interface IScalarSearchOperation : ISearchOperationInternal
	{
		ScalarLimitComparison? LimitComparison { get;}

		INumericParameter LimitValue { get;}
	};
}
