/*
 * Opens a waveform file and checks its identifier and point width. It then reads the data offset,
 * axis scaling and unit names from fixed byte positions. It returns a NormalizedVector whose
 * ReadVector is a WfmReader holding the open BinaryReader. Samples are fetched later through Read,
 * which seeks from the stored data offset, so the file stays open until that reader is disposed.
 */
namespace Beltara.Scope.WaveformIO
{
    using System;
    using System.IO;
    using System.Text;

    /// <summary>
    /// Reads a waveform file in the layout WfmWriter writes (":WFM#001", 4-byte float points) into a
    /// NormalizedVector that loads its points from the file on demand.
    /// </summary>
    public class WfmReader : IReadWaveformData
    {
        private BinaryReader m_reader;
        private long m_dataOffset;

        private WfmReader(BinaryReader reader, long dataOffset)
        {
            m_reader = reader;
            m_dataOffset = dataOffset;
        }

        public static NormalizedVector Read(string filename)
        {
            BinaryReader r = new BinaryReader(File.OpenRead(filename), Encoding.ASCII);
            try
            {
                r.BaseStream.Position = 2;
                string id = new string(r.ReadChars(8));
                r.BaseStream.Position = 15;
                // The byte at position 15 must be 4, the point width that Read relies on when it
                // steps offset * 4 and calls ReadSingle.
                if (id != ":WFM#001" || r.ReadByte() != 4)
                {
                    throw new InvalidDataException(filename + " is not a waveform file of float points");
                }

                // This is read directly after the width byte, so the data offset comes from the
                // four bytes that follow it.
                int dataOffset = r.ReadInt32();
                NormalizedVector v = new NormalizedVector();
                v.SourceName = filename;
                v.Vertical.Units = ReadUnits(r, 186);
                r.BaseStream.Position = 478;
                v.XIncr = r.ReadDouble();
                // ZeroIndex is the negated stored value divided by XIncr. For example, a stored
                // -5e-7 with XIncr 1e-9 gives ZeroIndex 500.
                v.ZeroIndex = -r.ReadDouble() / v.XIncr;
                long count = r.ReadUInt32();
                v.Horizontal.Units = ReadUnits(r, 498);
                // The new reader takes over r, so r is not closed on success. It stays open for
                // on-demand reads until Dispose, while the catch below closes it only when parsing
                // fails.
                v.ReadVector = new WfmReader(r, dataOffset);
                v.Count = count;
                return v;
            }
            catch
            {
                r.Close();
                throw;
            }
        }

        private static string ReadUnits(BinaryReader r, long position)
        {
            r.BaseStream.Position = position;
            return new string(r.ReadChars(20)).TrimEnd('\0');
        }

        /// <summary>
        /// Sum of the bytes in [start, start + length), leaving the stream at endPosition.
        /// </summary>
        public static ulong CalculateChecksum(long start, long length, long endPosition, BinaryReader reader)
        {
            ulong sum = 0;
            reader.BaseStream.Position = start;
            for (long i = 0; i < length; i++)
            {
                sum += reader.ReadByte();
            }

            reader.BaseStream.Position = endPosition;
            return sum;
        }

        public long Read(long offset, long length, double[] buf)
        {
            m_reader.BaseStream.Position = m_dataOffset + offset * 4;
            // n is capped by the whole points left after the seek, so a request near the end of
            // the file returns fewer points. buf is filled from index 0 and must hold at least
            // length values.
            long n = Math.Min(length, (m_reader.BaseStream.Length - m_reader.BaseStream.Position) / 4);
            for (long i = 0; i < n; i++)
            {
                buf[i] = m_reader.ReadSingle();
            }

            return n;
        }

        public void Dispose()
        {
            m_reader.Close();
        }
    }
}
