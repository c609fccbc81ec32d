/*
 * Wraps a native DSPL ACLR engine for averaging control and RBW guard queries, and can write
 * commands to a log file whose name is kept as a native char pointer. Disposal deletes the engine
 * through its native destructor and then clears the pointer.
 */
using System;
using System.Runtime.InteropServices;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.GPRFAnalysis.ACPR
{
    unsafe public partial class ACPRDSP :IDisposable 
    {
        
        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            if (disposing == true) 
            {
                DoDispose();
                return;
            }
        }
        
        /// <summary>
        /// Client accessible to dispose object
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        void DoDispose()
        {
            // Clearing the pointer after deletion makes a second Dispose skip the delete, and
            // makes ResetAveraging do nothing afterwards.
            if (pAcprDsp != null)
            {
                DSPL.ACLR* pRelatedItemToDelete = pAcprDsp;
                if (pRelatedItemToDelete != null)
                    DSPL.ACLR.__delDtor(pRelatedItemToDelete, 1u);

                pAcprDsp = null;
            }
        }

        public void SetAverageCount(int count)
        {
            DSPL.ACLR.SetAverageCount(pAcprDsp, count);
        }

        public void ResetAveraging()
        {
            if (pAcprDsp != null)
            {
                DSPL.ACLR.ResetAveraging(pAcprDsp);
            }
        }

        public float GetRBWGuardFactor()
        {
            float factor = DSPL.ACLR.GetRBWGuardFactor(pAcprDsp);
            return factor;
        }

        /// <summary>
        /// new string(sbyte*) reads the null-terminated bytes in the system ANSI encoding, and
        /// FileInfo.Delete does nothing if the file is absent.
        /// </summary>
        unsafe private void ClearLog()
        {
            // delete log file
            string sFilename = new string(filename);
            System.IO.FileInfo fi = new System.IO.FileInfo(sFilename);
            fi.Delete();
        }

        private void LogCommand(sbyte* command)
        {
            System.IO.StreamWriter logFile = null;

            // stream out all strings passed into here
            string sFilename = new string(filename);
            // The file is opened in append mode and closed on each call, so each command is
            // written as its own line and flushed before the next one.
            logFile = new System.IO.StreamWriter(sFilename, true);
            string sCommandToLog = new string(command);
            logFile.WriteLine(sCommandToLog);
            logFile.Close();
        }

        #region Data Members
        sbyte* filename;

        // DSPL DSP
        private DSPL.ACLR* pAcprDsp;
        #endregion

    }
}
