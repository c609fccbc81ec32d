using System;
using System.Runtime.CompilerServices;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.PluginsShared
{
    /// <summary>
    /// Derived Data Sources can use this class to notify Spectrum and CRFS
    /// analyses of new source data. For example, some sources like the VSA
    /// alert these analyses of source trigger, but then re-instrument shortly
    /// after downloading correction data. By using this class, these analyses
    /// are not aware of source events that happen before data has been normalized
    /// for them. Instead, use the LatestRecordSetId member to query whether your
    /// source has event-ready data available.
    /// </summary>
    public class DataSourceEvents : IDataSourceEvents
    {
        // the data source that owns these events
        private IDataSource m_parent;

        // track the iq source data ready event
        private EventHandler DataSourceReadyEvent;

        // id of the analysis that will consume the data
        private Identifier m_analysisId;

        // the latest event-ready data (it's safe to consume)
        private int m_latestRecordsetId = -1;

        /// <summary>
        /// Constructor.
        /// </summary>
        public DataSourceEvents(IDataSource m_parent, Identifier m_analysisId)
        {
            this.m_parent = m_parent;
            this.m_analysisId = m_analysisId;
        }

        /// <summary>
        /// Returns the analysis id.
        /// </summary>
        public Identifier AnalysisId
        {
            get { return m_analysisId; }
        }

        /// <summary>
        /// The last event-ready recordset. The data is normalized and
        /// ready for the target analysis.
        /// </summary>
        public int LatestRecordSetId
        {
            get { return m_latestRecordsetId; }
        }

        /// <summary>
        /// Raise the DataReady event.
        /// </summary>
        public void FireDataReady(SrcDataReadyEventArgs args)
        {
            // With no subscribers the event is not raised and LatestRecordSetId stays unchanged,
            // so it stays -1 if no one ever subscribes.
            EventHandler handler = DataSourceReadyEvent;
            if (handler != null)
            {
                // Record the id before raising the event, so handlers that query LatestRecordSetId
                // see this recordset.
                m_latestRecordsetId = args.RecordSetId;
                handler(this, args);
            }
        }

        /// <summary>
        /// Handler returns SrcDataReadyEventArgs containing source triggering criteria
        /// and source record set id.
        /// </summary>
        public event EventHandler DataReady
        {
            // Add and remove lock on the instance, so subscribing from several threads does not
            // lose handlers. FireDataReady takes no lock.
            [MethodImpl(MethodImplOptions.Synchronized)]
            add { DataSourceReadyEvent += value; }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove { DataSourceReadyEvent -= value; }
        }
    }
}
