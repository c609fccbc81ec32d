using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Zalrotor.RF.RSA.Server;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer
{
    /// <summary>
    /// The search (limit test) system of one analysis: the results it may test (sources), the
    /// current search definition, its enable and the actions taken on matches.
    /// </summary>
    public class SearchSystemCell : CompositeCell, ISearchSystemInternal
    {
        private Identifier m_analysisId;
        private BooleanCell m_enabled;
        private SearchActionsCell m_actions;
        private SearchDefinitionCell m_definition;
        private List<ResultLimitInformation> m_sources = new List<ResultLimitInformation>();
        private Dictionary<ResultLimitInformation, IResult> m_results = new Dictionary<ResultLimitInformation, IResult>();
        private INumericParameter m_referenceFrequency;
        private List<object> m_sourceSubscriptions = new List<object>();
        /// <summary>
        /// The client that builds the analysis (the analysis subsystem's thread): the handlers
        /// subscribed here run on its thread, whichever client subscribes (the window, a remote
        /// command).
        /// </summary>
        private ClientContext m_client = ClientContext.ClientID;

        private class Subscription
        {
            public object Item;
            public EventInfo Event;
            public EventHandler Handler;
        }

        public SearchSystemCell(InstrumentStateDatabase db, string name, Identifier analysisId)
            : base(db, name)
        {
            m_analysisId = analysisId;
            m_enabled = new BooleanCell(db, "srchEnabled", false, false);
            AddChild(m_enabled);
            m_actions = new SearchActionsCell(db, "srchActions", analysisId);
            AddChild(m_actions);
            m_definition = new SearchDefinitionCell(db, "srchDef", this);
            AddChild(m_definition);
        }

        public ResultLimitInformation[] Sources
        {
            get { lock (m_sources) return m_sources.ToArray(); }
        }

        public ISearchDefinition CurrentSearch { get { return m_definition; } }
        public IBooleanParameter SearchEnabled { get { return m_enabled; } }
        public ISearchActions SearchActions { get { return m_actions; } }
        public Identifier AnalysisId { get { return m_analysisId; } }

        public INumericParameter ReferenceFrequency
        {
            get { return m_referenceFrequency; }
            set { m_referenceFrequency = value; }
        }

        /// <summary>Raised on each subscriber's own thread (the panel's is the window's), as cell events are.</summary>
        public event EventHandler SourcesChanged
        {
            add { addEvent(value, ChangeReason.Change2); }
            remove { removeEvent(value, ChangeReason.Change2); }
        }

        /// <summary>
        /// Replaces the results that can be searched; SourcesChanged is raised when the set differs.
        /// </summary>
        public void SetSources(IResult[] results)
        {
            lock (m_sources)
            {
                List<ResultLimitInformation> sources = new List<ResultLimitInformation>();
                m_results.Clear();
                foreach (IResult r in results)
                {
                    if (r.ResultInformation != null)
                    {
                        sources.Add(r.ResultInformation);
                        m_results[r.ResultInformation] = r;
                    }
                }
                if (sources.Count == m_sources.Count && sources.TrueForAll(m_sources.Contains))
                {
                    return;
                }
                m_sources = sources;
                m_sourceSubscriptions.ForEach(Unsubscribe);
                m_sourceSubscriptions = Array.ConvertAll(results, r => Subscribe(r, "ValueChanged", OnSourceValueChanged, false)).ToList();
            }
            // The nodes find their results among the new sources (the default node is made once
            // there are sources).
            m_definition.ValidateSources();
            Changed(ChangeReason.Change2);
        }

        /// <summary>A trace (waveform) result offers the mask search: outside (the default), then inside the mask.</summary>
        public ISearchOperation[] GetOperations(ResultLimitInformation source)
        {
            if (source == null || source.TypeOfResult != ResultType.Waveform)
            {
                return new ISearchOperation[0];
            }
            MaskSearchOperation inside = new MaskSearchOperation(ISDB, "maskSearch", this);
            inside.ChangeOutput(ArrayLimitComparison.InsideMask.ToString());
            return new ISearchOperation[] { new MaskSearchOperation(ISDB, "maskSearch", this), inside };
        }

        public ISearchOperationInternal CreateSearchOperation(string searchOpTypeName, string searchOutput)
        {
            // No type name asks for the default operation (of the search definition's default node):
            // the first one the sources offer, none before there are sources. A saved operation
            // names its type, which the server's assembly holds.
            if (string.IsNullOrEmpty(searchOpTypeName))
            {
                return (ISearchOperationInternal)Sources.SelectMany(GetOperations).FirstOrDefault();
            }
            Type t = typeof(MaskSearchOperation).Assembly.GetType(searchOpTypeName);
            if (t == null)
            {
                return null;
            }
            ISearchOperationInternal op = (ISearchOperationInternal)Activator.CreateInstance(t, ISDB, searchOpTypeName, this);
            op.ChangeOutput(searchOutput);
            return op;
        }

        public IResult GetResult(string measurementId, int resultId)
        {
            lock (m_sources)
            {
                foreach (KeyValuePair<ResultLimitInformation, IResult> r in m_results)
                {
                    if (r.Key.MeasurementId == measurementId && r.Key.Id == resultId)
                    {
                        return r.Value;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Adds the handler to the named event of the item; initialize calls it once at once.
        /// </summary>
        public object Subscribe(object item, string eventName, EventHandler handler, bool initialize)
        {
            Subscription s = new Subscription();
            s.Item = item;
            s.Event = item.GetType().GetEvent(eventName);
            s.Handler = handler;
            ClientContext caller = ClientContext.Replace(m_client);
            s.Event.AddEventHandler(item, handler);
            ClientContext.Replace(caller);
            if (initialize)
            {
                handler(item, EventArgs.Empty);
            }
            return s;
        }

        public void Unsubscribe(object subscription)
        {
            Subscription s = subscription as Subscription;
            if (s != null)
            {
                s.Event.RemoveEventHandler(s.Item, s.Handler);
            }
        }

        public void PerformMatchActions(ISearchResult[] matches)
        {
            m_actions.PerformActions(matches);
        }

        /// <summary>
        /// A new value of a source: when the search is on and the value is a whole result of a
        /// searched source, searches and takes the actions on the matches.
        /// </summary>
        private void OnSourceValueChanged(object sender, EventArgs e)
        {
            IResult result = (IResult)sender;
            if (m_enabled.Value && result.Status == ResultStatus.ValidComplete &&
                Array.Exists(m_definition.Nodes, n => n.Source != null && GetResult(n.Source.MeasurementId, n.Source.Id) == result))
            {
                bool newResults;
                m_definition.ValidateSources();
                // The actions run outside a transaction (the definition's PerformMatchActions holds
                // one): the saves and the stop wait for threads that take one.
                PerformMatchActions(m_definition.Search(out newResults));
            }
        }
    }
}
