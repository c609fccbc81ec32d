using System;
using System.Collections.Generic;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.RSA.Server
{
    public partial class InstrumentStateDatabase
    {
        private Cell m_initiator;
        private SaveSubset m_restoreWhat = SaveSubset.None;
        private bool m_defaulting;
        private List<Cell> m_settingProcessors = new List<Cell>();

        /// <summary>The first cell changed in the current transaction.</summary>
        public Cell TransactionInitiator
        {
            get { return m_initiator; }
        }

        /// <summary>Number of the current transaction.</summary>
        public int TransactionID
        {
            get { return TransactionId; }
        }

        /// <summary>The subset being restored, None while no restore runs.</summary>
        public SaveSubset RestoreInProgress
        {
            get { return m_restoreWhat; }
        }

        /// <summary>True while Default runs.</summary>
        public bool Defaulting
        {
            get { return m_defaulting; }
        }

        /// <summary>
        /// Registers a cell that processes each write of its setting (its update runs even when
        /// the same value is written again).
        /// </summary>
        public void AddSettingProcessor(Cell cell)
        {
            lock (m_settingProcessors)
            {
                m_settingProcessors.Add(cell);
            }
        }

        public void BeginSubtransaction()
        {
            BeginSubtransaction(true);
        }

        /// <summary>
        /// A transaction inside the current one whose dependants are updated when it ends, so its
        /// changes are settled before the outer transaction goes on.
        /// </summary>
        public void BeginSubtransaction(bool resolveAtEnd)
        {
            BeginTransaction();
            m_subtransactions.Push(resolveAtEnd ? m_changed.Count : -1);
        }

        public void EndSubtransaction()
        {
            int first = m_subtransactions.Pop();
            if (first >= 0 && !SuspendConstraintResolution)
            {
                ResolveConstraints(first);
            }
            EndTransaction();
        }

        /// <summary>Per open subtransaction: the first change it made (its own changes are resolved at its end), or -1.</summary>
        private Stack<int> m_subtransactions = new Stack<int>();

        private class DefaultingScope : IDisposable
        {
            private InstrumentStateDatabase m_db;

            public DefaultingScope(InstrumentStateDatabase db)
            {
                m_db = db;
                db.m_defaulting = true;
            }

            public void Dispose()
            {
                m_db.m_defaulting = false;
            }
        }
    }
}
