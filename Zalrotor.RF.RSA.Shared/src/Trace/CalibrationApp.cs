using System.Diagnostics;

namespace Zalrotor.RF.RSA.Shared.Trace
{
	/// <summary>
	/// CalibrationApp trace switch
	/// </summary>
	public class CalibrationApp
	{
		/// <summary>
		/// CalibrationApp trace switch
		/// </summary>
		static private TraceSwitch s_traceSwitch = new TraceSwitch("CalibrationAnalysis", "Tracing of Calibration Analysis");
		
		/// <summary>
		/// Set Trace level
		/// </summary>
        /// <param name="level">trace level</param>
        static public void SetTraceLevel(int level)
		{
			s_traceSwitch.Level = (TraceLevel) level;
		}
		
		/// <summary>
		/// Trace Calibration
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
