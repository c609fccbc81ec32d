/*
 * Stores a two-dimensional histogram of hit counts, with rows for vertical bins and columns for
 * horizontal bins. One axis object per direction maps bin indices to physical values. Each axis
 * holds a linear map (value = index × spacing + offset), units and a per-division scale. Setting
 * an axis Count calls back into the owning database, which reallocates its array and keeps the
 * overlapping cells. ToWaveformDB fills a database from a normalized vector: it fits both axes to
 * a time range and a vertical scale, clears every cell, then adds one hit per sample.
 */
using System;
using System.Runtime.Serialization;

namespace Beltara.Scope.WaveformIO
{
    [Serializable()]
    public class WaveformDBDirection : IWaveformDBDirection, System.Runtime.Serialization.ISerializable
    {
        /// <summary>
        /// Value at index 0; together with _spacing it defines the linear map used by IndexToValue
        /// and ValueToIndex.
        /// </summary>
        private double _offset;
        /// <summary>
        /// Defaults to 0.01, so an axis whose spacing is never set maps index 100 to 1.0.
        /// </summary>
        private double _spacing = 0.01;
        private string _units = "";
        private long _count;
        /// <summary>
        /// Value per display division, separate from _spacing; ToWaveformDB sets it on both axes,
        /// but the index conversions here do not use it.
        /// </summary>
        private double _scale = 1;

        /// <summary>
        /// Owning database, told about every Count change; the orientation flag chooses whether
        /// rows or columns are resized.
        /// </summary>
        private WaveformDB _wfmdb;
        private bool _isVertical;

        private WaveformDBDirection() { }

        public WaveformDBDirection(WaveformDB wfmdb, bool isVertical)
        {
            _wfmdb = wfmdb;
            _isVertical = isVertical;
        }
        #region IWaveformDBDirection Members

        public long Count
        {
            get
            {
                return _count;
            }
            set
            {
                // The value is stored before the owner resizes, so Count and the array dimension
                // stay in step; repeating the same count leaves the array untouched because the
                // owner compares dimensions first.
                _count = value;
                if (_isVertical)
                    _wfmdb.ChangeVertical(value);
                else
                    _wfmdb.ChangeHorizontal(value);
            }
        }

        public double Spacing
        {
            get
            {
                return _spacing;
            }
            set
            {
                _spacing = value;
            }
        }

        public double Offset
        {
            get
            {
                return _offset;
            }
            set
            {
                _offset = value;
            }
        }

        public string Units
        {
            get { return _units; }
            set { _units = value; }
        }

        public double Scale
        {
            get { return _scale; }
            set { _scale = value; }            
        }

        /// <summary>
        /// With spacing 0.01 and offset 0, index 250 gives 2.5; fractional indices are accepted.
        /// </summary>
        public double IndexToValue(double index)
        {            
            return index * _spacing + _offset;
        }

        /// <summary>
        /// Inverse of IndexToValue, returning a fractional index that callers round; a zero spacing
        /// gives infinity or NaN from the double division rather than an exception.
        /// </summary>
        public double ValueToIndex(double value)
        {            
            return ((value - _offset) / _spacing);
        }
        #endregion

        #region ISerializable Members

        /// <summary>
        /// Only the five axis values are written under their field names; the owner reference and
        /// orientation flag are not.
        /// </summary>
        public void GetObjectData(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
        {
            info.AddValue("_spacing", _spacing);
            info.AddValue("_offset", _offset);
            info.AddValue("_units", _units);
            info.AddValue("_count", _count);
            info.AddValue("_scale", _scale);
        }

        #endregion
    }

    /// <summary>
    /// WaveformDB class in the simplest sense as a two dimmensional array of integers.
    /// </summary>
    /// <remarks>
    /// This class will tend to be implemented as a class, thus no synchronization is
    /// necessary; but it can be assigned and stuff.
    /// </remarks>
    [Serializable()]
    public class WaveformDB : IWaveformDB, System.Runtime.Serialization.ISerializable
    {
        private WaveformDBDirection _vert;
        private WaveformDBDirection _horiz;
        /// <summary>
        /// Hit counts indexed [vertical, horizontal]. The initial 252 × 1000 size matches the
        /// parameterless constructor, so its Count assignments find equal dimensions and skip
        /// reallocation.
        /// </summary>
        private ulong[,] _data = new ulong[252, 1000];
        private ulong _writecount;
        private string _sourcename = "";

        /// <summary>
        /// The axes must exist before their Count is set, because the setter calls back into this
        /// instance. For (100, 500) the array goes 252×1000 → 100×1000 → 100×500, keeping cells in
        /// the overlap.
        /// </summary>
        public WaveformDB(int vcount, int hcount)
        {
            _vert = new WaveformDBDirection(this, true);
            _horiz = new WaveformDBDirection(this, false);
            _vert.Count = vcount;
            _horiz.Count = hcount;
        }

        public WaveformDB()
        {
            _vert = new WaveformDBDirection(this, true);
            _horiz = new WaveformDBDirection(this, false);
            _vert.Count = 252;
            _horiz.Count = 1000;
        }

