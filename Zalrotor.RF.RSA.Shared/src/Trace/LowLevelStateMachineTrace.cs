using System.Diagnostics;

namespace Zalrotor.RF.RSA.Shared.Trace
{
	/// <summary>
	/// Low Level State Machine Trace switch
	/// </summary>
	public class LowLevelStateMachineTrace
	{
		/// <summary>
		/// Low level state machine trace switch
		/// </summary>
		static private TraceSwitch s_traceSwitch = new TraceSwitch("LowLevelAnalysisStateMachine", "LowLevel tracing of analysis state machine");
			
		/// <summary>
		/// Set Trace level
		/// </summary>
        /// <param name="level">trace level</param>
		public static void SetTraceLevel(int level)
		{
			s_traceSwitch.Level = (TraceLevel) level;
		}
		
        /// <param name="msg">Trace string</param>
		[Conditional("DEBUG")]
		public static void Trace(string msg)
		{
			if (s_traceSwitch.Level == TraceLevel.Error)
			{
				System.Diagnostics.Trace.WriteLine(msg);
			}
			else if (s_traceSwitch.Level == TraceLevel.Warning)
			{
				DebugFile.dfile.Write(msg);
			}
		}
	}
}
