/*
 * Tracks, for each registered consumer, whether it still owes a reply for the latest results, and
 * reports consumption once none does. A producer call marks the matching consumers pending and
 * raises ResultsChanged, adding ResultsComplete for complete results. ConsumerHasConsumedResults
 * and UnregisterConsumer clear consumers and call CheckConsumed, which raises ResultsConsumed
 * (adding CompleteResultsConsumed for complete results) and calls the consumed delegate. The value
 * returned by the changed delegate is kept and handed to the consumed delegate. The consumer table
 * and flags are updated inside implicit transactions.
 */
using System;
using System.Collections.Generic;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.RSA.Server
{
    /// <summary>
    /// Producer/consumer hand-shake for a set of results: the producer reports changed results,
    /// each registered consumer reports when it has consumed them, and the results count as
    /// consumed when no consumer is still pending.
    /// </summary>
    public class ResultsCell : Cell, IResultsCollectionParameter
    {
        private const ChangeReason s_resultsChanged = ChangeReason.Change1;
        private const ChangeReason s_resultsComplete = ChangeReason.Change2;
        private const ChangeReason s_resultsConsumed = ChangeReason.Change3;
        private const ChangeReason s_completeResultsConsumed = ChangeReason.Change4;
        private const ChangeReason s_producerStoppedChanged = ChangeReason.Change5;

        /// <summary>
        /// CompleteResultsOnly consumers are awaited only after complete results. Pending means the
        /// consumer has not yet answered the latest change.
        /// </summary>
        private class Consumer
        {
            public bool CompleteResultsOnly;
            public bool Pending;
        }

        private Dictionary<object, Consumer> m_consumers = new Dictionary<object, Consumer>();
        private bool m_resultsComplete;
        private bool m_producerStopped;
        private bool m_producerAvailable;
        /// <summary>
        /// Holds the changed delegate's return value for the latest change and is passed back to
        /// the consumed delegate; it is null when no changed delegate is set.
        /// </summary>
        private object m_changedReturn;
        private ResultsChangedDelegate m_resultsChangedDelegate;
        private ResultsConsumedDelegate m_resultsConsumedDelegate;

        public ResultsCell(InstrumentStateDatabase db, string name)
            : base(db, name)
        {
            m_cellType = "ResultsParameter";
            Savable = false;
            Defaultable = false;
        }

        public bool ProducerStopped
        {
            get { using (ISDB.BeginImplicitTransaction()) return m_producerStopped; }
        }

        public bool ResultsAreComplete
        {
            get { using (ISDB.BeginImplicitTransaction()) return m_resultsComplete; }
        }

        public bool ProducerAvailable
        {
            get { using (ISDB.BeginImplicitTransaction()) return m_producerAvailable; }
            set { using (ISDB.BeginImplicitTransaction()) m_producerAvailable = value; }
        }

        public object RegisterConsumer()
        {
            return RegisterConsumer(true);
        }

        public object RegisterConsumer(bool completeResultsOnly)
        {
            // A fresh object serves as the id, so ids never collide and Dictionary.Add never meets
            // a duplicate key. The new consumer starts not pending, so it is not awaited for
            // results already reported.
            object id = new object();
            using (ISDB.BeginImplicitTransaction())
            {
                Consumer c = new Consumer();
                c.CompleteResultsOnly = completeResultsOnly;
                m_consumers.Add(id, c);
            }
            return id;
        }

        public void UnregisterConsumer(object consumerId)
        {
            using (ISDB.BeginImplicitTransaction())
            {
                // Removing a consumer re-checks, so dropping the last pending one reports
                // consumption. An unknown id changes nothing.
                if (m_consumers.Remove(consumerId))
                {
                    CheckConsumed();
                }
            }
        }

        public void ConsumerHasConsumedResults(object consumerId)
        {
            using (ISDB.BeginImplicitTransaction())
            {
                Consumer c;
                // Unknown ids and consumers that have already answered are ignored, so a repeated
                // reply cannot report consumption twice.
                if (m_consumers.TryGetValue(consumerId, out c) && c.Pending)
                {
                    c.Pending = false;
                    CheckConsumed();
                }
            }
        }

        public void ProducerHasChangedResults()
        {
            ProducerHasChangedResults(true);
        }

        public void ProducerHasChangedResults(bool resultsComplete)
        {
            using (ISDB.BeginImplicitTransaction())
            {
                m_resultsComplete = resultsComplete;
                m_changedReturn = m_resultsChangedDelegate != null ? m_resultsChangedDelegate(this, resultsComplete) : null;
                bool pending = false;
                foreach (Consumer c in m_consumers.Values)
                {
                    // Example: consumer A is complete-only and consumer B takes all results. With
                    // resultsComplete false, only B becomes pending and A is left alone; with
                    // true, both do.
                    if (resultsComplete || !c.CompleteResultsOnly)
                    {
                        c.Pending = true;
                        pending = true;
                    }
                }
                Changed(resultsComplete ? s_resultsChanged | s_resultsComplete : s_resultsChanged);
                // When this call marked no consumer, CheckConsumed runs at once. It reports
                // consumption unless a consumer is still pending from an earlier change.
                if (!pending)
                {
                    CheckConsumed();
                }
            }
        }

        /// <summary>
        /// Only a real change of the stopped flag raises ProducerStoppedChanged.
        /// </summary>
        public void ProducerHasStopped(bool stopped)
        {
            using (ISDB.BeginImplicitTransaction())
            {
                if (stopped != m_producerStopped)
                {
                    m_producerStopped = stopped;
                    Changed(s_producerStoppedChanged);
                }
            }
        }

        public void SetResultChangedDelegate(ResultsChangedDelegate del)
        {
            m_resultsChangedDelegate = del;
        }

        public void SetResultConsumedDelegate(ResultsConsumedDelegate del)
        {
            m_resultsConsumedDelegate = del;
        }

        private void CheckConsumed()
        {
            foreach (Consumer c in m_consumers.Values)
            {
                if (c.Pending)
                {
                    return;
                }
            }
            // m_resultsComplete holds the flag from the last producer call. Partial results
            // therefore raise only ResultsConsumed, while complete ones add
            // CompleteResultsConsumed.
            Changed(m_resultsComplete ? s_resultsConsumed | s_completeResultsConsumed : s_resultsConsumed);
            if (m_resultsConsumedDelegate != null)
            {
                // The third argument is always null here.
                m_resultsConsumedDelegate(this, m_changedReturn, null, m_resultsComplete);
            }
        }

        public event EventHandler ProducerStoppedChanged
        {
            add { addEvent(value, s_producerStoppedChanged); }
            remove { removeEvent(value, s_producerStoppedChanged); }
        }

        public event EventHandler ResultsChanged
        {
            add { addEvent(value, s_resultsChanged); }
            remove { removeEvent(value, s_resultsChanged); }
        }

        public event EventHandler ResultsConsumed
        {
            add { addEvent(value, s_resultsConsumed); }
            remove { removeEvent(value, s_resultsConsumed); }
        }

        public event EventHandler CompleteResultsConsumed
        {
            add { addEvent(value, s_completeResultsConsumed); }
            remove { removeEvent(value, s_completeResultsConsumed); }
        }

        public event EventHandler ResultsComplete
        {
            add { addEvent(value, s_resultsComplete); }
            remove { removeEvent(value, s_resultsComplete); }
        }
    }
}
