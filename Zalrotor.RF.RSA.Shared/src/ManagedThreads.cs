/*
 * Holds a shared static list of threads and a debug routine. The routine opens a numbered text
 * file on drive C and shows a message box if the file can't be created.
 */
using System;
using System.Collections;
using System.IO;
using System.Windows.Forms;

namespace Zalrotor.RF.RSA.Shared
{
	/// <summary>
	/// Summary description for ManagedThreads.
	/// </summary>
	public class ManagedThreads
	{
        public static ArrayList Threads = new ArrayList();
        private static int fileId = 0;

		// Development debug method, not for productionv code
		public static void DumpStacks()
		{
			StreamWriter sw = null;
			try
			{
                sw = new StreamWriter(@"c:\RSA6100aDump"+fileId+".txt");
                // The counter goes up only after the file opens, so a failed attempt reuses the
                // same number on the next call.
                fileId ++;
			}
			catch (Exception e)
			{
    			MessageBox.Show("Unable to Dump Stack Traces\n"+e.Message);
			}
			finally
			{
				if (sw != null)
				{
					sw.Flush();
					sw.Close();
				}
			}
		}

	}
}
