using System;

namespace Zalrotor.RF.RSA.Shared
{
    /// <summary>
    /// A record (acquisition) from an acquirable source
    /// </summary>
    public interface IRecord : IDisposable
    {
        /// <summary> ID of the record within the record set. This is unique to the record id. </summary>
        int ID { get; set; }

        /// <summary> ID of the record set that was acquired. This value is unique to the object
        /// being acquired in multiple acquisitions but has the same size etc. This may be used to match up
        /// two different objects' records (data settings and data) that were acquired from the same acquire operation
        /// </summary>
        int RecordSetID { get; set; }

        /// <summary> Any status conditions associated with the record </summary>
        IStatusCondition[] StatusConditions { get; }

        /// <summary> Acquisition settings that were used for the acquisition </summary>
        object GetDataSettingsObject();

        /// <summary> Total length of the acquisition </summary>
        double Length { get; }

        /// <summary> Length of the data before the trigger </summary>
        double PreAcquisitionLength { get; }

        /// <summary> Length of the data after the trigger </summary>
        double PostAcquisitionLength { get; }

        /// <summary> Position of the trigger in the data. If the source is IQ, this may be greater than
        /// 1, for non-IQ sources this is between 0 and 1. If much greater than one, the trigger did not occur during this
        /// record acquisition and the value related to the point in the trace where it would have occurred
        /// </summary>
        decimal TriggerPosition { get; }

        /// <summary> Timestamp of the record </summary>
        TimeStamp Timestamp { get; }

        /// <summary> All records captured during one acquire operation have the same value for record group </summary>
        int RecordGroup { get; }

        /// <summary> ID of the fast frame. For non-fast frame acquisitions this number is 0 </summary>
        int FastFrameID { get; }

        /// <summary> The number of records that make up the fast frame. For non-fast frame acquisitions this number is 0 </summary>
        int NumberRecordsInFastFrame { get; }

        /// <summary>ID of the record within a fast frame</summary>
        /// <remarks>Even though FastFrameId was intended to handle indexing this does not do it. 
        /// FastFramedId does, which is index of each acquisition, but in this one each record
        /// has a seperate number and here each is given the same number.</remarks>
        int FastFrameRecordID { get; }

        /// <summary>Does the record represent real time data</summary>
        /// <remarks>
        /// This parameter was added to show whether all data comes from a single acquisition event.
        /// It was added for the spectrogram because situations where the spectrogram would 
        /// handle jumping multiple acquisition equally. For now only when masktest analysis gets
        /// an equally range of samples can that analysis conitue. 
        /// 
        /// Current notion is that this parameter should be private and only supplied in those contexts
        /// where its needed so that it doesn't confuse people with implementation details they 
        /// shouldn't care about
        /// </remarks>
        // NOTE: I don't expect this will help masktest determinism problem because it still gets all
        // pieces of data and can run regardless.
        bool RealTime{get;}
    };

}
