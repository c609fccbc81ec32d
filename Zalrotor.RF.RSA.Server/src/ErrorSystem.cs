using System;
using System.Collections.Generic;
using System.Runtime.Remoting;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.RSA.Server
{
    /// <summary>
    /// The system's error system: clients register one handler each (by client context); fired
    /// errors are written to the error log and handed to the registered clients on their own
    /// threads.
    /// </summary>
    public class ErrorSystem : RemotableObject, IErrorSystem, IErrorSystemClient
    {
        private class Client
        {
            public ErrorSystemDelegate Handler;
            public object Context;
            public object Key;
            public STADelegator Delegator;
        }

        private Dictionary<object, Client> m_clients = new Dictionary<object, Client>();
        private bool m_creationComplete;

        public void Register(ErrorSystemDelegate d, object errorContext)
        {
            ClientContext client = ClientContext.ClientID;
            Client c = new Client();
            c.Handler = d;
            c.Context = errorContext;
            c.Delegator = client == null ? null : client.Delegator;
            c.Key = Key(client);
            lock (m_clients)
            {
                m_clients[c.Key] = c;
            }
        }

        public void Unregister()
        {
            lock (m_clients)
            {
                m_clients.Remove(Key(ClientContext.ClientID));
            }
        }

        /// <summary>
        /// From here on errors are also logged; before it they are only reported.
        /// </summary>
        public void CreationComplete()
        {
            m_creationComplete = true;
        }

        public void LogError(string message)
        {
            ErrorLog.LogError(message, Severity.High, "RSA");
        }

        public void LogError(Error error)
        {
            ErrorLog.LogError(error.ToString(), error.ErrorLevel, "RSA");
        }

        /// <summary>
        /// Logs the error and passes it to the clients: to every client when broadcast, otherwise
        /// to the calling client only.
        /// </summary>
        public void ProcessError(Error error, bool broadcast, object errorContext)
        {
            if (error.LogError && m_creationComplete)
            {
                LogError(error);
            }
            List<Client> targets = new List<Client>();
            lock (m_clients)
            {
                Client own;
                if (broadcast)
                {
                    targets.AddRange(m_clients.Values);
                }
                else if (m_clients.TryGetValue(Key(ClientContext.ClientID), out own))
                {
                    targets.Add(own);
                }
            }
            if (targets.Count == 0 && !m_creationComplete)
            {
                LogError(error);
            }
            foreach (Client c in targets)
            {
                object context = errorContext ?? c.Context;
                // A client with a thread of its own (the window) takes the error there, also when a
                // thread of no client (a remote command) fires it.
                if (c.Delegator == null || (ClientContext.ClientID != null && c.Delegator == ClientContext.ClientID.Delegator))
                {
                    try
                    {
                        c.Handler(error, context);
                    }
                    catch (RemotingException)
                    {
                        // A remote client whose process ended without unregistering (a PI host ended
                        // by a signal) can't be reached: it is dropped, and the error goes on to the others.
                        lock (m_clients)
                        {
                            ((ICollection<KeyValuePair<object, Client>>)m_clients).Remove(new KeyValuePair<object, Client>(c.Key, c));
                        }
                    }
                }
                else
                {
                    c.Delegator.BlindInvoke(c.Handler, new object[] { error, context });
                }
            }
        }

        private static object Key(ClientContext client)
        {
            return (object)client ?? typeof(ErrorSystem);
        }
    }
}