        /// <summary>
        /// Copies each row's first min(old, new) columns into a new array. Widening leaves the
        /// added columns zero, and narrowing 1000 → 600 keeps columns 0–599.
        /// </summary>
        internal void ChangeHorizontal(long count)
        {
            long length0 = _data.GetLongLength(0);
            long currentCount = _data.GetLongLength(1);
            if (currentCount != count)
            {
                ulong[,] data = new ulong[length0, count];
                long minCount = Math.Min(count, currentCount);
                for (int i = 0; i < length0; i++)
                {
                    for (int j = 0; j < minCount; j++)
                    {
                        data[i, j] = _data[i, j];
                    }
                }
                _data = data;
            }
        }

        /// <summary>
        /// Works like ChangeHorizontal but on rows: shrinking 252 → 200 drops the bottom 52 rows,
        /// and growing adds zeroed rows.
        /// </summary>
        internal void ChangeVertical(long count)
        {
            long currentCount = _data.GetLongLength(0);
            long length1 = _data.GetLongLength(1);
            if (currentCount != count)
            {
                ulong[,] data = new ulong[count, length1];
                long minCount = Math.Min(count, currentCount);
                for (int i = 0; i < minCount; i++)
                {
                    for (int j = 0; j < length1; j++)
                    {
                        data[i, j] = _data[i, j];
                    }
                }
                _data = data;
            }
        }

        #region IWaveformDB Members
        /// <summary>
        /// Returns the same axis object each time, so changes made through it, including Count, act
        /// on this database directly.
        /// </summary>
        public IWaveformDBDirection Vertical
        {
            get
            {
                return _vert;
            }
        }

        public IWaveformDBDirection Horizontal
        {
            get
            {
                return _horiz;
            }
        }

        /// <summary>
        /// Row index comes first; indices outside the current dimensions throw
        /// IndexOutOfRangeException from the array access.
        /// </summary>
        public ulong this[long vIndex, long hIndex]
        {
            get
            {
                return _data[vIndex, hIndex];
            }
            set
            {
                _data[vIndex, hIndex] = value;
            }
        }

        public string SourceName
        {
            get { return _sourcename; }
            set { _sourcename = value; }
        }

        public ulong WriteCount
        {
            get
            {
                return _writecount;
            }
            set
            {
                _writecount = value;
            }
        }
        #endregion

        #region ISerializable Members

