using System.Diagnostics;
using Microsoft.Win32;
using System.Security.AccessControl;
using System.Security.Principal;

namespace Zalrotor.RF.RSA.Server
{
    public class ErrorLogConfiguration
    {
        // Constants
        public static string LogName = "Application";
        public static string DefaultErrorSource = "BeltaraRSA";

        public static void SetupErrorLog()
        {
            // register RSA log source to the log that write to
            // if don't handle properly, exception may be generated
            // and the global exception handler will be used to figure 
            // out the cause

            if(!EventLog.SourceExists(DefaultErrorSource))
            {
                // Creating an event source needs administrative rights. Without them this throws,
                // and nothing here catches it.
                EventLog.CreateEventSource(DefaultErrorSource, LogName);
            }            

            //Set retention parameter to 0
            string key = "SYSTEM\\CurrentControlSet\\Services\\Eventlog\\" + LogName;
            RegistryKey appRegistry = null;
            try
            {
                appRegistry = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(key, true);
                if( appRegistry == null)
                {
                    //key does not exist
                    appRegistry = Registry.LocalMachine.CreateSubKey(key);
                    // A Retention value of 0 tells the event log it may overwrite entries as
                    // needed instead of refusing writes once the log is full.
                    appRegistry.SetValue("Retention", 0);
                }
                else
                {
                    object retentionVal = appRegistry.GetValue("Retention");
                    // An existing key that has no Retention value is left without one. The cast
                    // assumes the stored value is a DWORD.
                    if((retentionVal != null) && ((int)appRegistry.GetValue("Retention") != 0))
                    {                        
                        appRegistry.SetValue("Retention", 0);                        
                    }                                     
                }
            }
            finally
            {
                if(appRegistry != null)
                {
                    appRegistry.Close();
                }
            }
        }

        public static bool CheckErrorLog()
        {
            // registry access may not be allowed
            bool isRegExist = false;
            try
            {
                // SourceExists searches all logs, including the Security log, and throws
                // SecurityException when the caller cannot read them. That case is reported as
                // false.
                isRegExist = EventLog.SourceExists(DefaultErrorSource);
            }
            catch (System.Security.SecurityException)
            {
                isRegExist = false;
            }

            return isRegExist;
        }
    }
}
