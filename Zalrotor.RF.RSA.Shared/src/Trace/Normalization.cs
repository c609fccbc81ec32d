using System.Diagnostics;

namespace Zalrotor.RF.RSA.Shared.Trace
{
	/// <summary>
	/// Normalization trace switch
	/// </summary>
	public class Normalization
	{
		/// <summary>
		/// Normalization trace switch
		/// </summary>
		static private TraceSwitch s_traceSwitch = new TraceSwitch("Normalization", "Tracing of Normalization");
		
		/// <summary>
		/// Set Trace level
		/// </summary>
        /// <param name="level">trace level</param>
		public static void SetTraceLevel(int level)
		{
			s_traceSwitch.Level = (TraceLevel) level;
		}
		
		/// <summary>
		/// Trace Normalization
		/// </summary>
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
