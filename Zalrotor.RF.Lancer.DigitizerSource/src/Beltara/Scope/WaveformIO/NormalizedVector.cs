using System;

namespace Beltara.Scope.WaveformIO
{


    /// <summary>
    /// Presents a long sample series through a sliding window of at most WindowSize points,
    /// refilled from the IReadWaveformData reader when an index falls outside it.
    /// </summary>
    public class NormalizedVector : INormalizedVector, IDisposable
    {
        //declare it as double, so that no matter what the source is
        //we can contain it.
        double[] a;

        int size; //also equal to array.length
        int count; //how many data points defined from begin to end
        int ChunkSize = 20000000;


        IReadWaveformData readData;
        NormalizedHorizontal horiz = new NormalizedHorizontal();
        NormalizedVertical vert = new NormalizedVertical();

        string sourceName = "";

        /// <summary>
        /// Absolute index of a[0]; -1 means no window is loaded.
        /// </summary>
        int position = -1;

        /// <summary>
        /// Previous absolute index read, used to guess the scan direction for the next refill.
        /// </summary>
        long lastGet = -1;

        public NormalizedVector()
        {
        }

        public NormalizedVector(double[] values)
        {
            a = values;
            count = values.Length;
            size = values.Length;
            position = 0;
        }

        public IReadWaveformData ReadVector
        {
            set { readData = value; }
        }

        public string SourceName
        {
            get { return sourceName; }
            set { sourceName = value; }
        }

        #region INormalizedVector Members

        /// <summary>
        /// Gets the vertical parameters
        /// </summary>
        public INormalizedVertical Vertical
        {
            get { return vert; }
        }

        /// <summary>
        /// Gets the horizontal parameters
        /// </summary>
        public INormalizedHorizontal Horizontal
        {
            get { return horiz; }
        }



        /// <summary>
        /// gets or sets number of data points from the 0 index to the last data point
        /// </summary>
        public long Count
        {
            get { return count; }
            // WindowSize must be set before Count, because the window array is sized from
            // ChunkSize here; values above int.MaxValue are truncated by the casts.
            set
            {
                //less than WindowSize, use full, equals or greater than WindowSize, set cap at WindowSize
                count = (int)value;
                size = Math.Min((int)value, ChunkSize);
                Array.Resize(ref a, size);
                position = -1; //indicate clipping is stale
                lastGet = -1;
            }
        }

        /// <summary>
        /// get/set data point.
        /// If index reference falls outside of active window, window scrolls to accommodate it.
        /// </summary>
        public double this[long index]
        {
            get
            {
                long save = index;
                // The index is narrowed to int, so data beyond int.MaxValue points cannot be
                // addressed.
                index = Reposition((int)index, GetRepositionHint(index));
                lastGet = save;
                return a[index];
            }
            set { throw new InvalidOperationException("not supported - class uses ReadVector object instead"); }
        }

        /// <summary>
        /// Delete all data and empty the vector.
        /// </summary>
        public void Clear()
        {
            Array.Resize(ref a, ChunkSize);
            count = 0;
            position = -1;
            size = ChunkSize;
            lastGet = -1;
        }



        /// <summary>
        /// Gets or sets time inbetween data points.
        /// Units are seconds/point.
        /// Apply changes to Horizontal.Spacing
        /// </summary>
        public double XIncr
        {
            get { return horiz.Spacing; }
            set { horiz.Spacing = value; }
        }

        /// <summary>
        /// Gets or sets index to relative zero time.
        /// Normally, this should be zero but it is not required for this to be so.
        /// Apply changes to Horizontal.ZeroIndex
        /// </summary>
        public double ZeroIndex
        {
            get { return horiz.ZeroIndex; }
            set { horiz.ZeroIndex = value; }
        }

        /// <summary>
        /// Gets or sets maximum scrolling window size.
        /// </summary>
        public int WindowSize
        {
            get { return ChunkSize; }
            set { ChunkSize = value; }
        }

        #endregion

        #region IDisposable Members

        public void Dispose()
        {
            if (readData != null)
                readData.Dispose();
        }

        #endregion


        /// <summary>
        /// Forward stepping loads a window starting at the index, backward stepping loads one
        /// ending at it, and random access centres it.
        /// </summary>
        private RepositionHint GetRepositionHint(long index)
        {
            if (index == lastGet + 1)
            {
                return RepositionHint.Beginning;
            }
            else if (index == lastGet - 1)
            {
                return RepositionHint.End;
            }
            else
            {
                return RepositionHint.Mid;
            }
        }

        enum RepositionHint
        {
            Beginning,
            End,
            Mid
        };

        ///<summary>
        ///returns relative index within the loaded array
        ///</summary>
        private int Reposition(int absIndex, RepositionHint hint)
        {
            //no action needed where position has been set and callers index falls within it.
            if (position >= 0 && absIndex >= position && absIndex <= (position + size - 1))
                return (absIndex - position);

            // The first load starts at 0 whatever the hint, unless the index lies beyond the first window.
            if (position < 0)
            {
                position = Math.Max(0, absIndex - size + 1);
            }
            else
            {
                switch (hint)
                {
                    case RepositionHint.Beginning:
                        {
                            position = Math.Max(0, absIndex);
                            break;
                        }
                    case RepositionHint.End:
                        {
                            position = Math.Max(0, absIndex - size + 1);
                            break;
                        }
                    case RepositionHint.Mid:
                        {
                            position = Math.Max(0, absIndex - size / 2);
                            break;
                        }
                }
            }

            // Clamping keeps at least one point in range, e.g. count 1000, size 400, index 990
            // with a Mid hint gives position 790 and 210 points read.
            position = Math.Min(position, count - 1);
            long length = Math.Min(size, count - position);
            long length_actuallyRead = readData.Read((long)position, length, a);
            // A short read from the file is treated as an error rather than leaving stale samples
            // in the window.
            if (length_actuallyRead != length)
            {
                throw new InvalidOperationException("Unable to read waveform data");
            }
            //indicates starting position for data array
            return (absIndex - position);
        }

        double INormalizedVector.this[long index]
        {
            get
            {
                return this[index];
            }
            set
            {
                this[index] = value;
            }
        }
    }
}
