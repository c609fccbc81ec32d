using Zalrotor.RF.Lancer.Sources;
using Zalrotor.RF.RSA.RTL;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.PluginsShared
{
    /// <summary>
    /// Analysis control state machine whose RF source is reached through source proxies: it
    /// keeps the analysis' SourceProxyManager while an RF source is connected and makes data
    /// machines that hand each measurement its own record set proxy.
    /// </summary>
    public class AnalysisControlStateMachineWithProxies : AnalysisControlStateMachine
    {
        private IRSASystem m_system;
        private SourceProxyManager m_rfProxyManager;

        public AnalysisControlStateMachineWithProxies(IRSASystem system)
        {
            m_system = system;
        }

        public SourceProxyManager RFProxyManager
        {
            get { return m_rfProxyManager; }
        }

        protected override void ConnectingToSource(SourceInfo srcInfo)
        {
            base.ConnectingToSource(srcInfo);
            // The analysis' frequency, span and reference level follow the source's from its
            // connection on, not from the first display that asks for data.
            ((AnalysisCells)Analysis.SystemParameters).SetupSourceDependencies(srcInfo.AcqSource);
            IRFInputSourceSettings rfSettings = srcInfo.Settings as IRFInputSourceSettings;
            if (rfSettings != null)
            {
                // The proxy manager takes the analysis' span accomodator, so it is made first.
                SpanAccomodation.Create(m_system, rfSettings, Analysis.ID);
                m_rfProxyManager = SourceProxyManager.Create(m_system, rfSettings, Analysis);
            }
        }

        protected override void DisconnectingFromSource(SourceInfo srcInfo)
        {
            base.DisconnectingFromSource(srcInfo);
            if (srcInfo.Settings is IRFInputSourceSettings && m_rfProxyManager != null)
            {
                SourceProxyManager.Dispose(Analysis.ID);
                m_rfProxyManager = null;
            }
        }

        protected override void MeasurementsSetup()
        {
            base.MeasurementsSetup();
            // While running, the span that serves every measurement goes to the source, and with
            // it the pre and post lengths their downconverters need (CommitSpanChanges); stopped,
            // the records at hand are analysed as they are.
            if (RunRcvFlag)
            {
                SpanAccomodation.Commit(Analysis.ID);
            }
        }

        protected override AnalysisDataStateMachine CreateDataMachine(IDataSource dataSource, ISourceSettings settings, int dataSourceIndex, IResultsCollectionParameter resultsParameter)
        {
            AnalysisDataStateMachineWithProxies dataMachine = new AnalysisDataStateMachineWithProxies(ISDB, this);
            dataMachine.Initialize(dataSource, settings, Analysis, dataSourceIndex, resultsParameter);
            return dataMachine;
        }
    }
}
