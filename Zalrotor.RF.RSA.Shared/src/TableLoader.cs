using System;
using System.Collections.Generic;
using System.Text;
using System.IO;
using System.Xml;

namespace Zalrotor.RF.RSA.Shared
{
    /// <summary>
    /// Load table to an filename or file stream, of the csv format.
    /// </summary>
    public class TableLoader
    {
        /// <summary>An enum of the supported table file formats</summary>
        public enum Format { CSV };

        /// <summary>Store/save a Table to a file stream</summary>
        /// <param name="filename">File path and name</param>
        /// <param name="metaData">Meta data for the type of table being saved</param>
        /// <param name="table">Table object to be saved</param>
        /// <param name="format">Enum value of one of the table Format types</param>
        public static void Store(string filename, ITableInformation metaData, Table table, Format format)
        {
            try
            {
                // Any exception from opening or writing is reported through Error code 125 rather
                // than rethrown, so callers of this overload never see the failure as an
                // exception.
                using (FileStream fs = File.Open(filename, FileMode.Create, FileAccess.Write))
                if (null != fs)
                {
                    // The stream overload checks consistency before writing anything, so a table
                    // that breaks the metadata limits leaves the newly created file empty.
                    Store(fs, metaData, table, format);
                }
            }
            catch (Exception ex)
            {
                new Error(ex, 125, ex.Message).Fire();
            }
        }

        /// <summary>Store/save a Table</summary>
        /// <param name="stream">
        /// Stream must be passed in already open for writing
        /// </param>
        /// <param name="metaData">Meta data for the type of table being saved</param>
        /// <param name="table">
        /// Table object to be saved, do not checking for duplicates is required
        /// </param>
        /// <param name="format">Enum value of one of the table Format types</param>
        public static void Store(Stream stream, ITableInformation metaData, Table table, Format format)
        {
            // Both writing and reading go through WriteCSV, whose StreamWriter is disposed at the
            // end, so the caller's stream is closed once this returns.
            if (null == stream || !stream.CanWrite)
            {
                throw new ArgumentException("Stream not open for writing");
            }
            if (null == metaData || null == table)
            {
                throw new ArgumentException("Null parameters passed to Store");
            }
            //
            // checking over all consistency; throws ArgumentExceptions
            //
            CheckConsistency(metaData, table);
            //
            // fill stream
            //
            switch (format)
            {
                case Format.CSV:
                    WriteCSV(stream, metaData, table);
                    break;
                default:
                    throw new System.ArgumentException("Format not supported: " + format);
            }
            //
            // if it is a file, save the name
            //
            FileStream fs = stream as FileStream;
            if (null != fs)
            {
                // The path is recorded only after the CSV has been written without throwing.
                FileNames.SaveFilename(null, fs.Name, SaveSubset.None, false, false);
            }
        }

        /// <summary>Load/reader a table file from disk</summary>
        /// <param name="filename">Filename containing the table values</param>
        /// <param name="metaData">Meta data for the type of table being read/loaded</param>
        /// <param name="format">Enum value of one of the table Format types</param>
        /// <param name="table">Output table object destination</param>
        public static void Load(string filename, ITableInformation metaData, Format format, out Table table)
        {
            //
            // default return values
            //
            table = null;

            // Failures are reported through Error code 124 and swallowed, and table is reset to
            // null, so callers must test table for null instead of catching.
            try
            {
                //
                // open file
                //
                FileStream fs = File.Open(filename, FileMode.Open, FileAccess.Read);
                if (null != fs)
                {
                    Load(fs, metaData, format, out table);
                }
            }
            catch (Exception ex)
            {
                //
                // clear out table to make sure partial table not used. 
                //
                table = null;
                //
                // report error
                //
                new Error(ex, 124, ex.Message).Fire();
            }
        }

        /// <summary>Load a Table from a stream</summary>
        /// <param name="stream">Stream containing the table values</param>
        /// <param name="metaData">Meta data for the type of table being read/loaded</param>
        /// <param name="format">Enum value of one of the table Format types</param>
        /// <param name="table">
        /// Output table object destination; will not be null if no
        /// exception is thrown
        /// </param>
        public static void Load(Stream stream, ITableInformation metaData, Format format, out Table table)
        {
            try
            {
                UnitsType units1, units2, units3;
                // Passing false for allowAlternateUnits means every units field must match the
                // metadata units exactly, ignoring case.
                Load(stream, metaData, format, false, out table, out units1, out units2, out units3);
                //
                // check against point limits
                //
                CheckAgainstPointLimits(metaData, table, true);
            }
            catch
            {
                // Nulling the out parameter before rethrowing keeps a partly loaded table from
                // reaching a caller that catches the exception.
                table = null;
                throw;
            }
        }

