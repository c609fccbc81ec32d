/*
 * Loads a waveform from a text file of hex samples into a NormalizedVector that reads its data
 * lazily. Read checks that the file exists; LAReader.Read then parses the two header lines (fs=
 * and vscale=), counts the sample characters to size the vector, and attaches a new LAReader as
 * the vector's data reader. Later indexing on the vector calls LAReader.Read for a window of
 * points. When the reader is not already positioned at the requested point, it reopens the file
 * and walks lines to reach it. It then parses two hex digits per point and multiplies each by
 * vscale.
 */
using System;
using System.Globalization;

using System.IO;
using Zalrotor.RF.RSA.Shared;
using Beltara.Scope.WaveformIO;

namespace Zalrotor.RF.Lancer.DigitizerSource
{
    public class adc
    {
        /// <summary>
        /// Throws ArgumentException if the file is absent or a header line is malformed. The
        /// returned vector holds no samples until it is first indexed.
        /// </summary>
        public static INormalizedVector Read(string filename)
        {
            MyNormalizedVector v = new MyNormalizedVector();
            ReadVector(v, filename);
            return v;
        }

        private class MyNormalizedVector :  NormalizedVector
        {
            /// <summary>
            /// Multiplier applied to every parsed sample, taken from the vscale header line.
            /// </summary>
            internal double vscale = 1.0;
        }

        private static void ReadVector(MyNormalizedVector v, string filename)
        {
            if (!File.Exists(filename))
            {
                throw new System.ArgumentException("File not found");
            }

            LAReader.Read(v, filename);
        }


        private class LAReader : IReadWaveformData
        {
            /// <summary>
            /// A trimmed line of 8 characters therefore holds 4 points.
            /// </summary>
            const long hexDigitsPerPoint = 2;  // 2 hex digits -> 1 point

            string filename;
            FileStream fs;
            StreamReader reader;

            /// <summary>
            /// Index of the next point the open reader will yield. It starts at -1, so the first
            /// Read always seeks and opens the stream.
            /// </summary>
            long curReadPosition = -1;
            /// <summary>
            /// Character offset within line where the next point starts; 0 means the next Read must
            /// fetch a new line.
            /// </summary>
            long curReadPositionInLine = 0;
            long curReadLine = -1;
            private MyNormalizedVector vector;
            string line;

            // contents of header 2 line header
            private struct LAHeader
            {
                public double fs;

                public double vs;

                public int linesRead;
            }

            public LAReader(string filename, MyNormalizedVector v)
            {
                this.filename = filename;
                this.vector = v;
            }


            /// <summary>
            /// Counts the trimmed characters after the header to set Count; for example, lines
            /// "0A1B" and "FF" give 6 characters and 3 points, and an odd leftover character is
            /// dropped by integer division. WindowSize is set before Count because the Count setter
            /// sizes the buffer from it. On success a fresh LAReader is attached, which opens its
            /// own stream when first read; on failure no reader is attached and the exception is
            /// rethrown.
            /// </summary>
            static public void Read(MyNormalizedVector v, string filename)
            {
                FileStream fileStream = null;
                bool ownVector = true;
                try
                {
                    fileStream = File.Open(filename, FileMode.Open, FileAccess.Read, FileShare.Read);
                    StreamReader reader = new StreamReader(fileStream);
                    LAHeader header = ReadHeader(reader);
                    // Seconds per point; fs=1000 gives 0.001.
                    v.XIncr = 1.0 / header.fs;
                    v.vscale = header.vs;

                    // count the chars in the file to get the total length
                    int count = 0;
                    while (true)
                    {
                        string line = reader.ReadLine();
                        if (line == null)
                            break;

                        line = line.Trim();
                        count += line.Length;
                    }

                    v.WindowSize = 20000000;
                    v.Count = count / hexDigitsPerPoint;

                    v.SourceName = filename;
                    v.ZeroIndex = 0.0;
                }
                catch
                {
                    ownVector = false;
                    throw;
                }
                finally
                {
                    if (fileStream != null)
                        fileStream.Close();
                    if (ownVector)
                    {
                        v.ReadVector = new LAReader(filename, v);
                    }
                }
            }