        /// <summary>
        /// The axis objects are added as values, so their own GetObjectData runs; the array is
        /// written whole.
        /// </summary>
        public void GetObjectData(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
        {
            info.AddValue("_sourcename", _sourcename);
            info.AddValue("_vert", _vert);
            info.AddValue("_horiz", _horiz);
            info.AddValue("_data", _data);
            info.AddValue("_writecount", _writecount);
        }

        #endregion


        /// <summary>
        /// Creates some "DPO-like" test data.
        /// </summary>
        public static IWaveformDB TestPattern
        {
            // Each read builds a fresh 252 × 1000 database with new noise. Cells get sin(row) ×
            // sin(column) × 1000 plus up to 50 of noise, peaking near the centre. Spacing and
            // offset keep their defaults.
            get
            {
                IWaveformDB idb = new WaveformDB();
                idb.Horizontal.Scale = 1E-4;
                idb.Horizontal.Units = "S";
                idb.Vertical.Scale = .5;
                idb.Vertical.Units = "V";
                System.Random rand = new System.Random();

                for (int i = 0; i < idb.Vertical.Count; i++)
                {
                    double vfactor = Math.Sin((i + 1) * Math.PI / idb.Vertical.Count);
                    for (int j = 0; j < idb.Horizontal.Count; j++)
                    {
                        double hfactor = Math.Sin((j + 1) * Math.PI / idb.Horizontal.Count);
                        if (vfactor * hfactor > 0)
                        {
                            idb[i, j] = (ulong)(vfactor * hfactor * 1000.0 + rand.NextDouble() * 50);
                        }
                    }
                }

                // Overwrites the top-left 10 × 10 block with a flat 1000.
                for (int i = 0; i < 10; i++)
                {
                    for (int j = 0; j < 10; j++)
                    {
                        idb[i, j] = 1000;
                    }
                }
                return idb;
            }
        }

        /// <summary>
        /// Take a scale value and round it up to the next 125 step.
        /// </summary>
        /// <param name="scale"></param>
        /// <returns></returns>
        private static double Round125(double scale)
        {
            // The loop returns the first step strictly greater than scale, so 0.168 → 0.2 but an
            // exact 0.2 → 0.5. Zero gives 1e-16, and scales of 50 or more come back unchanged.
            double[] steps = new double[]
            {
            1e-16, 2e-16, 5e-16,
            1e-15, 2e-15, 5e-15,
            1e-14, 2e-14, 5e-14,
            1e-13, 2e-13, 5e-13,
            1e-12, 2e-12, 5e-12,
            1e-11, 2e-11, 5e-11,
            1e-10, 2e-10, 5e-10,
            1e-9, 2e-9, 5e-9,
            1e-8, 2e-8, 5e-8,
            1e-7, 2e-7, 5e-7,
            1e-6, 2e-6, 5e-6,
            1e-5, 2e-5, 5e-5,
            1e-4, 2e-4, 5e-4,
            1e-3, 2e-3, 5e-3,
            1e-2, 2e-2, 5e-2,
            1e-1, 2e-1, 5e-1,
            1e0, 2e0, 5e0,
            1e1, 2e1, 5e1
            };
            foreach (double step in steps)
            {
                if (scale < step)
                {
                    return step;
                }
            }
            return scale;
        }

        /// <summary>
        /// Converts the data in a normalized vector into a waveform db that is immersible
        /// on the GUI and all that.  The time scale is assumed to run from 0 to the time
        /// of the record.  The amplitude is adjusted according to the vertical scale
        /// of the input data.
        /// </summary>
        /// <param name="wfmdb"></param>
        /// <param name="wfm"></param>
        public static void ToWaveformDB(ref IWaveformDB wfmdb, INormalizedVector wfm)
        {
            // The first and last sample times become the time range, and the vertical scale is
            // derived from the sample values.
            ToWaveformDB(ref wfmdb, wfm, wfm.Horizontal.IndexToValue(0), wfm.Horizontal.IndexToValue(wfm.Count - 1), DetermineVerticalScale(wfm));
        }

        private static double DetermineVerticalScale(INormalizedVector wfm)
        {
            // An empty vector is rejected with the same ArgumentNullException as a null one.
            if (wfm == null || wfm.Count <= 0)
                throw new ArgumentNullException();
            double min = wfm[0];
            double max = wfm[0];
            for (int i = 1; i < wfm.Count; i++)
            {
                double value = wfm[i];
                if (value > max)
                    max = value;
                if (value < min)
                    min = value;
            }
            // Doubles the larger magnitude, spreads it over ten divisions and adds 5% margin; min
            // −0.3 and max 0.8 give 0.8 × 2 / 10 × 1.05 = 0.168, which Round125 raises to 0.2.
            double scale = Math.Max((Math.Abs(min) > Math.Abs(max) ? Math.Abs(min) * 2 : Math.Abs(max) * 2) / 10 * 1.05, 0);
            return Round125(scale);
        }

        public static void ToWaveformDB(ref IWaveformDB wfmdb, INormalizedVector wfm, double startTime, double endTime, double vScale)
        {
            System.Random rand = new System.Random();
            // vCount must exceed 2 and hCount must exceed 1, otherwise the spacing calculations
            // below divide by zero.
            int vCount = (int)wfmdb.Vertical.Count;
            int hCount = (int)wfmdb.Horizontal.Count;
            // The requested time range is spread evenly from the first to the last horizontal bin.
            wfmdb.Horizontal.Spacing = (endTime - startTime) / (hCount - 1);
            wfmdb.Horizontal.Offset = startTime;
            // Negative spacing puts +5 × vScale at row 0 and −5 × vScale at row vCount − 2. With
            // vScale 0.2 and 252 rows, spacing is −0.008 and offset 1.0, so the value 0.4 maps to
            // (0.4 − 1.0) / −0.008 = 75.
            wfmdb.Vertical.Spacing = -(vScale * 10) / (vCount - 2); //start and end bins are the off graph ones. 
            wfmdb.Vertical.Offset = 5 * vScale;
            wfmdb.Vertical.Units = wfm.Vertical.Units;
            wfmdb.Horizontal.Units = wfm.Horizontal.Units;
            wfmdb.Vertical.Scale = vScale;
            // Splits the source record length into ten divisions; 1000 samples at 1 µs give 100 µs
            // per division.
            wfmdb.Horizontal.Scale = wfm.Horizontal.Spacing * wfm.Count / 10;

            // Every cell is zeroed first because the loop below only increments; without this,
            // hits from an earlier call would add up.
            for (int i = 0; i < vCount; i++)
            {
                for (int j = 0; j < hCount; j++)
                {
                    wfmdb[i, j] = 0;
                }
            }



            // Floor and ceiling widen the source index range to cover both times, and both ends
            // are then clamped to the vector.
            int startindex = (int)Math.Floor(wfm.Horizontal.ValueToIndex(startTime));
            int endindex = (int)Math.Ceiling(wfm.Horizontal.ValueToIndex(endTime));
            if (startindex < 0)
                startindex = 0;
            if (endindex >= wfm.Count)
                endindex = (int)(wfm.Count - 1);
            for (int i = startindex; i <= endindex; i++)
            {
                double value = wfm[i];
                double time = wfm.Horizontal.IndexToValue(i);

                // Each sample goes to its nearest bin; Math.Round sends an exact .5 to the even
                // index, and samples falling outside the grid are dropped.
                int vIndex = (int)(Math.Round(wfmdb.Vertical.ValueToIndex(value)));
                int hIndex = (int)(Math.Round(wfmdb.Horizontal.ValueToIndex(time)));

                if (vIndex >= 0 && vIndex < vCount && hIndex >= 0 && hIndex < hCount)
                {
                    // The indexer reads the cell and writes it back plus one, adding a single hit
                    // for this sample.
                    wfmdb[vIndex, hIndex]++;
                }
            }
        }
    }
}
