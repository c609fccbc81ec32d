/*
 * Every condition of the analysis sits in one list that is locked on itself, and the writer views
 * returned by the three GetInterfaceFor methods add and remove conditions in it tagged with their
 * fixed origin, source identifier and measurement. Each change raises StatusConditionChanged once,
 * after the lock is released. Each filtered view subscribes to that event and rebuilds its whole
 * list from a fresh snapshot, on its own client's thread when it has one. While the
 * multiple-acquisition flag is set, removing a condition flagged RetainForMultiAcq only marks it,
 * and SourceMultipleAcquisitionsEnd later removes the marked ones. The measurement-to-sources map
 * lets a measurement filter also take the conditions of the sources feeding it.
 */
using System;
using System.Collections.Generic;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.RSA.Server
{
    /// <summary>
    /// The status conditions of one analysis: sources, measurements and their data add and remove
    /// conditions through their own IStatusConditions; the window reads them filtered. While the
    /// source acquires more than once, removed conditions kept for multiple acquisitions stay
    /// until the acquisitions end.
    /// </summary>
    public partial class StatusConditionsManager : IStatusConditionsManager
    {
        private IAnalysisInternal m_analysis;
        /// <summary>
        /// Also the lock object for m_measurementSources, so the map and the list share one lock.
        /// </summary>
        private List<StatusCondition> m_conditions = new List<StatusCondition>();
        /// <summary>
        /// Duplicates are not checked: a source added twice for a measurement stays listed after
        /// one removal, because List.Remove drops only the first occurrence.
        /// </summary>
        private Dictionary<string, List<Identifier>> m_measurementSources = new Dictionary<string, List<Identifier>>();
        /// <summary>
        /// While true, RemoveConditions marks RetainForMultiAcq conditions instead of removing
        /// them.
        /// </summary>
        private bool m_multipleAcquisitions;

        public StatusConditionsManager(InstrumentStateDatabase db, IAnalysisInternal analysis)
        {
            m_analysis = analysis;
        }

        public Identifier AnalysisID { get { return m_analysis.ID; } }

        public event StatusConditionDelegate StatusConditionChanged;

        public IStatusConditions GetInterfaceForSourceConditions(Identifier dataSourceId)
        {
            // Source conditions carry the source identifier and an empty measurement; the
            // measurement and data views carry Identifier.Empty and the measurement.
            return new Conditions(this, SourceOfStatusCondition.SourcePlugin, dataSourceId, String.Empty);
        }

        public IStatusConditions GetInterfaceForMeasurementConditions(string measurementId)
        {
            return new Conditions(this, SourceOfStatusCondition.Measurement, Identifier.Empty, measurementId);
        }

        public IStatusConditions GetInterfaceForDataConditions(string measurementId)
        {
            return new Conditions(this, SourceOfStatusCondition.AcquisitionData, Identifier.Empty, measurementId);
        }

        public IFilteredStatusConditions GetFilteredConditionsInterface()
        {
            // Each call makes a new view subscribed to StatusConditionChanged; the manager keeps
            // it alive and refreshing until it is disposed.
            return new Filtered(this);
        }

        public bool SourceMultipleAcquisitions
        {
            set { m_multipleAcquisitions = value; }
        }

        /// <summary>Removes the conditions removed during the acquisitions (all kept ones if forced).</summary>
        public void SourceMultipleAcquisitionsEnd(bool forceRemoval)
        {
            // Cleared first so that removals arriving from now on take effect at once rather than
            // being marked.
            m_multipleAcquisitions = false;
            // A snapshot is iterated because RemoveCondition changes the list and raises events.
            foreach (StatusCondition c in Snapshot())
            {
                // Marked conditions always go; with forceRemoval every RetainForMultiAcq condition
                // goes too, even one never marked for removal.
                if (c.m_toBeRemoved || (forceRemoval && c.ConditionInformation.RetainForMultiAcq))
                {
                    RemoveCondition(c);
                }
            }
        }

        public void AddSourceForMeasurement(string measurementId, Identifier dataSourceId)
        {
            // Taken so BelongsToMeasurement never reads the map while it changes.
            lock (m_conditions)
            {
                List<Identifier> sources;
                if (!m_measurementSources.TryGetValue(measurementId, out sources))
                {
                    m_measurementSources[measurementId] = sources = new List<Identifier>();
                }
                sources.Add(dataSourceId);
            }
        }

        public void RemoveSourceForMeasurement(string measurementId, Identifier dataSourceId)
        {
            lock (m_conditions)
            {
                List<Identifier> sources;
                if (m_measurementSources.TryGetValue(measurementId, out sources))
                {
                    sources.Remove(dataSourceId);
                }
            }
        }

        private StatusCondition[] Snapshot()
        {
            // The copy lets callers iterate without holding the lock while other threads add or
            // remove.
            lock (m_conditions) return m_conditions.ToArray();
        }

        /// <summary>A condition already there (same origin and identifier) is replaced.</summary>
        private void AddCondition(StatusCondition condition)
        {
            lock (m_conditions)
            {
                // Removing the old condition and adding the new one happen under one lock, so
                // readers never see both; only an "added" event is raised, none for the replaced
                // one.
                m_conditions.RemoveAll(c => StatusCondition.Match(c, condition));
                // Clears a mark left from earlier, so a condition added again during multiple
                // acquisitions is not dropped when they end.
                condition.m_toBeRemoved = false;
                m_conditions.Add(condition);
            }
            // Raised after the lock is released, so handlers run without holding it.
            Raise(condition, true);
        }

        private void RemoveConditions(SourceOfStatusCondition source, Identifier sourceId, string measurementId, int conditionId)
        {
            foreach (StatusCondition c in Snapshot())
            {
                if (StatusCondition.Match(source, sourceId, measurementId, conditionId, c))
                {
                    // A marked condition stays in the list and raises no event until
                    // SourceMultipleAcquisitionsEnd.
                    if (m_multipleAcquisitions && c.ConditionInformation.RetainForMultiAcq)
                    {
                        c.m_toBeRemoved = true;
                    }
                    else
                    {
                        RemoveCondition(c);
                    }
                }
            }
        }

        private void RemoveCondition(StatusCondition condition)
        {
            bool removed;
            // Remove returns false if the condition is already gone, for example removed by
            // another thread, so each removal raises exactly one event.
            lock (m_conditions) removed = m_conditions.Remove(condition);
            if (removed)
            {
                Raise(condition, false);
            }
        }

        private void Raise(StatusCondition condition, bool added)
        {
            // The handler is copied first so an unsubscribe between the null check and the call
            // cannot leave a null delegate.
            StatusConditionDelegate h = StatusConditionChanged;
            if (h != null)
            {
                h(this, condition, added);
            }
        }

        private bool BelongsToMeasurement(StatusCondition c, string measurementId)
        {
            // Measurement and data conditions match on their measurement; a source condition
            // matches only if its source is registered for that measurement.
            if (c.SourceOfCondition != SourceOfStatusCondition.SourcePlugin)
            {
                return c.MeasurementIdentifier == measurementId;
            }
            List<Identifier> sources;
            lock (m_conditions)
                return m_measurementSources.TryGetValue(measurementId, out sources) && sources.Contains(c.SourceIdentifier);
        }

        private class Conditions : IStatusConditions
        {
            private StatusConditionsManager m_manager;
            private SourceOfStatusCondition m_source;
            private Identifier m_sourceId;
            private string m_measurementId;

            public Conditions(StatusConditionsManager manager, SourceOfStatusCondition source, Identifier sourceId, string measurementId)
            {
                m_manager = manager;
                m_source = source;
                m_sourceId = sourceId;
                m_measurementId = measurementId;
            }

            public void AddStatusCondition(IStatusCondition statusCondition)
            {
                // Only StatusCondition instances are accepted; any other IStatusCondition makes
                // the cast throw InvalidCastException.
                m_manager.AddCondition((StatusCondition)statusCondition);
            }

            public void AddStatusCondition(StatusConditionInformation statusConditionInfo)
            {
                AddStatusCondition(statusConditionInfo, null);
            }

            public void AddStatusCondition(StatusConditionInformation statusConditionInfo, string additionalMessage)
            {
                // The condition is built with this view's origin, so it replaces any existing one
                // of the same origin and identifier.
                m_manager.AddCondition((StatusCondition)NewStatusCondition(statusConditionInfo, additionalMessage));
            }

            public void AddStatusCondition(int piErrorNumber)
            {
                AddStatusCondition(new StatusConditionInformation(piErrorNumber), null);
            }

            public void AddStatusCondition(int piErrorNumber, string additionalMessage)
            {
                AddStatusCondition(new StatusConditionInformation(piErrorNumber), additionalMessage);
            }

            public void RemoveStatusCondition(int statusIdentifier)
            {
                m_manager.RemoveConditions(m_source, m_sourceId, m_measurementId, statusIdentifier);
            }

            public void ReplaceStatusConditions(params IStatusCondition[] statusConditions)
            {
                // Each condition removed raises its own event and each one added raises another,
                // so filtered views refresh once per step.
                RemoveAllStatusConditions();
                foreach (IStatusCondition c in statusConditions)
                {
                    AddStatusCondition(c);
                }
            }

            public IStatusCondition NewStatusCondition(StatusConditionInformation statusConditionInfo)
            {
                return NewStatusCondition(statusConditionInfo, null);
            }

            public IStatusCondition NewStatusCondition(StatusConditionInformation statusConditionInfo, string additionalMessage)
            {
                StatusCondition c = new StatusCondition();
                switch (m_source)
                {
                    case SourceOfStatusCondition.SourcePlugin:
                        c.SetSourceCondition(statusConditionInfo, m_sourceId, additionalMessage);
                        break;
                    case SourceOfStatusCondition.Measurement:
                        c.SetMeasurementCondition(statusConditionInfo, m_measurementId, additionalMessage);
                        break;
                    // Reached by the AcquisitionData view.
                    default:
                        c.SetDataCondition(statusConditionInfo, m_measurementId, additionalMessage);
                        break;
                }
                return c;
            }

            public void RemoveAllStatusConditions()
            {
                m_manager.RemoveConditions(m_source, m_sourceId, m_measurementId, -1);
            }

            public void Dispose()
            {
                // Disposing drops every condition of this view's origin, though during multiple
                // acquisitions the retained ones are only marked.
                RemoveAllStatusConditions();
            }
        }

        /// <summary>
        /// The conditions of one measurement (with its sources' conditions) or one source, within a
        /// range of groups; the current condition is the one of highest priority (lowest number).
        /// </summary>
        private class Filtered : IFilteredStatusConditions
        {
            private StatusConditionsManager m_manager;
            private string m_measurementId;
            private Identifier m_sourceId;
            /// <summary>
            /// With the minimum left at int.MinValue, every group passes whatever the maximum.
            /// </summary>
            private int m_minGroup = int.MinValue;
            private int m_maxGroup = int.MaxValue;
            /// <summary>
            /// Stays empty until a filter setter or a manager change calls Refresh.
            /// </summary>
            private IStatusCondition[] m_current = new IStatusCondition[0];
            // The client that asked for this view; as the cells do, its handlers are called on that
            // client's thread (the window's, for the displays), not on the thread that changed a condition.
            private ClientContext m_client = ClientContext.ClientID;

            public Filtered(StatusConditionsManager manager)
            {
                m_manager = manager;
                manager.StatusConditionChanged += OnChanged;
            }

            public IStatusCondition[] CurrentConditions { get { return m_current; } }

            public IStatusCondition CurrentCondition
            {
                get
                {
                    IStatusCondition best = null;
                    foreach (IStatusCondition c in m_current)
                    {
                        // With <=, ties go to the later condition: priorities 2, 1, 1 pick the
                        // third, which in snapshot order is the one added last.
                        if (best == null || c.Priority <= best.Priority)
                        {
                            best = c;
                        }
                    }
                    return best;
                }
            }

            public event EventHandler CurrentConditionsChanged;
            public event EventHandler CurrentConditionChanged;

            public void SetMeasurementFilter(string measurementId)
            {
                m_measurementId = measurementId;
                // Each setter clears the other filter, so only one applies; with both null, every
                // condition passes.
                m_sourceId = null;
                Refresh();
            }

            public void SetSourceFilter(Identifier sourceId)
            {
                m_sourceId = sourceId;
                m_measurementId = null;
                Refresh();
            }

            public void SetGroupFilter(int minGroupNumber, int maxGroupNumber)
            {
                m_minGroup = minGroupNumber;
                m_maxGroup = maxGroupNumber;
                Refresh();
            }

            private void OnChanged(IStatusConditionsManager mgr, IStatusCondition condition, bool added)
            {
                // Refreshes inline when there is no client, no delegator, or the change is already
                // on the client's thread; otherwise the refresh is queued to the client.
                if (m_client == null || m_client.Delegator == null || m_client.Equals(ClientContext.ClientID))
                {
                    Refresh();
                }
                else
                {
                    m_client.Delegator.BlindInvoke(new Action(Refresh), new object[0]);
                }
            }

            private void Refresh()
            {
                List<IStatusCondition> list = new List<IStatusCondition>();
                foreach (StatusCondition c in m_manager.Snapshot())
                {
                    // An empty source identifier takes every source's conditions, and a minimum of
                    // int.MinValue (the status bar's GroupID_ALL) every group, as the status bar asks
                    bool wanted = m_sourceId != null
                        ? c.SourceOfCondition == SourceOfStatusCondition.SourcePlugin && (m_sourceId == Identifier.Empty || c.SourceIdentifier == m_sourceId)
                        : m_measurementId == null || m_manager.BelongsToMeasurement(c, m_measurementId);
                    // For example, a minimum of 5 and a maximum of 10 keep groups 5 through 10;
                    // when the minimum is int.MinValue the maximum is ignored.
                    if (wanted && (m_minGroup == int.MinValue || c.Group >= m_minGroup && c.Group <= m_maxGroup))
                    {
                        list.Add(c);
                    }
                }
                // Read before m_current is replaced, so it reflects the previous list.
                IStatusCondition before = CurrentCondition;
                m_current = list.ToArray();
                if (CurrentConditionsChanged != null)
                {
                    CurrentConditionsChanged(this, EventArgs.Empty);
                }
                // References are compared, so a condition replaced by a new one with the same
                // identifier still counts as a change.
                if (CurrentCondition != before && CurrentConditionChanged != null)
                {
                    CurrentConditionChanged(this, EventArgs.Empty);
                }
            }

            public void Dispose()
            {
                m_manager.StatusConditionChanged -= OnChanged;
            }
        }
    }
}
