using System;

namespace Zalrotor.RF.RSA.Server
{
	/// <summary>
	/// Custom exception that can be thrown from Processing code if
	/// something goes wrong
	/// </summary>
	internal class AnalysisException : ApplicationException
	{
		/// <summary>
		/// Wraps the underlying failure so the original exception stays reachable through
		/// InnerException.
		/// </summary>
		public AnalysisException(string msg, Exception inner) : base(msg, inner) { }
	}
}
