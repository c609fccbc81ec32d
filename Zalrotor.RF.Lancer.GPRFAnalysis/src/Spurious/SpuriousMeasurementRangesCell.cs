/*
 * Holds the fixed array of spur search ranges as child cells and serves them by position or by
 * name. CreateDependencies makes this cell depend on each range's enable, start and stop, so any
 * change to them runs Update, which marks the cell changed and raises FrequencyRangeChanged.
 * GetRangesProperties reads each range's Columns. SaveCSV writes them as a comma-separated table,
 * and LoadCSV reads such a table back by range name and column name inside one database
 * transaction.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Zalrotor.RF.Lancer.PluginsShared;
using Zalrotor.RF.RSA.Server;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.GPRFAnalysis.Spurious
{
    /// <summary>
    /// The spur search ranges, by index and by name, with the CSV table load and save. A change of a
    /// range's frequencies or enable changes this cell with ChangeReason.Change4 and raises
    /// FrequencyRangeChanged.
    /// </summary>
    public class SpuriousMeasurementRangesCell : CompositeCell, ISpuriousMeasurementRangeCollection
    {
        SpuriousMeasurementRange[] m_ranges;
        ISpuriousParameters m_parameters;
        ILancerAnalysisParameters m_analysisParameters;
        bool m_fastFrameSupported;

        public SpuriousMeasurementRangesCell(InstrumentStateDatabase db, string name, string description, ILancerAnalysisParameters analysisParameters,
            ISpuriousParameters parameters, SpuriousMeasurementRange[] ranges)
            : base(db, name)
        {
            m_analysisParameters = analysisParameters;
            m_parameters = parameters;
            m_ranges = ranges;
            // The ranges passed in are taken as they are; their count and order fix Count and the
            // indexer.
            foreach (SpuriousMeasurementRange r in ranges)
            {
                AddChild(r);
            }
        }

        public event EventHandler FrequencyRangeChanged;

        public int Count { get { return m_ranges.Length; } }

        /// <summary>
        /// The index is zero-based into the array; an index outside it throws
        /// IndexOutOfRangeException.
        /// </summary>
        public ISpuriousMeasurementRange this[int index] { get { return m_ranges[index]; } }

        /// <summary>Whether the source can take fast frames (several CISPR pieces in one acquisition).</summary>
        public bool FastFrameSupported
        {
            get { return m_fastFrameSupported; }
            set { m_fastFrameSupported = value; }
        }

        /// <summary>
        /// Linear search with an exact, case-sensitive string comparison: the first range of that
        /// name is returned, and null comes back when there is none.
        /// </summary>
        public ISpuriousMeasurementRange GetRange(string rangeName)
        {
            foreach (SpuriousMeasurementRange r in m_ranges)
            {
                if (r.RangeName == rangeName)
                {
                    return r;
                }
            }
            return null;
        }

        /// <summary>
        /// The carrier settings shown beside the ranges; the ranges are laid out independently of them.
        /// </summary>
        public void SetCarrierCells(NumericCell carrierFrequency, NumericCell carrierWidth, EnumCell<PowerReferenceSelection> whichReference,
            NumericCell threshold, NumericCell integrationBandwidth, NumericCell rbw, EnumCell<DetectorType> detector, NumericCell referencePower)
        {
            m_carrier = new Cell[] { carrierFrequency, carrierWidth, whichReference, threshold, integrationBandwidth, rbw, detector, referencePower };
        }

        /// <summary>
        /// Stays empty until SetCarrierCells is called.
        /// </summary>
        Cell[] m_carrier = new Cell[0];

        public override void CreateDependencies()
        {
            base.CreateDependencies();
            foreach (SpuriousMeasurementRange r in m_ranges)
            {
                MakeDependentOn(r.Enabled);
                MakeDependentOn(r.StartFrequency);
                MakeDependentOn(r.StopFrequency);
            }
        }

        public override void Update()
        {
            base.Update();
            // Runs after any change to a range's enable, start or stop; the cell is marked changed
            // with Change4 before listeners of FrequencyRangeChanged are called.
            Changed(ChangeReason.Change4);
            if (FrequencyRangeChanged != null)
            {
                FrequencyRangeChanged(this, EventArgs.Empty);
            }
        }

        /// <summary>Lowest start and highest stop of the enabled ranges; found is false when none is enabled.</summary>
        public void GetOverallFrequencies(out decimal start, out decimal stop, out bool found)
        {
            // Starting at the extremes lets the first enabled range set both bounds; with no
            // enabled range they stay decimal.MaxValue and decimal.MinValue. Example: ranges of
            // 1–2 GHz and 2.5–4 GHz enabled and 0.5–3 GHz disabled give 1 GHz to 4 GHz, with found
            // true.
            start = decimal.MaxValue;
            stop = decimal.MinValue;
            found = false;
            foreach (SpuriousMeasurementRange r in m_ranges)
            {
                if (r.Enabled.Value)
                {
                    start = Math.Min(start, (decimal)r.StartFrequency.Value);
                    stop = Math.Max(stop, (decimal)r.StopFrequency.Value);
                    found = true;
                }
            }
        }

        public Dictionary<string, PropertyValue[]> GetRangesProperties()
        {
            Dictionary<string, PropertyValue[]> result = new Dictionary<string, PropertyValue[]>();
            foreach (SpuriousMeasurementRange r in m_ranges)
            {
                Cell[] columns = r.Columns;
                PropertyValue[] values = new PropertyValue[columns.Length];
                for (int i = 0; i < columns.Length; i++)
                {
                    NumericCell n = columns[i] as NumericCell;
                    // Units are given only for numeric settings; boolean and enum settings get
                    // null.
                    values[i] = new PropertyValue(columns[i].SaveValue(), n == null ? (UnitsType?)null : n.BaseUnits);
                }
                // Keyed by range name, so if two ranges share a name only the last one's values
                // are kept.
                result[r.RangeName] = values;
            }
            return result;
        }

        /// <summary>One header line of column names, then one line per range: its name and its settings.</summary>
        public void SaveCSV(string filename)
        {
            // Opening a StreamWriter on a path creates the file or overwrites it, and disposing
            // the writer flushes it.
            using (StreamWriter w = new StreamWriter(filename))
            {
                List<string> header = new List<string> { "Range" };
                // Header names come from the first range, so at least one range is needed; every
                // range has the same columns.
                foreach (Cell c in m_ranges[0].Columns)
                {
                    header.Add(c.Name);
                }
                w.WriteLine(string.Join(",", header.ToArray()));
                foreach (KeyValuePair<string, PropertyValue[]> range in GetRangesProperties())
                {
                    List<string> line = new List<string> { range.Key };
                    foreach (PropertyValue v in range.Value)
                    {
                        line.Add(v.Value);
                    }
                    w.WriteLine(string.Join(",", line.ToArray()));
                }
            }
        }

        /// <summary>Reads a table written by SaveCSV: each line sets the range of its name, column by column.</summary>
        public void LoadCSV(string filename)
        {
            string[] lines = File.ReadAllLines(filename);
            // An empty file changes nothing.
            if (lines.Length == 0)
            {
                return;
            }
            string[] header = lines[0].Split(',');
            using (ISDB.BeginTransaction())
            {
                for (int l = 1; l < lines.Length; l++)
                {
                    string[] fields = lines[l].Split(',');
                    // Lines that name no known range are skipped.
                    SpuriousMeasurementRange range = GetRange(fields[0]) as SpuriousMeasurementRange;
                    if (range == null)
                    {
                        continue;
                    }
                    foreach (Cell c in range.Columns)
                    {
                        // Columns are found by header name, so their order in the file need not
                        // match Columns. The check i > 0 keeps the range name column out, and a
                        // missing column or a short line leaves that setting as it is. Example:
                        // header Range,start,stop with the line R1,a,b restores start from a and
                        // stop from b and leaves the rest unchanged.
                        int i = Array.IndexOf(header, c.Name);
                        if (i > 0 && i < fields.Length)
                        {
                            c.RestoreValue(fields[i]);
                        }
                    }
                }
            }
        }
    }
}
