using System;

using Zalrotor.RF.RSA;

namespace Zalrotor.RF.RSA
{
	/// <summary>
	/// Contains the software version information.
	/// </summary>
	class ApplicationVersionInfo
	{
		/// <summary>
		/// Contains the application version. This should be updated(by Jenkins)  whenever a new version is released.
		/// </summary>
		public const string Version = "2.1.0091";
	}
}