            /// <summary>
            /// Expects exactly "fs=value" followed by "vscale=value", with keys compared
            /// case-insensitively and values parsed in the invariant culture, so '.' is the decimal
            /// separator.
            /// </summary>
            static LAHeader ReadHeader(StreamReader reader)
            {
                LAHeader result = new LAHeader();

                // linestring is fs=xxx
                string s = reader.ReadLine();
                string[] strs = s.Split(new char[] { '=' });
                if (strs == null || strs.Length != 2 || strs[0].ToLower() != "fs")
                {
                    throw new System.ArgumentException("Missing sample rate line (fs=xxx) in file");
                }
                result.fs = Convert.ToDouble(strs[1], CultureInfo.InvariantCulture);

                // vertical scale
                s = reader.ReadLine();
                strs = s.Split(new char[] { '=' });
                if (strs == null || strs.Length != 2 || strs[0].ToLower() != "vscale")
                {
                    throw new System.ArgumentException("Missing vert scale line (vscale=xxx) in file");
                }
                result.vs = Convert.ToDouble(strs[1], CultureInfo.InvariantCulture);
                result.linesRead = 2;

                return result;
            }


            /// <summary>
            /// Fills buf from index 0 with up to length points, starting at point offset. A call
            /// that starts where the previous one ended continues from the saved line and character
            /// position without reopening the file; any other offset triggers a seek. Returns fewer
            /// than length points at end of file, or 0 when the offset lies past it.
            /// </summary>
            public long Read(long offset, long length, double[] buf)
            {
                if (curReadPosition != offset)
                {
                    // if we are not already positioned correctly then we need to reposition
                    // so read forward or backwards to the desired offset.
                    if (!SeekToOffset(offset))
                        return 0;
                }

                // We will return this value, after it is incremented by the amount
                // we have actually read.
                int length_actuallyRead = 0;

                while (length_actuallyRead < length)
                {
                    if (curReadPositionInLine == 0)
                    {
                        line = ReadLine();
                        if (line == null)
                            break;

                        line = line.Trim();
                    }

                    for (long i = curReadPositionInLine; i < line.Length; i += hexDigitsPerPoint)
                    {
                        string substr = line.Substring((int)i, 2);
                        int valInInt = int.Parse(substr, NumberStyles.HexNumber);
                        // For example, "FF" with vscale 0.01 stores 2.55.
                        buf[length_actuallyRead++] = valInInt * vector.vscale;
                        ++curReadPosition;

                        // check to see if we have read enough values
                        if (length_actuallyRead >= length)
                        {
                            // Saves where the next point begins, so a following contiguous Read
                            // resumes mid-line.
                            curReadPositionInLine = i + hexDigitsPerPoint;
                            break;
                        }
                    }
                    // The line is used up and more points are needed, so the next pass fetches a
                    // new line.
                    if (length_actuallyRead < length)
                        curReadPositionInLine = 0;
                }
                return (long)length_actuallyRead;
            }

            public void Dispose()
            {
                if (fs != null)
                    fs.Close();
            }

            /// <summary>
            /// Always restarts from the top of the file, skips the header, and adds up whole lines'
            /// points until reaching the line that contains offset. For example, with offset 5 and
            /// 4-character lines, two lines bring the position to 4, and the third would reach 6
            /// &gt; 5, so it stops inside that line at character (5-4)*2 = 2. If a line ends
            /// exactly at offset, the next line is read starting at character 0. Returns false if
            /// the file ends first.
            /// </summary>
            bool SeekToOffset(long offset)
            {
                bool result = true;

                // close and then open the file to start over again
                if (fs != null)
                    fs.Close();
                fs = File.Open(filename, FileMode.Open, FileAccess.Read, FileShare.Read);
                reader = new StreamReader(fs);

                LAHeader header = ReadHeader(reader);

                curReadPosition = 0;
                // The header was read directly through the reader, so the line counter is set to
                // the zero-based index of the last header line.
                curReadLine = header.linesRead - 1;
                curReadPositionInLine = 0;

                // Read through the results until we reach the desire position in the file.
                while (curReadPosition < offset)
                {
                    line = ReadLine();
                    if (line == null)
                    {
                        result = false;
                        break;
                    }
                    line = line.Trim();

                    long valuesInThisString = line.Length / hexDigitsPerPoint;
                    long newPosition = curReadPosition + valuesInThisString;
                    if (newPosition > offset)
                    {
                        // we have reached the point where the desired offset is within the line
                        // so set the property so the Read function can return substrings.
                        curReadPositionInLine = (offset - curReadPosition) * hexDigitsPerPoint;
                        curReadPosition = offset;
                        break;
                    }
                    else
                    {
                        curReadPosition = newPosition;
                        curReadPositionInLine = 0;
                    }
                }
                return result;
            }

            /// <summary>
            /// Advances curReadLine once for each line read through this method.
            /// </summary>
            string ReadLine()
            {
                ++curReadLine;
                return reader.ReadLine();
            }
        }
    }
}
