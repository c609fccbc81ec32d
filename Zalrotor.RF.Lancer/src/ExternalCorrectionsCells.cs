/*
 * Holds the external loss corrections of an analysis as cells in an instrument state database and
 * applies them to traces through TraceCorrector objects. The corrections are three frequency/gain
 * tables, a flat gain value with its enable, and a correction type. CreateChildren builds the
 * child cells and CreateDependencies wires the derived flags, so a change to a table's points or
 * enable, or to the type, runs the trace-changed update, which invalidates every registered
 * corrector. A corrector from GetTraceCorrector sums the enabled tables, interpolated at the
 * trace's frequencies, into a cached array that it rebuilds only when stale. It adds that sum to
 * the trace and subtracts the gain computed by the any-changed update. Each CorrectionTable keeps
 * its points sorted with distinct frequencies, converts them to and from the generic Table used
 * for CSV files, and caches its interpolation for the staleness check.
 */
using System;
using System.Collections.Generic;
using Zalrotor.RF.RSA.Shared;
using Zalrotor.RF.RSA.Server;
using System.Xml;
using Zalrotor.RF.Lancer.Sources;
using System.Runtime.InteropServices;

namespace Zalrotor.RF.Lancer
{
	/// <summary>
	/// Table frequency limits come from SourceSettings and stay at 0 and 1e11 Hz until it is set. A
	/// corrector leaves m_traceCorrectors only through its Dispose, which calls Remove.
	/// </summary>
	public class ExternalCorrectionsCells : CompositeCell, IExternalCorrectionsInternal
	{
		/// <summary>
		/// Creates the child cells at construction, inside an implicit transaction on the database.
		/// </summary>
		public ExternalCorrectionsCells(InstrumentStateDatabase db, string name, IAnalysisInternal analysis) :
			base(db, name)
		{
			using (ISDB.BeginImplicitTransaction())
			{
				CreateChildren();
			}
		}

		/// <summary>
		/// Write-only. It derives the allowed table frequency range and whether data corrections
		/// are offered from the input source.
		/// </summary>
		public IRFInputSourceSettings SourceSettings
		{
			set
			{
                if (value != null)
                {
                    m_dataCorrectionsSupported = value.DataCorrectionSupported;
                    // Only the first value GetRange yields for the span is used, and half of it
                    // extends the low limit below the lowest center frequency.
                    value.Span.GetRange(out double span, out _);
                    value.CenterFrequency.GetRange(out double minCF, out double maxCF);
                    // Example: a center-frequency range of 9e3 to 6.2e9 Hz with a span value of
                    // 40e6 gives a minimum of max(0, 9e3 - 20e6) = 0 and a maximum of 6.2e9.
                    m_minFreq = Math.Max(0, minCF - span / 2);
                    m_maxFreq = maxCF;
                }
                else
                {
                    // With no source, data corrections count as unsupported and the previous
                    // frequency limits are kept.
                    m_dataCorrectionsSupported = false;
                }
                if (!m_dataCorrectionsSupported)
                {
                    // Without data-correction support, the type is moved to Trace and its allowed
                    // range is narrowed to Trace alone.
                    m_correctionType.Value = ExternalCorrectionType.Trace;
                    m_correctionType.Range = new ExternalCorrectionType[] { ExternalCorrectionType.Trace };
                }
			}
		}

		/// <summary>
		/// Gain that CorrectTrace subtracts from every trace point. It is 0 unless the type is
		/// Trace and gain correction is enabled, as set in UpdateAnyCorrectionsChanged.
		/// </summary>
		internal float GainCorrectionForTrace
		{
			get { return m_gainCorrection; }
		}

		public override void CreateChildren()
		{
			base.CreateChildren();

			// Derived flag, not saved, that UpdateTraceCorrectionsInUse recomputes whenever an
			// enable or the type changes.
			m_traceCorrectionsInUse = new BooleanCell(ISDB, "tcInUse", false);
			m_traceCorrectionsInUse.Savable = false;
			m_traceCorrectionsInUse.UpdateFunction =
				new Cell.CellUpdateFunction(UpdateTraceCorrectionsInUse);
			AddChild(m_traceCorrectionsInUse);

			// The value of this flag is never set. Its update exists to invalidate the correctors'
			// cached sums whenever a table's points or enable, or the type, change.
			m_traceCorrectionsChanged = new BooleanCell(ISDB, "tcChanged", false);
            m_traceCorrectionsChanged.UpdateFunction =
				new Cell.CellUpdateFunction(UpdateTraceCorrectionsChanged);
			m_traceCorrectionsChanged.Savable = false;
			m_traceCorrectionsChanged.Touchable = false;
            m_traceCorrectionsChanged.Defaultable = false;
            m_traceCorrectionsChanged.AlwaysChanged = true;
            AddChild(m_traceCorrectionsChanged);

            // Public change signal exposed as CorrectionsChanged. Its update sets it true and
            // refreshes m_gainCorrection, which is why it also depends on the gain value and
            // enable; these do not affect the cached table sums.
            m_anyCorrectionsChanged = new BooleanCell(ISDB, "anyChanged", false);
            m_anyCorrectionsChanged.UpdateFunction =
                new Cell.CellUpdateFunction(UpdateAnyCorrectionsChanged);
            m_anyCorrectionsChanged.Savable = false;
            m_anyCorrectionsChanged.Touchable = false;
            m_anyCorrectionsChanged.Defaultable = false;
            m_anyCorrectionsChanged.AlwaysChanged = true;
            AddChild(m_anyCorrectionsChanged);

            // m_tables is filled here, and CreateDependencies indexes it.
            InitializeTables();

            // Flat gain starts at 0, is limited to -80..50 with steps of 1 and is shown in dBm
            // units.
            m_gain =
                new NumericCell(ISDB, "gainCorrection", 0, 0);
            m_gain.SetDisplayAttributes(new DisplayAttributes(
                "ExternalGainCorrection",
                UnitsType.dBm, 0, RoundMode.Significant, 1));
			m_gain.InitIncrementSize(IncrementPolicySet.Fine, 1);
			m_gain.InitIncrementSize(IncrementPolicySet.Coarse, 1);
			m_gain.InitRange(-80, 50);
			m_gain.Defaultable = false;
			AddChild(m_gain);

            m_gainEnabled = new BooleanCell(ISDB, "gainEnabled", false);
            m_gainEnabled.SetDisplayAttributes("ExternalGainCorrectionEnable");
			AddChild(m_gainEnabled);

            // Correction type starts as Trace, which is also the only value the narrowed range in
            // SourceSettings allows.
            m_correctionType = new EnumCell<ExternalCorrectionType>(ISDB,
                "correctionType", ExternalCorrectionType.Trace, ExternalCorrectionType.Trace);
            m_correctionType.SetDisplayAttributes("ExternalGainCorrectionType");
            AddChild(m_correctionType);
		}

