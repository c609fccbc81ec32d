/*
 * Writes binary waveform files from two kinds of data: a one-record curve stored as 4-byte floats,
 * or a two-dimensional database of 8-byte counts. Each stream overload writes every header field
 * in a fixed order through a BinaryWriter, then the data points, then a checksum. WfmReader
 * computes that checksum by reading back through a BinaryReader on the same stream. The file-name
 * overloads create the file, call the stream overload and always close the file afterwards. The
 * vector MinMax helper supplies the data range used for the vector's vertical scale and offset.
 * Fields are found only by position, so adding, removing or resizing any Write moves every later
 * byte away from the data offset and length values written at the start.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;

namespace Beltara.Scope.WaveformIO
{
    /// <summary>
    /// Writes a vectored waveform or a waveform database to a WFM or WFMDB file respectively.
    /// </summary>
    public class WfmWriter
    {
        /// <summary>
        /// Gets the min max.
        /// </summary>
        /// <param name="v">The v.</param>
        /// <param name="min">The min.</param>
        /// <param name="max">The max.</param>
        /// <returns></returns>
        public static bool MinMax(INormalizedVector v, ref double min, ref double max)
        {
            // Null or empty input leaves both bounds as NaN, so callers must check the return
            // value before using them.
            min = max = double.NaN;

            if (v != null && v.Count > 0)
            {
                // The first sample seeds both bounds, so the loop starts at index 1; for {3, -1,
                // 4} the result is min -1 and max 4.
                max = min = v[0];
                for (int i = 1; i < v.Count; i++)
                {
                    double value = v[i];
                    if (max < value)
                    {
                        max = value;
                    }

                    if (min > value)
                    {
                        min = value;
                    }
                }

                return true;
            }

            return false;
        }

        /// <summary>
        /// Gets the min max.
        /// </summary>
        /// <param name="v">The v.</param>
        /// <param name="min">The min.</param>
        /// <param name="max">The max.</param>
        /// <returns></returns>
        public static bool MinMax(IWaveformDB v, ref ulong min, ref ulong max)
        {
            // A null or empty database leaves min at 0 and max at ulong.MaxValue, with a false
            // return.
            min = 0;
            max = ulong.MaxValue;

            if (v != null && v.Horizontal.Count > 0 && v.Vertical.Count > 0)
            {
                // The indexer takes the vertical index first and the horizontal index second, in
                // the same order the curve-data loop of the database writer uses.
                max = min = v[0, 0];
                // Both loops start at zero, so the seed element [0, 0] is compared with itself
                // once, which changes nothing.
                for (int i = 0; i < v.Vertical.Count; i++)
                {
                    for (int k = 0; k < v.Horizontal.Count; k++)
                    {
                        ulong value = v[i, k];
                        if (max < value)
                        {
                            max = value;
                        }

                        if (min > value)
                        {
                            min = value;
                        }
                    }
                }

                return true;
            }

            return false;
        }

        /// <summary>
        /// Writes the specified vectored waveform to a file.
        /// </summary>
        /// <param name="v">The normalized data vector.</param>
        /// <param name="file">The file to write to.</param>
        public static void Write(INormalizedVector v, Stream file)
        {
            if (v == null)
            {
                throw new ArgumentException("Argument must not be null", "v");
            }

            if (file == null)
            {
                throw new ArgumentException("Argument must not be null", "file");
            }

            // The writer and reader share the stream and its position, and neither is disposed, so
            // the caller's stream stays open after the call.
            var writer = new BinaryWriter(file, Encoding.ASCII);
            var reader = new BinaryReader(file, Encoding.ASCII);

            // Byte Position: 00, FILE Format, 16 bit number
            // Set standard output byte order
            writer.Write((ushort)0x0F0F);

            // Byte Position: 02, 8 character string, ASCII
            // Write ':WFM#001'
            writer.Write(':');
            writer.Write('W');
            writer.Write('F');
            writer.Write('M');
            writer.Write('#');
            writer.Write('0');
            writer.Write('0');
            writer.Write('1');

            // Byte Position: 10, 8 bit number
            // Number of digits of the file length
            long waveformFileLength = (int)(824 + v.Count * 4) - 11;
            // The digit count is the ceiling of log10 of the length; for 1000 samples the length
            // is 824 + 4000 - 11 = 4813, and ceil(3.68) writes 4.
            writer.Write((byte)Math.Ceiling(Math.Log10((double)waveformFileLength)));

            // Byte Position: 11, FILE LENGTH, 32-bit number
            writer.Write((int)waveformFileLength);

            // Byte Position: 15, Bytes per data point, 8 bit number
            writer.Write((byte)4);

            // Byte Position: 16, Byte offset to waveform data, 32-bit number
            writer.Write(820);

            // Byte Position: 20, Waveform count, 32-bit number
            writer.Write(1);

            writer.Write(0f);
            writer.Write(1d);
            writer.Write(0f);

            // Each char is written as one byte under the ASCII encoding, so this field is 32 zero
            // bytes.
            for (int i = 0; i < 32; i++)
            {
                writer.Write((char)0x0);
            }

            writer.Write(0u);
            writer.Write((ushort)512);
            writer.Write(0u);
            writer.Write(1u);
            writer.Write(0ul);
            writer.Write(0ul);
            writer.Write(5);
            writer.Write(0);
            writer.Write(1u);
            writer.Write(1u);
            writer.Write(1u);
            writer.Write(2);
            writer.Write(0ul);
            writer.Write(1u);
            writer.Write(1u);
            writer.Write(1u);
            writer.Write(0u);
            writer.Write(0u);
            writer.Write(0);
            writer.Write(0ul);
            writer.Write(1d);
            writer.Write(0d);
            writer.Write(0u);

            for (int i = 0; i < 20; i++)
            {
                if (i < v.Vertical.Units.Length)
                {
                    // Units text is written one char per byte into a fixed 20-byte field: shorter
                    // text is padded with zero bytes, and anything past 20 chars is dropped.
                    writer.Write(v.Vertical.Units[i]);
                }
                else
                {
                    writer.Write((char)0x0);
                }
            }

            writer.Write(0d);
            writer.Write(0d);
            writer.Write(1d);
            writer.Write(0d);
            writer.Write(4);
            writer.Write(0);
            writer.Write(float.NaN);
            writer.Write(float.PositiveInfinity);
            writer.Write(float.NegativeInfinity);
            writer.Write(0);
            writer.Write(0);

            // Vertical scale and offset derived from the data range
            double min = double.NaN;
            double max = double.NaN;
            double center = 0d;
            double offset = 0d;
            double scale = 1d;
            // When the vector has data, the scale maps its full range onto 5 units around its
            // centre. For min -2 and max 8, the range is 10, the centre is 3, the scale is 2 and
            // the offset is -1.5.
            if (MinMax(v, ref min, ref max))
            {
                double range = max - min;
                center = (max + min) / 2d;
                // A flat vector gives a range of 0, so the fixed scale of 0.1 is used instead.
                scale = range / 5d;
                if (range == 0d)
                {
                    scale = 0.1;
                }
                // The offset is the negated centre expressed in scale units; for a flat vector at
                // 4 it is -4 / 0.1 = -40.
                offset = -center / scale;
                writer.Write(scale);
            }
            else
            {
                // A null or empty vector writes the same fallback scale of 0.1 and keeps the
                // offset at 0.
                writer.Write(0.1);
            }

            // The vertical units string is written a second time here because the field order
            // calls for a second 20-byte units field at this position.
            for (int i = 0; i < 20; i++)
            {
                if (i < v.Vertical.Units.Length)
                {
                    writer.Write(v.Vertical.Units[i]);
                }
                else
                {
                    writer.Write((char)0x0);
                }
            }

            // The offset is written only after the second units field, although it was computed
            // together with the scale above.
            writer.Write(offset);
            writer.Write(1);
            writer.Write(50d);
            writer.Write(0d);
            writer.Write(0d);
            writer.Write(0d);
            writer.Write(0u);

            for (int i = 0; i < 20; i++)
            {
                writer.Write((char)0x0);
            }

            writer.Write(0d);
            writer.Write(0d);
            writer.Write(0d);
            writer.Write(0d);
            writer.Write(6);
            writer.Write(6);
            writer.Write(0);
            writer.Write(0);
            writer.Write(0);
            writer.Write(0);
            writer.Write(0);
            writer.Write(0d);

            for (int i = 0; i < 20; i++)
            {
                writer.Write((char)0x0);
            }

            // Horizontal dimension
            writer.Write(0d);
            writer.Write(1);
            writer.Write(50d);
            writer.Write(0d);
            // The sample spacing is written as a double, whatever numeric type Horizontal.Spacing
            // has.
            writer.Write((double)v.Horizontal.Spacing);
            // The first sample's position on the axis is minus ZeroIndex times Spacing; with
            // ZeroIndex 100 and Spacing 1e-9 it is -1e-7.
            writer.Write((double)(-(v.Horizontal.ZeroIndex * v.Horizontal.Spacing)));
            // The sample count is stored as an unsigned 32-bit value.
            writer.Write((uint)v.Count);

            for (int i = 0; i < 20; i++)
            {
                if (i < v.Horizontal.Units.Length)
                {
                    writer.Write(v.Horizontal.Units[i]);
                }
                else
                {
                    writer.Write((char)0x0);
                }
            }

            writer.Write(0d);
            writer.Write(0d);
            writer.Write(0d);
            writer.Write(0d);
            writer.Write(0);
            // This is the total record span divided by 10; 1000 samples at 1e-9 spacing give 1e-7.
            writer.Write((double)(v.Horizontal.Spacing * v.Count / 10d));

            // The horizontal units fill their own 20-byte field here and again below, each time
            // padded in the same way as above.
            for (int i = 0; i < 20; i++)
            {
                if (i < v.Horizontal.Units.Length)
                {
                    writer.Write(v.Horizontal.Units[i]);
                }
                else
                {
                    writer.Write((char)0x0);
                }
            }

            writer.Write(0d);
            writer.Write(1);
            writer.Write(0d);
            writer.Write(0d);
            writer.Write(0d);
            writer.Write(0d);
            writer.Write(0u);

            for (int i = 0; i < 20; i++)
            {
                if (i < v.Horizontal.Units.Length)
                {
                    writer.Write(v.Horizontal.Units[i]);
                }
                else
                {
                    writer.Write((char)0x0);
                }
            }

            writer.Write(0d);
            writer.Write(0d);
            writer.Write(0d);
            writer.Write(0d);
            writer.Write(0);
            writer.Write(0d);

            for (int i = 0; i < 20; i++)
            {
                writer.Write((char)0x0);
            }

            writer.Write(0d);
            writer.Write(1);
            writer.Write(0d);
            writer.Write(0d);
            writer.Write(1u);
            writer.Write(1);
            writer.Write(0);
            writer.Write(0u);
            writer.Write(3);
            writer.Write(3);
            writer.Write(0u);
            writer.Write(0d);
            writer.Write(0d);
            writer.Write(0);
            writer.Write(162u);
            writer.Write(0);
            writer.Write((short)0);
            writer.Write(0u);
            writer.Write(0u);

            // All three fields hold the byte length of the curve data, 4 bytes per sample; 1000
            // samples give 4000.
            writer.Write((uint)(v.Count * 4));
            writer.Write((uint)(v.Count * 4));
            writer.Write((uint)(v.Count * 4));

            // Curve data
            for (int i = 0; i < v.Count; i++)
            {
                // Each sample is narrowed from double to single precision, which matches the 4
                // bytes per point written at position 15.
                writer.Write((float)v[i]);
            }

            // Flushing makes every byte written so far reach the stream before the checksum reads
            // it back through the reader.
            writer.Flush();

            // The checksum covers the range bounded by the file length plus 7 and is appended
            // after the curve data.
            writer.Write(WfmReader.CalculateChecksum(0, waveformFileLength + 7, waveformFileLength + 7, reader));

            writer.Flush();
        }

        /// <summary>
        /// Writes the specified vectored waveform to a file.
        /// </summary>
        /// <param name="v">The normalized data vector.</param>
        /// <param name="filename">The file name to write to.</param>
        public static void Write(INormalizedVector v, string filename)
        {
            if (v == null)
            {
                // A null vector returns without creating a file, unlike the stream overload, which
                // throws.
                return;
            }

            // Creating the file replaces any existing file of that name; the stream is released
            // whether or not Write throws.
            FileStream f = File.Create(filename, 10000, FileOptions.RandomAccess);
            try
            {
                Write(v, f);
            }
            finally
            {
                // The file is closed even when the stream overload throws part way through, and
                // the partly written file is left on disk.
                f.Close();
                f.Dispose();
            }
        }
        /// <summary>
        /// Writes the specified database waveform to a file.
        /// </summary>
        /// <param name="wfmdb">The WFMDB data.</param>
        /// <param name="filename">The filename.</param>
        public static void Write(IWaveformDB wfmdb, string filename)
        {
            if (wfmdb == null)
            {
                // A null database returns without creating or truncating any file.
                return;
            }

            FileStream f = File.Create(filename, 10000, FileOptions.RandomAccess);
            try
            {
                Write(wfmdb, f);
            }
            finally
            {
                f.Close();
                f.Dispose();
            }
        }

        /// <summary>
        /// Writes the specified database waveform to a stream
        /// </summary>
        /// <param name="v">The WFMDB data.</param>
        /// <param name="file">The output stream.</param>
        public static void Write(IWaveformDB v, FileStream file)
        {
            if (v == null)
            {
                // Unlike the vector writer, this overload takes a FileStream, so only the string
                // overload and callers that hold a FileStream can reach it.
                throw new ArgumentException("Argument must not be null", "v");
            }

            if (file == null)
            {
                throw new ArgumentException("Argument must not be null", "file");
            }

            var writer = new BinaryWriter(file, Encoding.ASCII);
            var reader = new BinaryReader(file, Encoding.ASCII);

            ulong min = 0, max = 0;
            MinMax(v, ref min, ref max);

            // Byte Position: 00, FILE Format, 16 bit number
            // Set standard output byte order
            writer.Write((ushort)0x0F0F);

            // Byte Position: 02, 8 character string, ASCII
            // Write ':WFM#003'
            writer.Write(':');
            writer.Write('W');
            writer.Write('F');
            writer.Write('M');
            writer.Write('#');
            writer.Write('0');
            writer.Write('0');
            writer.Write('3');

            // Byte Position: 10, 8 bit number
            // Number of digits of the file length
            long waveformFileLength = (int)(842 + v.Horizontal.Count * v.Vertical.Count * 8) - 11;
            // At 8 bytes per point, 500 horizontal by 256 vertical points give 842 + 1024000 - 11
            // = 1024831, and ceil(6.01) writes 7 digits.
            writer.Write((byte)Math.Ceiling(Math.Log10((double)waveformFileLength)));

            // Byte Position: 11, FILE LENGTH, 32-bit number
            writer.Write((int)waveformFileLength);

            // Byte Position: 15, Bytes per data point, 8 bit number
            writer.Write((byte)8);

            // Byte Position: 16, Byte offset to waveform data, 32-bit number
            writer.Write(838);

            // Byte Position: 20, Waveform count, 32-bit number
            writer.Write(1);

            writer.Write(0f);
            writer.Write(1d);
            writer.Write(0f);

            for (int i = 0; i < 32; i++)
            {
                writer.Write((char)0x0);
            }

            writer.Write(0u);
            writer.Write((ushort)760);
            writer.Write(0u);
            writer.Write(1u);
            // The database's WriteCount goes in the slot where the vector writer writes a zero.
            writer.Write(v.WriteCount);
            writer.Write(0ul);
            writer.Write(1);
            writer.Write(0);
            writer.Write(1u);
            writer.Write(2u);
            writer.Write(1u);
            writer.Write(3);
            writer.Write(0ul);
            writer.Write(1u);
            writer.Write(1u);
            writer.Write(1u);
            writer.Write(0u);
            writer.Write(0u);
            writer.Write((ushort)0);
            writer.Write(1);
            writer.Write(0ul);
            writer.Write(1d);
            writer.Write(0d);
            writer.Write(0u);

            for (int i = 0; i < 20; i++)
            {
                if (i < v.Vertical.Units.Length)
                {
                    writer.Write(v.Vertical.Units[i]);
                }
                else
                {
                    writer.Write((char)0x0);
                }
            }

            writer.Write(0d);
            writer.Write(0d);
            writer.Write(1d);
            writer.Write(0d);
            writer.Write(3);
            writer.Write(0);
            writer.Write(float.NaN);
            writer.Write(float.PositiveInfinity);
            writer.Write(float.NegativeInfinity);
            writer.Write(0);
            writer.Write(0);
            writer.Write(0d);

            for (int i = 0; i < 20; i++)
            {
                writer.Write((char)0x0);
            }

            writer.Write(0d);
            writer.Write(1d);
            writer.Write(0d);
            writer.Write(0d);
            writer.Write(0d);
            writer.Write(0d);
            writer.Write(0u);

            for (int i = 0; i < 20; i++)
            {
                writer.Write((char)0x0);
            }

            writer.Write(0d);
            writer.Write(0d);
            writer.Write(0d);
            writer.Write(0d);
            writer.Write(9);
            writer.Write(6);
            writer.Write(0);
            writer.Write(0);
            writer.Write(0);
            writer.Write(0);
            writer.Write(0);
            writer.Write(0d);

            for (int i = 0; i < 20; i++)
            {
                writer.Write((char)0x0);
            }

            // Horizontal dimension
            writer.Write(0d);
            writer.Write(1d);
            writer.Write(50d);
            writer.Write(0d);
            writer.Write((double)v.Horizontal.Spacing);
            // Unlike the vector writer, which derives the horizontal offset from ZeroIndex, this
            // one takes it straight from the axis.
            writer.Write((double)v.Horizontal.Offset);
            writer.Write((uint)v.Horizontal.Count);

            for (int i = 0; i < 20; i++)
            {
                if (i < v.Horizontal.Units.Length)
                {
                    writer.Write(v.Horizontal.Units[i]);
                }
                else
                {
                    writer.Write((char)0x0);
                }
            }

            // The first and last axis values come from IndexToValue at index 0 and index Count -
            // 1; a horizontal count of 0 would ask for index -1.
            writer.Write((double)v.Horizontal.IndexToValue(0d));
            writer.Write((double)v.Horizontal.IndexToValue(v.Horizontal.Count - 1));
            writer.Write((double)v.Horizontal.Spacing);
            writer.Write(0d);
            writer.Write(1);
            writer.Write((double)(v.Horizontal.Spacing * v.Horizontal.Count / 10d));

            for (int i = 0; i < 20; i++)
            {
                if (i < v.Horizontal.Units.Length)
                {
                    writer.Write(v.Horizontal.Units[i]);
                }
                else
                {
                    writer.Write((char)0x0);
                }
            }

            // Vertical dimension
            writer.Write(0d);
            writer.Write(1d);
            writer.Write(0d);
            writer.Write(0d);
            // The vertical axis is written with its own spacing, offset and count, so the database
            // records values along both dimensions.
            writer.Write(v.Vertical.Spacing);
            writer.Write(v.Vertical.Offset);
            writer.Write((uint)v.Vertical.Count);

            for (int i = 0; i < 20; i++)
            {
                if (i < v.Vertical.Units.Length)
                {
                    writer.Write(v.Vertical.Units[i]);
                }
                else
                {
                    writer.Write((char)0x0);
                }
            }

            // These are the vertical axis values at its first and last index, found in the same
            // way as the horizontal pair above.
            writer.Write((double)v.Vertical.IndexToValue(0d));
            writer.Write((double)v.Vertical.IndexToValue(v.Vertical.Count - 1));
            writer.Write(1d);
            writer.Write(0d);
            writer.Write(0);
            // This is the absolute value of Spacing times (Count - 2) divided by 10; Spacing 0.5
            // with Count 256 gives 0.5 * 254 / 10 = 12.7.
            writer.Write((double)Math.Abs(v.Vertical.Spacing * (v.Vertical.Count - 2) / 10d));

            for (int i = 0; i < 20; i++)
            {
                if (i < v.Vertical.Units.Length)
                {
                    writer.Write(v.Vertical.Units[i]);
                }
                else
                {
                    writer.Write((char)0x0);
                }
            }

            writer.Write(0d);
            writer.Write(1d);
            writer.Write(0d);
            writer.Write(0d);
            writer.Write(0u);
            writer.Write(1);
            writer.Write(0);
            writer.Write(0u);
            writer.Write(1);
            writer.Write(0);
            writer.Write(0u);
            writer.Write(0d);
            writer.Write(0d);
            writer.Write(0);
            writer.Write(162u);
            writer.Write(0);
            writer.Write((short)0);
            writer.Write(0u);
            writer.Write(0u);

            // All three fields hold the byte length of the data, horizontal count times vertical
            // count times 8.
            writer.Write((uint)(v.Horizontal.Count * v.Vertical.Count * 8));
            writer.Write((uint)(v.Horizontal.Count * v.Vertical.Count * 8));
            writer.Write((uint)(v.Horizontal.Count * v.Vertical.Count * 8));

            // Curve data
            int hcount = (int)v.Horizontal.Count;
            int vcount = (int)v.Vertical.Count;
            // The horizontal index is the outer loop, so each column's vertical values are written
            // one after another; for 2 by 3 the order is [0,0], [1,0], [2,0], [0,1], [1,1], [2,1],
            // with the vertical index first.
            for (int i = 0; i < hcount; i++)
            {
                for (int k = 0; k < vcount; k++)
                {
                    // Each element is written as an 8-byte value with no conversion, which matches
                    // the 8 bytes per point written at position 15.
                    writer.Write(v[k, i]);
                }
            }

            // Flushing pushes all header and data bytes into the stream so the reader can see them
            // when the checksum is computed.
            writer.Flush();

            // The checksum covers the range bounded by the length plus 7 and is appended after the
            // data, as in the vector writer.
            writer.Write(WfmReader.CalculateChecksum(0, waveformFileLength + 7, waveformFileLength + 7, reader));

            writer.Flush();
        }
    }
}
