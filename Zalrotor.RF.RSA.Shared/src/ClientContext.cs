using System;

namespace Zalrotor.RF.RSA.Shared
{
    /// <summary>
    /// Identity of the client a thread works for (UI, remote interface, internal thread). The ISDB
    /// sends change notifications back onto the client's STA thread through its Delegator.
    /// </summary>
    public partial class ClientContext : IDisposable
    {
        [ThreadStatic]
        private static ClientContext s_current;
        private static int s_nextId;

        private readonly int m_id;
        private readonly ClientType m_type;
        private STADelegator m_delegator;

        private ClientContext(ClientType type)
        {
            m_id = System.Threading.Interlocked.Increment(ref s_nextId);
            m_type = type;
            m_delegator = new STADelegator(this);
        }

        /// <summary>
        /// Gives the calling thread a client context of its own; its delegator runs on this thread.
        /// </summary>
        public static void Initialize()
        {
            Initialize(ClientType.System);
        }

        public static void Initialize(ClientType type)
        {
            s_current = new ClientContext(type);
        }

        /// <summary>
        /// The calling thread's client context, or null.
        /// </summary>
        public static ClientContext ClientID
        {
            get { return s_current; }
        }

        /// <summary>
        /// Installs a context on the calling thread and returns the one it had.
        /// </summary>
        public static ClientContext Replace(ClientContext context)
        {
            ClientContext old = s_current;
            s_current = context;
            return old;
        }

        public STADelegator Delegator
        {
            get { return m_delegator; }
        }

        public int ID
        {
            get { return m_id; }
        }

        public ClientType TypeOfClient
        {
            get { return m_type; }
        }

        public override bool Equals(object obj)
        {
            ClientContext other = obj as ClientContext;
            return other != null && other.m_id == m_id;
        }

        public override int GetHashCode()
        {
            return m_id;
        }

        public void Dispose()
        {
            if (m_delegator != null)
            {
                m_delegator.Dispose();
                m_delegator = null;
            }
        }
    }
}