		/// <summary>
		/// The trace-changed flag follows table enables, table points and the type, but not the
		/// gain or interpolation. Gain is applied at CorrectTrace time, and interpolation changes
		/// are caught by the staleness check through CachedInterpolation.
		/// </summary>
		public override void CreateDependencies()
		{
			base.CreateDependencies();

			for (int i = 0; i < m_tables.Length; i++)
			{
				m_traceCorrectionsChanged.MakeDependentOn(m_tables[i].Enabled);
				m_traceCorrectionsChanged.MakeDependentOn(m_tables[i].Value);
				
				m_anyCorrectionsChanged.MakeDependentOn(m_tables[i].Enabled);
				m_anyCorrectionsChanged.MakeDependentOn(m_tables[i].Value);
				
				// In-use depends only on the enables and the type, since the point values and the
				// gain amount do not decide whether a correction is in use.
				m_traceCorrectionsInUse.MakeDependentOn(m_tables[i].Enabled);
			}

			m_traceCorrectionsChanged.MakeDependentOn(m_correctionType);

			m_anyCorrectionsChanged.MakeDependentOn(m_correctionType);
			m_anyCorrectionsChanged.MakeDependentOn(m_gain);
			m_anyCorrectionsChanged.MakeDependentOn(m_gainEnabled);
			
			m_traceCorrectionsInUse.MakeDependentOn(m_correctionType);
			m_traceCorrectionsInUse.MakeDependentOn(m_gainEnabled);
		}

        public IBooleanParameter TraceCorrectionsInUse
        {
            get { return m_traceCorrectionsInUse; }
        }

        public bool DataCorrectionsAvailable
        {
            get { return m_dataCorrectionsSupported; }
        }

		public ICorrectionTable[] CorrectionTables
		{
			get { return m_tables; }
		}

		public INumericParameter GainCorrection
		{
			get { return m_gain; }
		}

		public IBooleanParameter GainCorrectionEnabled
		{
			get { return m_gainEnabled; }
		}

        public IEnumParameter<ExternalCorrectionType> CorrectionType
        {
            get { return m_correctionType; }
        }

        /// <summary>
        /// Lower limit for table frequencies; 0 until SourceSettings sets it.
        /// </summary>
        public double MinTableFrequency
        {
            get { return m_minFreq; }
        }

        /// <summary>
        /// Upper limit for table frequencies; 1e11 Hz until SourceSettings sets it.
        /// </summary>
        public double MaxTableFrequency
        {
            get { return m_maxFreq; }
        }

        /// <summary>
        /// Fixed cap of 1000 points, reported to table editors through
        /// CorrectionTable.MaxNumberPoints.
        /// </summary>
        public int MaxTablePoints
        {
            get { return 1000; }
        }

		/// <summary>
		/// Exposes the any-changed flag; the trace-changed flag stays internal.
		/// </summary>
		public IBooleanParameter CorrectionsChanged
		{
			get { return m_anyCorrectionsChanged; }
		}

		/// <summary>
		/// Each call returns a new corrector with its own cache and registers it, so later changes
		/// invalidate it. Disposing the corrector unregisters it.
		/// </summary>
		public ITraceCorrector GetTraceCorrector()
		{
			using (ISDB.BeginImplicitTransaction())
			{
				TraceCorrector tc = new TraceCorrector(this);
                m_traceCorrectors.Add(tc);
				return tc;
			}
		}

		/// <summary>
		/// True only when the type is Trace and at least one table or the flat gain is enabled.
		/// Example: type Trace with all tables disabled but gain enabled gives true, and any other
		/// type gives false whatever the enables.
		/// </summary>
		private void UpdateTraceCorrectionsInUse(Cell _cell)
		{
			bool inUse = false;
			
			if (m_correctionType.Value == ExternalCorrectionType.Trace)
			{
				foreach (ICorrectionTable tab in m_tables)
					if (tab.Enabled.Value)
					{
						inUse = true;
						break;
					}
				
				// The flat gain alone also counts as a correction in use.
				if (m_gainEnabled.Value)
					inUse = true;
			}
			
			m_traceCorrectionsInUse.Value = inUse;
		}

