using System.Collections.Specialized;

namespace Zalrotor.RF.Lancer.PluginsShared
{
    using RSA.RTL;
    using RSA.Shared;
    using Zalrotor.RF.Lancer.Sources;

    /// <summary>
    /// Analysis data state machine that uses source proxies.
    /// </summary>
    public class AnalysisDataStateMachineWithProxies : AnalysisDataStateMachine
    {
        AnalysisControlStateMachineWithProxies m_parent = null;
        SourceProxyManager m_rfManager = null;
        IMeasurementInternal m_primaryMeasurement;
        ListDictionary m_rfRecordSetProxies = new ListDictionary();

        /// <summary>
        /// Constructs an Instance of Analysis Data State Machine.
        /// </summary>
        /// <param name="db"> State Database to operate on -</param>
        /// <param name="parent"> Parent State Machine -</param>
        public AnalysisDataStateMachineWithProxies(IStateDatabase db, ControlStateMachine parent)
            : base(db, parent)
        {
            // Null when the parent is not the proxy-aware control machine; the later member
            // accesses on m_parent assume it is not.
            m_parent = parent as AnalysisControlStateMachineWithProxies;
        }

        /// <summary>
        /// Notify that this analysis is connecting to a data source.
        /// </summary>
        /// <param name="srcInfo">Source info object.</param>
        protected override void ConnectingToDataSource(InternalDataSourceInfo srcInfo)
        {
            base.ConnectingToDataSource(srcInfo);
            // Proxies are used only for sources whose type ends in "RF"; for other sources the
            // base record sets are used.
            if (srcInfo.DataSourceInformation.SourceType.EndsWith("RF"))
            {
                m_rfManager = m_parent.RFProxyManager;
            }

            // We are keeping the data source thread priority higher than that of Analysis thread
            if (srcInfo.DataSourceInformation.SourceType.EndsWith("DPX"))
            {
                SetHigherThreadPriority();
            }
        }

        /// <summary>
        /// Notify that this analysis has disconnected from the data source.
        /// </summary>
        /// <param name="srcInfo">Source info object.</param>
        protected override void DisconnectingFromDataSource(InternalDataSourceInfo srcInfo)
        {
            base.DisconnectingFromDataSource(srcInfo);
            // After disconnecting, GetRecordSets falls back to the base implementation.
            m_rfManager = null;
        }

        /// <summary>
        /// Notify that a measurement is being added.
        /// </summary>
        /// <param name="measurement">Measurement</param>
        protected override void AddingMeasurement(IMeasurementInternal measurement)
        {
            base.AddingMeasurement(measurement);

            if (m_rfManager != null)
            {
                // Each measurement gets its own record-set proxy, released again in
                // RemovingMeasurement.
                RFRecordSetCollectionProxy proxy = m_rfManager.AllocateRecordSetProxy(RSASystem.System);
                SourceProxy sourceProxy = null;
                if (null != measurement)
                    sourceProxy = m_rfManager.FindProxyForMeasurement(measurement.Type.MeasurementIdentifier);
                proxy.Initialize(this.DataSource.GetDataSetObject(), this.DataSource.InstanceNumber, sourceProxy);
                // ListDictionary.Add throws if the same measurement is added twice.
                m_rfRecordSetProxies.Add(measurement, proxy);
            }

            // Calculate and the store the stream index in the measurement
            int curDataStreamIndex = m_parent.AnalysisConfiguration.GetDataStreamIndexForDataSource(
                this.DataSource.Info.SourceType,
                this.DataSource.InstanceNumber);
            // The stream index is set even when no RF proxy is used, and this needs a non-null
            // measurement.
            measurement.DataStreamIndex = curDataStreamIndex;
        }

        /// <summary>
        /// Notify that a measurement is being removed.
        /// </summary>
        /// <param name="measurement">Measurement</param>
        protected override void RemovingMeasurement(IMeasurementInternal measurement)
        {
            base.RemovingMeasurement(measurement);
            if (m_rfManager != null && m_rfRecordSetProxies.Contains(measurement))
            {
                m_rfManager.RemoveProxy(m_rfRecordSetProxies[measurement] as RFRecordSetCollectionProxy);
                m_rfRecordSetProxies.Remove(measurement);
            }
        }

        /// <summary>
        /// Get the Record Set collection for a measurement from a data source.
        /// </summary>
        /// <param name="measurement">The measurement.</param>
        /// <returns>The record set.</returns>
        protected override IRecordSetCollection GetRecordSets(IMeasurementInternal measurement)
        {
            IRecordSetCollection rc = null;
            // With a proxy manager present, a measurement that has no proxy gets null instead of
            // the base record sets.
            if (m_rfManager != null)
            {
                if (m_rfRecordSetProxies.Contains(measurement))
                    rc = m_rfRecordSetProxies[measurement] as IRecordSetCollection;
            }
            else
            {
                rc = base.GetRecordSets(measurement);
            }
            return rc;
        }

        /// <summary>
        /// Prepare the primary measurement for the next multi acquisition.
        /// </summary>
        protected override void PreparePrimaryMeasurementForNextMultiAcquisition()
        {
            // The accomodator is invalidated before the base preparation and committed after it,
            // so the preparation runs between the two calls.
            SpanAccomodation accomodator = this.InvalidateSpanAccomodator();
            base.PreparePrimaryMeasurementForNextMultiAcquisition();
            if (accomodator != null)
            {
                accomodator.Commit();
            }
        }

        /// <summary>
        /// Set the primary measurement.
        /// </summary>
        /// <param name="measurement">The primary measurement.</param>
        protected override void SetPrimaryMeas(IMeasurementInternal measurement)
        {
            m_primaryMeasurement = measurement;
            base.SetPrimaryMeas(measurement);
        }

        /// <summary>
        /// Invalidate SpanAccomodator if its valid.
        /// </summary>
        /// <returns>The span accomodator object.</returns>
        private SpanAccomodation InvalidateSpanAccomodator()
        {
            SpanAccomodation accomodator = SpanAccomodation.GetAccomodator(this.Analysis.ID);
            // Only invalidated once a primary measurement has been set; it is still returned so
            // the caller can commit it.
            if (accomodator != null && m_primaryMeasurement != null)
            {
                accomodator.MakeAccomodatedSpanInvalid();
            }
            return accomodator;
        }
    }
}