        /// <summary>
        /// Load/reader a tablefile from disk and support returning the units types for each
        /// column.  This gets around the TLS unit server not supporting arbitrary units.
        /// Tables that don't use one of the special behavior, should just use the Load functions.
        /// </summary>
        /// <param name="filename">File path containing data to be loaded</param>
        /// <param name="metaData">Meta data for the type of table being read/loaded</param>
        /// <param name="format">Enum value of one of the table Format types</param>
        /// <param name="table">Output table object destination</param>
        /// <param name="units1">Column 1 units type</param>
        /// <param name="units2">Column 2 units type</param>
        /// <param name="units3">Column 3 units type</param>
        public static void Load_SupportAlternateUnits(string filename, ITableInformation metaData, Format format, 
            out Table table, out UnitsType units1, out UnitsType units2, out UnitsType units3)
        {
            //
            // default return values
            //
            table = null;
            // These defaults are what callers see when the open or load fails and the error is
            // reported instead of thrown.
            units1 = units2 = units3 = UnitsType.None;

            try
            {
                //
                // open file
                //
                FileStream fs = File.Open(filename, FileMode.Open, FileAccess.Read);
                if (null != fs)
                {
                    Load_SupportAlternateUnits(fs, metaData, format, out table, out units1, out units2, out units3);
                }
            }
            catch (Exception ex)
            {
                //
                // clear out table to make sure partial table not used. 
                //
                table = null;
                //
                // report error
                //
                new Error(ex, 124, ex.Message).Fire();
            }
        }


        /// <summary>
        /// Load a table from a stream and support returning the units types for each
        /// column.  This gets around the TLS unit server not supporting arbitrary units.
        /// Tables that don't use one of the special behavior, should just use the Load functions.
        /// </summary>
        /// <param name="stream">Stream to use to load table</param>
        /// <param name="metaData">Meta data for the type of table being read/loaded</param>
        /// <param name="format">Enum value of one of the table Format types</param>
        /// <param name="table">
        /// Output table object destination; will not be null if no exception thrown
        /// </param>
        /// <param name="units1">Selected units of first column</param>
        /// <param name="units2">Selected units of second column</param>
        /// <param name="units3">Selected units of third column</param>
        public static void Load_SupportAlternateUnits(Stream stream, ITableInformation metaData, Format format,
            out Table table, out UnitsType units1, out UnitsType units2, out UnitsType units3)
        {
            try
            {
                // Unlike Load, this path skips CheckAgainstPointLimits, so callers that take
                // alternate units must check value ranges themselves.
                Load(stream, metaData, format, true, out table, out units1, out units2, out units3);
            }
            catch
            {
                table = null;
                throw;
            }
        }

