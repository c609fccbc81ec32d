using System;
using System.Diagnostics;

namespace Zalrotor.RF.RSA.Shared
{
    /// <summary>
    /// The system error log: entries go to the "Application" event log under the RSA source.
    /// </summary>
    public static partial class ErrorLog
    {
        public const string Source = "BeltaraRSA";

        public static void LogError(string message, Severity level, string source)
        {
            EventLogEntryType type = level <= Severity.High ? EventLogEntryType.Error
                : (level <= Severity.Warning ? EventLogEntryType.Warning : EventLogEntryType.Information);
            try
            {
                EventLog.WriteEntry(Source, source + ": " + message, type);
            }
            catch (Exception)
            {
                System.Diagnostics.Trace.WriteLine(source + ": " + message);
            }
        }
    }
}
