using System;

namespace Zalrotor.RF.RSA
{
	/// <summary>
	/// This holds the plugin's version string as a compile-time constant.
	/// </summary>
	internal class ApplicationVersionInfo
	{				
		/// <summary>
		/// Version information.
		/// </summary>
		public const string Version = "2.1.0091";
	}
}
