/*
 * Lets one key reserve exclusive use through a one-slot semaphore while every caller also
 * serializes on this object's monitor. Reserve takes the semaphore and stores the key, and
 * UnReserve with an equal key clears the key and releases the semaphore. Enter takes the monitor
 * and returns once nothing is reserved or the caller's key matches; otherwise it waits for the
 * reservation to end. Leave exits the monitor, so each Enter must be paired with a Leave on the
 * same thread.
 */
using System;
using System.Threading;
using Zalrotor.RF.RSA.Shared;
using System.Diagnostics;

namespace Zalrotor.RF.RSA.Server
{
    /// <summary>
    /// This synchronization object time sharing.
    /// </summary>
    public class ReservableLock
    {
        private object m_key;
        private Semaphore m_sema;

        #region debug helpers

        [Conditional("DEBUG")]
        void RecordEnter()
        {
            Interlocked.Increment(ref m_lockCount);
            m_curLock = ClientContext.ClientID;
        }

        [Conditional("DEBUG")]
        void RecordExit()
        {
            // Clears the recorded client only when the last nested entry leaves.
            if (Interlocked.Decrement(ref m_lockCount) == 0)
                m_curLock = null;
        }

        int m_lockCount;
        object m_curLock;

        #endregion

        #region Constructor

        public ReservableLock()
        {
            m_sema = new Semaphore(1, 1);
            m_key = null;
        }

        #endregion

        /// <summary>
        /// Returns the key when it takes the reservation; returns null without waiting if a
        /// reservation already exists, even one held by an equal key.
        /// </summary>
        public object Reserve(object key)
        {
            object ret = null;
            if (m_key == null)
            {
                m_sema.WaitOne();
                ret = key;
                m_key = key;
            }
            else
            {
                m_key.Equals(key);
            }
            return ret;
        }

        public void UnReserve(object key)
        {
            // Only an equal key releases, so a wrong key or a repeat call cannot push the
            // semaphore count past one.
            if (m_key != null && m_key.Equals(key))
            {
                m_key = null;
                m_sema.Release();
            }
        }

        /// <summary>
        /// set criticle section
        /// </summary>
        /// <param name="key"></param>
        public void Enter(object key)
        {
            Thread.Sleep(0);
            Monitor.Enter(this);
            while (true)
            {
                if (m_key == null)
                {
                    return;
                }
                else if (key.Equals(m_key))
                {
                    return;
                }
                else if (!key.Equals(m_key))
                {
                    PendThread();
                }
            }
        }

        /// <summary>
        /// Exit the Critical Section.
        /// </summary>
        public void Leave()
        {
            Monitor.Exit(this);
        }

        /// <summary>
        /// test if the lock is reserved
        /// </summary>
        /// <param name="key">The key to test</param>
        public bool ReservedBy(object key)
        {
            // A null key gives false, even when nothing is reserved.
            return (key != null) && key.Equals(m_key);
        }

        /// <summary>
        /// Waits until the current reservation is released.
        /// </summary>
        private void PendThread()
        {
            // The monitor is released before blocking so the reserving thread can still Enter and
            // UnReserve. The semaphore is handed straight back for the next Reserve, and the
            // monitor is taken again before the loop rechecks the key.
            Monitor.Exit(this);
            m_sema.WaitOne();
            m_sema.Release();
            Monitor.Enter(this);
        }
    }
    
}
