using System;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.Sources
{
    /// <summary>
    /// GetData and GetDoubleData fill an array the caller allocated. The "2" variants hand back a
    /// new array through out. Every method returns true or throws, so a false return needs no
    /// handling. Dispose the record when reading is finished.
    /// </summary>
    public interface IIQData : IRecord, IDisposable
    {
        /// <summary>
        /// Provides access to IQ recordings via integer flavored IQArray
        /// </summary>
        /// <param name="StartIndex">index to start reading from</param>
        /// <param name="Count">number of points to read</param>
        /// <param name="array">storage for the (pre-allocated) read of data array</param>
        /// <returns>True or throws</returns>
        bool GetData(int StartIndex, int Count, IQArray array);

        /// <summary>
        /// Provides access to IQ recordings via integer flavored IQArray
        /// </summary>
        /// <param name="StartIndex">index to start reading from</param>
        /// <param name="Count">number of points to read</param>
        /// <param name="array">storage for the  (allocated on complete Read) of data array</param>
        /// <returns>True or throws</returns>
        bool GetData2(int StartIndex, int Count, out IQArray array);

        /// <summary>
        /// Provides access to IQ recordings via floating point flavored IQArray
        /// </summary>
        /// <param name="StartIndex">index to start reading from</param>
        /// <param name="Count">number of points to read</param>
        /// <param name="array">storage for the (pre-allocated) read of data array.  This differs from int_IQ arrays in that only one instance
        /// of the array is allocated.  The isolation from Process to Host should keep these parallel tracks from interfering</param>
        /// <returns>True or throws</returns>
        bool GetDoubleData(int StartIndex, int Count, IQDoubleArray array);

        /// <summary>
        /// Provides access to IQ recordings via floating point flavored IQArray
        /// </summary>
        /// <param name="StartIndex">index to start reading from</param>
        /// <param name="Count">number of points to read</param>
        /// <param name="array">storage for the (allocated on Read) of data array.  This differs from int_IQ arrays in that only one instance
        /// of the array is allocated.  The isolation from Process to Host should keep these parallel tracks from interfering</param>
        /// <returns>True or throws</returns>
        bool GetDoubleData2(int StartIndex, int Count, out IQDoubleArray array);
    }
}
