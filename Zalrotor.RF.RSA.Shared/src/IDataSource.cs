/*
 * Source of record sets for analyses. An analysis registers itself and receives an
 * IDataSourceEvents object, and the later calls name that analysis by Identifier to begin and end
 * record sets, release data, stop, fetch events again or unregister.
 */
namespace Zalrotor.RF.RSA.Shared
{
    using System;
    using Zalrotor.RF.Lancer;

    public interface IDataSource
    {
        IDataSourceEvents Register(IAnalysisInternal analysis);
        void UnRegister(Identifier ID);

        IRecordSetCollection GetDataSetObject();

        /// <summary>
        /// FinishedWithData and EndRecordSet both name a record set by an int, alongside the
        /// caller's Identifier.
        /// </summary>
        void FinishedWithData(Identifier ID, int recordSetId);

        void BeginRecordSet(
            Identifier ID,
            string measurementId,
            int recordSetSize);
        void EndRecordSet(Identifier ID, int recordSetNumber);
        
        IDataSourceEvents GetEventsObject(Identifier id);

        /// <summary>
        /// Takes the caller's Identifier and an abort flag and reports the outcome as a bool.
        /// </summary>
        bool Stop(Identifier id, bool abort);

        bool Active { get; }
        Identifier ID { get; }
        IAcquisitionSource ParentSource { get; }
        IDataSourceInformation Info { get; }
        int InstanceNumber { get; }     // This should be used in Export of Dataset
        // since every data source if used per analysis will get a separate
        // instance - !!

        int ReanalysisCount { get; set; }
        IEnumSetting<MultipleAcquisitionStatus> MultiAcqStatus { get; }
        IBooleanParameter ActiveClient { get; }

        event System.EventHandler ActiveChanged;
    }
}
