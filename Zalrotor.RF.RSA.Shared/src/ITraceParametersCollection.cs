/*
 * Exposes a set of trace parameter objects as one array.
 */
namespace Zalrotor.RF.RSA.Shared
{
	public interface ITraceParametersCollection
	{
		ITraceParameters[] Traces{get;}
	}
}
