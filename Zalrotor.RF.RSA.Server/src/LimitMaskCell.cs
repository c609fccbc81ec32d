/*
 * Holds a limit mask as a list of upper and lower segments of x/y points and tests a waveform
 * trace against it, point by point. Segments can be stored relative to an x and a y reference.
 * GetSegments adds those references when absolute segments are asked for, and Operation always
 * tests against the absolute ones. SetSegments replaces the whole mask in one transaction with one
 * value change notice, and Restore rebuilds the mask through that same call. Save and Restore use
 * the same element names and order, after the limit value that the base cell writes and reads.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.RSA.Server
{
    /// <summary>
    /// The limit of a mask search: upper and lower limit segments over the x axis of a trace. The
    /// operation finds the trace points outside (or inside) the mask.
    /// </summary>
    public class LimitMaskCell : LimitObjectCell, ILimitMask
    {
        /// <summary>
        /// All segments of both kinds sit in one array, in the order they were set; the kind of
        /// each is its SegmentType. It starts empty, so a fresh mask yields no segments and every
        /// trace point counts as inside.
        /// </summary>
        private LimitMaskSegment[] m_segments = new LimitMaskSegment[0];
        private UnitsType m_xUnits = UnitsType.Hz;
        private UnitsType m_yUnits = UnitsType.dBm;
        /// <summary>
        /// When false, segment x values are offsets from m_xReference; m_absoluteY works the same
        /// way with m_yReference.
        /// </summary>
        private bool m_absoluteX = true;
        private bool m_absoluteY = true;
        /// <summary>
        /// Only GetSegments reads these references, when a relative axis is read as absolute; Save
        /// does not write them.
        /// </summary>
        private double m_xReference;
        private float m_yReference;
        /// <summary>
        /// These axis descriptions are handed out through XDomainInformation and
        /// YDomainInformation. The defaults span 0 to 1e12 Hz and -300 to 300 dBm until
        /// SetAxisInformation replaces them.
        /// </summary>
        private ArrayResultDomain m_xDomain = new ArrayResultDomain(DomainAxis.x, "Frequency", UnitsType.Hz, 0, 1e12, MetricPrefix.Auto, RoundMode.Significant, 6);
        private ArrayResultDomain m_yDomain = new ArrayResultDomain(DomainAxis.y, "Amplitude", UnitsType.dBm, -300, 300, MetricPrefix.None, RoundMode.Decimal, 2);
        /// <summary>
        /// Save and Restore share these element and attribute names, so a change on one side must
        /// match the other or archives written before the change no longer read.
        /// </summary>
        private static string s_xUnitsElementName = "XUnits";
        private static string s_yUnitsElementName = "YUnits";
        private static string s_absoluteXElementName = "AbsoluteX";
        private static string s_absoluteYElementName = "AbsoluteY";
        private static string s_segmentElementName = "Segment";
        private static string s_typeAttributeName = "type";
        private static string s_xElementName = "x";
        private static string s_yElementName = "y";

        public LimitMaskCell(InstrumentStateDatabase db, string name, ISearchSystemInternal search)
            : base(db, name, search)
        {
            m_cellType = "LimitMask";
        }

        /// <summary>
        /// Chooses whether Operation reports the points outside the mask (OutsideMask) or the
        /// points inside it (any other value).
        /// </summary>
        internal ArrayLimitComparison Comparison { get; set; }

        /// <summary>
        /// The cell itself is the limit value, so callers reach the segments through the ILimitMask
        /// members.
        /// </summary>
        public override object LimitValue { get { return this; } }

        public LimitMaskSegment[] UpperSegments { get { return GetUpperSegments(true); } }
        public LimitMaskSegment[] LowerSegments { get { return GetLowerSegments(true); } }
        /// <summary>
        /// The counts skip the reference offset, because it does not change how many segments there
        /// are.
        /// </summary>
        public int UpperSegmentsCount { get { return GetSegments(WhichLimit.Upper, false).Length; } }
        public int LowerSegmentsCount { get { return GetSegments(WhichLimit.Lower, false).Length; } }
        public UnitsType XUnits { get { return m_xUnits; } }
        public UnitsType YUnits { get { return m_yUnits; } }
        public bool AbsoluteX { get { return m_absoluteX; } }
        public bool AbsoluteY { get { return m_absoluteY; } }
        public ArrayResultDomain XDomainInformation { get { return m_xDomain; } }
        public ArrayResultDomain YDomainInformation { get { return m_yDomain; } }
        public LimitMaskSegment[] GetUpperSegments(bool absoluteSegments) { return GetSegments(WhichLimit.Upper, absoluteSegments); }
        public LimitMaskSegment[] GetLowerSegments(bool absoluteSegments) { return GetSegments(WhichLimit.Lower, absoluteSegments); }

        /// <summary>Relative segments read as absolute are moved by the x and y references.</summary>
        private LimitMaskSegment[] GetSegments(WhichLimit type, bool absoluteSegments)
        {
            List<LimitMaskSegment> segments = new List<LimitMaskSegment>();
            foreach (LimitMaskSegment s in m_segments)
            {
                if (s.SegmentType != type)
                    continue;
                // The offsets apply only when absolute segments are asked for and that axis is
                // stored relative. For example, with x relative and m_xReference at 1e9, a point
                // at -5e6 becomes 995e6, while y stays as stored when AbsoluteY is true.
                double dx = absoluteSegments && !m_absoluteX ? m_xReference : 0;
                double dy = absoluteSegments && !m_absoluteY ? m_yReference : 0;
                // Each call builds new points and segments, so callers can change the result
                // without touching m_segments. Only x and yMaximum carry over, and the third value
                // is 0.
                Triplet[] points = new Triplet[s.Points.Count];
                for (int i = 0; i < points.Length; i++)
                    points[i] = new Triplet(s.Points[i].x + dx, s.Points[i].yMaximum + dy, 0);
                segments.Add(new LimitMaskSegment(m_xUnits, m_yUnits, type, points));
            }
            return segments.ToArray();
        }

        /// <summary>
        /// Replaces the whole mask. The transaction and the single Changed call make the units,
        /// flags and segments change together for listeners. The array is kept by reference, not
        /// copied.
        /// </summary>
        public void SetSegments(bool absoluteX, bool absoluteY, UnitsType xUnits, UnitsType yUnits, LimitMaskSegment[] segments)
        {
            using (ISDB.BeginImplicitTransaction())
            {
                m_absoluteX = absoluteX;
                m_absoluteY = absoluteY;
                m_xUnits = xUnits;
                m_yUnits = yUnits;
                m_segments = segments;
                Changed(ChangeReason.ValueChanged);
            }
        }

        /// <summary>
        /// Replaces only the axis descriptions, with no transaction and no change notice, as with
        /// the unit and reference setters below.
        /// </summary>
        public void SetAxisInformation(ArrayResultDomain xAxis, ArrayResultDomain yAxis)
        {
            m_xDomain = xAxis;
            m_yDomain = yAxis;
        }

        public void SetXUnits(UnitsType units) { m_xUnits = units; }
        public void SetYUnits(UnitsType units) { m_yUnits = units; }
        /// <summary>
        /// A new reference shows in the next GetSegments or Operation call, since both read it each
        /// time.
        /// </summary>
        public void SetYReference(float y) { m_yReference = y; }
        public void SetXReference(double x) { m_xReference = x; }

        /// <summary>No caller loads or stores through the mask: the table editor goes through LimitMaskLoader and TableLoader.</summary>
        public void Load(string fileName) { throw new NotSupportedException(); }
        public void Store(string fileName) { throw new NotSupportedException(); }

        /// <summary>Expresses a segment read in the given units in the mask's units.</summary>
        public ISegment ConvertSegment(ISegment segment, UnitsType xUnits, UnitsType yUnits)
        {
            // When both axes already use the mask's units, the segment is returned as it is, with
            // no copy.
            if (xUnits == m_xUnits && yUnits == m_yUnits)
                return segment;
            // Wraps the points with the given units so the conversions below read them from those
            // units into the mask's.
            LimitMaskSegment s = new LimitMaskSegment(xUnits, yUnits, segment.LimitType, segment.Points);
            Triplet[] points = new Triplet[s.Points.Count];
            for (int i = 0; i < points.Length; i++)
                points[i] = new Triplet(s.Points.ConvertX(s.Points[i].x, xUnits, m_xUnits), s.Points.ConvertY(s.Points[i].yMaximum, yUnits, m_yUnits), 0);
            // The converted segment keeps the input's number and limit type.
            return new TableSegment(segment.Number, segment.LimitType, points);
        }

        /// <summary>After the limit value: the units, the absolute flags and each segment's points as the mask holds them.</summary>
        public override void Save(CellArchive archive, SaveSubset saveWhat)
        {
            // The base writes the limit value first, and Restore relies on that order.
            base.Save(archive, saveWhat);
            archive.Writer.WriteElementString(s_xUnitsElementName, m_xUnits.ToString());
            archive.Writer.WriteElementString(s_yUnitsElementName, m_yUnits.ToString());
            archive.Writer.WriteElementString(s_absoluteXElementName, XmlConvert.ToString(m_absoluteX));
            archive.Writer.WriteElementString(s_absoluteYElementName, XmlConvert.ToString(m_absoluteY));
            // Segments are written as stored, relative or not, in the mask's units, with one x
            // element followed by one y element per point.
            foreach (LimitMaskSegment s in m_segments)
            {
                archive.Writer.WriteStartElement(s_segmentElementName);
                archive.Writer.WriteAttributeString(s_typeAttributeName, s.SegmentType.ToString());
                for (int i = 0; i < s.Points.Count; i++)
                {
                    archive.Writer.WriteElementString(s_xElementName, XmlConvert.ToString(s.Points[i].x));
                    archive.Writer.WriteElementString(s_yElementName, XmlConvert.ToString(s.Points[i].yMaximum));
                }
                // A full end tag keeps an empty segment as a start and end pair, which the
                // ReadStartElement and ReadEndElement calls in Restore expect. A self-closing
                // element would leave no end tag to read.
                archive.Writer.WriteFullEndElement();
            }
        }

        /// <summary>After the limit value: the units, the absolute flags and the segments that Save wrote.</summary>
        public override void Restore(CellArchive archive, SaveSubset restoreWhat)
        {
            // Reads the limit value back before the mask's own elements, in the order Save wrote
            // them.
            base.Restore(archive, restoreWhat);
            // Skips whitespace and other non-content nodes so the next ReadElementString starts on
            // an element; each named read throws if the element there has another name.
            archive.Reader.MoveToContent();
            // Enum.Parse is case-sensitive here and throws on a name that is not a UnitsType
            // member.
            UnitsType xUnits = (UnitsType)Enum.Parse(typeof(UnitsType), archive.Reader.ReadElementString(s_xUnitsElementName));
            UnitsType yUnits = (UnitsType)Enum.Parse(typeof(UnitsType), archive.Reader.ReadElementString(s_yUnitsElementName));
            bool absoluteX = XmlConvert.ToBoolean(archive.Reader.ReadElementString(s_absoluteXElementName));
            bool absoluteY = XmlConvert.ToBoolean(archive.Reader.ReadElementString(s_absoluteYElementName));
            List<LimitMaskSegment> segments = new List<LimitMaskSegment>();
            archive.Reader.MoveToContent();
            // Each Segment's type attribute must name a WhichLimit member, or Enum.Parse throws.
            while (archive.AtElement(s_segmentElementName))
            {
                WhichLimit type = (WhichLimit)Enum.Parse(typeof(WhichLimit), archive.Reader.GetAttribute(s_typeAttributeName));
                List<Triplet> points = new List<Triplet>();
                archive.Reader.ReadStartElement(s_segmentElementName);
                archive.Reader.MoveToContent();
                // Each x element must be followed by its y element, as Save writes them.
                while (archive.AtElement(s_xElementName))
                {
                    double x = XmlConvert.ToDouble(archive.Reader.ReadElementString(s_xElementName));
                    points.Add(new Triplet(x, XmlConvert.ToDouble(archive.Reader.ReadElementString(s_yElementName)), 0));
                    archive.Reader.MoveToContent();
                }
                archive.Reader.ReadEndElement();
                segments.Add(new LimitMaskSegment(xUnits, yUnits, type, points.ToArray()));
                archive.Reader.MoveToContent();
            }
            // Going through SetSegments replaces the mask in one transaction with one value change
            // notice.
            SetSegments(absoluteX, absoluteY, xUnits, yUnits, segments.ToArray());
        }

        public event EventHandler ValueChanged
        {
            add { addEvent(value, ChangeReason.ValueChanged); }
            remove { removeEvent(value, ChangeReason.ValueChanged); }
        }

        /// <summary>
        /// One match per trace point outside the mask (above an upper or below a lower segment
        /// where the segment covers the point), or inside it, as the comparison asks.
        /// </summary>
        public override ISearchResult[] Operation(IResult source)
        {
            // A source that is not a waveform leaves trace null, so the loop does not run and no
            // result is returned.
            IWaveformResult trace = source as IWaveformResult;
            SearchResult result = new SearchResult(source.ResultInformation);
            // These are absolute segments, so relative masks are tested at the current x and y
            // references.
            LimitMaskSegment[] upper = UpperSegments, lower = LowerSegments;
            for (int i = 0; trace != null && i < trace.Count; i++)
            {
                WaveformPoint p = trace[i];
                bool outside = false;
                // A point is outside if it lies above any upper segment or below any lower segment
                // that covers its x, checked in the trace's x and y units. For example, with an
                // upper segment at -20 dBm there, a point at -15 dBm is outside and one at -25 dBm
                // is not.
                foreach (LimitMaskSegment s in upper)
                    outside |= s.ValidX(p.x, trace.XUnits) && p.yMaximum > s.GetValue(p.x, trace.XUnits, trace.YUnits);
                foreach (LimitMaskSegment s in lower)
                    outside |= s.ValidX(p.x, trace.XUnits) && p.yMaximum < s.GetValue(p.x, trace.XUnits, trace.YUnits);
                // With OutsideMask, points where outside is true match; with any other comparison,
                // points where it is false match.
                if (outside == (Comparison == ArrayLimitComparison.OutsideMask))
                {
                    TimeStamp begin, end;
                    // Each match spans a single x, with the input data range the trace gives for
                    // that x.
                    trace.GetInputDataRange(p.x, p.x, out begin, out end);
                    result.AddContext(new SearchContext("Mask", p.x, p.x, begin, end));
                }
            }
            // All matches go into one SearchResult, which is returned only when it holds at least
            // one match.
            return result.Matches.Length > 0 ? new ISearchResult[] { result } : new ISearchResult[0];
        }

        /// <summary>
        /// A plain ISegment for the converted points of ConvertSegment; its values are fixed at
        /// construction.
        /// </summary>
        private class TableSegment : ISegment
        {
            public TableSegment(int number, WhichLimit limitType, Triplet[] points) { Number = number; LimitType = limitType; Points = points; }
            public int Number { get; private set; }
            public WhichLimit LimitType { get; private set; }
            public Triplet[] Points { get; private set; }
        }
    }
}