		/// <summary>
		/// Invalidation only; the cell's own value is left alone.
		/// </summary>
		private void UpdateTraceCorrectionsChanged(Cell _cell)
		{
			InvalidateTraceCorrectors();
		}

		/// <summary>
		/// Example: type Trace, gain enabled and gain 10 give m_gainCorrection 10, so CorrectTrace
		/// lowers each point by 10. With the gain disabled it is 0 and the trace receives only the
		/// table sum.
		/// </summary>
		private void UpdateAnyCorrectionsChanged(Cell _cell)
		{
			m_anyCorrectionsChanged.Value = true;
			
			if (m_correctionType.Value == ExternalCorrectionType.Trace &&
			    m_gainEnabled.Value)
				m_gainCorrection = (float)m_gain.Value;
			else
				m_gainCorrection = 0.0f;
		}

		/// <summary>
		/// Called by TraceCorrector.Dispose. A corrector not in the list is ignored, so a second
		/// Dispose changes nothing.
		/// </summary>
		internal void Remove(TraceCorrector tc)
		{
			using (ISDB.BeginImplicitTransaction())
			{
				if (m_traceCorrectors.Contains(tc))
				{
					m_traceCorrectors.Remove(tc);
				}
			}
		}

		private void InitializeTables()
		{
			// Exactly three tables, numbered 1 to 3, giving cell names table1..table3 and display
			// keys CorrectionTable1..CorrectionTable3.
			m_tables = new ICorrectionTable[3];
			for (int i = 0; i < 3; i++)
			{
                int j = i + 1;
				CorrectionTable t = new CorrectionTable(ISDB, j, this);
				t.SetDisplayAttributes("CorrectionTable" + j);
				m_tables[i] = t;
                AddChild(t);
			}
		}

        /// <summary>
        /// Clearing Valid makes each corrector rebuild and re-interpolate on its next Correct call;
        /// nothing is recomputed here.
        /// </summary>
        private void InvalidateTraceCorrectors()
        {
            foreach (TraceCorrector tc in m_traceCorrectors)
            {
                tc.Invalidate();
            }
        }

        /// <summary>
        /// One correction table made of an enable, a label, a sorted list of frequency/gain points
        /// and an interpolation type. It also describes its column layout through ITableInformation
        /// for editing and for CSV load and store.
        /// </summary>
        internal class CorrectionTable : CompositeCell, ICorrectionTable, ITableInformation
        {
            public CorrectionTable(InstrumentStateDatabase db, int index, ExternalCorrectionsCells parent) :
                base(db, "table" + index)
            {
                // Index and parent are stored before CreateChildren, which uses both for the label
                // and the array cell.
                m_index = index;
                m_parent = parent;

                using (ISDB.BeginImplicitTransaction())
                {
                    CreateChildren();
                }
            }

            public override void CreateChildren()
            {
                base.CreateChildren();

                m_enabled = new BooleanCell(ISDB, "enabled", false);
                m_enabled.SetDisplayAttributes("CorrectionTableEnabled");
                AddChild(m_enabled);

                // Default label, such as Ext Loss Table 2 for the second table.
                string lbl = "Ext Loss Table " + m_index;
                m_label = new StringCell(ISDB, "label", lbl, lbl);
                m_label.Defaultable = false;
                AddChild(m_label);

                // Default content is one point at 2e9 Hz with 0 gain, which interpolates to a flat
                // correction of 0.
                RSAArray<CorrectionTableElement> elements = new RSAArray<CorrectionTableElement>(1);
                elements.Count = 1;
                elements[0] = new CorrectionTableElement(2e9, 0.0);

                m_value = new CorrectionTableArrayCell(ISDB, "value", elements, this.m_parent);
                m_value.Defaultable = false;
                AddChild(m_value);

                // Interpolation defaults to Logarithmic.
                m_interpolation =
                    new EnumCell<TraceCorrectionInterpolationType>(ISDB, "interp",
                                                TraceCorrectionInterpolationType.Logarithmic,
                                                TraceCorrectionInterpolationType.Logarithmic);
                m_interpolation.Defaultable = false;
                AddChild(m_interpolation);
            }

            /// <summary>
            /// Makes the table cell depend on its enable and interpolation so that Update runs when
            /// either changes.
            /// </summary>
            public override void CreateDependencies()
            {
                base.CreateDependencies();

                this.MakeDependentOn(m_enabled);
                this.MakeDependentOn(m_interpolation);
            }

            /// <summary>
            /// Refreshes CachedInterpolation only when the enable or the interpolation value
            /// changed. It holds the interpolation while enabled and null while disabled, and
            /// InterpolatedTable compares these values to decide whether to rebuild.
            /// </summary>
            public override void Update()
            {
                base.Update();

                if (ISDB.CellChangeReasonIncludes(m_enabled, ChangeReason.ValueChanged) ||
                    ISDB.CellChangeReasonIncludes(m_interpolation, ChangeReason.ValueChanged))
                {
                    if (m_enabled.Value)
                        m_cachedInterpolation = m_interpolation.Value;
                    else
                        m_cachedInterpolation = null;
                }
            }

            public TraceCorrectionInterpolationType? CachedInterpolation
            {
                get { return m_cachedInterpolation; }
            }

            // Table information interface stuffs

            public IBooleanParameter Enabled
            {
                get { return m_enabled; }
            }

