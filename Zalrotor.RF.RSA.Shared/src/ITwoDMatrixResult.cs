/*
 * Declares a two-dimensional matrix result: row and column counts, ushort or float arrays handed
 * out writable or read-only, a disposable lock, and events for value, dimension and recall
 * changes.
 */
namespace Zalrotor.RF.RSA.Shared
{
    /// <summary>
    /// Result holding a two dimensional matrix of values.
    /// </summary>
    public interface ITwoDMatrixResult : IResult, IDisposed2
    {
        void GetDimensions(out int rowCount, out int columnCount);
        void GetReferenceToValue(out ushort[] x);
        void GetReferenceToValue(out float[] x);
        void GetReadOnlyReferenceToValue(out ushort[] x);
        void GetReadOnlyReferenceToValue(out float[] x);
        /// <summary>
        /// The lock comes back as an IDisposable, so callers can hold it within a using block.
        /// </summary>
        System.IDisposable GetLock();
        void Clear();
        event System.EventHandler ValueChanged;
        event System.EventHandler DimensionsChanged;
        event System.EventHandler Recalled;
    }
}
