/*
 * Keeps the system's analysis chains as child cells, plus the identifier of the one active chain.
 * The request methods only create a child or mark one for removal, then raise the
 * to-be-added/removed change. A client later confirms each change through AnalysisChainIsAdded or
 * AnalysisChainIsRemoved. Those calls raise the added or removed event, move the active chain when
 * needed, and raise the completion events once no chain still carries the matching pending flag.
 * Defaulting and restore are built from the same request calls, so they also take effect only
 * after the client confirms.
 */
using System;
using System.Collections.Generic;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.RSA.Server
{
    /// <summary>
    /// The analysis chains of the system, one AnalysisChainCell each.  Requests only mark chains to
    /// be added or removed and raise AnalysesToBeAddedRemoved; the chain settings client carries
    /// them out and confirms with AnalysisChainIsAdded/IsRemoved.
    /// </summary>
    public class AnalysisChainsCell : CompositeCell, IAnalysisChainsParameter, IAnalysisChainsInternal
    {
        /// <summary>
        /// Each public event below is bound to one of these reasons through addEvent/removeEvent,
        /// and Changed with that reason raises it, so each reason must stay distinct from the
        /// others.
        /// </summary>
        private const ChangeReason s_added = ChangeReason.Change3;
        private const ChangeReason s_removed = ChangeReason.Change4;
        private const ChangeReason s_replaced = ChangeReason.Change5;
        private const ChangeReason s_additionsCompleted = ChangeReason.Change6;
        private const ChangeReason s_removalsCompleted = ChangeReason.Change7;
        private const ChangeReason s_activeChanged = ChangeReason.Change8;
        private const ChangeReason s_changesCompleted = ChangeReason.Change9;
        private const ChangeReason s_toBeAddedRemoved = ChangeReason.Change10;

        /// <summary>
        /// Null when no chain is active. It can name a chain that is marked to be removed, because
        /// Find does not skip such chains; AnalysisChainIsAdded and AnalysisChainIsRemoved move it
        /// off that chain.
        /// </summary>
        private Identifier m_active;
        /// <summary>
        /// Set only by SetDefaultAnalysisChain. While it is null, RequestDefaultAnalysisChain
        /// returns null, and MakeDefaultCurrent requests removal of every live chain and adds none.
        /// </summary>
        private DefaultAnalysisChainState m_default;

        public AnalysisChainsCell(InstrumentStateDatabase db, string name)
            : base(db, name)
        {
            m_cellType = "AnalysisChains";
            SaveSubsetMembership = SaveSubset.All;
        }

        private AnalysisChainCell[] Chains
        {
            // Rebuilt from Children on every call, with non-chain children filtered out. It keeps
            // the children's order, which Restore relies on to pair archived cells with chains. It
            // also includes chains still to be added and chains marked to be removed.
            get { return Children.ConvertAll(c => c as AnalysisChainCell).FindAll(c => c != null).ToArray(); }
        }

        private AnalysisChainCell Find(Identifier id)
        {
            // A null id never matches. Otherwise this is a linear search over a fresh array, and
            // it can return a chain already marked to be removed.
            return Array.Find(Chains, c => id != null && c.AnalysisIdentifier == id);
        }

        #region IAnalysisChainsBase
        public IAnalysisChainParameter GetAnalysisChain(Identifier identifier)
        {
            using (ISDB.BeginImplicitTransaction())
            {
                return Find(identifier);
            }
        }

        public SetVal SetActiveAnalysis(Identifier activeAnalysisId)
        {
            using (ISDB.BeginImplicitTransaction())
            {
                // Null is accepted and clears the active chain. A non-null id must name an
                // existing chain (even one pending removal), or the result is OutOfRange and
                // nothing changes.
                if (activeAnalysisId != null && Find(activeAnalysisId) == null)
                {
                    return SetVal.OutOfRange;
                }
                // Returning NoChange here keeps ActiveAnalysisChanged from being raised when the
                // same id is set again.
                if (activeAnalysisId == m_active)
                {
                    return SetVal.NoChange;
                }
                m_active = activeAnalysisId;
                Changed(s_activeChanged);
                return SetVal.OK;
            }
        }

        public Identifier[] AnalysisIdentifiers
        {
            get
            {
                using (ISDB.BeginImplicitTransaction())
                {
                    return Array.ConvertAll(Chains, c => c.AnalysisIdentifier);
                }
            }
        }

        public bool PendingAdditions
        {
            get { using (ISDB.BeginImplicitTransaction()) return Array.Exists(Chains, c => c.ToBeAdded); }
        }

        public bool PendingRemovals
        {
            get { using (ISDB.BeginImplicitTransaction()) return Array.Exists(Chains, c => c.ToBeRemoved); }
        }

        public Identifier ActiveAnalysis
        {
            get { return m_active; }
            set { SetActiveAnalysis(value); }
        }

        public bool PendingChanges
        {
            // True while any chain, confirmed or not, reports its pending changes as incomplete;
            // CheckChangesCompleted raises PendingChangesCompleted only when this is false.
            get { using (ISDB.BeginImplicitTransaction()) return Array.Exists(Chains, c => !c.PendingChangesComplete); }
        }

        public event EventHandler AnalysisChainAdded { add { addEvent(value, s_added); } remove { removeEvent(value, s_added); } }
        public event EventHandler AnalysisChainRemoved { add { addEvent(value, s_removed); } remove { removeEvent(value, s_removed); } }
        public event EventHandler AnalysisChainReplaced { add { addEvent(value, s_replaced); } remove { removeEvent(value, s_replaced); } }
        public event EventHandler PendingAdditionsCompleted { add { addEvent(value, s_additionsCompleted); } remove { removeEvent(value, s_additionsCompleted); } }
        public event EventHandler PendingRemovalsCompleted { add { addEvent(value, s_removalsCompleted); } remove { removeEvent(value, s_removalsCompleted); } }
        public event EventHandler ActiveAnalysisChanged { add { addEvent(value, s_activeChanged); } remove { removeEvent(value, s_activeChanged); } }
        public event EventHandler PendingChangesCompleted { add { addEvent(value, s_changesCompleted); } remove { removeEvent(value, s_changesCompleted); } }
        #endregion

        #region IAnalysisChainsInternal
        /// <summary>
        /// Ids with no chain are ignored silently.
        /// </summary>
        public void AnalysisChainIsAdded(Identifier identifier)
        {
            using (ISDB.BeginImplicitTransaction())
            {
                AnalysisChainCell chain = Find(identifier);
                if (chain == null)
                {
                    return;
                }
                // Subscribing here means that later completions inside this chain re-run
                // CheckChangesCompleted; AnalysisChainIsRemoved unsubscribes the same handler.
                chain.PendingChangesCompleteChanged += OnChainChangesComplete;
                Changed(identifier, s_added);
                // The new chain becomes active when there is no active id, when the active id has
                // no chain, or when the active chain is marked to be removed. So the first
                // confirmed chain of a fresh system becomes active.
                if (m_active == null || Find(m_active) == null || Find(m_active).IsRemoved)
                {
                    SetActiveAnalysis(identifier);
                }
                // This fires only when no chain is flagged ToBeAdded at the moment of this
                // confirmation. For example, with three chains requested, only a confirmation that
                // leaves none flagged raises PendingAdditionsCompleted.
                if (!PendingAdditions)
                {
                    Changed(s_additionsCompleted);
                }
                CheckChangesCompleted();
            }
        }

        public void AnalysisChainIsRemoved(Identifier identifier)
        {
            using (ISDB.BeginImplicitTransaction())
            {
                AnalysisChainCell chain = Find(identifier);
                if (chain == null)
                {
                    return;
                }
                // The handler is detached before the chain is removed and disposed, so the
                // disposed chain no longer calls back into CheckChangesCompleted.
                chain.PendingChangesCompleteChanged -= OnChainChangesComplete;
                RemoveChild(chain);
                chain.Dispose();
                Changed(identifier, s_removed);
                if (m_active == identifier)
                {
                    // The next active chain is the first one in child order that is not marked
                    // removed. If there is none, the active id becomes null, which still raises
                    // ActiveAnalysisChanged because the old id was non-null.
                    AnalysisChainCell first = Array.Find(Chains, c => !c.IsRemoved);
                    SetActiveAnalysis(first == null ? null : first.AnalysisIdentifier);
                }
                if (!PendingRemovals)
                {
                    Changed(s_removalsCompleted);
                }
                CheckChangesCompleted();
            }
        }

        /// <summary>
        /// The chain that Default and RequestDefaultAnalysisChain make.
        /// </summary>
        public void SetDefaultAnalysisChain(DefaultAnalysisChainState defaultChainState)
        {
            // This only stores the state; it opens no transaction and raises no event.
            m_default = defaultChainState;
        }

        public event EventHandler AnalysesToBeAddedRemoved { add { addEvent(value, s_toBeAddedRemoved); } remove { removeEvent(value, s_toBeAddedRemoved); } }
        #endregion

        #region IAnalysisChainsParameter
        public IAnalysisChainParameter RequestAddAnalysisChain(Identifier identifier, string analysisType, string initParam, AcquisitionSourceInformation sourceToConnect)
        {
            using (ISDB.BeginImplicitTransaction())
            {
                AnalysisChainCell chain = new AnalysisChainCell(ISDB, identifier, analysisType, initParam, sourceToConnect);
                // The index is the count of chain children before this one is added, and that
                // count includes chains marked to be removed. With two chains, one of them marked
                // removed, the new chain gets index 2.
                chain.SetIndex(Chains.Length);
                chain.CreationTime = DateTime.Now;
                AddChild(chain);
                // This is the signal for the chain settings client; the chain is not confirmed
                // until AnalysisChainIsAdded is called.
                Changed(s_toBeAddedRemoved);
                return chain;
            }
        }

        public IAnalysisChainParameter RequestReplaceAnalysisChain(Identifier oldChain, Identifier newChain, string analysisType, string initParam, AcquisitionSourceInformation sourceToConnect)
        {
            using (ISDB.BeginImplicitTransaction())
            {
                // Both steps run in one outer transaction. If oldChain has no live chain, the
                // removal does nothing, but the new chain is still added and AnalysisChainReplaced
                // is still raised with the new id.
                RequestRemoveAnalysisChain(oldChain);
                IAnalysisChainParameter chain = RequestAddAnalysisChain(newChain, analysisType, initParam, sourceToConnect);
                Changed(newChain, s_replaced);
                return chain;
            }
        }

        /// <summary>
        /// Adds a chain of the default analysis with its default sources and measurement views.
        /// </summary>
        public IAnalysisChainParameter RequestDefaultAnalysisChain(Identifier identifier)
        {
            if (m_default == null)
            {
                return null;
            }
            using (ISDB.BeginImplicitTransaction())
            {
                // The source argument is null because the default sources are added one by one
                // below.
                AnalysisChainCell chain = (AnalysisChainCell)RequestAddAnalysisChain(identifier, m_default.AnalysisType, m_default.InitParam, null);
                foreach (AcquisitionSourceInformation src in m_default.Sources)
                {
                    // Each default source gets a fresh identifier rather than the one stored in
                    // the default state, while its type and initialization parameter are copied.
                    AcquisitionSourceInformation info = new AcquisitionSourceInformation(Identifier.NewIdentifier(), src.AcquisitionSourceType);
                    info.InitializationParameter = src.InitializationParameter;
                    chain.RequestAddSource(info);
                }
                foreach (MeasurementViewInformation mv in m_default.Measurements)
                {
                    chain.RequestAddMeasurementView(MeasurementViewParser.MeasurementViewIdentifier(mv.MeasurementIdentifier, mv.ViewIdentifier), true);
                }
                return chain;
            }
        }

        public IAnalysisChainParameter RequestReplaceWithDefaultAnalysisChain(Identifier oldChain, Identifier newChain)
        {
            using (ISDB.BeginImplicitTransaction())
            {
                RequestRemoveAnalysisChain(oldChain);
                // If no default state has been set, the old chain is still marked for removal,
                // this returns null, and AnalysisChainReplaced is still raised.
                IAnalysisChainParameter chain = RequestDefaultAnalysisChain(newChain);
                Changed(newChain, s_replaced);
                return chain;
            }
        }

        public void RequestRemoveAnalysisChain(Identifier identifier)
        {
            using (ISDB.BeginImplicitTransaction())
            {
                AnalysisChainCell chain = Find(identifier);
                // Unknown ids and chains already marked removed are skipped, and no event is
                // raised for them.
                if (chain != null && !chain.IsRemoved)
                {
                    chain.MarkToBeRemoved(SaveType.None);
                    Changed(s_toBeAddedRemoved);
                }
            }
        }

        /// <summary>
        /// The measurement views shown by the chains of this analysis type.
        /// </summary>
        public string[] GetSelectedMeasurementViews(string analysisType)
        {
            using (ISDB.BeginImplicitTransaction())
            {
                List<string> views = new List<string>();
                // This is a union taken in chain order, where each view keeps its first position.
                // Chains marked to be removed still count. For example, chains of the type that
                // show [x, y] and [y, z] give [x, y, z].
                foreach (AnalysisChainCell c in Chains)
                {
                    if (c.AnalysisType == analysisType)
                    {
                        views.AddRange(Array.FindAll(c.MeasurementViews, v => !views.Contains(v)));
                    }
                }
                return views.ToArray();
            }
        }
        #endregion

        #region Save, restore, defaults
        /// <summary>
        /// Defaulting leaves one chain: the default analysis with its default sources and views.
        /// </summary>
        public override void MakeDefaultCurrent()
        {
            using (ISDB.BeginImplicitTransaction())
            {
                // The kept chain is the first live chain of the default type. Every other live
                // chain gets a removal request, so only the kept chain or one newly requested
                // default chain remains once the client confirms.
                AnalysisChainCell[] live = Array.FindAll(Chains, c => !c.IsRemoved);
                AnalysisChainCell keep = Array.Find(live, c => m_default != null && c.AnalysisType == m_default.AnalysisType);
                foreach (AnalysisChainCell c in live)
                {
                    if (c != keep)
                    {
                        RequestRemoveAnalysisChain(c.AnalysisIdentifier);
                    }
                }
                if (keep == null)
                {
                    // No live chain of the default type exists, so a fresh default chain is
                    // requested with a new identifier. The view reconciliation below applies only
                    // to a kept chain.
                    RequestDefaultAnalysisChain(Identifier.NewIdentifier());
                    return;
                }
                // These are the default views in their declared order. For example, if the kept
                // chain shows [a, c] and the wanted views are [a, b], then c is removed, a and b
                // are requested, and a becomes the primary view.
                string[] wanted = Array.ConvertAll(m_default.Measurements, mv => MeasurementViewParser.MeasurementViewIdentifier(mv.MeasurementIdentifier, mv.ViewIdentifier));
                foreach (string view in keep.MeasurementViews)
                {
                    if (Array.IndexOf(wanted, view) < 0)
                    {
                        keep.RequestRemoveMeasurementView(view, true);
                    }
                }
                foreach (string view in wanted)
                {
                    keep.RequestAddMeasurementView(view, true);
                }
                if (wanted.Length > 0)
                {
                    keep.RequestSetPrimaryMeasurementView(wanted[0]);
                }
            }
        }

        /// <summary>
        /// The chains of the archive are restored into the chains there are, in order; chains the
        /// system lacks are made (their analyses take the saved settings of that id), and chains the
        /// archive lacks are removed.
        /// </summary>
        public override void Restore(CellArchive archive, SaveSubset restoreWhat)
        {
            // Archived chain cells are paired with live chains by position, not by analysis type
            // or id. If there are 2 live chains and 3 archived cells, a third chain is created. If
            // there are 3 live chains and 1 archived cell, the last two live chains are requested
            // for removal.
            AnalysisChainCell[] live = Array.FindAll(Chains, c => !c.IsRemoved);
            int i = 0;
            string cellType, cellName;
            while (archive.ReadStartCell(out cellType, out cellName))
            {
                string analysisType = archive.Reader.GetAttribute(AnalysisChainCell.AnalysisTypeAttributeName);
                AnalysisChainCell chain = i < live.Length ? live[i++] : null;
                if (chain == null)
                {
                    // The missing chain takes the archived cell name as its id.
                    // RestoreType.AnalysisId lets its analysis, once made, take the settings saved
                    // for that id (see AnalysisPlugins.Restore and FinishCreateAnalysis).
                    chain = (AnalysisChainCell)RequestAddAnalysisChain(new Identifier(cellName), analysisType, null, null);
                    chain.MarkToBeAdded(RestoreType.AnalysisId, null);
                }
                // An archived cell with no content leaves the paired chain as it was. Otherwise
                // the chain restores itself, and the reader is moved past that cell's end element.
                if (archive.SkipToElementContent())
                {
                    chain.Restore(archive, restoreWhat);
                    archive.SkipToEndElement(cellType);
                    archive.Reader.ReadEndElement();
                }
            }
            for (; i < live.Length; i++)
            {
                RequestRemoveAnalysisChain(live[i].AnalysisIdentifier);
            }
        }
        #endregion

        private void OnChainChangesComplete(object sender, EventArgs e)
        {
            CheckChangesCompleted();
        }

        /// <summary>
        /// Called after each confirmation and each chain-level completion. Every call that finds no
        /// pending changes raises PendingChangesCompleted again.
        /// </summary>
        private void CheckChangesCompleted()
        {
            if (!PendingChanges)
            {
                Changed(s_changesCompleted);
            }
        }
    }
}