            public IStringParameter Label
            {
                get { return m_label; }
            }

            public IArrayParameter<CorrectionTableElement> Value
            {
                get { return m_value; }
            }

            public IEnumParameter<TraceCorrectionInterpolationType> Interpolation
            {
                get { return m_interpolation; }
            }

            /// <summary>
            /// Writes the given table as CSV through TableLoader inside a transaction.
            /// </summary>
            public void Store(string fileName, Table table)
            {
                using (ISDB.BeginImplicitTransaction())
                {
                    TableLoader.Store(fileName, this, table, TableLoader.Format.CSV);
                }
            }

            /// <summary>
            /// Stores the current points together with the current interpolation.
            /// </summary>
            public void StoreTable(string fileName)
            {
                Store(fileName, GetTable());
            }

            /// <summary>
            /// Returns the table TableLoader produced; LoadTable treats null as nothing loaded.
            /// </summary>
            public Table Load(string fileName)
            {
                using (ISDB.BeginImplicitTransaction())
                {
                    Table table;
                    TableLoader.Load(fileName, this, TableLoader.Format.CSV, out table);
                    return table;
                }
            }

            public SetVal LoadTable(string fileName)
            {
                // A file that gives no table has been reported by the load; the table stays.
                Table table = Load(fileName);
                return table == null ? SetVal.NotSet : SetTable(table);
            }

            /// <summary>
            /// Built from the array cell's default points and the interpolation's default, so it
            /// gives the construction-time single point with Logarithmic interpolation.
            /// </summary>
            public Table GetDefaultTable()
            {
                using (ISDB.BeginImplicitTransaction())
                {
                    return m_value.GetDefaultTable(TraceToXInterpolation(m_interpolation.DefaultValue));
                }
            }

            public Table GetTable()
            {
                using (ISDB.BeginImplicitTransaction())
                {
                    return m_value.GetTable(TraceToXInterpolation(m_interpolation.Value));
                }
            }

            /// <summary>
            /// Interpolation is set before the points, both in one transaction. The result is that
            /// of storing the points, so a table with repeated frequencies returns OutOfRange.
            /// </summary>
            public SetVal SetTable(Table table)
            {
                using (ISDB.BeginImplicitTransaction())
                {
                    m_interpolation.Value = XInterpolationToTrace(table.XInterpolationType);
                    return m_value.SetTable(table);
                }
            }

            // ITableInformation interface stuffs

            public bool LimitSegments
            {
                get { return false; }
            }

            public bool SupportRelative
            {
                get { return false; }
            }

            public bool SupportInterpolation
            {
                get { return true; }
            }

            /// <summary>
            /// Two columns, frequency and loss, which is why Val3Information returns null.
            /// </summary>
            public int NumberColumns
            {
                get { return 2; }
            }

            public int MaxNumberPoints
            {
                get { return m_parent.MaxTablePoints; }
            }

            /// <summary>
            /// At least one point and exactly one segment, matching TableToCorrection, which reads
            /// only the first segment.
            /// </summary>
            public int MinNumberPoints
            {
                get { return 1; }
            }

            public int MaxNumberSegments
            {
                get { return 1; }
            }

            /// <summary>
            /// Frequency column limited to the parent's table frequency range. A new object is
            /// built on each call, so it reflects the current limits.
            /// </summary>
            public IValueInformation Val1Information
            {
                get
                {
                    return new ValueInformation("X: Frequency", true, UnitsType.Hz,
                                   m_parent.MinTableFrequency,
                                   m_parent.MaxTableFrequency,
                                   MetricPrefix.None, RoundMode.None, 7, false);
                }
            }

            public IValueInformation Val2Information
            {
                get
                {
                    // Loss column allowed from -50 to 80 in dBm units.
                    return new ValueInformation("Y: Loss (Atten)", false, UnitsType.dBm,
                         -50, 80, MetricPrefix.None, RoundMode.None, 7, true);
                }
            }

            public IValueInformation Val3Information
            {
                get { return null; }
            }

            /// <summary>
            /// Maps to the table library's interpolation, and any value other than the two listed
            /// falls back to Logarithmic. XInterpolationToTrace is the inverse mapping with the
            /// same fallback.
            /// </summary>
            private XInterpolation TraceToXInterpolation(TraceCorrectionInterpolationType t)
            {
                switch (t)
                {
                    case TraceCorrectionInterpolationType.Logarithmic:
                        return XInterpolation.Logarithmic;

                    case TraceCorrectionInterpolationType.Linear:
                        return XInterpolation.Linear;
                }
                return XInterpolation.Logarithmic;
            }

            private TraceCorrectionInterpolationType XInterpolationToTrace(XInterpolation t)
            {
                switch (t)
                {
                    case XInterpolation.Logarithmic:
                        return TraceCorrectionInterpolationType.Logarithmic;

                    case XInterpolation.Linear:
                        return TraceCorrectionInterpolationType.Linear;
                }
                return TraceCorrectionInterpolationType.Logarithmic;
            }

            /// <summary>
            /// Array cell holding the table's points. Every value it is given is sorted, and a
            /// value with repeated frequencies is rejected.
            /// </summary>
            private class CorrectionTableArrayCell : ArrayCell<CorrectionTableElement>
            {
                /// <summary>
                /// The same array is passed as both current and default value, so GetDefaultTable
                /// returns the construction-time points.
                /// </summary>
                public CorrectionTableArrayCell(InstrumentStateDatabase db, string name, RSAArray<CorrectionTableElement> initVal,
                    ExternalCorrectionsCells parent)
                    : base(db, name, initVal, initVal)
                {
                    m_parent = parent;
                }

