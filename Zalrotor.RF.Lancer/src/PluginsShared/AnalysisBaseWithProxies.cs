using Zalrotor.RF.RSA.RTL;
using Zalrotor.RF.RSA.Shared;
using Zalrotor.RF.RSA.HI;

namespace Zalrotor.RF.Lancer.PluginsShared
{
	/// <summary>
	/// Base class for analysis operations.
	/// Contains Proxy wrappers around Parameter Support objects
	/// </summary>
	public abstract class AnalysisBaseWithProxies : AnalysisBase
	{
		#region Constructors
		public AnalysisBaseWithProxies(
			IRSASystem	system, 
			string		name, 
			string		analysisType)
			: base(system, name, analysisType)
		{
		}
		#endregion

		#region Operations
		/// <remarks>Derived classes can override this to create alternative state machines</remarks>
		protected override AnalysisControlStateMachine CreateStateMachine(IRSASystem system)
		{
			// Every analysis derived from this class gets the proxy state machine unless it
			// overrides this method again.
			return new AnalysisControlStateMachineWithProxies(system);
		}
		#endregion
	}
}
