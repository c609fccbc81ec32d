/*
 * Adapts the ISynchronize producer/consumer contract onto a privately owned ResultsCell,
 * forwarding each registration, notification and event subscription to it. The results cell is
 * created during construction and disposed together with this cell, which is marked not savable,
 * touchable or defaultable.
 */
using System;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.RSA.Server
{
    public class SynchronizationCell : Cell, ISynchronize
    {
        private ResultsCell m_resultsCell;

        public SynchronizationCell(InstrumentStateDatabase db, string name)
            : base(db, name)
        {
            // Runs after the base constructor has finished, so Initialize's property settings are
            // applied to the already-built Cell.
            Initialize(db, name);
        }

        #region ISynchronize Members

        public object RegisterConsumer()
        {
            return m_resultsCell.RegisterConsumer();
        }

        public void UnregisterConsumer(object consumerId)
        {
            m_resultsCell.UnregisterConsumer(consumerId);
        }

        public void ConsumerHasConsumedEvent(object consumerId)
        {
            m_resultsCell.ConsumerHasConsumedResults(consumerId);
        }

        public void ProducerHasProducedEvent()
        {
            m_resultsCell.ProducerHasChangedResults();
        }

        public event EventHandler EventConsumed
        {
            add { m_resultsCell.ResultsConsumed += value; }
            remove { m_resultsCell.ResultsConsumed -= value; }
        }
        /// <summary>
        /// Subscriptions are stored on the results cell's events; this cell keeps no handler list
        /// of its own.
        /// </summary>
        public event EventHandler EventProduced
        {
            add { m_resultsCell.ResultsComplete += value; }
            remove { m_resultsCell.ResultsComplete -= value; }
        }

        #endregion

        public override void Dispose()
        {
            base.Dispose();
            // The null check skips disposal when the results cell was never assigned.
            if (this.m_resultsCell != null)
                this.m_resultsCell.Dispose();
        }

        #region Private methods

        private void Initialize(InstrumentStateDatabase db, string name)
        {
            this.Savable = false;
            this.Touchable = false;
            this.Defaultable = false;
            // For example, a cell named "Sync" gets a results cell named "Sync:resultCell".
            this.m_resultsCell = new ResultsCell(db, name + ":resultCell");
        }

        #endregion
    }
}