                /// <summary>
                /// Each point is saved as an element with an f child followed by a g child.
                /// XmlConvert is used, so the numbers do not depend on culture settings.
                /// </summary>
                protected override void SaveElement(System.Xml.XmlWriter writer, string name, CorrectionTableElement element)
                {
                    writer.WriteStartElement(name);
                    writer.WriteElementString(s_freqName,
                        System.Xml.XmlConvert.ToString(element.Frequency));
                    writer.WriteElementString(s_amplName,
                        System.Xml.XmlConvert.ToString(element.Gain));
                    writer.WriteEndElement();
                }
                /// <summary>
                /// Reads the layout SaveElement writes: it steps into the element, finds f and then
                /// g in that order, and consumes the end tag, leaving the reader after the element.
                /// </summary>
                protected override void RestoreElement(System.Xml.XmlReader reader, string name, out CorrectionTableElement element)
                {
                    reader.Read();
                    XmlHelpers.SkipToNextChildInComplexElement(reader, name, s_freqName);
                    double freq = System.Xml.XmlConvert.ToDouble(reader.ReadElementString(s_freqName));
                    XmlHelpers.SkipToNextChildInComplexElement(reader, name, s_amplName);
                    double ampl = System.Xml.XmlConvert.ToDouble(reader.ReadElementString(s_amplName));
                    reader.ReadEndElement();
                    element = new CorrectionTableElement(freq, ampl);
                }

                protected override string ArrayCellTypeName
                {
                    get { return "CorrectionTable"; }
                }

                /// <summary>
                /// Sorts the array in place before the duplicate check, which compares only
                /// neighbours, so the caller's array is reordered even when the value is rejected.
                /// Repeated frequencies return OutOfRange and nothing is stored.
                /// </summary>
                protected override SetVal setValue(CorrectionTableElement[] val)
                {
                    if (val != null)
                    {
                        Array.Sort(val);
                    }
                    if (DuplicateValues(val) == true)
                    {
                        return SetVal.OutOfRange;
                    }
                    return base.setValue(val);
                }

                /// <summary>
                /// Same rule for RSAArray input, sorted with its own Sort before the same neighbour
                /// check.
                /// </summary>
                protected override SetVal setValue(RSAArray<CorrectionTableElement> val)
                {
                    if (val != null)
                    {
                        val.Sort();
                    }
                    if (DuplicateValues(val) == true)
                    {
                        return SetVal.OutOfRange;
                    }
                    return base.setValue(val);
                }

                /// <summary>
                /// Converts the table's first segment into points and stores them through SetValue,
                /// so the same sorting and duplicate check apply.
                /// </summary>
                public SetVal SetTable(Table t)
                {
                    using (ISDB.BeginImplicitTransaction())
                    {
                        return SetValue(TableToCorrection(t));
                    }
                }

                public Table GetTable(XInterpolation interp)
                {
                    using (ISDB.BeginImplicitTransaction())
                    {
                        return CorrectionToTable(this.m_value, interp);
                    }
                }

                public Table GetDefaultTable(XInterpolation interp)
                {
                    using (ISDB.BeginImplicitTransaction())
                    {
                        return CorrectionToTable(this.m_defaultValue, interp);
                    }
                }

                /// <summary>
                /// Each point becomes a Triplet of frequency, gain and 0 in a single segment
                /// numbered 1. Null points give a null table.
                /// </summary>
                private Table CorrectionToTable(RSAArray<CorrectionTableElement> elements,
                    XInterpolation interp)
                {
                    if (elements != null)
                    {
                        Triplet[] points = new Triplet[elements.Count];
                        for (int i = 0; i < elements.Count; i++)
                        {
                            points[i] = new Triplet(elements[i].Frequency, elements[i].Gain, 0.0);
                        }
                        Segment[] segments = new Segment[]
                            { new Segment(1, points) };
                        return new Table(segments, true, interp);
                    }
                    return null;
                }

                /// <summary>
                /// Only segment 0 is read: Val1 becomes frequency, Val2 becomes gain and Val3 is
                /// ignored. A null table gives null.
                /// </summary>
                private CorrectionTableElement[] TableToCorrection(Table table)
                {
                    CorrectionTableElement[] e = null;
                    if (table != null)
                    {
                        Triplet[] points = table.Segments[0].Points;
                        e = new CorrectionTableElement[points.Length];
                        for (int i = 0; i < points.Length; i++)
                        {
                            e[i] = new CorrectionTableElement(points[i].Val1, points[i].Val2);
                        }
                    }
                    return e;
                }

                /// <summary>
                /// Neighbour comparison on sorted input; for example, frequencies 1e9, 2e9, 2e9
                /// report a repeat at index 1. Null or a single point never counts as repeated.
                /// Keeping frequencies distinct stops ComputeTableSlope from dividing by zero.
                /// </summary>
                private bool DuplicateValues(CorrectionTableElement[] val)
                {
                    bool dupes = false;
                    if (val != null && val.Length > 1)
                    {
                        for (int i = 0; i < val.Length - 1; i++)
                        {
                            if (val[i].Frequency == val[i + 1].Frequency)
                            {
                                dupes = true;
                                break;
                            }
                        }
                    }
                    return dupes;
                }

