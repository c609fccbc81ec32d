/*
 * Keeps one marker's state: a position per x domain, its enabled, active, delta and
 * track-reference flags, a reference marker for delta values, and one MeasurementMarker child per
 * measurement view. Positioning calls convert positions into a trace's units and let the trace
 * set, quantize or search them. Store then converts them back into each domain's units, raises
 * XValueChanged once and tells every measurement marker. Enabling, disabling and reference changes
 * are passed on to the measurement markers, and the parent MarkersCell is asked to settle which
 * marker is active.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.RSA.Server
{
    /// <summary>
    /// One marker (the reference marker or a numbered one): its position in each x domain, enabled,
    /// active and delta state, and one MeasurementMarker per measurement view it is shown in.  The
    /// traces do the searching; positions are kept in the units of each x domain.
    /// </summary>
    public class MarkerCell : CompositeCell, IMarkerParameter
    {
        /// <summary>
        /// Each event has its own change reason, so listeners subscribe to one kind of change
        /// without hearing the others.
        /// </summary>
        private const ChangeReason s_activeChanged = ChangeReason.Change5;
        private const ChangeReason s_xValueChanged = ChangeReason.Change6;
        private const ChangeReason s_enabledChanged = ChangeReason.Change7;
        private const ChangeReason s_trackReferenceChanged = ChangeReason.Change8;

        /// <summary>
        /// The constructor sets this once, and every positioning call passes it to identify this
        /// marker to the trace.
        /// </summary>
        private int m_number;
        private bool m_isReference;
        private IMarkerTraceAssociations m_traces;
        private MarkersCell m_markers;
        /// <summary>
        /// Holds one position per x domain given to the constructor, in that order; no domain is
        /// added later.
        /// </summary>
        private MarkerXDomainCollection m_xs = new MarkerXDomainCollection();
        /// <summary>
        /// Keyed by measurement view identifier; each value is also a child cell of this marker.
        /// </summary>
        private Dictionary<string, MeasurementMarker> m_measurementMarkers = new Dictionary<string, MeasurementMarker>();
        /// <summary>
        /// This is the marker that delta values are measured from. When it is null, DeltaXValue
        /// reads 0 and Delta reads false.
        /// </summary>
        private MarkerCell m_reference;
        private MarkerMode m_mode = MarkerMode.Absolute;
        private bool m_enabled;
        private bool m_active;
        private bool m_trackReference;
        // The width a marker drag sets for its own search (50 pixels about the cursor); a search
        // without one, as the plot's Marker to peak, spans the whole trace.
        private double m_localPeakSearchWidth = double.PositiveInfinity;

        /// <summary>
        /// The marker's position in one x domain.
        /// </summary>
        public class MarkerXDomain : RemotableObject, IMarkerXDomain
        {
            private MarkerCell m_marker;
            private IXDomainDescription m_info;
            /// <summary>
            /// Holds two increment sizes, indexed by the policy set cast to int, so only sets 0 and
            /// 1 fit.
            /// </summary>
            private double[] m_incrementSize = new double[2];
            /// <summary>
            /// This is internal so MarkerCell can write it in Store and read it for the reference
            /// without the transaction the property takes.
            /// </summary>
            internal double m_xValue;

            public MarkerXDomain(MarkerCell marker, IXDomainDescription info)
            {
                m_marker = marker;
                m_info = info;
                // A new marker starts at the domain's default position.
                m_xValue = info.DefaultValue;
            }

            public IXDomainDescription Info
            {
                get { return m_info; }
            }

            public double XValue
            {
                get { using (m_marker.ISDB.BeginImplicitTransaction()) return m_xValue; }
            }

            public bool XValueValid
            {
                // Every position kept here counts as valid.
                get { return true; }
            }

            /// <summary>
            /// Position relative to the reference marker.
            /// </summary>
            public double DeltaXValue
            {
                get
                {
                    using (m_marker.ISDB.BeginImplicitTransaction())
                    {
                        MarkerXDomain reference = ReferenceDomain;
                        // A marker at 1.5e9 with the reference at 1.0e9 gives 0.5e9. Without a
                        // reference, or with one lacking this domain, the value is 0.
                        return reference == null ? 0 : m_xValue - reference.m_xValue;
                    }
                }
            }

            public bool DeltaXValueValid
            {
                // This is false exactly when DeltaXValue falls back to 0.
                get { using (m_marker.ISDB.BeginImplicitTransaction()) return ReferenceDomain != null; }
            }

            private MarkerXDomain ReferenceDomain
            {
                // Matches by this domain's description in the reference marker's collection, so
                // the delta compares positions in the same domain.
                get { return m_marker.m_reference == null ? null : m_marker.m_reference.m_xs.Find(m_info); }
            }

            public SetVal SetIncrementSize(IncrementPolicySet policySet, double fixedIncrementSize)
            {
                using (m_marker.ISDB.BeginImplicitTransaction())
                {
                    // Setting the same size again reports NoChange; neither path raises a change
                    // notice.
                    if (m_incrementSize[(int)policySet] == fixedIncrementSize)
                    {
                        return SetVal.NoChange;
                    }
                    m_incrementSize[(int)policySet] = fixedIncrementSize;
                }
                return SetVal.OK;
            }

            public double GetIncrementSize(IncrementPolicySet policySet)
            {
                using (m_marker.ISDB.BeginImplicitTransaction()) return m_incrementSize[(int)policySet];
            }

            public string[] ToStrings(MarkerAttribute attribute)
            {
                // MarkerDeltaX formats the offset from the reference; every other attribute
                // formats the absolute position.
                return m_info.ToStrings(attribute == MarkerAttribute.MarkerDeltaX ? DeltaXValue : XValue);
            }

            public string[] ToStrings(IMarkerXValue val, MarkerAttribute attribute)
            {
                // Formats the given value with this domain's description.
                return m_info.ToStrings(val.XValue);
            }
        }

        private class MarkerXDomainCollection : RemotableObject, IMarkerXDomainCollection
        {
            private List<MarkerXDomain> m_domains = new List<MarkerXDomain>();

            public void Add(MarkerXDomain domain)
            {
                m_domains.Add(domain);
            }

            /// <summary>
            /// The domain with this description, or failing that the one with the same DomainID.
            /// </summary>
            public MarkerXDomain Find(IXDomainDescription info)
            {
                // Identity is checked first, so the domain holding that very description wins over
                // another sharing its DomainID. The fallback takes the first match by DomainID in
                // add order, and a null description finds nothing there.
                MarkerXDomain d = m_domains.Find(x => x.Info == info);
                return d ?? m_domains.Find(x => info != null && x.Info.DomainID == info.DomainID);
            }

            public IMarkerXDomain this[IXDomainDescription domain]
            {
                get { return Find(domain); }
            }

            public int Count
            {
                get { return m_domains.Count; }
            }

            public IEnumerator GetEnumerator()
            {
                return m_domains.GetEnumerator();
            }
        }

        /// <summary>
        /// The cell is named from the number, so 3 gives marker3. The marker starts disabled,
        /// inactive and in absolute mode, with no reference.
        /// </summary>
        public MarkerCell(InstrumentStateDatabase db, int markerNumber, bool isReference,
            IMarkerTraceAssociations traces, MarkersCell parent, IXDomainDescription[] xDomains)
            : base(db, "marker" + markerNumber.ToString())
        {
            m_cellType = "Marker";
            m_number = markerNumber;
            m_isReference = isReference;
            m_traces = traces;
            m_markers = parent;
            foreach (IXDomainDescription d in xDomains)
            {
                m_xs.Add(new MarkerXDomain(this, d));
            }
        }

        #region IMarkerParameter
        public IMarkerXDomainCollection Xs
        {
            get { return m_xs; }
        }

        public IMarkers ParentCollection
        {
            get { return m_markers; }
        }

        public int MarkerNumber
        {
            get { return m_number; }
        }

        public string MarkerLabel
        {
            get { return ShortName; }
        }

        public bool Reference
        {
            get { return m_isReference; }
        }

        public bool Delta
        {
            // Delta mode alone is not enough: with no reference set, this reads false.
            get { using (ISDB.BeginImplicitTransaction()) return m_mode == MarkerMode.Delta && m_reference != null; }
        }

        public bool Active
        {
            get { using (ISDB.BeginImplicitTransaction()) return m_active; }
            // Only a real change raises ActiveChanged. This setter changes the flag alone, while
            // Activate leaves the choice to the parent's MarkerIsActive.
            set
            {
                using (ISDB.BeginImplicitTransaction())
                {
                    if (value != m_active)
                    {
                        m_active = value;
                        Changed(s_activeChanged);
                    }
                }
            }
        }

        /// <summary>
        /// Disabling the active marker makes the first enabled marker active.
        /// </summary>
        public bool Enabled
        {
            get { using (ISDB.BeginImplicitTransaction()) return m_enabled; }
            set
            {
                using (ISDB.BeginImplicitTransaction())
                {
                    // The flag and EnabledChanged come first, then each measurement marker, then
                    // the active handover, which only disabling the active marker triggers.
                    if (value != m_enabled)
                    {
                        m_enabled = value;
                        Changed(s_enabledChanged);
                        foreach (MeasurementMarker m in m_measurementMarkers.Values)
                        {
                            m.EnabledHasChanged(value);
                        }
                        if (!value && m_active)
                        {
                            m_markers.MarkerIsActive(null);
                        }
                    }
                }
            }
        }

        public void Activate()
        {
            using (ISDB.BeginImplicitTransaction())
            {
                // The parent collection makes the switch; this marker's Active flag is not set
                // here directly.
                m_markers.MarkerIsActive(this);
            }
        }

        /// <summary>
        /// A default (File > Preset) turns the marker off, as on a first start.
        /// </summary>
        public override void MakeDefaultCurrent()
        {
            // This runs before the base default so the full disable path runs: the measurement
            // markers are told, and an active marker hands over.
            Enabled = false;
            base.MakeDefaultCurrent();
        }

        public IMeasurementMarkerParameter GetMeasurementMarker(string measurementViewIdentifier)
        {
            using (ISDB.BeginImplicitTransaction())
            {
                MeasurementMarker m;
                // An unknown view leaves m null, so the caller gets null.
                m_measurementMarkers.TryGetValue(measurementViewIdentifier, out m);
                return m;
            }
        }

        public event EventHandler ActiveChanged
        {
            add { addEvent(value, s_activeChanged); }
            remove { removeEvent(value, s_activeChanged); }
        }

        public event EventHandler EnabledChanged
        {
            add { addEvent(value, s_enabledChanged); }
            remove { removeEvent(value, s_enabledChanged); }
        }

        public event EventHandler XValueChanged
        {
            add { addEvent(value, s_xValueChanged); }
            remove { removeEvent(value, s_xValueChanged); }
        }

        public event EventHandler TrackReferenceChanged
        {
            add { addEvent(value, s_trackReferenceChanged); }
            remove { removeEvent(value, s_trackReferenceChanged); }
        }
        #endregion

        public MarkerMode Mode
        {
            get { using (ISDB.BeginImplicitTransaction()) return m_mode; }
            // The mode changes without a change notice, and Delta reads it on each call.
            set { using (ISDB.BeginImplicitTransaction()) m_mode = value; }
        }

        public bool TrackReference
        {
            get { using (ISDB.BeginImplicitTransaction()) return m_trackReference; }
            set
            {
                using (ISDB.BeginImplicitTransaction())
                {
                    // Only a real change raises TrackReferenceChanged.
                    if (value != m_trackReference)
                    {
                        m_trackReference = value;
                        Changed(s_trackReferenceChanged);
                    }
                }
            }
        }

        public double LocalPeakSearchWidth
        {
            // Only the next local peak search uses this width, and that search resets it to
            // infinity.
            set { using (ISDB.BeginImplicitTransaction()) m_localPeakSearchWidth = value; }
        }

        /// <summary>
        /// Sets the marker the delta values are measured from (null for none).
        /// </summary>
        public void SetReferenceMarker(MarkerCell reference)
        {
            using (ISDB.BeginImplicitTransaction())
            {
                // Passing null clears the reference, and each measurement marker then gets null
                // too.
                m_reference = reference;
                foreach (KeyValuePair<string, MeasurementMarker> p in m_measurementMarkers)
                {
                    // Each view's measurement marker is linked to the reference marker's one for
                    // the same view, or to null when the reference has none there.
                    p.Value.SetReference(ReferenceMeasurementMarker(p.Key));
                }
            }
        }

        private MeasurementMarker ReferenceMeasurementMarker(string measurementView)
        {
            MeasurementMarker m = null;
            if (m_reference != null)
            {
                // Reads the reference marker's dictionary directly; no match leaves m null.
                m_reference.m_measurementMarkers.TryGetValue(measurementView, out m);
            }
            return m;
        }

        #region Measurement views and traces
        public void AddMeasurement(string measurementViewIdentifier)
        {
            using (ISDB.BeginImplicitTransaction())
            {
                // A view already added is ignored, so repeated calls keep the first
                // MeasurementMarker.
                if (!m_measurementMarkers.ContainsKey(measurementViewIdentifier))
                {
                    MeasurementMarker m = new MeasurementMarker(ISDB, this, measurementViewIdentifier);
                    m_measurementMarkers.Add(measurementViewIdentifier, m);
                    // The new marker becomes a child cell before its reference is set.
                    AddChild(m);
                    m.SetReference(ReferenceMeasurementMarker(measurementViewIdentifier));
                    // A marker already on takes the new view's trace now, as it does when turned on.
                    if (m_enabled)
                    {
                        m.EnabledHasChanged(true);
                    }
                }
            }
        }

        public void RemoveMeasurement(string measurementViewIdentifier)
        {
            using (ISDB.BeginImplicitTransaction())
            {
                MeasurementMarker m;
                // An unknown view is ignored. Otherwise the marker leaves the dictionary and the
                // children before it is disposed.
                if (m_measurementMarkers.TryGetValue(measurementViewIdentifier, out m))
                {
                    m_measurementMarkers.Remove(measurementViewIdentifier);
                    RemoveChild(m);
                    m.Dispose();
                }
            }
        }

        public void SetAvailableMarkerCapabilities(string measurementViewIdentifier, AvailableMarkerCapabilities enabledModes)
        {
            IMeasurementMarkerParameter m = GetMeasurementMarker(measurementViewIdentifier);
            // Does nothing for a view that has not been added to this marker.
            if (m != null)
            {
                m.Capabilities.Value = enabledModes;
            }
        }

        public IMarkerTrace GetAssociatedTrace(string measurementView, TraceSelection trace)
        {
            // Trace lookups go to the associations given to the constructor.
            return m_traces.GetAssociatedTrace(measurementView, trace);
        }

        public TraceSelection[] GetSupportedTraceSelections(string measurementView)
        {
            return m_traces.GetSupportedTraceSelections(measurementView);
        }

        public TraceSelection GetActiveTrace(string measurementView)
        {
            return m_traces.GetActiveTrace(measurementView);
        }
        #endregion

        #region Positioning
        public SetVal SetXValueDirect(IMarkerTrace trace, IMarkerXValue xValue)
        {
            // A single position is the one-element case of SetXValuesDirect.
            return SetXValuesDirect(trace, xValue);
        }

        /// <summary>
        /// Moves the marker to the given positions, in the units of the trace; the trace quantizes them.
        /// </summary>
        public SetVal SetXValuesDirect(IMarkerTrace trace, params IMarkerXValue[] xValues)
        {
            using (ISDB.BeginImplicitTransaction())
            {
                SetVal result = SetVal.OK;
                IMarkerXValue[] values = xValues;
                // Without a trace, the values are stored as given, in each domain's units, with
                // the result OK unless nothing changes.
                if (trace != null)
                {
                    // Creates blank values for the same domains, which the trace fills with the
                    // positions it accepts.
                    values = NewValues(xValues);
                    bool quantized;
                    // A refused position stores nothing and reports OutOfRange.
                    if (!trace.SetXValue(m_number, xValues, values, out quantized))
                    {
                        return SetVal.OutOfRange;
                    }
                    if (quantized)
                    {
                        result = SetVal.Quantized;
                    }
                }
                // Store may still turn the result into NoChange or QuantizedNoChange when every
                // position equals the stored one.
                return Store(trace, values, result);
            }
        }

        /// <summary>
        /// Moves the marker to the reference marker's position plus the given offsets.
        /// </summary>
        public SetVal SetDeltaXValueDirect(IMarkerTrace trace, IMarkerXValue deltaXValue)
        {
            using (ISDB.BeginImplicitTransaction())
            {
                // The reference domain is found by the delta's domain description. With no
                // reference, or none for that domain, nothing changes.
                MarkerXDomain reference = m_reference == null ? null : m_reference.m_xs.Find(deltaXValue.Info);
                if (reference == null)
                {
                    return SetVal.NoChangeDisabled;
                }
                MarkerXValue x = new MarkerXValue(deltaXValue.Info, reference.m_xValue);
                if (trace != null)
                {
                    // The reference position is brought into the trace's units before the offset
                    // is added, so the offset is in trace units. For a trace in Hz, a reference at
                    // 1.0e9 and a delta of 2e6 ask for 1.002e9.
                    x.XValue = trace.ConvertXToTrace(m_number, x, reference.Info.Units);
                }
                x.XValue += deltaXValue.XValue;
                // The sum then goes through the same range check and quantizing as an absolute
                // move.
                return SetXValuesDirect(trace, x);
            }
        }

        /// <summary>
        /// Moves the marker to where the trace's search finds the next point; xValues receive the positions.
        /// </summary>
        public SetVal SetXValuesUsingSearch(SearchMode mode, IMarkerTrace trace, IMarkerXValue[] xValues)
        {
            using (ISDB.BeginImplicitTransaction())
            {
                // A search needs a trace; without one, nothing moves.
                if (trace == null)
                {
                    return SetVal.NoChangeDisabled;
                }
                if (xValues.Length == 0)
                {
                    // Without given positions the search moves the marker in each of its x domains.
                    xValues = m_xs.Cast<MarkerXDomain>().Select(d => (IMarkerXValue)new MarkerXValue(d.Info)).ToArray();
                }
                // These are the start positions in trace units; xValues is reused as the output
                // that the search writes into.
                IMarkerXValue[] current = TraceValues(trace, xValues);
                bool found;
                switch (mode)
                {
                    case SearchMode.LocalPeak:
                        found = trace.LocalPeakSearch(m_number, current, m_localPeakSearchWidth, xValues);
                        // The width set for one drag is used once: it resets here whether or not
                        // the search found a point.
                        m_localPeakSearchWidth = double.PositiveInfinity;
                        break;
                    case SearchMode.Maximum:
                        found = trace.PeakSearch(m_number, current, xValues);
                        break;
                    case SearchMode.NextLeft:
                        found = trace.NextPeak(m_number, MarkerNextPeakMode.Left, current, xValues);
                        break;
                    case SearchMode.NextRight:
                        found = trace.NextPeak(m_number, MarkerNextPeakMode.Right, current, xValues);
                        break;
                    case SearchMode.NextLarger:
                        found = trace.NextPeak(m_number, MarkerNextPeakMode.Larger, current, xValues);
                        break;
                    case SearchMode.NextSmaller:
                        found = trace.NextPeak(m_number, MarkerNextPeakMode.Smaller, current, xValues);
                        break;
                    default:
                        // An unknown mode changes nothing.
                        return SetVal.NoChange;
                }
                if (!found)
                {
                    // When nothing is found, the marker stays where it was.
                    return SetVal.NoChange;
                }
                // A search that finds the marker where it is has done what was asked too (a drag's
                // next step over the same peak keeps the marker on it).
                Store(trace, xValues, SetVal.OK);
                return SetVal.OK;
            }
        }

        public SetVal SetDeltaXValuesUsingSearch(SearchMode mode, IMarkerTrace trace, IMarkerXValue[] deltaXValues)
        {
            // The delta values are passed on unchanged, so the search finds and stores absolute
            // positions as SetXValuesUsingSearch does.
            return SetXValuesUsingSearch(mode, trace, deltaXValues);
        }

        private static IMarkerXValue[] NewValues(IMarkerXValue[] like)
        {
            // Creates one blank value per input, in the same order and domain, for a trace or
            // search to fill.
            IMarkerXValue[] values = new IMarkerXValue[like.Length];
            for (int i = 0; i < like.Length; i++)
            {
                values[i] = new MarkerXValue(like[i].Info);
            }
            return values;
        }

        /// <summary>
        /// Where a search starts in the domains of the given values, in the units of the trace.
        /// </summary>
        private IMarkerXValue[] TraceValues(IMarkerTrace trace, IMarkerXValue[] like)
        {
            IMarkerXValue[] values = NewValues(like);
            for (int i = 0; i < values.Length; i++)
            {
                IMarkerXValue v = values[i];
                // A domain the marker lacks leaves its value blank.
                MarkerXDomain d = m_xs.Find(v.Info);
                if (d != null)
                {
                    // A position given (a marker drag's cursor), else the marker's own.
                    v.XValue = like[i].Valid ? like[i].XValue : d.m_xValue;
                    // Positions are kept in domain units, so each start point is converted into
                    // the trace's units.
                    v.XValue = trace.ConvertXToTrace(m_number, v, d.Info.Units);
                }
            }
            return values;
        }

        /// <summary>
        /// Keeps the positions (converted from the trace's units) and tells the measurement markers.
        /// </summary>
        private SetVal Store(IMarkerTrace trace, IMarkerXValue[] values, SetVal result)
        {
            bool changed = false;
            foreach (IMarkerXValue v in values)
            {
                MarkerXDomain d = m_xs.Find(v.Info);
                // Values for an unknown domain, or not marked valid, are skipped, so those domains
                // keep their positions.
                if (d != null && v.Valid)
                {
                    // With no trace, the value is already in domain units.
                    double x = trace == null ? v.XValue : trace.ConvertXFromTrace(m_number, v, d.Info.Units);
                    if (x != d.m_xValue)
                    {
                        d.m_xValue = x;
                        changed = true;
                    }
                }
            }
            // A quantized move that lands on the current position reports QuantizedNoChange, and
            // no event is raised.
            if (!changed)
            {
                return result == SetVal.Quantized ? SetVal.QuantizedNoChange : SetVal.NoChange;
            }
            // One XValueChanged is raised for all domains, before the measurement markers are
            // told.
            Changed(s_xValueChanged);
            foreach (MeasurementMarker m in m_measurementMarkers.Values)
            {
                m.XHasChanged();
            }
            return result;
        }
        #endregion
    }
}
