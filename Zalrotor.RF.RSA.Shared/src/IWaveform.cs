/*
 * Declares a waveform of indexed points with X and Y units, range queries, nearest-point and
 * midpoint lookup, and unit conversion. It also has setters for count, capacity, units and points.
 * A second interface extends it with internal units and dynamic-unit setup through an
 * IUnitsConverter. That interface also adds internal copying and cloning, and XML save and
 * restore.
 */
namespace Zalrotor.RF.RSA.Shared
{
    /// <summary>
    /// A waveform made of points.
    /// </summary>
    public interface IWaveform
    {
        bool MinMax { get; }
        WaveformPoint this[int index] { get; }
        int Count { get; }
        UnitsType YUnits { get; }
        UnitsType XUnits { get; }
        bool EquallySpacedX { get; }
        /// <summary>
        /// Nullable, so an implementation can return no increment at all.
        /// </summary>
        System.Nullable<double> XIncrement { get; }
        /// <summary>
        /// Unlike the indexer, this takes target units for both axes.
        /// </summary>
        WaveformPoint GetPoint(int index, UnitsType xUnits, UnitsType yUnits);
        void GetXRange(out double min, out double max);
        void GetYRange(out float min, out float max);
        WaveformPoint GetClosestPoint(double x);
        int GetIndexOfClosestPoint(double x);
        WaveformPoint GetMidPoint(out int index);
        IWaveform Clone();
        double ConvertX(double x, UnitsType fromUnits, UnitsType toUnits);
        float ConvertY(float y, UnitsType fromUnits, UnitsType toUnits);
        string FormatYValue(double y);
        void CopyFrom(IWaveform source);
        void SetYUnits(UnitsType units);
        void SetXUnits(UnitsType units);
        void SetCount(int count);
        void SetPoint(int index, WaveformPoint point);
        void SetMinMax(bool minMax);
        void SetCapacity(int capacity);
        void Invalidate();
    }

    /// <summary>
    /// Internal waveform operations, including persistence.
    /// </summary>
    public interface IWaveformInternal : IWaveform
    {
        UnitsType YUnitsInternal { get; set; }
        void InitializeDynamicYUnits(IUnitsConverter converter, UnitsType internalUnits);
        UnitsType XUnitsInternal { get; set; }
        void InitializeDynamicXUnits(IUnitsConverter converter, UnitsType internalUnits);
        void CopyFromInternal(IWaveform source);
        /// <summary>
        /// Persistence goes through System.Xml writer and reader objects, and Restore reports its
        /// outcome as a bool.
        /// </summary>
        void Save(System.Xml.XmlWriter writer);
        bool Restore(System.Xml.XmlReader reader);
        IWaveformInternal CloneInternal();
    }
}
