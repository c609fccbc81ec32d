using System;

namespace Zalrotor.RF.Lancer.GPDigitalDemodAnalysis
    {
    /// <summary>
    /// FSK symbol deviations available as results
    /// </summary>
    public interface IFSKSymbolDeviations
        {
        /// <summary>
        /// Number of symbol deviations available, which may be less than the total number available
        /// due to result limits
        /// </summary>
        int Count { get;}

        /// <summary>
        /// Symbol deviation corresponding to the index.  If this is out of range of "count", it returns null
        /// </summary>
        /// <param name="index"></param>
        /// <returns></returns>
        IFSKSymbolDeviation this[int index] { get; }

        /// <summary>
        /// Gets the position (symbol offset) of the deviation corresponding to the specified index
        /// </summary>
        /// <param name="index"></param>
        /// <returns></returns>
        string GetPosition(int index);

        /// <summary>
        /// Event that occurs when the results are changed
        /// </summary>
        event EventHandler ValueChanged;
        }
    }
