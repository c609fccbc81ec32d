/*
 * Keeps the registry of cells and the transactions around changing them. A transaction holds a
 * monitor on m_lock, which is reentrant on the same thread, and m_depth counts the nesting; cells
 * report their changes through RecordChange into m_changed. When the outermost transaction ends,
 * ResolveConstraints updates the dependants in rounds, the change list is swapped for a fresh one,
 * the lock is released, and only then are clients notified. Save, Restore and Default each run
 * inside a transaction and act on top-level cells (Parent null), which carry their children with
 * them.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Xml;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.RSA.Server
{
    /// <summary>
    /// The instrument state database: registry of all cells.  Changes made inside (nested) transactions
    /// are collected; when the outermost transaction ends the dependants of the changed cells are
    /// updated and then the clients are notified once per cell, highest priority first.
    /// </summary>
    public partial class InstrumentStateDatabase : RemotableObject, IStateDatabase
    {
        private const string s_rootElement = "InstrumentStateDatabase";

        /// <summary>
        /// A thread holds this from BeginTransaction until the matching EndTransaction; other
        /// threads wait until the outermost transaction has ended.
        /// </summary>
        private readonly object m_lock = new object();
        private readonly IRSASystem m_system;
        private readonly List<Cell> m_cells = new List<Cell>();
        private readonly List<ClientContext> m_clients = new List<ClientContext>();
        /// <summary>
        /// Replaced rather than cleared at the outermost end, so notification reads the old list
        /// while new transactions record into the new one.
        /// </summary>
        private ChangedList m_changed;
        /// <summary>
        /// Nesting depth on the thread that holds m_lock; 1 means the outermost transaction.
        /// </summary>
        private int m_depth;
        private int m_transactionId;
        /// <summary>
        /// The client context of the thread that opened the outermost transaction; null when no
        /// client context is current.
        /// </summary>
        private ClientContext m_originatingClient;
        private bool m_restoring;
        private EventHandler m_beginNotifies;
        private EventHandler m_endNotifies;

        private class Transaction : MarshalByRefObject, ITransaction
        {
            private InstrumentStateDatabase m_db;

            public Transaction(InstrumentStateDatabase db)
            {
                m_db = db;
            }

            public void End()
            {
                // m_db is cleared before ending, so End followed by Dispose on the same handle
                // ends the transaction only once.
                if (m_db != null)
                {
                    InstrumentStateDatabase db = m_db;
                    m_db = null;
                    db.EndTransaction();
                }
            }

            public void Dispose()
            {
                End();
            }
        }

        public InstrumentStateDatabase(IRSASystem system)
        {
            m_system = system;
            m_changed = new ChangedList(this);
        }

        public IRSASystem System
        {
            get { return m_system; }
        }

        #region Transactions
        public ITransaction BeginTransaction()
        {
            Monitor.Enter(m_lock);
            // Only the outermost begin (depth 0 to 1) takes a new id and originating client;
            // nested begins keep both. For example, a third outer transaction gets id 3 however
            // many nested ones it opens.
            if (m_depth++ == 0)
            {
                m_transactionId++;
                m_originatingClient = ClientContext.ClientID;
            }
            return new Transaction(this);
        }

        /// <summary>
        /// Joins the transaction in progress on this thread, or begins one.
        /// </summary>
        public ITransaction BeginImplicitTransaction()
        {
            return BeginTransaction();
        }

        /// <summary>
        /// True while the calling thread is inside a transaction.
        /// </summary>
        public bool TransactionActive
        {
            // IsEntered is checked first, so another thread's open transaction does not count for
            // this caller.
            get { return Monitor.IsEntered(m_lock) && m_depth > 0; }
        }

        /// <summary>
        /// While set, dependants are not updated at the end of the transaction.
        /// </summary>
        public bool SuspendConstraintResolution { get; set; }

        internal int TransactionId
        {
            get { return m_transactionId; }
        }

        internal ClientContext OriginatingClient
        {
            get { return m_originatingClient; }
        }

        internal bool Restoring
        {
            get { return m_restoring; }
        }

        private void EndTransaction()
        {
            ChangedList changes = null;
            try
            {
                // Only the outermost end resolves and hands over the changes; inner ends just
                // lower the depth.
                if (m_depth == 1)
                {
                    if (!SuspendConstraintResolution)
                    {
                        ResolveConstraints();
                    }
                    m_initiator = null;
                    if (m_changed.Count > 0)
                    {
                        changes = m_changed;
                        m_changed = new ChangedList(this);
                    }
                }
            }
            finally
            {
                // Placed in finally so that a throw during resolution still lowers the depth and
                // releases the lock.
                m_depth--;
                Monitor.Exit(m_lock);
            }
            // Notification runs outside the lock, so other threads may already be recording into
            // the new list while clients are told of the old one.
            if (changes != null)
            {
                NotifyClients(changes);
            }
        }

        /// <summary>
        /// Calls Update on the dependants of every changed cell, by constraint priority, until no
        /// further cell changes.
        /// </summary>
        private void ResolveConstraints(int done = 0)
        {
            // Each round handles the changes recorded since the previous round, and updates may
            // record more, which the next round picks up. For example, A changes (count 1); round
            // one updates B and C, which record changes (count 3); round two starts at index 1 and
            // handles their dependants.
            while (done < m_changed.Count)
            {
                List<Cell> toUpdate = new List<Cell>();
                int i = 0;
                foreach (ChangeInfo info in m_changed)
                {
                    if (i++ < done)
                    {
                        continue;
                    }
                    foreach (Cell d in info.ChangedCell.Dependents)
                    {
                        // A dependant shared by several changed cells is updated once per round;
                        // disposed cells are passed over.
                        if (!toUpdate.Contains(d) && !d.Disposed)
                        {
                            toUpdate.Add(d);
                        }
                    }
                }
                // i is the count seen when this round was gathered, so changes recorded by the
                // updates below are left for the next round.
                done = i;
                // Sorted descending, so a higher ConstraintPriority is updated first.
                toUpdate.Sort((a, b) => b.ConstraintPriority.CompareTo(a.ConstraintPriority));
                foreach (Cell d in toUpdate)
                {
                    d.Update();
                }
            }
        }

        private void NotifyClients(ChangedList changes)
        {
            ClientNotifyList notifyList = new ClientNotifyList(this);
            foreach (ChangeInfo info in changes)
            {
                notifyList.AddByPriority(info.ChangedCell, info.UserData, info.ChangeReason);
                // Every collected change is reported with the result SetVal.OK.
                notifyList.SetResultOfSet(info.ChangedCell, SetVal.OK);
            }
            // BeginNotifies and EndNotifies bracket the whole batch of client notifications.
            if (m_beginNotifies != null)
            {
                m_beginNotifies(this, EventArgs.Empty);
            }
            notifyList.Notify();
            if (m_endNotifies != null)
            {
                m_endNotifies(this, EventArgs.Empty);
            }
        }

        internal void RecordChange(Cell cell, object userData, ChangeReason reason)
        {
            // Only the first change after the last outermost end sets it; EndTransaction clears
            // it.
            if (m_initiator == null)
            {
                m_initiator = cell;
            }
            m_changed.Add(cell, userData, reason);
        }

        public bool CellChangeReasonIncludes(Cell cell, ChangeReason reason)
        {
            // Looks only at the changes collected since the last outermost end; a null cell yields
            // false.
            return cell != null && (m_changed.GetChangeReason(cell) & reason) != 0;
        }

        public bool ParameterChangeReasonIncludes(object parameter, ChangeReason reason)
        {
            // A parameter that is not a cell becomes null and therefore yields false.
            return CellChangeReasonIncludes(parameter as Cell, reason);
        }
        #endregion

        #region Registry
        internal void Register(Cell cell)
        {
            // Registry edits take the transaction lock, so they wait while another thread's
            // transaction is open.
            lock (m_lock)
            {
                m_cells.Add(cell);
            }
        }

        internal void Unregister(Cell cell)
        {
            lock (m_lock)
            {
                m_cells.Remove(cell);
            }
        }

        /// <summary>
        /// The next top-level cell of this type and name that the restore has not filled yet.
        /// </summary>
        private Func<string, string, Cell> RootCellFinder()
        {
            // Each finder has its own set, so two saved top-level cells of the same type and name
            // fill two registered cells in registry order instead of both going into the first.
            HashSet<Cell> restored = new HashSet<Cell>();
            return (type, name) =>
            {
                Cell cell = m_cells.Find(c => c.Parent == null && c.Name == name && c.CellTypeName == type && !restored.Contains(c));
                if (cell != null)
                {
                    restored.Add(cell);
                }
                return cell;
            };
        }
        #endregion

        #region File I/O
        public void Save(XmlWriter writer, SaveSubset saveWhat)
        {
            CellArchive archive = new CellArchive(writer);
            using (BeginTransaction())
            {
                writer.WriteStartElement(s_rootElement);
                foreach (Cell c in m_cells.ToArray())
                {
                    // Only roots are written here; their children are written by their own
                    // parent's Save.
                    if (c.Parent == null && c.Savable && (c.SaveSubsetMembership & saveWhat) != 0)
                    {
                        c.Save(archive, saveWhat);
                        c.EndSave(archive);
                    }
                }
                writer.WriteEndElement();
            }
        }

        /// <summary>
        /// Restores the cells found in the reader; an unreadable document raises the archive's restore error.
        /// </summary>
        public void Restore(XmlReader reader, SaveSubset restoreWhat)
        {
            CellArchive archive = new CellArchive(reader);
            using (BeginTransaction())
            {
                // Cells can read Restoring and RestoreInProgress during their Restore; the finally
                // block resets both whatever happens.
                m_restoring = true;
                m_restoreWhat = restoreWhat;
                try
                {
                    reader.MoveToContent();
                    // A document without the root element is a restore error rather than an empty
                    // restore.
                    if (!archive.SkipToElement(s_rootElement))
                    {
                        archive.ThrowRestoreError("No " + s_rootElement + " element found");
                    }
                    if (archive.SkipToElementContent())
                    {
                        // Top-level elements are matched through RootCellFinder rather than by a
                        // child lookup.
                        CompositeCell.RestoreCells(archive, restoreWhat, RootCellFinder());
                        reader.ReadEndElement();
                    }
                }
                catch (XmlException e)
                {
                    // XML parse errors are turned into the archive's restore error.
                    archive.ThrowRestoreError(e);
                }
                finally
                {
                    m_restoring = false;
                    m_restoreWhat = SaveSubset.None;
                }
            }
        }

        public void Default(SaveSubset defaultWhat)
        {
            // The DefaultingScope is disposed before the transaction, so Defaulting is already
            // false when the dependants are resolved and clients are notified.
            using (BeginTransaction())
            using (new DefaultingScope(this))
            {
                foreach (Cell c in m_cells.ToArray())
                {
                    if (c.Parent == null && c.Defaultable && (c.SaveSubsetMembership & defaultWhat) != 0)
                    {
                        c.MakeDefaultCurrent();
                    }
                }
            }
        }
        #endregion

        #region Notifications
        public void RegisterForNotifies()
        {
            RegisterForNotifies(ClientContext.ClientID);
        }

        public void RegisterForNotifies(ClientContext context)
        {
            lock (m_clients)
            {
                // Null contexts and repeats are ignored, so each client is listed once.
                if (context != null && !m_clients.Contains(context))
                {
                    m_clients.Add(context);
                }
            }
        }

        public void UnregisterForNotifies()
        {
            UnregisterForNotifies(ClientContext.ClientID);
        }

        public void UnregisterForNotifies(ClientContext context)
        {
            lock (m_clients)
            {
                // Removing a context that is not listed does nothing.
                m_clients.Remove(context);
            }
        }

        public event EventHandler BeginNotifies
        {
            add { m_beginNotifies += value; }
            remove { m_beginNotifies -= value; }
        }

        public event EventHandler EndNotifies
        {
            add { m_endNotifies += value; }
            remove { m_endNotifies -= value; }
        }
        #endregion
    }
}
