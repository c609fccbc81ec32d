using System;

namespace Zalrotor.RF.RSA.Shared
{
	/// <summary>
	/// Properties the object given by SystemDatabase.OptionObject will have.
	/// </summary>
	public interface IRSAOptions : IDisposable
	{
		/// <summary>
		/// EnabledOptions are the ones turned on; AllOptions is the full set.
		/// </summary>
		IEnabledOptions EnabledOptions{get;}
		
		IAllOptions AllOptions{get;}

		bool DebuggingEnabled{get;}

		/// <summary>
		/// When true, the startup alignment is skipped.
		/// </summary>
		bool StartupAlignmentDisable{get;}

		bool CalibrationEnabled{get;}
	}
}
