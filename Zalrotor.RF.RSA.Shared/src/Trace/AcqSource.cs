using System.Diagnostics;

namespace Zalrotor.RF.RSA.Shared.Trace
{
	/// <summary>
	/// Acquisition Source trace switch
	/// </summary>
	public class AcqSource
	{
		/// <summary>
		/// Acquisition Source trace switch
		/// </summary>
		static private TraceSwitch s_traceSwitch = new TraceSwitch("AcqSource", "Tracing of acquisition sources");
		
		/// <summary>
		/// Set Trace level
		/// </summary>
        /// <param name="level">trace level</param>
		public static void SetTraceLevel(int level)
		{
			s_traceSwitch.Level = (TraceLevel) level;
		}
		
		/// <summary>
		/// Trace acquisition source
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