                /// <summary>
                /// Same check for RSAArray values.
                /// </summary>
                private bool DuplicateValues(RSAArray<CorrectionTableElement> val)
                {
                    bool dupes = false;
                    if (val != null && val.Count > 1)
                    {
                        for (int i = 0; i < val.Count - 1; i++)
                        {
                            if (val[i].Frequency == val[i + 1].Frequency)
                            {
                                dupes = true;
                                break;
                            }
                        }
                    }
                    return dupes;
                }

                private ExternalCorrectionsCells m_parent;

                /// <summary>
                /// Child element names for frequency and gain. RestoreElement looks for these
                /// names, so state saved under other names would not restore.
                /// </summary>
                private static string s_freqName = "f";
                private static string s_amplName = "g";

                /// <summary>
                /// Minimal ISegment carrying a number and its points, with no limit type.
                /// </summary>
                private class Segment : ISegment
                {
                    public Segment(int number, Triplet[] points)
                    {
                        this.m_number = number;
                        this.m_points = points;
                    }

                    public int Number
                    {
                        get { return m_number; }
                    }

                    public WhichLimit LimitType
                    {
                        get { return WhichLimit.NA; }
                    }

                    public Triplet[] Points
                    {
                        get { return m_points; }
                    }

                    private int m_number;
                    private Triplet[] m_points;
                }
            }


            private ExternalCorrectionsCells m_parent;

            // Enabled for this correction table
            private BooleanCell m_enabled;

            // Label for this correction table
            private StringCell m_label;

            // Value for this correction table
            private CorrectionTableArrayCell m_value;

            // Interpolation type in which this trace correction is to be performed
            private EnumCell<TraceCorrectionInterpolationType> m_interpolation;

            private int m_index;
            /// <summary>
            /// Null while the table is disabled; otherwise the interpolation as of the last enable
            /// or interpolation change.
            /// </summary>
            private TraceCorrectionInterpolationType? m_cachedInterpolation = null;
        }

        /// <summary>
        /// Applies the summed corrections to traces. It keeps one cached array of the enabled
        /// tables' values at each trace point and rebuilds it only when validity, the sweep, the
        /// units or the table interpolations change.
        /// </summary>
        internal class TraceCorrector : ITraceCorrector
        {
            public TraceCorrector(ExternalCorrectionsCells parent)
            {
                m_parent = parent;
                m_interpolatedTable = new InterpolatedTable();
            }

            public void Invalidate()
            {
                using (m_parent.ISDB.BeginImplicitTransaction())
                    m_interpolatedTable.Valid = false;
            }

            /// <summary>
            /// Swept form: startFreq to stopFreq is spread evenly over the trace's points.
            /// </summary>
            public void Correct(FloatArray trace, UnitsType yUnits, double startFreq, double stopFreq)
            {
                int numPoints = trace.Count;

                InterpolateTables(numPoints, yUnits, startFreq, stopFreq);

                CorrectTrace(trace);
            }

            /// <summary>
            /// Single-frequency form: start equals stop, so one correction value is computed and
            /// added to every point.
            /// </summary>
            public void Correct(FloatArray trace, UnitsType yUnits, double freq)
            {
                int numPoints = trace.Count;

                InterpolateTables(numPoints, yUnits, freq, freq);

                CorrectTrace(trace);
            }

            /// <summary>
            /// Unregisters from the parent so later changes no longer reach this corrector.
            /// </summary>
            public void Dispose()
            {
                if (m_parent != null)
                {
                    m_parent.Remove(this);
                }
            }

            /// <summary>
            /// A stale result means ValuesStale has already zeroed the cache, and each enabled
            /// table is then added in. When the cache is not stale, the previous sums are reused
            /// untouched.
            /// </summary>
            private void InterpolateTables(int numPoints, UnitsType yUnits,
                double startX, double stopX)
            {
                using (m_parent.ISDB.BeginImplicitTransaction())
                {
                    if (m_interpolatedTable.ValuesStale(numPoints,
                        startX, stopX,
                        yUnits, m_parent.CorrectionTables))
                    {
                        // DoInterpolation adds into the cache, so this loop must run only after
                        // the reset that a stale result implies; running it on a valid cache would
                        // count each table twice.
                        for (int i = 0; i < m_parent.CorrectionTables.Length; i++)
                        {
                            InterpolateTable(i);
                        }
                    }
                }
            }

            /// <summary>
            /// Skips disabled tables, and every table when the type is not Trace, leaving their
            /// contribution at zero.
            /// </summary>
            private void InterpolateTable(int index)
            {
                ICorrectionTable table = m_parent.CorrectionTables[index];
                // Check if this correction table is to be used or not
                if (table.Enabled.Value == true &&
                    m_parent.CorrectionType.Value == ExternalCorrectionType.Trace)
                {
                    DoInterpolation(table);
                }
            }

