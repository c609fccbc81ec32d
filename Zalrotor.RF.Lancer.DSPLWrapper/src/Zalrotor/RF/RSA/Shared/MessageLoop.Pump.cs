using System;
using System.Runtime.InteropServices;
using System.Threading;

namespace Zalrotor.RF.RSA.Shared
{
    /// <summary>
    /// The pump half of MessageLoop (Windows user32 messages); nothing in the program calls it.
    /// </summary>
    public partial class MessageLoop
    {
        [StructLayout(LayoutKind.Sequential)]
        internal struct tagMSG
        {
            public IntPtr hwnd;
            public uint message;
            public IntPtr wParam;
            public IntPtr lParam;
            public uint time;
            public int ptX;
            public int ptY;
        }

        /// <summary>Dispatches messages until Exit (or, with peek, until the queue is empty).</summary>
        static unsafe void ProcessMessages(bool peek)
        {
            Initialize();
            SetExitFlag(false);
            tagMSG msg;
            while (!ShouldExit() && DequeueMessage(peek, &msg) > 0)
            {
                NativeMethods.TranslateMessage(&msg);
                NativeMethods.DispatchMessage(&msg);
            }
        }

        static bool GetExitFlag()
        {
            object storedFlag = Thread.GetData(s_localStorageSlot);
            return storedFlag != null && (bool)storedFlag;
        }
    }
}
