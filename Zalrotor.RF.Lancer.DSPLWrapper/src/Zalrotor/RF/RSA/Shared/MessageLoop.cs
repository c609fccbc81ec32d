using System;
using System.Runtime.InteropServices;
using System.Runtime.ConstrainedExecution;
using System.Threading;
using Microsoft.Win32.SafeHandles;

namespace Zalrotor.RF.RSA.Shared
{
    public partial class MessageLoop
    {
        /// <summary>
        /// Flag for PeekMessage so a message it finds is taken off the queue instead of being left
        /// to be seen again.
        /// </summary>
        const uint PM_REMOVE = 1;

        #region Thread-Local Storage
        // A slot in local storage that will be used for thread-specific data.
        // Used for keeping track of a thread's exit flag.
        static LocalDataStoreSlot s_localStorageSlot;

        static bool s_initialized = false;
        #endregion

        #region Message Pump

        /// <summary>
        /// Blocking pump: waits on GetMessage for each message rather than returning when the queue
        /// is empty.
        /// </summary>
        public static void Run()
        {
            ProcessMessages(false);
        }

        /// <summary>
        /// Non-blocking pump: drains what is already queued via PeekMessage and then returns.
        /// </summary>
        public static void DoEvents()
        {
            ProcessMessages(true);
        }

        /// <summary>
        /// Only sets the calling thread's exit flag, so it stops the pump running on this thread
        /// and no other.
        /// </summary>
        public static void Exit()
        {
            SetExitFlag(true);
            }

        /// <summary>
        /// Returns the raw result of the Win32 call. For PeekMessage, zero means the queue was
        /// empty; for GetMessage, zero means WM_QUIT was received and -1 means an error.
        /// </summary>
        static unsafe int DequeueMessage([MarshalAs(UnmanagedType.U1)]bool peek, tagMSG* pMsg)
        {
		    int returnVal;
            if (peek)
            {
                // Null window handle and a 0..0 filter range accept every message for this thread.
                returnVal = NativeMethods.PeekMessage(pMsg, (IntPtr)0, (uint)0, (uint)0, PM_REMOVE );
            }
            else
            {
                returnVal = NativeMethods.GetMessage(pMsg, (IntPtr)0, (uint)0, (uint)0);
            }
            return returnVal;

        }

        [return: MarshalAs(UnmanagedType.U1)]
        static bool ShouldExit()
        {
            return GetExitFlag();
        }
        #endregion

        #region Thread-Local Storage Helper Methods
        
        /// <summary>
        /// Stores the flag in the thread's own slot, so each thread that pumps messages keeps a
        /// separate exit state.
        /// </summary>
        static void SetExitFlag([MarshalAs(UnmanagedType.U1)]bool val)
        {
            // Get the slot that contains this thread's exit flag.
            Object storedFlag = Thread.GetData(s_localStorageSlot);

            if (storedFlag != null)
             {
                Thread.SetData(s_localStorageSlot, val);
            }
            else
            {
                Thread.SetData(s_localStorageSlot, val);
            }
        }


        /// <summary>
        /// The check and set are not locked, so two threads calling this at once could each
        /// allocate a slot.
        /// </summary>
        static void Initialize()
        {
            // Ensure this method only runs once.
            if (!s_initialized)
            {
                // Set the initialized flag before calling other methods
                // to ensure this method only runs once.
                s_initialized = true;

                // Allocate a local storage slot to store the exit value
                // for each thread. This slot stores a value unique to each
                // thread.
                s_localStorageSlot = Thread.AllocateDataSlot();
            }
        }

        #endregion
    }
}
