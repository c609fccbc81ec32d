using System.Resources;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Messaging;
using System.Windows.Forms;
using Zalrotor.RF.RSA.Shared;
using System;
using System.Security.Principal;

namespace Zalrotor.RF.RSA.Shared
{
    /// <summary>
    /// Delegates functions call into an STA thread.  Always run with
    /// Clientcontext inheritance <b>disabled</b>.  Only use with control
    /// methods.  Will dead-lock if remoting knowledge of the client enters
    /// through this object.  Clients requesting action through this method
    /// should <i>not</i> attempt to set a client context prior to doing so.
    /// </summary>
    /// <seealso cref="RemotableMarshalByRefObj"/>
    /// <seealso cref="Invoke"/>
    /// <seealso cref="ClientContext"/>
    public class STADelegator : RemotableObject, ILogicalThreadAffinative, IDisposable
    {
        /// <summary>
        /// Class is want to by default, create a client context of its own to wait for a results
        /// response.
        /// </summary>
        public STADelegator()
        {
            // Creating the implementation also creates the control and its handle on the
            // constructing thread. That thread must pump messages, or queued and synchronous calls
            // will never run.
            impl = new STADelegatorImpl(null);
        }

        /// <summary>
        /// Responses from this should be targeted to a specified client.  The context will
        /// be used by default when making requests against this object.
        /// </summary>
        /// <param name="context"></param>
        public STADelegator(ClientContext context)
        {
            impl = new STADelegatorImpl(context);
        }

        /// <summary>
        /// Queues a call of the delegate's method on the STA thread without waiting
        /// for it to complete.
        /// </summary>
        /// <param name="d"></param>
        /// <param name="args"></param>
        public void BlindInvoke(Delegate d, object[] args)
        {
            impl.BlindInvoke(d, args);
        }

        /// <summary>
        /// Invokes d.method with argument args from the STA thread, using the
        /// ClientContext given at construction.
        /// </summary>
        /// <param name="d"></param>
        /// <param name="args"></param>
        /// <returns>The value returned by the delegate.</returns>
        public object Invoke(Delegate d, object[] args)
        {
            return impl.Invoke(false, d, args);
        }

        /// <summary>
        /// Invokes d.method with argument args from the STA thread, optionally
        /// keeping the ClientContext of the calling thread.
        /// </summary>
        /// <param name="inheritClientContext"></param>
        /// <param name="d"></param>
        /// <param name="args"></param>
        /// <returns>The value returned by the delegate.</returns>
        public object Invoke(bool inheritClientContext, Delegate d, object[] args)
        {
            return impl.Invoke(inheritClientContext, d, args);
        }

        /// <summary>
        /// Releases all underlying threads and releases remoting bind.
        /// </summary>
        public override void Dispose()
        {
                base.Dispose();
            impl.Dispose();
        }

        private STADelegatorImpl impl;
    }

    /// <summary>
    /// Implementation of the STA delegation.
    /// </summary>
    internal class STADelegatorImpl
    {
        /// <summary>
        /// Control whose thread runs the delegated calls.
        /// </summary>
        internal class MyControl : Control
        {
            /// <summary>
            /// Class to hold data to pass to thread.
            /// </summary>
            private class InvokeTarget
            {
                public Delegate d;
                public object[] args;
                public ClientContext context;

                public InvokeTarget(Delegate d, object[] args, ClientContext context)
                {
                    this.d = d;
                    this.args = args;
                    this.context = context;
                }
            }

            ClientContext context;

            // A worker thread's loop takes the calls in place of this control's window.
            DelegatorLoop loop = DelegatorLoop.Current;

            public MyControl(ClientContext context)
            {
                this.context = context;
            }

            /// <summary>
            /// Queued calls go through this wrapper, so the stored ClientContext can be installed
            /// on the control's thread before the target runs and restored after it.
            /// </summary>
            private delegate void BlindInvokee(InvokeTarget t);

            public void MyBeginInvoke(Delegate d, object[] args)
            {
                InvokeTarget t = new InvokeTarget(d, args, context);

                // Use our wrapper instead of passing this directly to BeginInvoke
                BlindInvokee bid = new BlindInvokee(this.MyBlindInvokeTarget);
                object[] oa = new object[1];
                oa[0] = t;

                // Call the wrapper, not the real target
                if (loop != null)
                {
                    loop.BeginInvoke(bid, oa);
                }
                else
                {
                    BeginInvoke(bid, oa);
                }
            }

            /// <summary>
            /// When invokeInherit is false, the stored context replaces the caller's context around
            /// the call. If the delegate throws, the caller's old context is not restored.
            /// </summary>
            public object MyInvoke(Delegate d, object[] args, bool invokeInherit)
            {
                ClientContext oldContext = null;
                if (!invokeInherit)
                {
                    oldContext = ClientContext.Replace(context);
                }
                object ret = loop != null ? loop.Invoke(d, args) : Invoke(d, args);
                if (!invokeInherit)
                {
                    ClientContext.Replace(oldContext);
                }
                return ret;
            }

            /// <summary>
            /// The target is called through reflection, so an exception from it arrives wrapped in
            /// TargetInvocationException. If it throws, the previous context is not restored.
            /// </summary>
            private void MyBlindInvokeTarget(InvokeTarget it)
            {
                ClientContext oldContext = ClientContext.Replace(it.context);
                it.d.Method.Invoke(it.d.Target, it.args);
                ClientContext.Replace(oldContext);
            }
        }


        private MyControl m_invokeTarget;

        public STADelegatorImpl(ClientContext context)
        {
            m_invokeTarget = new MyControl(context);
            // Reading Handle forces the window handle to be created now. This binds the control to
            // the constructing thread before any BeginInvoke or Invoke is attempted. A thread with a
            // DelegatorLoop makes no window.
            if (DelegatorLoop.Current == null)
            {
                m_invokeTarget.CreateControl();
                IntPtr s = m_invokeTarget.Handle;
            }
        }

        public void BlindInvoke(Delegate d, object[] args)
        {
            requestInvoke(false, d, args, true);
        }

        public object Invoke(bool inheritClientContext, Delegate d, object[] args)
        {
            return requestInvoke(inheritClientContext, d, args, false);
        }

        private object requestInvoke(bool inheritClientContext, Delegate d, object[] args, bool blind)
        {
            if (d == null)
            {
                throw new ArgumentNullException("Delegate is null");
            }
            object ret = null;

            if (blind)
            {
                m_invokeTarget.MyBeginInvoke(d, args);
            }
            else
            {
                ret = m_invokeTarget.MyInvoke(d, args, inheritClientContext);
            }

            return ret;
        }

        public void Dispose()
        {
            m_invokeTarget.Dispose();
        }
    }
}
