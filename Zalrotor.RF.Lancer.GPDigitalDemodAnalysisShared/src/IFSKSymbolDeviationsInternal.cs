using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.GPDigitalDemodAnalysis
    {
    /// <summary>
    /// Collection of FSK Symbol Deviations
    /// </summary>
    public interface IFSKSymbolDeviationsInternal : IFSKSymbolDeviations
        {
        /// <summary>
        /// Clears the values
        /// </summary>
        void Clear();

        /// <summary>
        /// Sets the deviations and time span
        /// </summary>
        /// <param name="values"></param>
        /// <param name="timeSpan"></param>
        void SetDeviations(FSKSymbolDeviationValue[] values, AcquisitionTimeSpan timeSpan);

        /// <summary>
        /// Total number of items
        /// </summary>
        int TotalCount { get;}

        /// <summary>
        /// Gets the deviation corresponding to the index
        /// If the index is out of range, this returns null
        /// </summary>
        /// <param name="index"></param>
        /// <returns></returns>
        IFSKSymbolDeviation GetDeviation(int index);

        /// <summary>
        /// Raises the results changed event
        /// </summary>
        void ResultsChanged();
        }
    }
