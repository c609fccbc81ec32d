using System.Diagnostics;

namespace Zalrotor.RF.RSA.Shared.Trace
{
	/// <summary>
	/// Acquisition Performance Trace switch
	/// </summary>
	public class AcqPerformance
	{
		/// <summary>
		/// Acquisition Performance Trace switch
		/// </summary>
		static private TraceSwitch s_traceSwitch = new TraceSwitch("AcqPerformance", "Tracing of Acquisition Performance");
		
		/// <summary>
		/// Set Trace level
		/// </summary>
        /// <param name="level">trace level</param>
		public static void SetTraceLevel(int level)
		{
			s_traceSwitch.Level = (TraceLevel) level;
		}
		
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
