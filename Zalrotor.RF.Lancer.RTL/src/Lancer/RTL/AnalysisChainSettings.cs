/*
 * Applies the add and remove requests that analysis chains post, through the system's analysis and
 * acquisition source plugin collections. The chain collection's event, plus one direct call at
 * hookup, drives OnAnalysesToBeAddedRemoved, which builds or tears down each flagged analysis.
 * While an analysis exists, its chain stays in m_connected with six handlers attached, so later
 * source, view and primary requests on that chain reach the matching handler. Each handler reads
 * the chain's pending list, applies it to the plugins, then reports the result back to the chain.
 * Dispose unhooks the collection and every chain still connected.
 */
using System;
using System.Collections.Generic;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.RTL
{
    /// <summary>
    /// Carries out the changes requested on the analysis chains: creates and removes the analyses,
    /// connects and disconnects their sources, adds, removes and selects their measurement views,
    /// and confirms each change back to the chain.
    /// </summary>
    public class AnalysisChainSettings : IDisposable
    {
        private IRSASystem m_system;
        /// <summary>
        /// Null when the system's chain collection lacks the internal interface;
        /// ConnectNotificationHandler and Dispose then skip the collection event.
        /// </summary>
        private IAnalysisChainsInternal m_chains;
        /// <summary>
        /// Chains whose handlers are attached; OnToBeMadePrimaryAnalysis clears the primary flag
        /// only on chains listed here.
        /// </summary>
        private List<IAnalysisChainInternal> m_connected = new List<IAnalysisChainInternal>();

        public AnalysisChainSettings(IRSASystem system)
        {
            m_system = system;
            m_chains = system.AnalysisChains as IAnalysisChainsInternal;
        }

        /// <summary>
        /// Cast again from the system on each access, so Analyses and Sources follow whatever
        /// collections the system holds at that moment; every use of Sources checks it for null
        /// first.
        /// </summary>
        private IAnalysisPluginsInternal Analyses
        {
            get { return m_system.Analyses as IAnalysisPluginsInternal; }
        }

        private IAcquisitionSourcePluginsInternal Sources
        {
            get { return m_system.Sources as IAcquisitionSourcePluginsInternal; }
        }

        /// <summary>
        /// Listen for chains to be added or removed, and carry out the ones already pending.
        /// </summary>
        public void ConnectNotificationHandler()
        {
            if (m_chains != null)
            {
                m_chains.AnalysesToBeAddedRemoved += OnAnalysesToBeAddedRemoved;
                // The direct call picks up chains flagged before the handler was attached, which
                // would otherwise wait for the next event.
                OnAnalysesToBeAddedRemoved(m_chains, EventArgs.Empty);
            }
        }

        public void Dispose()
        {
            if (m_chains != null)
            {
                m_chains.AnalysesToBeAddedRemoved -= OnAnalysesToBeAddedRemoved;
            }

            // A copy is walked because Disconnect removes each chain from m_connected, and
            // changing the list inside its own foreach would throw.
            foreach (IAnalysisChainInternal chain in m_connected.ToArray())
            {
                Disconnect(chain);
            }
        }

        private void OnAnalysesToBeAddedRemoved(object sender, EventArgs e)
        {
            foreach (Identifier id in m_chains.AnalysisIdentifiers)
            {
                IAnalysisChainInternal chain = m_chains.GetAnalysisChain(id) as IAnalysisChainInternal;
                if (chain == null)
                {
                    continue;
                }

                // A chain flagged both ways is removed, not added; chains flagged neither way, or
                // without the internal interface, are left alone.
                if (chain.ToBeRemoved)
                {
                    RemoveAnalysis(chain);
                }
                else if (chain.ToBeAdded)
                {
                    AddAnalysis(chain);
                }
            }
        }

        private void AddAnalysis(IAnalysisChainInternal chain)
        {
            Identifier id = chain.AnalysisIdentifier;
            Analyses.CreateAnalysis(chain.AnalysisType, id, chain.Index, chain.RestoreInstructions, chain.InitParam);
            if (Sources != null)
            {
                Sources.RegisterAnalysis(id);
            }

            // The pending sources and views are added before the analysis finishes its creation.
            Connect(chain);
            // Calling the handlers directly, with the chain as sender, applies requests queued
            // before Connect attached them.
            OnSourceToBeAdded(chain, EventArgs.Empty);
            OnMeasurementViewToBeAdded(chain, EventArgs.Empty);
            OnPrimaryMeasurementViewToBeChanged(chain, EventArgs.Empty);
            Analyses.FinishCreateAnalysis(id, chain.RestoreInstructions);

            // The chain is confirmed before the collection is told, so the collection sees a
            // finished chain.
            chain.AddComplete();
            m_chains.AnalysisChainIsAdded(id);
        }

        private void RemoveAnalysis(IAnalysisChainInternal chain)
        {
            Identifier id = chain.AnalysisIdentifier;
            // Handlers come off first so no source or view request reaches the analysis while it
            // is being removed.
            Disconnect(chain);
            Analyses.RemoveAnalysis(id, chain.TypeOfSave);
            if (Sources != null)
            {
                Sources.UnregisterAnalysis(id);
            }

            chain.RemoveComplete();
            m_chains.AnalysisChainIsRemoved(id);
        }

        private void Connect(IAnalysisChainInternal chain)
        {
            chain.SourceToBeAdded += OnSourceToBeAdded;
            chain.SourceToBeRemoved += OnSourceToBeRemoved;
            chain.MeasurementViewToBeAdded += OnMeasurementViewToBeAdded;
            chain.MeasurementViewToBeRemoved += OnMeasurementViewToBeRemoved;
            chain.PrimaryMeasurementViewToBeChanged += OnPrimaryMeasurementViewToBeChanged;
            chain.ToBeMadePrimaryAnalysis += OnToBeMadePrimaryAnalysis;
            m_connected.Add(chain);
        }

        private void Disconnect(IAnalysisChainInternal chain)
        {
            // Remove returns false for a chain not in the list, so disconnecting twice, or
            // disconnecting a chain never connected, does nothing.
            if (m_connected.Remove(chain))
            {
                chain.SourceToBeAdded -= OnSourceToBeAdded;
                chain.SourceToBeRemoved -= OnSourceToBeRemoved;
                chain.MeasurementViewToBeAdded -= OnMeasurementViewToBeAdded;
                chain.MeasurementViewToBeRemoved -= OnMeasurementViewToBeRemoved;
                chain.PrimaryMeasurementViewToBeChanged -= OnPrimaryMeasurementViewToBeChanged;
                chain.ToBeMadePrimaryAnalysis -= OnToBeMadePrimaryAnalysis;
            }
        }

        private void OnSourceToBeAdded(object sender, EventArgs e)
        {
            IAnalysisChainInternal chain = (IAnalysisChainInternal)sender;
            foreach (AcquisitionSourceInformation info in chain.SourcesToBeAdded)
            {
                // A source already made for another analysis is shared; otherwise it is created.
                IAcquisitionSourceInternal src = null;
                if (Sources != null)
                {
                    src = Sources.GetSourceInstance(info.Identifier) as IAcquisitionSourceInternal
                        ?? Sources.CreateSource(info.AcquisitionSourceType, info.Identifier, info.InitializationParameter);
                }

                if (src != null)
                {
                    Analyses.ConnectAcquisitionSource(chain.AnalysisIdentifier, src);
                }

                // The chain gets the success flag: false when Sources is null or no instance was
                // found or created, and then the analysis was not connected.
                chain.SourceIsAdded(info.Identifier, src != null);
            }
        }

        private void OnSourceToBeRemoved(object sender, EventArgs e)
        {
            IAnalysisChainInternal chain = (IAnalysisChainInternal)sender;
            foreach (AcquisitionSourceInformation info in chain.SourcesToBeRemoved)
            {
                IAcquisitionSourceInternal src = Sources == null ? null : Sources.GetSourceInstance(info.Identifier) as IAcquisitionSourceInternal;
                if (src != null)
                {
                    Analyses.DisconnectAcquisitionSource(chain.AnalysisIdentifier, src);
                }

                // The removal is confirmed even when no instance was found, so the request does
                // not stay pending.
                chain.SourceIsRemoved(info.Identifier);
            }
        }

        private void OnMeasurementViewToBeAdded(object sender, EventArgs e)
        {
            IAnalysisChainInternal chain = (IAnalysisChainInternal)sender;
            foreach (MeasurementAddRemoveRequest request in chain.MeasurementViewsToBeAdded)
            {
                // Only the view named as the chain's pending primary is added as primary; every
                // other request passes false.
                bool makePrimary = request.MeasurementView == chain.MeasurementViewToBeMadePrimary;
                Identifier measId = Analyses.AddMeasurement(chain.AnalysisIdentifier, request, makePrimary);
                // The identifier AddMeasurement returns is handed back so the chain can match the
                // view to its measurement.
                chain.MeasurementViewIsAdded(request.MeasurementView, measId);
            }
        }

        private void OnMeasurementViewToBeRemoved(object sender, EventArgs e)
        {
            IAnalysisChainInternal chain = (IAnalysisChainInternal)sender;
            foreach (MeasurementAddRemoveRequest request in chain.MeasurementViewsToBeRemoved)
            {
                Identifier measId = Analyses.RemoveMeasurement(chain.AnalysisIdentifier, request);
                chain.MeasurementViewIsRemoved(request.MeasurementView, measId);
            }
        }

        private void OnPrimaryMeasurementViewToBeChanged(object sender, EventArgs e)
        {
            IAnalysisChainInternal chain = (IAnalysisChainInternal)sender;
            string primary = chain.MeasurementViewToBeMadePrimary;
            // Null means no primary change is pending, and then nothing is set or confirmed.
            if (primary != null)
            {
                Analyses.NewPrimaryMeasurement(chain.AnalysisIdentifier, primary);
                chain.SetPrimaryMeasurementView(primary);
            }
        }

        private void OnToBeMadePrimaryAnalysis(object sender, EventArgs e)
        {
            // A request flips the chain's primary flag; only one chain is primary at a time.
            IAnalysisChainInternal chain = (IAnalysisChainInternal)sender;
            // Example: with A primary, a request from B clears A and sets B; a second request from
            // B clears B, leaving no chain primary.
            bool primary = !chain.IsPrimaryAnalysis;
            if (primary)
            {
                foreach (IAnalysisChainInternal other in m_connected)
                {
                    if (other != chain && other.IsPrimaryAnalysis)
                    {
                        other.SetPrimaryAnalysis(false);
                    }
                }
            }

            chain.SetPrimaryAnalysis(primary);
        }
    }
}
