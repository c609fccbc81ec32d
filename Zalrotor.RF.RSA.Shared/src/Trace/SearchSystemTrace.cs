using System.Diagnostics;

namespace Zalrotor.RF.RSA.Shared.Trace
{
	/// <summary>
	/// Search system trace switch
	/// </summary>
	public class SearchSystemTrace
	{
		/// <summary>
		/// Search system trace switch
		/// </summary>
		static private TraceSwitch s_traceSwitch = new TraceSwitch("Search", "Tracing of Search System");
		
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
