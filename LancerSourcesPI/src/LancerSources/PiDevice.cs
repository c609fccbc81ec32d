/*
 * Declares PiDevice as an IPI implementation with only an empty constructor.
 */
using System.Runtime.CompilerServices;
using Zalrotor.RF.RSA.PiNativeWrapperdll;
namespace LancerSources
{
	public class PiDevice : IPI
	{
		public PiDevice()
		{
		}
	}

}
