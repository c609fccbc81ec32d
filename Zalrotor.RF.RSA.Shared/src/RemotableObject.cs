using System;
using System.Runtime.Remoting.Lifetime;

namespace Zalrotor.RF.RSA.Shared
{
    /// <summary>
    /// RemotableObject programmatically manages the lease time of
    /// remote objects.
    /// 
    /// While the object is not disposed, each renewal extends the lease
    /// by the lease interval; once disposed, the lease is extended one
    /// last time by thirty seconds and then allowed to expire.
    /// </summary>
    public class RemotableObject : MarshalByRefObject, ISponsor, IDisposable
    {
        private bool m_disposed;
        private bool m_disposedLeaseExtended;
        private TimeSpan m_leaseInterval = TimeSpan.FromMinutes(10);

		/// <summary>
		/// The lease settings only apply while the lease is still initial; later calls return the
		/// lease unchanged.
		/// </summary>
		public override object InitializeLifetimeService()
		{
			ILease lease = (ILease)base.InitializeLifetimeService();
			if (lease.CurrentState == LeaseState.Initial)
			{
				lease.InitialLeaseTime = m_leaseInterval;
				// Each remote call extends the lease to at least one second.
				lease.RenewOnCallTime = TimeSpan.FromSeconds(1.0);
				// Registering this object as sponsor makes the lifetime service call Renewal
				// before the lease expires.
				lease.Register(this);
			}
			return lease;
		}

		/// <summary>
		/// Returns ten minutes while alive, thirty seconds once after Dispose, then zero so the
		/// lease can expire.
		/// </summary>
		public TimeSpan Renewal(ILease lease)
		{
            if (!m_disposed)
            {
                return m_leaseInterval;
            }
            if (!m_disposedLeaseExtended)
            {
                m_disposedLeaseExtended = true;
                return TimeSpan.FromSeconds(30.0);
            }

            return TimeSpan.Zero;
        }

        /// <summary>
        /// Only sets a flag; the object stays reachable remotely until the lease runs out.
        /// </summary>
        public virtual void Dispose()
        {
            m_disposed = true;
        }
    }
}