            // Do a linear interpolation of the correction table
            private void DoInterpolation(ICorrectionTable correctionTable)
            {
                // Walks the cache points in order and moves through the table segments forward
                // only, so each segment is located once.
                RSAArray<CorrectionTableElement> table = correctionTable.Value.GetValue();
                bool logInterpolation =
                    (correctionTable.Interpolation.Value == TraceCorrectionInterpolationType.Logarithmic);

                // An empty table adds nothing, and FindTableElement needs at least one point.
                if (table.Count > 0)
                {
                    double xIncrement = m_interpolatedTable.XIncrement;
                    CorrectionTableElement point1, point2;
                    double x = m_interpolatedTable.StartX;

                    int tableIndex = FindTableElement(table, x);
                    double slope = ComputeTableSlope(table, tableIndex, logInterpolation, out point1, out point2);

                    for (int pointIndex = 0; pointIndex < m_interpolatedTable.Table.Count; pointIndex++)
                    {
                        // Example: StartX 1e9, XIncrement 1e8 and pointIndex 5 give x2 = 1.5e9.
                        double x2 = x + pointIndex * xIncrement;  //next point
                        // Once x passes the current segment's upper point, the segment index moves
                        // forward to the segment that holds x, past every table entry below it. It
                        // stops at the last entry.
                        while (x2 > point2.Frequency && tableIndex < table.Count - 1)
                        {
                            tableIndex++;
                            slope = ComputeTableSlope(table, tableIndex, logInterpolation, out point1, out point2);
                        }
                        // Below the first point the first gain is held, and above the last point
                        // the last gain is held, so the correction is flat outside the table.
                        if (x2 <= point1.Frequency)
                        {
                            m_interpolatedTable.Table[pointIndex] += (float)point1.Gain;
                        }
                        else if (x2 > point2.Frequency)
                        {
                            m_interpolatedTable.Table[pointIndex] += (float)point2.Gain;
                        }
                        else
                        {
                            // Example with points (1e9, 0) and (2e9, 10) at x2 = 1.5e9: the linear
                            // slope of 1e-8 per Hz times 0.5e9 gives 5, and the logarithmic slope
                            // of 10 / log10(2) ≈ 33.2 times log10(1.5) ≈ 0.176 gives about 5.85.
                            double dx = logInterpolation ?
                                Math.Log10(x2) - Math.Log10(point1.Frequency) :
                                (x2 - point1.Frequency);
                            m_interpolatedTable.Table[pointIndex] +=
                                (float)(point1.Gain + slope * dx);
                        }
                    }
                }
            }

            /// <summary>
            /// Returns the index of the segment start for x: 0 at or below the first frequency, the
            /// last index at or above the last frequency, and otherwise the last point whose
            /// frequency is at or below x. Example: for 1e9, 2e9, 3e9, both x = 2.5e9 and x = 2e9
            /// give 1.
            /// </summary>
            private int FindTableElement(RSAArray<CorrectionTableElement> table, double x)
            {
                int i = 0;
                if (x <= table[0].Frequency)
                {
                    i = 0;
                }
                else if (x >= table[table.Count - 1].Frequency)
                {
                    i = table.Count - 1;
                }
                else
                {
                    for (int j = 0; j < table.Count; j++)
                    {
                        if (x < table[j].Frequency)
                        {
                            i = j - 1;
                            break;
                        }
                    }
                }
                return i;
            }

            /// <summary>
            /// Returns the slope between points index and index+1, per Hz or per decade depending
            /// on the mode, and outputs both points. At the last index both outputs are that point
            /// and the slope stays 1.0, which DoInterpolation never uses because it holds the gain
            /// flat there.
            /// </summary>
            private double ComputeTableSlope(RSAArray<CorrectionTableElement> table, int index, bool logInterpolation,
                out CorrectionTableElement e1, out CorrectionTableElement e2)
            {
                double slope = 1.0;

                e1 = e2 = null;
                if (index < table.Count)
                {
                    e1 = table[index];
                }

                if (index < table.Count - 1)
                {
                    e2 = table[index + 1];

                    double dx = logInterpolation ?
                        Math.Log10(e2.Frequency) - Math.Log10(e1.Frequency) :
                       (e2.Frequency - e1.Frequency);

                    // Distinct frequencies, enforced by the array cell, keep dx from being zero.
                    slope = (e2.Gain - e1.Gain) / dx;
                }
                else
                {
                    e2 = table[index];
                }
                return slope;
            }

            /// <summary>
            /// Adds the cached sum minus the flat gain to each trace point.
            /// </summary>
            private void CorrectTrace(FloatArray trace)
            {
                float minusGain = m_parent.GainCorrectionForTrace;
                FloatArray externalCorrection = m_interpolatedTable.Table;

                int tableSize = externalCorrection.Count;

                // Use cached table if exists
                if (tableSize == trace.Count)
                {
                    // Example: a trace value of -40 with a cached sum of 3 and a gain correction
                    // of 10 becomes -40 + 3 - 10 = -47.
                    for (int i = 0; i < trace.Count; i++)
                        trace[i] += externalCorrection[i] - minusGain;
                }
                //single point with fixed correction
                else if (tableSize == 1 && m_interpolatedTable.SinglePointCorrection)
                {
                    // In single-point mode the one cached value is applied to every point of the
                    // trace.
                    float externalCorrectionPoint = m_interpolatedTable.Table[0] - minusGain;

                    for (int i = 0; i < trace.Count; i++)
                        trace[i] += externalCorrectionPoint;
                }
                else
                {
                    // Any other size mismatch between the cache and the trace throws.
                    throw new InvalidOperationException("Trace Correction Error");
                }
            }

            private ExternalCorrectionsCells m_parent;
            // Contains the values for all correction tables added together
            private InterpolatedTable m_interpolatedTable;

            /// <summary>
            /// Cached per-point sum of the enabled tables, together with the parameters it was
            /// built for. Valid starts false, so the first request always rebuilds it.
            /// </summary>
            private class InterpolatedTable
            {
                // X value of the first point represented by this table (the set of values)
                public double StartX = -1;

