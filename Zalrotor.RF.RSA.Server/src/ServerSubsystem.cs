using System;
using Zalrotor.RF.Lancer;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.RSA.Server
{
    /// <summary>
    /// First subsystem of the server: gives the system its state database, error system,
    /// acquisition-source and analysis plug-ins (found in RSA\Plugins), analysis chains and global
    /// settings, then loads the configuration.
    /// </summary>
    public class ServerSubsystem : IRSASubsystem
    {
        private AcquisitionSourcePlugins m_sources;
        private AnalysisPlugins m_analyses;
        private AnalysisChainsCell m_chains;

        public int CreationOrder
        {
            // Before every client subsystem (the RTL client is 30), which use what this one sets.
            get { return 10; }
        }

        public string Name
        {
            get { return "Server"; }
        }

        public bool StartupCompleted
        {
            get { return true; }
        }

        public event EventHandler StartupCompletedChanged;

        public bool Startup(IRSASystem system)
        {
            IRSASystemInternal internals = (IRSASystemInternal)system;
            InstrumentStateDatabase isdb = new InstrumentStateDatabase(system);
            internals.SetISDB(isdb);
            internals.SetErrorSystem(new ErrorSystem());

            m_sources = new AcquisitionSourcePlugins(system);
            internals.SetSources(m_sources);
            m_analyses = new AnalysisPlugins(system);
            internals.SetAnalyses(m_analyses);
            m_chains = new AnalysisChainsCell(isdb, "analysisChains");
            internals.SetAnalysisChains(m_chains);

            m_sources.DoDiscovery();
            m_analyses.DoDiscovery(m_sources.AvailableSources);
            m_chains.SetDefaultAnalysisChain(m_analyses.GetDefaultAnalysisChainState());

            ILancerSystem lancer = system as ILancerSystem;
            if (lancer != null)
            {
                lancer.GlobalHIParameters = new GlobalHICells(isdb, "globalHI");
                lancer.GlobalPIParameters = new GlobalPICells(isdb, "globalPI");
            }

            internals.InitializeConfiguration();
            return true;
        }

        public bool Shutdown(IRSASystem system)
        {
            if (m_analyses != null)
            {
                m_analyses.Dispose();
            }
            if (m_sources != null)
            {
                m_sources.Dispose();
            }
            return true;
        }
    }
}
