using System;
using Zalrotor.RF.RSA.Server;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.Sources
{
    /// <summary>
    /// Implements IRecordSetCollection proxy that references, caches and operates 
    /// on the RFRecordSet owned by the Spectrum Analysis data source.  This proxy 
    /// implementation provides the RecordSet references and manages the caching 
    /// and clearing behavior desired.
    /// </summary>
    public class RFRecordSetCollectionProxy : IRecordSetCollection, IDisposable
    {
        /// <summary>
        /// All fields stay null or zero until Initialize runs. The members that delegate to
        /// m_recordSets fail before then.
        /// </summary>
        private SourceProxy m_proxy;

        /// <summary>
        /// Manager object used to facilitate record set resource management
        /// </summary>
        private SourceProxyManager m_manager;

        /// <summary>
        /// The source record sets referenced
        /// </summary>
        private IRecordSetCollection m_recordSets;

        /// <summary>
        /// An instance number to reference the correct record set from the 
        /// SA data source.
        /// </summary>
        private int m_instanceNumber;

        /// <summary>
        /// Constructor to initiliaze the record set collection proxy with
        /// the SourceProxyManager to use for record set calls and caching
        /// manegement utilities.
        /// </summary>
        /// <param name="manager">The source proxy manager to use</param>
        public RFRecordSetCollectionProxy(SourceProxyManager manager)
        {
            m_manager = manager;
        }

        /// <summary>
        /// Gets the source proxy object in use at the moment.
        /// </summary>
        public SourceProxy RFProxy
        {
            get { return m_proxy; }
        }

        /// <summary>
        /// Gets the underlying RecordSetCollection being referenced by this proxy object.
        /// The underlying collection may be recycled as the lifetime of a 
        /// proxy isn't necessarily that of the actual SourceProxyRecordSet 
        /// object being referenced beyond one step.
        /// </summary>
        public IRecordSetCollection SourceRecordSets
        {
            get { return m_recordSets; }
        }

        /// <summary>
        /// Current RFDataSourceInstance being referenced.
        /// </summary>
        public int RFDataSourceInstance
        {
            get { return m_instanceNumber; }
        }

        /// <summary>
        /// Gets the first record of the latest record set in the underlying
        /// collection for reanalysis.  Returns null if no 
        /// reanalysis records are available.
        /// 
        /// Note: It's important that this request be serviced apart from the 
        /// RecordSet calls and requests that record set management not be
        /// interrupted or referenced by this call as it is potentially
        /// serviced from a separate thread.  Also, this service must
        /// avoid locking on the RecordSets as it won't be reentrant.
        /// 
        /// </summary>
        public IRecord GetReanalysisRecord()
        {
            // Reads m_recordSets directly, not through m_manager, so no manager caching is
            // involved. The result is null when the collection has no latest set.
            IRecord record = null;
            IRecordSet recordSet = m_recordSets.GetLatestRecordSet();
            if (recordSet != null)
            {
                record = recordSet.GetRecord(0);
            }

            return record;
        }

        /// <summary>
        /// Initializes the RFRecordSet to the values supplied.
        /// </summary>
        /// <param name="recordSets">The underlying source RecordSetCollection</param>
        /// <param name="rfDataSourceInstanceNumber">The intended instance number to use</param>
        /// <param name="proxy">The RFProxy to initialize with</param>
        public void Initialize(IRecordSetCollection recordSets, int rfDataSourceInstanceNumber, SourceProxy proxy)
        {
            // Initialize may be called again to point this proxy at a different collection or
            // instance.
            m_recordSets = recordSets;
            m_instanceNumber = rfDataSourceInstanceNumber;
            m_proxy = proxy;
        }

        #region Manager Operations

        /// <summary>
        /// Number of record sets generated.
        /// </summary>
        public int NumRecordSets
        {
            get { return m_recordSets.NumRecordSets; }
        }

        /// <summary>
        /// The first valid record set in the collection
        /// </summary>
        public int FirstRecordSet
        {
            get { return m_recordSets.FirstRecordSet; }
        }

        /// <summary>
        /// The last valid record set in the collection
        /// </summary>
        public int LastRecordSet
        {
            get { return m_recordSets.LastRecordSet; }
        }

        /// <summary>
        /// Gets the RecordSet requested. Will return null if the RecordSet requested is invalid.
        /// </summary>
        /// <param name="recordSetNumber">RecordSet number to get</param>
        /// <returns>Reference to the appropriate RecordSet class, or null</returns>
        public IRecordSet GetRecordSet(int recordSetNumber)
        {
            // Goes through the manager, which handles caching, and passes this proxy so the
            // manager can identify the requester.
            return m_manager.GetRecordSet(this, recordSetNumber);
        }

        /// <summary>
        /// Gets the latest available RecordSet.
        /// </summary>
        public IRecordSet GetLatestRecordSet()
        {
            // The latest set is taken as the one numbered LastRecordSet.
            return m_manager.GetRecordSet(this, this.LastRecordSet);
        }
        #endregion

        #region Record Functions
        /// <summary>
        /// Clears the DataFile in preparation for the next RecordSet. Disables
        /// changes to the existing RecordSet, enables to records for changes, and 
        /// signals that a new RecordSet has been started.
        /// </summary>
        public void Clear()
        {
            // Unlike the lookups, clearing acts directly on the underlying collection.
            m_recordSets.Clear();
        }

        /// <summary>
        /// Gets a RecordSet Id for the supplied Fast Frame and Record Set Id
        /// </summary>
        /// <param name="acquisitionId">Id of the acquisition from 0 through NumberAcquisitions - 1</param>
        /// <param name="fastFrameRecordId">Id of the Fast Frame Record from 0 through NumberFastFrames - 1</param>
        /// <param name="which">Which record to get</param>
        /// <returns>Id for the requested RecordSet otherwise -1</returns>
        public int GetRecordSetId(int acquisitionId, int fastFrameRecordId, WhichRecordSetId which)
        {
            return m_recordSets.GetRecordSetId(acquisitionId, fastFrameRecordId, which);
        }

        /// <summary>
        /// Gets some "Useful" information about a RecordSetId
        /// </summary>
        /// <param name="recordSetId">Id of the record set to get useful information</param>
        /// <param name="numberFastFrames">Number of fast frames in the acquisition</param>
        /// <param name="acquisitionId">Acquisition id</param>
        /// <param name="fastFrameRecordId">Fast frame record id</param>
        /// <param name="firstRecordSetId">First record set id of the fast frame/record</param>
        /// <param name="lastRecordSetId">Last record set id of the fast frame/record</param>
        public void GetRecordSetInformation(int recordSetId, out int numberFastFrames,
           out int acquisitionId, out int fastFrameRecordId, out int firstRecordSetId, out int lastRecordSetId)
        {
            m_recordSets.GetRecordSetInformation(recordSetId, out numberFastFrames, out acquisitionId, out fastFrameRecordId, out firstRecordSetId, out lastRecordSetId);
        }

        /// <summary>
        /// Number of acquisitions in the record
        /// </summary>
        public int NumberAcquisitions
        {
            get { return m_recordSets.NumberAcquisitions; }
        }

        /// <summary>
        /// Number of fast frames in the record
        /// </summary>
        public int NumberFastFrames
        {
            get { return m_recordSets.NumberFastFrames; }
        }
        #endregion

        #region IDisposable Members

        /// <summary>
        /// Dispose the object.
        /// </summary>
        public void Dispose()
        {
        }

        #endregion
    }
}
