using System;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.RSA.Shared
{
    /// <summary>
    /// This class encapsulates the data that an analysis provides to Run UI Auxilliary Engine processing.
    /// </summary>
    [Serializable]
    public class DataStream
    {
        /// <summary>
        /// The source types that are compatible with the DataStream. 
        /// </summary>
        public string[] DataSourceTypes;

        /// <summary>
        /// The measurements associated with the DataStream.
        /// </summary>
        public IMeasurementViewInformation[] MeasurementViews;
    }
}