                // X value of the last point represented by this table (the set of values)
                public double StopX = -1;

                // Each element in this table represents a composite of the value of the correction tables
                public FloatArray Table = new FloatArray(0);

                // Y units
                public UnitsType YUnits = UnitsType.dBm;

                // Whether or not we need to do a single point correction (i.e. we are in zero span mode)
                public bool SinglePointCorrection = false;

                // Valid flag
                public bool Valid = false;

                // The interpolation of the tables when last interpolated
                public TraceCorrectionInterpolationType?[] Interpolations = null;

                /// <summary>
                /// Returns true and resets the cache when it no longer matches the request, and the
                /// caller must then refill it. The cache is stale when invalid, when start, stop or
                /// y units differ, or when any table's cached interpolation differs from the
                /// recorded one, including enabling or disabling, which moves it to or from null.
                /// In swept mode a different point count also makes it stale; in single-point mode
                /// the count is not compared because the cache holds one value.
                /// </summary>
                public bool ValuesStale(int numPoints, double startX, double stopX,
                                        UnitsType yUnits,
                                        ICorrectionTable[] tables)
                {
                    // A missing or differently sized record counts as a change.
                    bool numInterpsChanged = Interpolations == null || Interpolations.Length != tables.Length;
                    if (!numInterpsChanged)
                    {
                        // Check if a table's interpolation has changed
                        for (int i = 0; i < tables.Length; i++)
                        {
                            TraceCorrectionInterpolationType? thisInterp = Interpolations[i];
                            // Every table here is a CorrectionTable created by InitializeTables,
                            // so the cast yields its cached interpolation.
                            TraceCorrectionInterpolationType? thatInterp =
                                (tables[i] as CorrectionTable).CachedInterpolation;
                            // Should just be for a table removal
                            if (thisInterp != thatInterp ||
                                ((thisInterp == null) != (thatInterp == null)))
                            {
                                numInterpsChanged = true;
                                break;
                            }
                        }
                    }

                    // Example: a sweep moved from 1e9–2e9 to 1e9–3e9 with the same point count is
                    // stale because StopX differs.
                    bool stale = !Valid ||
                                 ((startX != stopX) && numPoints != Table.Count) ||
                                 ((startX != StartX) ||
                                  (stopX != StopX) ||
                                  (yUnits != YUnits) ||
                                  numInterpsChanged);
                    if (stale == true)
                    {
                        Initialize(numPoints, startX, stopX, yUnits, tables);
                    }

                    return stale;
                }

                /// <summary>
                /// Sizes the cache, records the tables' interpolations and the request parameters,
                /// marks the cache valid and zeroes every entry so the tables can be added in.
                /// </summary>
                private void Initialize(int numPoints, double startX, double stopX,
                    UnitsType yUnits, ICorrectionTable[] tables)
                {
                    // when the start and stop frequencies are the same, only
                    // apply one correction because the normal procedure will cause
                    // applying the correction multiple times
                    if (startX == stopX)
                    {
                        // When startX equals stopX the cache holds one value whatever numPoints
                        // is.
                        Table.Count = 1;
                        SinglePointCorrection = true;
                    }
                    else
                    {
                        Table.Count = numPoints;
                        SinglePointCorrection = false;
                    }

                    if (tables != null)
                    {
                        if (Interpolations == null || Interpolations.Length != tables.Length)
                            Interpolations = new TraceCorrectionInterpolationType?[tables.Length];

                        // Records each table's current cached interpolation for the next
                        // comparison.
                        for (int i = 0; i < Interpolations.Length; i++)
                        {
                            Interpolations[i] = (tables[i] as CorrectionTable).CachedInterpolation;
                        }
                    }

                    StartX = startX;
                    StopX = stopX;
                    YUnits = yUnits;
                    Valid = true;

                    // Zeroing is required because DoInterpolation only adds.
                    for (int i = 0; i < Table.Count; i++)
                    {
                        Table[i] = 0;
                    }
                }

                /// <summary>
                /// Spacing between cache points; for example, 1e9 to 2e9 over 11 points gives 1e8.
                /// With one point it is 0, so the single entry uses StartX.
                /// </summary>
                public double XIncrement
                {
                    get
                    {
                        if (Table.Count > 1)
                            return (StopX - StartX) / (Table.Count - 1);
                        else
                            return 0;
                    }
                }
            }
        }

        /// <summary>
        /// Set by SourceSettings, and false until a source that supports data corrections is given.
        /// </summary>
        private bool m_dataCorrectionsSupported;
        /// <summary>
        /// Its value is written only by UpdateTraceCorrectionsInUse.
        /// </summary>
        private BooleanCell m_traceCorrectionsInUse;
		// External gain correction tables
		private ICorrectionTable[] m_tables;
		// External gain correction
		private NumericCell m_gain;
		// External gain correction valid
		private BooleanCell m_gainEnabled;
		// Type that the correction table takes
        private EnumCell<ExternalCorrectionType> m_correctionType;
		// Changed flag
		private BooleanCell m_traceCorrectionsChanged;
		// Anything changed flag
		private BooleanCell m_anyCorrectionsChanged;

        // Min and max frequencies that the correction table values must
        // fall between
        private double m_minFreq, m_maxFreq = 1e11;

		// List of active trace correctors
		private List<TraceCorrector> m_traceCorrectors =
			new List<TraceCorrector>();

		// Gain correct of the trace including gain offset
        private float m_gainCorrection;
	}
}