        /// <summary>
        /// Check a table's values against point limits used by the
        /// corresponding display table.
        /// </summary>
        /// <param name="metaData">
        /// An ITableInformation object, usually handled by the database
        /// </param>
        /// <param name="table">point values to be checked</param>
        /// <param name="throwExceptions">
        /// True to throw exceptions when problems are encounted; useful in
        /// a table load situation where we don't want to display dialogs.
        /// </param>
        /// <returns>True if there are bad values</returns>
        public static bool CheckAgainstPointLimits(ITableInformation metaData, Table table, bool throwExceptions)
        {
            IValueInformation val1Info = null;
            // The Absolute flag on the column 1 info is shared metadata, so it is saved here and
            // restored in the finally block.
            bool saveAbsolute = true;
            bool foundBadValue = false;
            try
            {
                val1Info = metaData.Val1Information;
                //
                // absolute relative will be determined by Table object
                //
                if (null != val1Info)
                {
                    saveAbsolute = val1Info.Absolute;
                    // Column 1 limits follow the table's abs/rel mode, so a relative table is
                    // checked against the relative range.
                    val1Info.Absolute = table.Absolute;
                }
                IValueInformation val2Info = metaData.Val2Information;
                //
                // will only be abs 
                if (null != val2Info)
                {
                    // Columns 2 and 3 are left forced to absolute after this method returns; only
                    // column 1 is restored.
                    val2Info.Absolute = true;
                }
                IValueInformation val3Info = metaData.Val3Information;
                //
                // will only be abs
                //
                if (null != val3Info)
                {
                    val3Info.Absolute = true;
                }

                //
                // go through segments and points for limits
                //
                foreach (ISegment s in table.Segments)
                {
                    Triplet[] points = s.Points;
                    foreach (Triplet t in points)
                    {
                        // A column's info is read only when NumberColumns covers that column, so
                        // metadata with two columns may have a null Val3Information.
                        if (metaData.NumberColumns >= 1)
                        {
                            checkPointLimit(t.Val1, val1Info);
                        }
                        if (metaData.NumberColumns >= 2)
                        {
                            checkPointLimit(t.Val2, val2Info);
                        }
                        if (metaData.NumberColumns >= 3)
                        {
                            checkPointLimit(t.Val3, val3Info);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Only the first bad value is reported; checking stops at the first exception.
                foundBadValue = true;
                if (throwExceptions)
                {
                    throw;
                }
                // When not throwing, the failure is shown through Error code 124 and true is
                // returned.
                new Error(ex, 124, ex.Message).Fire();
            }
            finally
            {
                if (null != val1Info)
                {
                    val1Info.Absolute = saveAbsolute;
                }
            }
            return foundBadValue;
        }

        /// <summary>
        /// Checks a list of tripets for duplicates using the meta data passed in
        /// to determine which value columns and what units to use. Also 
        /// off for checking is whether duplicates are allowed or not, which varies
        /// by column. Some columns allow duplicates, so no check is required.
        /// </summary>
        /// <param name="metaData">
        /// Meta data specific to a table type, has the units and other information
        /// needed to know which values the checker will use from the tripets.
        /// </param>
        /// <param name="points">Tripets with values to which will be checked.</param>
        public static void CheckDuplicates(ITableInformation metaData, Triplet[] points)
        {
            //
            // this method needs to reorder the array to do its job, don't want
            // to mess it up for someone else, so make a copy
            //
            Triplet[] newArray = new Triplet[points.Length];
            // Sorting happens in place, so the caller's array order survives only because the copy
            // is sorted.
            Array.Copy(points, newArray, points.Length);

            // Each column is sorted and checked on its own, so two points may share a column 1
            // value if column 1 allows duplicates, even when column 2 does not.
            if (null != metaData.Val1Information && !metaData.Val1Information.DuplicatesAllowed)
            {
                CheckDuplicates(1, metaData.Val1Information.DisplayName, newArray);
            }
            if (null != metaData.Val2Information && !metaData.Val2Information.DuplicatesAllowed)
            {
                CheckDuplicates(2, metaData.Val2Information.DisplayName, newArray);
            }
            if (null != metaData.Val3Information && !metaData.Val3Information.DuplicatesAllowed)
            {
                CheckDuplicates(3, metaData.Val3Information.DisplayName, newArray);
            }
        }

        private static void WriteCSV(Stream stream, ITableInformation metaData, Table table)
        {
            // Disposing the ASCII writer flushes the output and also closes the caller's stream.
            using (StreamWriter writer = new StreamWriter(stream, Encoding.ASCII))
            {
                WriteHeaderCSV(writer, metaData, table);
                for (int n = 0; n < table.Segments.Length; n++)
                {
                    WriteSegmentCSV(writer, metaData, table.Segments[n]);
                }
            }
        }

        private static void WriteHeaderCSV(StreamWriter writer, ITableInformation metaData, Table table)
        {
            // Each units field ends with a comma, so the header line ends with a trailing comma.
            // For example, two columns give "abs,lin,2,1,Hz,dBm,".
            string unitstr = string.Empty;
            if (metaData.NumberColumns >= 1)
            {
                unitstr += metaData.Val1Information.Units + ",";
            }
            if (metaData.NumberColumns >= 2)
            {
                unitstr += metaData.Val2Information.Units + ",";
            }
            if (metaData.NumberColumns >= 3)
            {
                unitstr += metaData.Val3Information.Units + ",";
            }

            writer.WriteLine("#abs/rel,interp,NumPerPoint,NumSegs");
            // The interpolation field is always written. The reader also accepts older headers
            // without it by checking whether field 1 is an integer.
            writer.WriteLine(absString(table.Absolute) + "," + interpString(table.XInterpolationType) + "," +
                XmlConvert.ToString(metaData.NumberColumns) + "," + XmlConvert.ToString(table.Segments.Length) + "," +
                unitstr);
        }

        private static void WriteSegmentCSV(StreamWriter writer, ITableInformation metaData, ISegment segment)
        {
            // Lines starting with '#' are skipped by ReadLineCSV, so this segment marker and the
            // field-name lines are only there for people reading the file.
            writer.WriteLine("#segment" + XmlConvert.ToString(segment.Number));
            writer.WriteLine("#type,numPoints");
            // The limit type is written in lower case, and the reader parses it case-insensitively
            // with Enum.Parse.
            writer.WriteLine(segment.LimitType.ToString().ToLower() + "," + XmlConvert.ToString(segment.Points.Length));
            foreach (Triplet point in segment.Points)
            {
                string pointstr = string.Empty;
                if (metaData.NumberColumns >= 1)
                {
                    pointstr += XmlConvert.ToString(point.Val1) + ",";
                }
                if (metaData.NumberColumns >= 2)
                {
                    pointstr += XmlConvert.ToString(point.Val2) + ",";
                }
                if (metaData.NumberColumns >= 3)
                {
                    pointstr += XmlConvert.ToString(point.Val3) + ",";
                }
                // Each point line also ends with a trailing comma. The reader only requires at
                // least NumberColumns fields, so the extra empty field does no harm.
                writer.WriteLine(pointstr);
            }
        }

        /// <summary>
        /// Loaded segments carry a fixed array. Segments built with AddPoint return a new array
        /// copy each time Points is read. Serializable: a remote command hands the loaded segments
        /// to the program's limit mask.
        /// </summary>
        [Serializable]
        private class Segment : ISegment
        {
            int n;
            WhichLimit type;
            List<Triplet> pointsList;
            Triplet[] pointsArray;
            public Segment(int number, WhichLimit type)
            {
                n = number;
                this.type = type;
            }

            public Segment(int number, WhichLimit type, Triplet[] points)
            {
                n = number;
                this.type = type;
                this.pointsArray = points;
            }

            public void AddPoint(Triplet point)
            {
                if (null == pointsList)
                {
                    pointsList = new List<Triplet>();
                }
                pointsList.Add(point);
            }

            public int Number
            {
                get { return n; }
            }

            public WhichLimit LimitType
            {
                get { return type; }
            }

            public Triplet[] Points
            {
                get
                {
                    if (null != pointsArray)    // this is set using an array in the load and ensures arrays have correct size
                    {
                        return pointsArray;
                    }
                    else if (null != pointsList)    // this is used when storing
                    {
                        return pointsList.ToArray();
                    }
                    else
                    {
                        // A segment that was never given points returns null, and code that reads
                        // Points.Length would throw on it.
                        return null;
                    }
                }
            }
        }

        private class TripletComparer : IComparer<Triplet>
        {
            private int which;
            public TripletComparer(int i)
            {
                this.which = i;
            }
            #region IComparer<Triplet> Members

            /// <summary>
            /// NaN compares equal to every value here, which can make the sort order inconsistent
            /// when NaN values are present.
            /// </summary>
            public int Compare(Triplet x, Triplet y)
            {
                double xd = 0, yd = 0;
                switch (which)
                {
                    case 1:
                        xd = x.Val1;
                        yd = y.Val1;
                        break;
                    case 2:
                        xd = x.Val2;
                        yd = y.Val2;
                        break;
                    case 3:
                        xd = x.Val3;
                        yd = y.Val3;
                        break;
                    default:
                        throw new ArgumentException("Invalid constructor argument");
                }
                if (xd < yd)
                {
                    return -1;
                }
                else if (xd > yd)
                {
                    return 1;
                }
                else
                {
                    return 0;
                }
            }

            #endregion
        }

        private const char comma = ',';
        private const string commaStr = ",";
        private const char comment = '#';
        private const string commentStr = "#";

        /// <summary>
        /// Do tests for duplicates, limits, invalid data, etc that
        /// are common to all loads and are imposed by the table
        /// meta data; throws ArgumentExceptions
        /// </summary>
        /// <param name="metaData"></param>
        /// <param name="table"></param>
        private static void CheckConsistency(ITableInformation metaData, Table table)
        {
            //
            // too many segments or points
            //
            if (table.Segments.Length > metaData.MaxNumberSegments)
            {
                // Store reports these problems as ArgumentException, while the load path reports
                // the same limits as LoadException with a line number.
                throw new ArgumentException("Too many segments in table");
            }
            if (!table.Absolute && !metaData.SupportRelative)
            {
                throw new ArgumentException("Relative not supported");
            }
            for (int n = 0; n < table.Segments.Length; n++)
            {
                if (table.Segments[n].Points.Length > metaData.MaxNumberPoints)
                {
                    throw new ArgumentException("Too many points in segment: " + n);
                }
                if (table.Segments[n].Points.Length < metaData.MinNumberPoints)
                {
                    throw new ArgumentException("Too few points in segment: " + n);
                }
            }
        }


        private static void CheckDuplicates(ITableInformation metaData, Table table)
        {
            for (int n = 0; n < table.Segments.Length; n++)
            {
                // This sorts a copy for its checks. The loop below then sorts another copy by
                // column 1, 2 and 3 in turn, so after a load the points keep their file order.
                CheckDuplicates(metaData, table.Segments[n].Points);
                Triplet[] newArray = (Triplet[])table.Segments[n].Points.Clone();
                if (null != metaData.Val1Information && !metaData.Val1Information.DuplicatesAllowed)
                {
                    CheckDuplicates(1, metaData.Val1Information.DisplayName, newArray);
                }
                if (null != metaData.Val2Information && !metaData.Val2Information.DuplicatesAllowed)
                {
                    CheckDuplicates(2, metaData.Val2Information.DisplayName, newArray);
                }
                if (null != metaData.Val3Information && !metaData.Val3Information.DuplicatesAllowed)
                {
                    CheckDuplicates(3, metaData.Val3Information.DisplayName, newArray);
                }
            }
        }

        private static void CheckDuplicates(int which, string name, Triplet[] points)
        {
            // After sorting, equal values sit next to each other, so one pass that compares each
            // value with the previous one finds any duplicate.
            Array.Sort(points, new TripletComparer(which));
            // Because prevVal starts as null, the first element is never compared, and empty or
            // single-point arrays pass.
            double? prevVal = null;
            for (int n = 0; n < points.Length; n++)
            {
                double val = 0;
                switch (which)
                {
                    case 1:
                        val = points[n].Val1;
                        break;
                    case 2:
                        val = points[n].Val2;
                        break;
                    case 3:
                        val = points[n].Val3;
                        break;
                    default:
                        throw new ArgumentException("Invalid which argument");
                }
                if (null != prevVal && val == prevVal)
                {
                    throw new LoadException("Duplicate " + name + " values found");
                }
                prevVal = val;
            }
        }


        private static Table ReadCSV(Stream stream, ITableInformation metaData, bool allowAlternateUnits, out UnitsType units1, out UnitsType units2, out UnitsType units3)
        {
            units1 = units2 = units3 = UnitsType.None;
            using (StreamReader reader = new StreamReader(stream, Encoding.ASCII))
            {
                int lineNumber = 0;
                bool abs; XInterpolation interp; int numSegments;
                ReadHeaderCSV(reader, metaData, allowAlternateUnits, ref lineNumber,
                    out abs, out interp, out numSegments,
                    out units1, out units2, out units3);

                // A header with NumSegs 0 yields an empty segment array, and the probe read below
                // then makes sure no segment lines follow.
                ISegment[] segments = new ISegment[numSegments];

                // Try to read the number of segments declared in the header's NumSegs field.
                for (int n = 0; n < numSegments; n++)
                {
                    segments[n] = ReadSegmentCSV(reader, metaData, ref lineNumber, n);
                    if (null == segments[n])
                    {
                        // This check never fires in practice, because ReadSegmentCSV throws
                        // instead of returning null. A short file shows up as one of its read
                        // errors instead.
                        throw new LoadException("NumSegs in header does not match number of segments", lineNumber);
                    }
                }

                // IF this succeeds, there are more segments than allowed; error
                ISegment s = null;
                // Errors from this probe read are swallowed, since reaching end of file here is
                // the normal outcome. Only a segment that parses fully counts as an extra one.
                try { s = ReadSegmentCSV(reader, metaData, ref lineNumber, 0); }
                catch { }
                if (null != s)
                {
                    throw new LoadException("There are more segments in the file than indicated in the header", lineNumber);
                }

                return new Table(segments, abs, interp);
            }
        }

        private static void ReadHeaderCSV(StreamReader reader, ITableInformation metaData, bool allowAlternateUnits, 
            ref int lineNumber, out bool abs, out XInterpolation interp, out int numSegments, 
            out UnitsType units1, out UnitsType units2, out UnitsType units3)
        {
            //
            // set safe initial values
            //
            abs = true;
            numSegments = 0;
            interp = XInterpolation.Linear;
            units1 = units2 = units3 = UnitsType.None;
            string line = ReadLineCSV(reader, ref lineNumber);
            if (null == line)
            {
                throw new LoadException("Problem reading header", lineNumber);
            }
            // Expected field layout: abs/rel, an optional interp, NumPerPoint, NumSegs, then one
            // units field per column.
            string[] nonSegmentFields = line.Split(comma);    // takes the header line and makes it into a string list
            if (nonSegmentFields.Length < 3)
            {
                throw new LoadException("Problem with header line", lineNumber);
            }
            abs = absFromString(nonSegmentFields[0], lineNumber);
            if (!abs && !metaData.SupportRelative)
            {
                throw new LoadException("Relative table is not supported", lineNumber);
            }
            //
            // check if interpolation string is present, if it is, arrays are offset one to the right
            //
            int offset = 0;
            XInterpolation? tempInterp;
            // A field 1 that is not an integer counts as an interpolation field, and any text
            // other than lin or log then becomes "Invalid interpolation".
            if (getInterpolation(nonSegmentFields[1], lineNumber, out tempInterp))
            {
                offset = 1;   // account for interp string
                if (!tempInterp.HasValue)
                {
                    throw new LoadException("Invalid interpolation", lineNumber);
                }
                interp = tempInterp.Value;
                if (interp != XInterpolation.Linear && !metaData.SupportInterpolation)
                {
                    throw new LoadException("Logarithmic interpolation is not supported", lineNumber);
                }
            }
            //
            // check num columns
            //
            int numcols = XmlConvert.ToInt32(nonSegmentFields[1 + offset]);
            if (numcols != metaData.NumberColumns)
            {
                throw new LoadException("NumPerPoint value is invalid; should be " + metaData.NumberColumns, lineNumber);
            }

            numSegments = XmlConvert.ToInt32(nonSegmentFields[2 + offset]);

            // A negative NumSegs is not rejected here. It would make the segment array allocation
            // throw.
            if (numSegments > metaData.MaxNumberSegments)
            {
                throw new LoadException("NumSegs greater than the maximum of " + metaData.MaxNumberSegments, lineNumber);
            }

            // Example: with an interp field, offset is 1, so 2 columns need at least 3 + 1 + 2 = 6
            // fields.
            if (nonSegmentFields.Length < (3 + offset + numcols))
            {
                throw new LoadException("At least one units field is missing in header", lineNumber);
            }
            //
            // add 3 + offset to the index location to account for previous strings in the array 
            //
            if (numcols >= 1)
            {
                checkUnits(nonSegmentFields[3 + offset], metaData.Val1Information.Units, allowAlternateUnits, lineNumber, out units1);
            }
            if (numcols >= 2)
            {
                checkUnits(nonSegmentFields[4 + offset], metaData.Val2Information.Units, allowAlternateUnits, lineNumber, out units2);
            }
            if (numcols >= 3)
            {
                checkUnits(nonSegmentFields[5 + offset], metaData.Val3Information.Units, allowAlternateUnits, lineNumber, out units3);
            }
        }

        private static ISegment ReadSegmentCSV(StreamReader reader, ITableInformation metaData, ref int lineNumber, int n)
        {
            WhichLimit type; int? numPoints;
            ReadSegmentHeaderCSV(reader, metaData, ref lineNumber, out type, out numPoints);
            Triplet[] points;
            // A point count of null means no count was given, so points are read until the end of
            // the stream. That only makes sense for the last segment.
            ReadPointsCSV(reader, metaData, numPoints, ref lineNumber, out points);
            return new Segment(n, type, points);
        }

        private static void ReadSegmentHeaderCSV(StreamReader reader, ITableInformation metaData, ref int lineNumber, out WhichLimit type, out int? numPoints)
        {
            type = WhichLimit.NA;
            numPoints = null;
            string line = ReadLineCSV(reader, ref lineNumber);
            if (null == line)
            {
                throw new LoadException("Cant read segment header", lineNumber);
            }
            string[] segmentHeader = line.Split(comma);
            // String.Split always returns at least one element, so this guard never triggers. An
            // empty type instead fails in Enum.Parse.
            if (segmentHeader.Length < 1)
            {
                throw new LoadException("Missing fields in segment header", lineNumber);
            }
            try
            {
                // Because the parse ignores case, it accepts the lower-case names written by
                // WriteSegmentCSV. It also accepts numeric text as an enum value.
                type = (WhichLimit)Enum.Parse(typeof(WhichLimit), segmentHeader[0], true);
            }
            catch
            {
                throw new LoadException("Invalid value for type in segment header", lineNumber);
            }
            //
            // there can be a numPoints that is blank...this implies it is a bitmask; we dont load non-complete ones
            //
            if (segmentHeader.Length >= 2 && segmentHeader[1].Length > 0)
            {
                numPoints = XmlConvert.ToInt32(segmentHeader[1]);
            }
            // A segment with no count skips the min and max checks here, and CheckConsistency is
            // not called on load, so its length is not limited.
            if (numPoints.HasValue && numPoints < metaData.MinNumberPoints)
            {
                throw new LoadException("Segment has too few points; minimum is " + metaData.MinNumberPoints, lineNumber);
            }
            if (numPoints.HasValue && numPoints > metaData.MaxNumberPoints)
            {
                throw new LoadException("Segment has too many points; maximum is " + metaData.MaxNumberPoints, lineNumber);
            }
        }

        private static void ReadPointsCSV(StreamReader reader, ITableInformation metaData, int? numPoints, ref int lineNumber,
            out Triplet[] points)
        {
            List<Triplet> mypoints = new List<Triplet>();
            // With no count, int.MaxValue acts as "until end of stream". Every remaining
            // non-comment line is then treated as a point, including any later segment header.
            int max = (null != numPoints) ? numPoints.Value : int.MaxValue;
            for (int n = 0; n < max; n++)
            {
                string line = ReadLineCSV(reader, ref lineNumber);
                if (null == line)
                {
                    if (null == numPoints)
                    {
                        //
                        // we reached the end of the file and we don't have numpoints
                        //
                        break;
                    }
                    else
                    {
                        throw new LoadException("Not enough points are found in segment", lineNumber);
                    }
                }
                string[] pstrings = line.Split(comma);
                // Extra fields are ignored, which is what lets the trailing comma written by the
                // writer through.
                if (pstrings.Length < metaData.NumberColumns)
                {
                    throw new LoadException("Not enough fields in point line", lineNumber);
                }
                Triplet tmp = new Triplet();
                if (metaData.NumberColumns >= 1)
                {
                    tmp.Val1 = convert(pstrings[0], lineNumber);
                }
                if (metaData.NumberColumns >= 2)
                {
                    tmp.Val2 = convert(pstrings[1], lineNumber);
                }
                if (metaData.NumberColumns >= 3)
                {
                    tmp.Val3 = convert(pstrings[2], lineNumber);
                }
                mypoints.Add(tmp);
            }
            points = mypoints.ToArray();
        }

        /// <summary>
        /// Strips whitespace from beginning and end of line read, increments
        /// line number
        /// </summary>
        /// <param name="reader"></param>
        /// <param name="lineNumber"></param>
        /// <returns>The nonempty, trimmed line read, or null if end of stream</returns>
        private static string ReadLineCSV(StreamReader reader, ref int lineNumber)
        {
            string line = null;
            do
            {
                // The counter also goes up for skipped blank and comment lines, and for the
                // end-of-stream read, so reported line numbers match the physical file.
                lineNumber++;

                line = reader.ReadLine();
                if (null == line)
                {
                    break;
                }
                line = line.Trim();
            } while (line.Length == 0 || line[0] == comment);     // if it is a comment or an empty line read again
            return line;
        }

        private static void checkUnits(string units, UnitsType unitsExpected, bool allowAlternateUnits, int lineNumber, out UnitsType unitsFromString)
        {
            //
            // the TLS unit server does not support all unit strings; this allows us to bypass the TLS and
            // support alternate units
            //
            if (allowAlternateUnits)
            {
                try
                {
                    // note this returns any enum, so we could call this with column 1 that expects Dbm, and get back
                    // and enum of IPP2.  It is the caller's responsibility to ensure that the returned units type is
                    // supported.
                    unitsFromString = (UnitsType)Enum.Parse(typeof(UnitsType), units);
                }
                catch
                {
                    throw new LoadException("Units not supported: " + units, lineNumber);
                }
            }
            else
            {
                //
                // make sure the lower case version of the string equals the lower case version of the enum
                //
                if (units.ToLower() == unitsExpected.ToString().ToLower())
                {
                    unitsFromString = unitsExpected;
                    return;
                }
                throw new LoadException("Units not supported: " + units, lineNumber);
            }
        }

        private static double convert(string val, int lineNumber)
        {
            double d = 0.0;
            try
            {
                // XmlConvert uses the invariant, culture-independent number format, so a comma
                // decimal separator is rejected whatever the system locale.
                d = XmlConvert.ToDouble(val);
            }
            catch
            {
                throw new LoadException("Invalid number format: \"" + val + "\"\nExample supported formats are 100  "
                    + "123.45e+6  +500  5e2  3.1416  600.  -.123\n", lineNumber);
            }
            return d;
        }

        private static void checkPointLimit(double val, IValueInformation valInfo)
        {
            // This assumes valInfo is not null for every column covered by NumberColumns; a null
            // info throws NullReferenceException, which the caller handles like a bad value.
            if (val < valInfo.Minimum)
            {
                string valstr = getFormattedString(val, valInfo);
                string minstr = getFormattedString(valInfo.Minimum, valInfo);
                throw new LoadException("Point value " + valstr + " is below the minimum of " + minstr);
            }
            if (val > valInfo.Maximum)
            {
                string valstr = getFormattedString(val, valInfo);
                string maxstr = getFormattedString(valInfo.Maximum, valInfo);
                throw new LoadException("Point value " + valstr + " is above the maximum of " + maxstr);
            }
        }

        private static string getFormattedString(double val, IValueInformation valInfo)
        {
            FormattedDoubleNumber fd = new FormattedDoubleNumber(valInfo.Units);
            string[] s = fd.GetNumberString(val);
            // The units name is added straight after the number's prefix string from the
            // formatter, for example a scaled prefix followed by the units.
            return s[0] + " " + s[1] + valInfo.Units;
        }

        private static void Load(Stream stream, ITableInformation metaData, Format format, bool allowAlternateUnits, 
            out Table table, out UnitsType units1, out UnitsType units2, out UnitsType units3)
        {
            table = null;
            units1 = units2 = units3 = UnitsType.None;
            if (null == stream || !stream.CanRead)
            {
                throw new ArgumentException("Stream not open for reading");
            }
            if (null == metaData)
            {
                throw new ArgumentException("Null parameters passed to Load");
            }
            switch (format)
            {
                case Format.CSV:
                    table = ReadCSV(stream, metaData, allowAlternateUnits, out units1, out units2, out units3);
                    break;
                default:
                    throw new System.ArgumentException("Format not supported: " + format);
            }
            // Duplicate checking runs for every load, including the alternate-units path. It
            // throws LoadException without a line number.
            CheckDuplicates(metaData, table);
        }

        private static string absString(bool abs)
        {
            if (abs)
            {
                return "abs";
            }
            return "rel";
        }

        private static string interpString(XInterpolation interpolation)
        {
            switch (interpolation)
            {
                case XInterpolation.Linear:
                    return "lin";
                case XInterpolation.Logarithmic:
                    return "log";
                default:
                    // Only lin and log have a text form, so storing a table with any other
                    // interpolation value throws while the header is being written.
                    throw new InvalidOperationException("Invalid interpolation type");
            }
        }

        private static bool absFromString(string str, int lineNumber)
        {
            string tmp = str.ToLower();
            if (tmp == absString(false).ToLower())
            {
                return false;
            }
            else if (tmp == absString(true).ToLower())
            {
                return true;
            }
            else
            {
                throw new LoadException("Invalid value for abs/rel", lineNumber);
            }
        }

        //
        // if the string has no interpolation, returns false
        //
        private static bool getInterpolation(string str, int lineNumber, out XInterpolation? interpolation)
        {
            interpolation = null;   // safe default
            bool hadInterp = false;
            string tmp = str.ToLower();
            int numPerPoint;
            // Any field that parses as an integer is taken to be NumPerPoint, meaning the file has
            // no interp field.
            if (!int.TryParse(tmp, out numPerPoint))
            {
                // True is returned with a null interpolation for unknown text, and the caller
                // turns that into an error.
                hadInterp = true;
                if (tmp == interpString(XInterpolation.Linear))
                {
                    hadInterp = true;
                    interpolation = XInterpolation.Linear;
                }
                else if (tmp == interpString(XInterpolation.Logarithmic))
                {
                    hadInterp = true;
                    interpolation = XInterpolation.Logarithmic;
                }
            }
            return hadInterp;
        }
    }
}
