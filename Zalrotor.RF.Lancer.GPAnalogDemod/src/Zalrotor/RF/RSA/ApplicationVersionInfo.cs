/*
 * Holds the application version string as a compile-time constant.
 */
namespace Zalrotor.RF.RSA
{
	internal class ApplicationVersionInfo
	{
		public const string Version = "2.1.0091";
	}

}
