using System;

namespace Zalrotor.RF.RSA.Options
{
    /// <summary>
    /// Owns the native mask in Mask and frees it on Dispose; there is no finalizer, so an
    /// undisposed wrapper leaves the native mask allocated.
    /// </summary>
    public partial class OptionMaskWrapper : IDisposable
    {
        public unsafe OptionMask* Mask = null;

        #region Destructor
        unsafe
        private void destructor()
        {
            if (this.Mask != null)
                OptionMask.destroy(this.Mask);

            // Clearing the pointer makes a second Dispose skip the destroy call instead of freeing
            // the same mask twice.
            Mask = null;
        }
        #endregion

        unsafe
        public void Set(int position, bool on)
        {
            // No null check here, unlike the getters in EnabledOptions, so Mask must be set before
            // Set or Get is called.
            OptionMask.Set(this.Mask, position, on);
        }

        unsafe
        public bool Get(int position)
        {
            return OptionMask.Get(this.Mask, position);
        }

        protected virtual void Dispose(bool b)
        {
            //  If this is a call to Dispose,
            //  release unmanaged resources for this instance ...
            if (b == true)
            {
                destructor();
            }
            //  Case of call to finalizer => do nothing here (no unamanaged resources)
        }

        public void Dispose()
        {
            // Call dispose overload function
            this.Dispose(true);
            //  Get rid of ourself
            System.GC.SuppressFinalize(this);
        }
    }
}
