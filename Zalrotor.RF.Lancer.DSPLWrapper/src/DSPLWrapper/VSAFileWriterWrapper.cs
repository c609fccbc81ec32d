/*
 * Gives the file writer the standard dispose pattern: the public Dispose runs the protected
 * overload with true, which calls Wrap_Finalize, and then suppresses finalization.
 */
namespace Zalrotor.RF.Lancer.DSPLWrapper
{
    using System;
    using System.Runtime.InteropServices;

    using Zalrotor.RF.Lancer.DSPLWrapper;
    using Zalrotor.RF.RSA.Shared;
    public partial class VSAFileWriterWrapper : IDisposable
    {
        private unsafe DSPL.VSAFileWriter* m_meas;
        private unsafe DSPL.VecCplx32* m_input;

        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            // With false nothing is done here.
            if (disposing)
            {
                this.Wrap_Finalize();
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}
