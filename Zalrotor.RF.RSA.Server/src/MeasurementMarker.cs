using System;
using System.Collections;
using System.Collections.Specialized;
using System.Collections.Generic;

using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.RSA.Server
{
    /// <summary>
    /// Represents the state of a measurement's marker
    /// </summary>
    public class MeasurementMarker : CompositeCell, IMeasurementMarkerParameter
    {
        #region Subtypes

        /// <summary>
        /// Represents a collection of x domains for a measurement marker
        /// </summary>
        public class MeasurementMarkerXDomainCollection :
            RemotableObject, IMeasurementMarkerXDomainCollection, IEnumerator
        {
            // -- private member variables ------------------------------------

            private ListDictionary m_domains = new ListDictionary();
            private IEnumerator m_enumerator = null;


            // -- constructors and destructor ---------------------------------

            /// <summary>
            /// Default constructor
            /// </summary>
            public MeasurementMarkerXDomainCollection()
            {
            }


            public void AddDomain(IMeasurementMarkerXDomain domain)
            {
                // Keyed by the domain's Info object, so a second domain with the same Info is
                // ignored and the first one added stays in place.
                if (m_domains.Contains(domain.Info) == false)
                {
                    m_domains.Add(domain.Info, domain);
                }
            }

            #region IMeasurementMarkerXDomainCollection Members

            /// <summary>
            /// Gets the IMeasurementMarkerXDomain associated with the specified domain
            /// </summary>
            /// <param name="domain">Domain in question</param>
            /// <returns>IMeasurementMarkerXDomain associated with the specified domain, if any</returns>
            public IMeasurementMarkerXDomain this[IXDomainDescription domain]
            {
                get
                {
                    IMeasurementMarkerXDomain xDomain = null;

                    // Lookup uses the description object as key, so an unknown domain gives null
                    // rather than throwing.
                    if (m_domains.Contains(domain))
                    {
                        xDomain = m_domains[domain] as IMeasurementMarkerXDomain;
                    }

                    return xDomain;
                }
            }

            /// <summary>
            /// Gets the number of x domains in this collection
            /// </summary>
            public int Count
            { get { return m_domains.Count; } }

            #endregion


            #region IEnumerable Members

            /// <summary>
            /// Gets an enumerator for iterating over the collection
            /// </summary>
            /// <returns>Enumerator for iterating over the collection</returns>
            public IEnumerator GetEnumerator()
            {
                m_enumerator = m_domains.GetEnumerator();
                // Returns the collection itself rather than the inner enumerator, so only one
                // enumeration can run at a time; a second call to GetEnumerator restarts the
                // shared enumerator for every caller.
                return this;
            }

            #endregion


            #region IEnumerator Members

            /// <summary>
            /// Resets the collection's enumerator
            /// </summary>
            public void Reset()
            {
                // Reset does nothing until GetEnumerator has been called at least once.
                if (m_enumerator != null)
                {
                    m_enumerator.Reset();
                }
            }


            /// <summary>
            /// Gets the current element of the collection's enumerator
            /// </summary>
            public object Current
            {
                get
                {
                    object current = null;

                    if (m_enumerator != null)
                    {
                        try
                        {
                            // Entries are keyed by domain info, so the DictionaryEntry value is
                            // the IMeasurementMarkerXDomain; before MoveNext or past the end the
                            // inner Current throws, and this yields null instead.
                            current = ((DictionaryEntry)m_enumerator.Current).Value;
                        }
                        catch
                        {
                        }
                    }

                    return current;
                }
            }


            /// <summary>
            /// Moves to the next element of the collection's enumerator
            /// </summary>
            /// <returns>True if successful, false otherwise</returns>
            public bool MoveNext()
            {
                // Without a prior GetEnumerator call the collection behaves as empty.
                return (m_enumerator == null) ? false : m_enumerator.MoveNext();
            }

            #endregion
        }


        /// <summary>
        /// Represents a measurement marker's x domain (x info, x value, x range, etc)
        /// </summary>
        public class MeasurementMarkerXDomain : RemotableObject, IMeasurementMarkerXDomain
        {
            // -- private member variables ------------------------------------
            private IXDomainDescription m_domain;
            private MeasurementMarker m_parent = null;
            private MeasurementMarker m_reference = null;
            private MarkerCell.MarkerXDomain m_markerXDomain = null;
            private MarkerXValue m_xValue = null;
            private MarkerXValue m_deltaXValue = null;

            /// <summary>
            /// Scratch value used only by ToStrings, so formatting a readout never overwrites
            /// m_xValue, which the setters and converters reuse.
            /// </summary>
            private MarkerXValue m_tempXValue = null;


            #region Constructor and Destructor
            /// <summary>
            /// Constructor
            /// </summary>
            /// <param name="domain">X domain for which this object provides access to</param>
            /// <param name="parent">Parent measurement marker</param>
            /// <param name="reference">Reference measurement marker</param>
            public MeasurementMarkerXDomain
                (IXDomainDescription domain, MeasurementMarker parent, MeasurementMarker reference)
            {
                m_domain = domain;
                m_parent = parent;
                m_reference = reference;
                // Depends on the outer marker's parent being set before the x domains are built;
                // InitializeXDomains runs after m_parent is assigned in Initialize.
                m_markerXDomain = m_parent.m_parent.Xs[m_domain] as MarkerCell.MarkerXDomain;
                m_xValue = new MarkerXValue(domain);
                m_deltaXValue = new MarkerXValue(domain);
                m_tempXValue = new MarkerXValue(domain);
            }
            #endregion


            /// <summary>
            /// Set the reference measurment marker for this object
            /// </summary>
            /// <param name="reference">Reference measurement marker</param>
            public void SetReference(MeasurementMarker reference)
            {
                m_reference = reference;
            }


            #region IMeasurementMarkerXDomain Members

            /// <summary>
            /// Gets the units the associated trace object uses for this domain
            /// </summary>
            /// <remarks>Each trace object may have multiple x domains, each with its own units</remarks>
            public UnitsType TraceUnits
            {
                get
                {
                    UnitsType units;

                    using (ITransaction txn = m_parent.ISDB.BeginImplicitTransaction())
                    {
                        units = UnitsType.None;

                        if (m_parent.m_trace != null)
                        {
                            foreach (IMarkerTraceXUnits u in m_parent.m_trace.XUnits)
                            {
                                // Matches on DomainID rather than on the description object, so an
                                // equal domain from another source still finds its units; with no
                                // match or no trace the result stays Arbitrary.
                                if (u.Info.DomainID == m_domain.DomainID)
                                {
                                    units = u.Units;
                                    break;
                                }
                            }
                        }
                    }

                    return units;
                }
            }

            /// <summary>
            /// Set the absolute value of this object's x domain
            /// </summary>
            /// <param name="x">Value to set in units specified by TraceUnits</param>
            /// <returns>SetVal indicating result of operation</returns>
            public SetVal SetValue(double x)
            {
                SetVal result;

                using (ITransaction txn = m_parent.ISDB.BeginImplicitTransaction())
                {
                    m_xValue.XValue = x;
                    // m_xValue is shared scratch space in this object, so the value must be set
                    // and used within the same transaction.
                    result = m_parent.m_parent.SetXValueDirect(m_parent.m_trace, m_xValue);
                }

                return result;
            }

            /// <summary>
            /// Set the value of this object's x domain relative to the
            /// reference measurement marker (if present and enabled)
            /// </summary>
            /// <param name="x">Value to set in units specified by TraceUnits</param>
            /// <returns>SetVal indicating result of operation</returns>
            public SetVal SetDeltaValue(double x)
            {
                SetVal result;

                using (ITransaction txn = m_parent.ISDB.BeginImplicitTransaction())
                {
                    // Fills m_xValue, not m_deltaXValue; the parent's delta setter receives the
                    // requested delta in the same scratch object the absolute setter uses.
                    m_xValue.XValue = x;
                    result = m_parent.m_parent.SetDeltaXValueDirect(m_parent.m_trace, m_xValue);
                }

                return result;
            }

            /// <summary>
            /// Increments the value of this object's x domain
            /// </summary>
            /// <param name="policySet">Policy set being used to step</param>
            /// <param name="incrementAmount">Amount to increment (in custom or cell policy)</param>
            /// <returns>SetVal indicating result of operation</returns>
            public SetVal Increment(IncrementPolicySet policySet, long incrementAmount)
            {
                SetVal result;

                using (ITransaction txn = m_parent.ISDB.BeginImplicitTransaction())
                {
                    result = m_parent.IncrementXValue(policySet, incrementAmount, m_domain);
                }

                return result;
            }

            /// <summary>
            /// Decrements the value of this object's x domain
            /// </summary>
            /// <param name="policySet">Policy set being used to step</param>
            /// <param name="decrementAmount">Amount to decrement (in custom or cell policy)</param>
            /// <returns>SetVal indicating result of operation</returns>
            public SetVal Decrement(IncrementPolicySet policySet, long decrementAmount)
            {
                SetVal result;

                using (ITransaction txn = m_parent.ISDB.BeginImplicitTransaction())
                {
                    result = m_parent.DecrementXValue(policySet, decrementAmount, m_domain);
                }

                return result;
            }

            /// <summary>
            /// Convert an x value from the specified units to this domain's trace units
            /// </summary>
            /// <param name="x">Value to convert from the specified units to this 
            /// domain's trace units</param>
            /// <param name="fromUnits">Units of value to be converted</param>
            /// <returns>Value x, converted from the specified units to the trace 
            /// units if applicable</returns>
            public double ConvertToTrace(double x, UnitsType fromUnits)
            {
                using (ITransaction txn = m_parent.ISDB.BeginImplicitTransaction())
                {
                    if (m_parent.m_trace != null)
                    {
                        m_xValue.XValue = x;
                        // Without a connected trace no conversion is possible and x is returned
                        // unchanged.
                        return m_parent.m_trace.ConvertXToTrace(m_parent.MarkerNumber, m_xValue, fromUnits);
                    }

                    return x;
                }
            }

            /// <summary>
            /// Convert an x value from this domain's trace units to the specified units
            /// </summary>
            /// <param name="x">Value to convert from this domain's trace units to 
            /// the specified units</param>
            /// <param name="toUnits">Units to convert the value to</param>
            /// <returns>Value x, converted from the trace units to the specified 
            /// units if applicable</returns>
            public double ConvertFromTrace(double x, UnitsType toUnits)
            {
                using (ITransaction txn = m_parent.ISDB.BeginImplicitTransaction())
                {
                    if (m_parent.m_trace != null)
                    {
                        m_xValue.XValue = x;
                        return m_parent.m_trace.ConvertXFromTrace(m_parent.MarkerNumber, m_xValue, toUnits);
                    }

                    return x;
                }
            }


            /// <summary>
            /// Convert a value between the specified units
            /// </summary>
            /// <param name="x">Value to convert from the fromUnits to the toUnits</param>
            /// <param name="fromUnits">Units of the value to be converted</param>
            /// <param name="toUnits">Units to convert the value into</param>
            /// <returns>Value x converted from the fromUnits to the toUnits</returns>
            public double Convert(double x, UnitsType fromUnits, UnitsType toUnits)
            {
                using (ITransaction txn = m_parent.ISDB.BeginImplicitTransaction())
                {
                    if (m_parent.m_trace != null)
                    {
                        m_xValue.XValue = x;
                        return m_parent.m_trace.ConvertX(m_parent.MarkerNumber, m_xValue, fromUnits, toUnits);
                    }

                    return x;
                }
            }
            #endregion


            #region IMarkerXDomain Members

            /// <summary>
            /// X domain information (units, resolution, etc.) associated with this object
            /// </summary>
            public IXDomainDescription Info
            { get { return m_domain; } }


            /// <summary>
            /// Value of the x domain at the measurement's x resolution,
            /// in units specified by this object's domain info
            /// </summary>
            public double XValue
            {
                get
                {
                    using (ITransaction txn = m_parent.ISDB.BeginImplicitTransaction())
                    {
                        // Is there a trace?
                        if (m_parent.m_trace != null && m_parent.ConnectedTraceSupportsXDomain(this))
                        {
                            // Get value from trace
                            m_parent.m_trace.GetXValue(m_parent.MarkerNumber, m_parent.m_wfmPointIndex, m_xValue);
                            // When the trace cannot resolve this point the value falls back to the
                            // parent marker's own x for this domain.
                            if (m_xValue.Valid)
                            {
                                return m_xValue.XValue;
                            }
                            else
                            {
                                // Use parent marker value
                                return m_parent.m_parent.Xs[m_domain].XValue;
                            }
                        }

                        // Also returned when the connected trace does not list this domain among
                        // its supported domains.
                        return WaveformValue.InvalidValue;
                    }
                }
            }

            /// <summary>
            /// Indicates whether the value of the x domain is valid
            /// </summary>
            public bool XValueValid
            {
                get
                {
                    using (ITransaction txn = m_parent.ISDB.BeginImplicitTransaction())
                    {
                        // Is there a trace?
                        if (m_parent.m_trace != null && m_parent.ConnectedTraceSupportsXDomain(this))
                        {
                            // Get value from trace
                            m_parent.m_trace.GetXValue(m_parent.MarkerNumber, m_parent.m_wfmPointIndex, m_xValue);
                            if (m_xValue.Valid)
                            {
                                return true;
                            }
                            else
                            {
                                // Use parent marker value
                                return m_parent.m_parent.Xs[m_domain].XValueValid;
                            }
                        }

                        return false;
                    }
                }
            }

            /// <summary>
            /// Value of the x domain of this object minus the x value of the
            /// reference measurement marker's (if present) corresponding x domain
            /// </summary>
            public double DeltaXValue
            {
                get
                {
                    double delta;

                    using (ITransaction txn = m_parent.ISDB.BeginImplicitTransaction())
                    {
                        delta = 0.0;

                        if (m_reference != null)
                        {
                            // The reference's value comes from its x domain for the same
                            // description; when that is invalid, a reference whose y units match
                            // this domain's units supplies its y value as the x to subtract.
                            if (m_reference.X[m_domain].XValueValid)
                            {
                                m_deltaXValue.XValue = XValue - m_reference.X[m_domain].XValue;
                            }
                            else if ((m_reference.ConnectedTraceSupportsXDomain(this) == false)
                                && (m_reference.YUnits == this.Info.Units)
                                && (m_reference.YValue != WaveformPoint.InvalidValue))
                            {
                                // Support measurement markers without notion of X (no x collection)
                                m_deltaXValue.XValue = XValue - m_reference.YValue;
                            }

                            // When neither branch applies, the value left from the last successful
                            // computation is returned, not zero.
                            delta = m_deltaXValue.XValue;
                        }
                    }

                    return delta;
                }
            }

            /// <summary>
            /// Value of the x domain of this object minus the x value of the
            /// reference measurement marker's (if present) corresponding x domain is valid
            /// </summary>
            public bool DeltaXValueValid
            {
                get
                {
                    bool valid;

                    using (ITransaction txn = m_parent.ISDB.BeginImplicitTransaction())
                    {
                        valid = false;

                        if (m_reference != null)
                        {
                            // Mirrors the two cases in DeltaXValue.
                            if ((m_reference.X[m_domain].XValueValid)
                                || ((m_reference.ConnectedTraceSupportsXDomain(this) == false)
                                    && (m_reference.YUnits == this.Info.Units)
                                    && (m_reference.YValue != WaveformPoint.InvalidValue)))
                            {
                                // To support measurement markers with no notion of X (no x collection)
                                valid = this.XValueValid;
                            }
                        }
                    }

                    return valid;
                }
            }


            /// <summary>
            /// Sets the increment size for a given policy set
            /// </summary>
            /// <param name="policySet">Policy set to get units for</param>
            /// <param name="fixedIncrementSize">New fixed increment size</param>
            /// <returns>SetVal indicating result of operation</returns>
            public SetVal SetIncrementSize(IncrementPolicySet policySet, double fixedIncrementSize)
            {
                return m_parent.m_parent.Xs[m_domain].SetIncrementSize(policySet, fixedIncrementSize);
            }

            /// <summary>
            /// Gets the increment size for a given policy set
            /// </summary>
            /// <param name="policySet">Policy set to get the increment size for</param>
            /// <returns>Increment size in effect for the specified policy set</returns>
            public double GetIncrementSize(IncrementPolicySet policySet)
            {
                return m_parent.m_parent.Xs[m_domain].GetIncrementSize(policySet);
            }

            /// <summary>
            /// Converts an attribute for a domain of the associated measurement marker to strings
            /// </summary>
            /// <param name="attribute">Attribute to convert to strings</param>
            /// <returns>Attribute value in string format</returns>
            public string[] ToStrings(MarkerAttribute attribute)
            {
                bool valueCanBeDetermined;
                string[] retVal;

                using (ITransaction txn = m_parent.ISDB.BeginImplicitTransaction())
                {
                    valueCanBeDetermined = false;

                    switch (attribute)
                    {
                        case MarkerAttribute.MarkerX:
                            // Is value available?
                            if (this.XValueValid)
                            {
                                // Perform conversion
                                m_tempXValue.XValue = XValue;
                                valueCanBeDetermined = true;
                            }
                            break;

                        case MarkerAttribute.MarkerDeltaX:
                            // Is value available?
                            if (this.DeltaXValueValid)
                            {
                                // Perform conversion
                                m_tempXValue.XValue = DeltaXValue;
                                valueCanBeDetermined = true;
                            }
                            break;
                    }

                    if (valueCanBeDetermined)
                    {
                        retVal = InternalToStrings(m_tempXValue, attribute);
                    }
                    else
                    {
                        // s_invalid is shared static storage; callers must not modify the returned
                        // array.
                        retVal = s_invalid;
                    }
                }

                return retVal;
            }

            /// <summary>
            /// Converts an IMarkerXValue for a domain of the associated measurement to strings
            /// </summary>
            /// <param name="val">IMarkerXValue to convert to strings</param>
            /// <param name="attribute">Attribute provides the mode information</param>
            /// <returns>Attribute value in string format</returns>
            public string[] ToStrings(IMarkerXValue val, MarkerAttribute attribute)
            {
                string[] retVal;

                using (ITransaction txn = m_parent.ISDB.BeginImplicitTransaction())
                {
                    retVal = InternalToStrings(val, attribute);
                }

                return retVal;
            }
            #endregion


            private string[] InternalToStrings(IMarkerXValue val, MarkerAttribute attribute)
            {
                string[] retval = null;

                if (m_parent.m_trace != null && val != null)
                {
                    retval = m_parent.m_trace.ToStrings(m_parent.MarkerNumber, val, attribute);

                    // If value is marked invalid, just return--
                    // the callee should display an invalid string of some kind
                    if (!val.Valid)
                    {
                        retval = null;
                    }

                    // Special case for trace points in dB mode
                    if (
                        attribute == MarkerAttribute.MarkerDeltaX &&
                        retval != null && retval.Length > 1 &&
                        retval[1] != null && retval[1].Length > 1 &&
                        retval[1].Substring(0, 2) == "dB" )
                    {
                        retval[1] = "dB";
                    }
                }

                return retval;
            }
        }

        #endregion


        #region Flags
        /// <summary>
        /// Flags used to indicate which values of a marker have been changed,
        /// and also to coalesce such events
        /// </summary>
        [Flags]
        public enum changeReason
        {
            /// <summary>Nothing changed</summary>
            NoChange = 0x01,
            /// <summary>YValue has changed</summary>
            YValueChanged = 0x02,
            /// <summary>Trace connection has changed</summary>
            TraceConnectionChanged = 0x20,
            /// <summary>XValue has changed</summary>
            XValueChanged = 0x40,
            /// <summary>Enabled state has changed</summary>
            EnabledChanged = 0x80,
            /// <summary>Trace Enabled state has changed</summary>
            TraceEnabledChanged = 0x100,
        }
        #endregion


        // -- private member variables ----------------------------------------

        private MeasurementMarkerXDomainCollection m_domains = null;
        /// <summary>
        /// Keyed by DomainID of the domains the connected trace supports; rebuilt in
        /// setTraceConnection whenever the trace changes.
        /// </summary>
        private Dictionary<int, IXDomainDescription> m_traceDomains = new Dictionary<int, IXDomainDescription>();
        private IXDomainDescription[] m_traceDomainsArray = null;

        private TraceSelection m_traceConnection = TraceSelection.None;
        /// <summary>
        /// One slot per parent x domain, in the parent's enumeration order; reused as working input
        /// for trace lookups and stepping.
        /// </summary>
        private MarkerXValue[] m_traceXValues = null;


        private EnumCell<AvailableMarkerCapabilities> m_capabilities = null;

        private MarkerCell m_parent = null;

        private IMarkerTrace m_trace = null;
        private MeasurementMarker m_referenceMeasMarker = null;
        private bool m_internalForceTraceConnection = false;

        private WaveformValue m_wfmValue;                       // Marker trace value at marker
        private long m_wfmPointIndex;
        private WaveformValue m_delta;                          // Delta marker value

        private string m_measurement;                           // Spectrum, Swept Spectrum, Amptd vs Time
        private IMeasurementMarkerParameterExtension m_extension = null;
        private bool m_disposed = false;
        private bool m_internalForceDisable = false;
        /// <summary>
        /// Readout shown when a value cannot be determined: the value text plus a null units
        /// string.
        /// </summary>
        private static string[] s_invalid = new string[] { "---", null };


        #region Contructor Destructor

        /// <summary>
        /// Constructor. Creates a new object of this type in the state database
        /// </summary>
        /// <param name="db">State database object this object is a member of</param>
        /// <param name="parent">Parent marker from the Markers class</param>
        /// <param name="measurementView">Measurement this object belongs to</param>
        public MeasurementMarker(InstrumentStateDatabase db, MarkerCell parent, string measurementView)
            : base(db, parent.Name + "_" + measurementView)
        {
            Initialize(parent, measurementView);
        }

        /// <summary>
        /// Initializes the object using the specified values
        /// </summary>
        /// <param name="parent">Parent marker from the Markers class</param>
        /// <param name="measurementView">Measurement this object belongs to</param>
        private void Initialize(MarkerCell parent, string measurementView)
        {
            m_parent = parent;
            m_measurement = measurementView;
            // Adds a subset bit while keeping any membership already set by the base constructor.
            SaveSubsetMembership |= SaveSubset.EnabledDepVar;

            // Children must exist before the x domains are built; CreateChildren creates the
            // capabilities cell that the search and disable checks read.
            CreateChildren();
            InitializeXDomains();
        }

        /// <summary>
        /// Initializes x domains for this measurement marker
        /// </summary>
        private void InitializeXDomains()
        {
            m_domains = new MeasurementMarkerXDomainCollection();
            m_traceXValues = new MarkerXValue[m_parent.Xs.Count];

            int i = 0;
            MeasurementMarkerXDomain x;
            foreach (IMarkerXDomain markerX in m_parent.Xs)
            {
                // At construction the reference is still null; SetReference later pushes the real
                // reference to every domain.
                x = new MeasurementMarkerXDomain(markerX.Info, this, m_referenceMeasMarker);
                m_domains.AddDomain(x);

                m_traceXValues[i++] = new MarkerXValue(markerX.Info);
            }
        }
        #endregion


        #region IMeasurementMarkerParameter Members

        /// <summary>
        /// Collection of x domains for this object
        /// </summary>
        public IMeasurementMarkerXDomainCollection X
        { get { return m_domains; } }


        /// <summary>
        /// Value of the measurement marker at the measurement's
        /// x resolution, in units specified by the trace's Y units property
        /// </summary>
        public double YValue
        {
            get
            {
                double yValue;

                using (ITransaction txn = ISDB.BeginImplicitTransaction())
                {
                    // The readout uses the maximum of the min/max pair stored for the trace point.
                    yValue = m_wfmValue.yMaximum;
                }

                return yValue;
            }
        }


        public double DeltaYValue
        {
            get
            {
                double deltaYValue;
                double yValue, refYValue;
                bool useDirectRatio = false;

                using (ITransaction txn = ISDB.BeginImplicitTransaction())
                {
                    // Stays invalid when there is no reference, when this marker's own value is
                    // invalid, or when no usable reference domain is found.
                    deltaYValue = WaveformValue.InvalidValue;
                    yValue = m_wfmValue.yMaximum;

                    if (m_referenceMeasMarker != null && yValue != WaveformValue.InvalidValue)
                    {
                        if (m_referenceMeasMarker.YUnits == YUnits)
                        {
                            // The reference units are the same--no ratio calculation
                            useDirectRatio = true;
                        }
                        else
                        {
                            // The reference units are different--use x axis to account for
                            // conversions
                            foreach (IMeasurementMarkerXDomain x in m_referenceMeasMarker.X)
                            {
                                // When the units differ, the first valid reference x domain whose
                                // units equal this marker's y units provides the value to
                                // subtract; later matches are ignored.
                                if (x.Info.Units == YUnits && x.XValueValid)
                                {
                                    deltaYValue = yValue - x.XValue;
                                    break;
                                }
                            }
                        }

                        if (useDirectRatio)
                        {
                            refYValue = m_referenceMeasMarker.YValue;

                            if (refYValue != WaveformValue.InvalidValue)
                            {
                                deltaYValue = yValue - refYValue;
                            }
                        }
                    }
                }

                return deltaYValue;
            }
        }


        /// <summary>
        /// Gets the trace index assigned to the measurement marker
        /// </summary>
        public long TracePointIndex
        {
            get
            {
                long wfmPointIndex;

                using (ITransaction txn = ISDB.BeginImplicitTransaction())
                {
                    wfmPointIndex = m_wfmPointIndex;
                }

                return wfmPointIndex;
            }
        }


        /// <summary>
        /// Gets or sets the trace (specified as a trace number) the object uses
        /// </summary>
        public TraceSelection TraceConnection
        {
            get
            {
                using (ITransaction txn = ISDB.BeginImplicitTransaction())
                {
                    // Standard case
                    if (m_internalForceTraceConnection == false)
                    {
                        // Return our connection
                        return m_traceConnection;
                    }

                    // Forcing applies only while a reference exists; otherwise the marker's own
                    // setting is used.
                    if (m_referenceMeasMarker == null)
                    {
                        // Hmm!  No reference marker.  Forced, but no reference
                        return m_traceConnection;
                    }

                    return m_referenceMeasMarker.TraceConnection;
                }
            }

            set
            {
                using (ITransaction txn = ISDB.BeginImplicitTransaction())
                {
                    // Writes are ignored while the connection is forced to the reference, and
                    // setting the current value again raises no change event.
                    if (m_internalForceTraceConnection == false &&
                        m_traceConnection != value)
                    {
                        m_traceConnection = value;
                        setTraceConnection();
                        // Change1 is the reason that the TraceConnectionChanged event listens for.
                        Changed(ChangeReason.Change1);
                    }
                }
            }
        }


        public TraceSelection[]  SupportedTraceConnections
        {
            get
            {
                return m_parent.GetSupportedTraceSelections(m_measurement);
            }
        }


        /// <summary>
        /// Gets the associated measurement name
        /// </summary>
        public string Measurement
        { get { return m_measurement; } }


        /// <summary>
        /// The trace's y units
        /// </summary>
        public UnitsType YUnits
        {
            get
            {
                using (ITransaction txn = ISDB.BeginImplicitTransaction())
                {
                    if (m_trace != null)
                    {
                        return m_trace.YUnits;
                    }

                    return UnitsType.None;
                }
            }
        }


        /// <summary>
        /// Extension object for ... mostly ... freq-cursor mode properties
        /// </summary>
        public IMeasurementMarkerParameterExtension Extension
        {
            get { return m_extension; }

            set
            {
                m_extension = value;
                // A null value throws here, so an extension cannot be cleared through this setter.
                m_extension.MeasurementMarker = this;
            }
        }


        /// <summary>
        /// Gets the parent IMarkerParameter object for this object
        /// </summary>
        public IMarkerParameter MarkerParent
        { get { return m_parent; } }

        /// <summary>
        /// Indicates whether a marker is being shown on the trace
        /// </summary>
        public bool TraceEnabled
        {
            get
            {
                return (m_trace != null) && m_trace.TraceEnabled;
            }
        }


        /// <summary>
        /// Indicates the capabilities of the marker, (Peak Table, and peak search)
        /// </summary>
        public IEnumSetting<AvailableMarkerCapabilities> Capabilities
        {
            get { return m_capabilities; }
        }

        /// <summary>
        /// Sets the width of the local peak search route
        /// </summary>
        public double LocalPeakSearchWidth
        {
            set { m_parent.LocalPeakSearchWidth = value; }
        }

        /// <summary>
        /// Gets the x domains supported by the connected trace
        /// </summary>
        public IXDomainDescription[] ConnectedTraceDomains
        {
            get { return m_traceDomainsArray; }
        }

        /// <summary>
        /// Set the reference measurment marker for delta applicable x domains
        /// </summary>
        /// <param name="referenceMeasMarker">Reference measurement marker</param>
        public void SetReference(MeasurementMarker referenceMeasMarker)
        {
            using (ITransaction txn = ISDB.BeginImplicitTransaction())
            {
                if (referenceMeasMarker != m_referenceMeasMarker)
                {
                    // The old dependency is dropped before the field is replaced, so only the
                    // current reference triggers Update.
                    RemoveDependencyOn(m_referenceMeasMarker);
                    m_referenceMeasMarker = referenceMeasMarker;
                    // Recomputed right away so the stored delta reflects the new reference before
                    // any listener reads it.
                    UpdateDeltaYValue();

                    if (referenceMeasMarker != null)
                    {
                        MakeDependentOn(referenceMeasMarker);
                    }

                    // Each x domain holds its own reference copy, so this keeps the domains in
                    // step with the marker.
                    SetReferenceXDomains(referenceMeasMarker);
                }
            }
        }

        #endregion


        #region IMarkerParameter Members

        /// <summary>
        /// Converts the marker y axis value to the specified format
        /// </summary>
        /// <param name="attribute">Attribute to convert to strings</param>
        /// <returns>Attribute value in string format</returns>
        public string[] ToStrings(MarkerAttribute attribute)
        {
            string[] retval;
            // Attributes other than AbsoluteY and DeltaY format the value 0 as valid.
            double readoutValue = 0;

            using (ITransaction txn = ISDB.BeginImplicitTransaction())
            {
                switch (attribute)
                {
                    case MarkerAttribute.MarkerY:
                        readoutValue = this.YValue;
                        break;

                    case MarkerAttribute.MarkerDeltaY:
                        readoutValue = this.DeltaYValue;
                        break;
                }

                // Validity is judged by comparing against InvalidValue, since YValue and
                // DeltaYValue report missing data that way.
                retval = InternalToStrings(readoutValue, readoutValue != WaveformValue.InvalidValue, attribute);
                if (attribute == MarkerAttribute.MarkerDeltaY &&
                    retval != null && 
                    retval.Length > 1 &&
                    retval[1] != null && 
                    retval[1].Length > 1 && 
                    retval[1].Substring(0, 2) == "dB")
                {
                    retval[1] = "dB";
                }
            }

            return retval;
        }


        /// <summary>
        /// Converts the specified measurement marker value to the specified format
        /// </summary>
        /// <param name="val">Value to convert to strings</param>
        /// <param name="attribute">Attribute provides the mode and units information</param>
        /// <returns>Attribute value in string format</returns>
        public string[] ToStrings(double val, MarkerAttribute attribute)
        {
            string[] retval;

            using (ITransaction txn = ISDB.BeginImplicitTransaction())
            {
                retval = InternalToStrings(val, val != WaveformValue.InvalidValue, attribute);
            }

            return retval;
        }


        /// <summary>
        /// Reads out the y value of the marker at the current x the trace value and x values 
        /// </summary>
        /// <param name="pointValue">Point where the vertical marker meets the trace</param>
        public void GetValue(out WaveformValue pointValue)
        {
            using (ITransaction txn = this.ISDB.BeginImplicitTransaction())
            {
                // Only the y pair is copied; the rest of the point keeps the values from this
                // constructor.
                pointValue = new WaveformValue(0.0f);
                pointValue.yMaximum = this.m_wfmValue.yMaximum;
                pointValue.yMinimum = this.m_wfmValue.yMinimum;
            }
        }


        /// <summary>
        /// Searches the connected trace for new x positions; returns PropertyDependency when the
        /// capability for this mode is switched off.
        /// </summary>
        public SetVal SetXValues(SearchMode mode, params IMarkerXValue[] xValues)
        {
            using (ITransaction txn = ISDB.BeginImplicitTransaction())
            {
                if (SearchModeEnabled(mode))
                {
                    return m_parent.SetXValuesUsingSearch(mode, m_trace, xValues);
                }
                else
                {
                    return SetVal.NoChangeDisabled;
                }
            }
        }


        /// <summary>
        /// Delta search needs a reference marker; without one the result is BadValue, but only
        /// after the capability check passes.
        /// </summary>
        public SetVal SetDeltaXValues(SearchMode mode, params IMarkerXValue[] deltaXValues)
        {
            using (ITransaction txn = ISDB.BeginImplicitTransaction())
            {
                if (SearchModeEnabled(mode))
                {
                    if (m_referenceMeasMarker != null)
                    {
                        return m_parent.SetDeltaXValuesUsingSearch(mode, m_trace, deltaXValues);
                    }
                    else
                    {
                        return SetVal.OutOfRange;
                    }
                }
                else
                {
                    return SetVal.NoChangeDisabled;
                }
            }
        }

        /// <summary>
        /// Increments the value of the specified x domain by the specified amount
        /// as per the given increment policy and the domain being changed
        /// </summary>
        /// <param name="policySet">Policy set being used</param>
        /// <param name="incrementAmount">Amount, in steps, to increment the value</param>
        /// <param name="domain">Domain for which to do the increment</param>
        /// <returns>SetVal indicating the result</returns>
        public SetVal IncrementXValue(IncrementPolicySet policySet, long incrementAmount, IXDomainDescription domain)
        {
            // Update increment for 0.1 and 0.3 orders of magnitude
            if (policySet == IncrementPolicySet.Fine)
            {
                // Fine stepping multiplies the step count by ten; for example 3 fine steps become
                // 30 trace steps. A connected trace is required, or this throws.
                incrementAmount *= 10;
            }

            IMarkerXValue[] xValues =
                m_trace.IncrementXValue(this.MarkerNumber, incrementAmount, domain, m_traceXValues);

            return m_parent.SetXValuesDirect(m_trace, xValues);
        }

        /// <summary>
        /// Decrements the value of this object's x domain by the specified amount
        /// as per the given increment policy and the domain being changed
        /// </summary>
        /// <param name="policySet">Policy set being used</param>
        /// <param name="decrementAmount">Amount, in steps, to decrement the value</param>
        /// <param name="domain">Domain for which to do the increment</param>
        /// <returns>SetVal indicating the result</returns>
        public SetVal DecrementXValue(IncrementPolicySet policySet, long decrementAmount, IXDomainDescription domain)
        {
            // Update increment for 0.1 and 0.3 orders of magnitude
            if (policySet == IncrementPolicySet.Fine)
            {
                decrementAmount *= 10;
            }

            IMarkerXValue[] xValues = 
                m_trace.DecrementXValue(this.MarkerNumber, decrementAmount, domain, m_traceXValues);

            return m_parent.SetXValuesDirect(m_trace, xValues);
        }

        #endregion


        #region IMarker Members

        /// <summary>
        /// Indicates whether this marker is enabled
        /// </summary>
        public bool Enabled
        {
            // A marker can report disabled through the capabilities cell even while the parent
            // marker is enabled.
            get { return m_internalForceDisable == false && m_parent.Enabled; }
            set { m_parent.Enabled = value; }
        }

        /// <summary>
        /// Gets or sets whether this object is active
        /// </summary>
        /// <remarks>
        /// When an object is active, it accepts input for any changes.  At
        /// most one object is active at any given instrument state, and other
        /// objects may use it to indirectly affect their values
        /// </remarks>
        public bool Active
        {
            get { return m_parent.Active; }
            set { m_parent.Active = value; }
        }

        /// <summary>
        /// Indicates if this object is a reference marker
        /// </summary>
        public bool Reference
        { get { return m_parent.Reference; } }


        /// <summary>
        /// Indicates if this object is a delta marker
        /// </summary>
        public bool Delta
        { get { return m_parent.Delta; } }

        /// <summary>
        /// Gets or sets whether this object is tracking a reference marker
        /// </summary>
        public bool TrackReference
        {
            get { return m_parent.TrackReference; }
            set { m_parent.TrackReference = value; }
        }


        /// <summary>
        /// Marker number of this object
        /// </summary>
        public int MarkerNumber
        { get { return m_parent.MarkerNumber; } }

        /// <summary>
        /// Label of this object
        /// </summary>
        public string MarkerLabel
        { get { return m_parent.MarkerLabel; } }


        /// <summary>
        /// Gets the collection of this marker's x domains
        /// </summary>
        public IMarkerXDomainCollection Xs
        { get { return m_parent.Xs; } }

        /// <summary>
        /// Gets the parent collection for this object
        /// Members of a marker collection may point back to their collection
        /// (e.g. for activating a conflicting marker to eliminate state dependency
        /// issues).  Marker collections are reachable from the instrument as well (IRSA.Markers).
        /// </summary>
        public IMarkers ParentCollection
        {
            get
            {
                return MarkerParent.ParentCollection;
            }
        }

        /// <summary>
        /// Makes the parent marker the active marker
        /// </summary>
        public void Activate()
        {
            m_parent.Activate();
        }

        #endregion


        #region IXDependency Members
        
        /// <summary>
        /// Get a new object with shared cell state for a different measurement view
        /// </summary>
        /// <param name="measurementViewIdentifier">String indicating the view to use</param>
        /// <returns>New object with shared cell state for the specified view</returns>
        public IMeasurementMarkerParameter GetMeasurementMarker(string measurementViewIdentifier)
        {
            return m_parent.GetMeasurementMarker(measurementViewIdentifier);
        }
        #endregion


        #region Events

        /// <summary>
        /// Occurs when the YValue property has changed
        /// </summary>
        public event EventHandler YValueChanged
        {
            add { addEvent(value, ChangeReason.ValueChanged); }
            remove { removeEvent(value, ChangeReason.ValueChanged); }
        }


        /// <summary>
        /// Occurs when the TraceConnection property has changed
        /// </summary>
        public event EventHandler TraceConnectionChanged
        {
            add { addEvent(value, ChangeReason.Change1); }
            remove { removeEvent(value, ChangeReason.Change1); }
        }


        /// <summary>
        /// Occurs when the XValue property has changed
        /// </summary>
        public event EventHandler XValueChanged
        {
            add { addEvent(value, ChangeReason.Change2); }
            remove { removeEvent(value, ChangeReason.Change2); }
        }


        /// <summary>
        /// Occurs when the Enabled property has changed
        /// </summary>
        public event EventHandler EnabledChanged
        {
            add { addEvent(value, ChangeReason.Change3); }
            remove { removeEvent(value, ChangeReason.Change3); }
        }


        /// <summary>
        /// Occurs when the TraceEnabled property has changed
        /// </summary>
        public event EventHandler TraceEnabledChanged
        {
            add { addEvent(value, ChangeReason.Change4); }
            remove { removeEvent(value, ChangeReason.Change4); }
        }


        /// <summary>
        /// Occurs when the Active property has changed
        /// </summary>
        public event EventHandler ActiveChanged
        {
            add { m_parent.ActiveChanged += value; }
            remove { m_parent.ActiveChanged -= value; }
        }


        /// <summary>
        /// Occurs when the TrackReference property has changed
        /// </summary>
        public event EventHandler TrackReferenceChanged
        {
            add { m_parent.TrackReferenceChanged += value; }
            remove { m_parent.TrackReferenceChanged -= value; }
        }
        #endregion


        #region CompositeCell overrides

        /// <summary>
        /// Create the child cells of this object
        /// </summary>
        public override void CreateChildren()
        {
            base.CreateChildren();

            // Create capabilities dependent variable
            m_capabilities = new EnumCell<AvailableMarkerCapabilities>(
                this.ISDB, "availableCapabilities", AvailableMarkerCapabilities.All,
                AvailableMarkerCapabilities.All);
            // Capabilities are set at run time by the measurement, so they are neither saved nor
            // reset to a default.
            m_capabilities.Savable = false;
            m_capabilities.Defaultable = false;
            // Makes Update run when the capabilities value changes, which drives
            // m_internalForceDisable.
            this.MakeDependentOn(m_capabilities);
            this.AddChild(m_capabilities);
        }


        /// <summary>
        /// Updates this object based on its key inputs
        /// </summary>
        public override void Update()
        {
            base.Update();

            // Update when reference measuremen marker's trace connection changes
            if (ISDB.CellChangeReasonIncludes(
                m_referenceMeasMarker, ChangeReason.Change1) ||
                // changes or Y value changes
                ISDB.CellChangeReasonIncludes(
                m_referenceMeasMarker, ChangeReason.ValueChanged))
            {
                if (Enabled)
                {
                    UpdateDeltaYValue();
                }
            }

            if (ISDB.CellChangeReasonIncludes(
                m_capabilities, ChangeReason.ValueChanged))
            {
                // The NotDisableable bit forces this marker to report disabled; a change is raised
                // only on an actual transition.
                bool forceDisable = (
                    (m_capabilities.Value & AvailableMarkerCapabilities.None) != 0);

                if (forceDisable != m_internalForceDisable)
                {
                    m_internalForceDisable = forceDisable;
                    Changed(ChangeReason.Change3);
                }
            }
        }


        /// <summary>
        /// Dispose of this object
        /// </summary>
        public override void Dispose()
        {
            // Base disposal runs first; the m_disposed flag keeps the extension and domains from
            // being disposed twice on repeated calls.
            base.Dispose();

            using (ITransaction txn = ISDB.BeginImplicitTransaction())
            {
                if (m_disposed == false)
                {
                    m_disposed = true;

                    UnsubscribeTraceEvents();

                    if (m_extension != null)
                    {
                        m_extension.Dispose();
                    }

                    // Clean-up x domains
                    if (m_domains != null)
                    {
                        m_domains.Dispose();
                    }
                }
            }
        }

        /// <summary>
        /// Causes your cell to make its current value equal to its default value
        /// </summary>
        public override void MakeDefaultCurrent()
        {
            base.MakeDefaultCurrent();
            // Goes through the property, so a forced connection blocks the reset and an unchanged
            // value raises no event.
            this.TraceConnection = TraceSelection.Trace1;
        }
        #endregion


        #region Internal routines

        /// <summary>
        /// Re-reads the trace values after the marker's x position has changed
        /// </summary>
        public void XHasChanged()
        {
            if (m_trace != null)
            {
                // Sender is ignored by the handler; this rereads the y value and delta at the new
                // x.
                this.OnTraceChanged(m_trace, EventArgs.Empty);
                Changed(ChangeReason.Change2);
            }
        }

        /// <summary>
        /// Activates/deactivates trace events as this view is brought to the 
        /// foreground or another view is brought to the foreground
        /// </summary>
        /// <param name="visible">True if this view is the foreground view</param>
        public void EnabledHasChanged(bool visible)
        {
            if (visible == true)
            {
                // Subscribing also pulls the trace's latest value, since events are not received
                // while the view is in the background.
                SubscribeTraceEvents();

                // Ensure connected trace correct, since cache not updated when not active view
                TraceConnection = m_parent.GetActiveTrace(m_measurement);
                Changed(ChangeReason.Change3);
            }
            else
            {
                UnsubscribeTraceEvents();
                Changed(ChangeReason.Change3);
            }
        }


        public bool ConnectedTraceSupportsXDomain(IMeasurementMarkerXDomain domain)
        {
            // A domain counts as supported only when its DomainID appears among the connected
            // trace's SupportedDomains.
            return m_traceDomains.ContainsKey(domain.Info.DomainID);
        }


        #region Internal properties

        /// <summary>
        /// Gets the associated trace for use in the calculations
        /// </summary>
        public IMarkerTrace ConnectedTrace
        { get { return m_trace; } }


        /// <summary>
        /// Gets the trace connection without taking circumstances into account
        /// </summary>
        public TraceSelection InternalTraceConnection
        {
            get
            {
                // Standard case
                if (ISDB.TransactionActive == false)
                {
                    return m_traceConnection;
                }

                // Extended case
                return m_traceConnection;
            }
        }


        /// <summary>
        /// Gets/Sets a flag indicating whether the connection to the trace should
        /// be forced to the reference marker's trace connection
        /// </summary>
        public bool ForceTraceConnection
        {
            get { return m_internalForceTraceConnection; }

            set
            {
                // Has no effect until a reference marker is set, so the flag cannot be turned on
                // before SetReference.
                if (m_referenceMeasMarker == null)
                {
                    return;
                }

                if (m_internalForceTraceConnection != value)
                {
                    m_internalForceTraceConnection = value;

                    // The connection is rebuilt only when the reference's trace differs from this
                    // marker's own setting, since otherwise the same trace results.
                    if (m_referenceMeasMarker.TraceConnection != m_traceConnection)
                    {
                        setTraceConnection();
                        Changed(ChangeReason.Change1);
                    }
                }
            }
        }
        #endregion
        #endregion

        #region "helper functions"
        /// <summary>
        /// Reads the measurement marker's Y value from the connected trace
        /// at the parent marker's x position
        /// </summary>
        private void UpdateYValue()
        {
            if (m_trace != null)
            {
                IMarkerXDomain markerX;
                foreach (MarkerXValue traceX in m_traceXValues)
                {
                    markerX = m_parent.Xs[traceX.Info];
                    // The marker position is first copied in the parent marker's units and then
                    // converted in place to the trace's units, which GetValue expects.
                    traceX.XValue = markerX.XValue;
                    traceX.XValue = m_trace.ConvertXToTrace(MarkerNumber, traceX, markerX.Info.Units);
                }

                // Also updates m_wfmPointIndex, which later x reads and the x-units handler use to
                // index the trace.
                m_trace.GetValue(MarkerNumber, m_traceXValues, out m_wfmValue, out m_wfmPointIndex);
                Changed(ChangeReason.ValueChanged);
            }
        }

        /// <summary>
        /// Set the delta measruement marker's Y value property
        /// </summary>
        private void UpdateDeltaYValue()
        {
            // Without a reference or a trace on the reference, the stored delta is kept unchanged.
            if (m_referenceMeasMarker != null &&
                m_referenceMeasMarker.ConnectedTrace != null)
            {
                // Find the delta marker's Y value
                WaveformValue pnt = new WaveformValue();
                m_referenceMeasMarker.GetValue(out pnt);

                m_delta.yMaximum = m_wfmValue.yMaximum - pnt.yMaximum;
                m_delta.yMinimum = m_wfmValue.yMinimum - pnt.yMinimum;
                Changed(ChangeReason.ValueChanged);
            }
        }
        #endregion


        #region "Trace handling routines"
        /// <summary>
        /// Attach marker to a measurement's trace, based on trace connection setting
        /// </summary>
        private void setTraceConnection()
        {
            // Reads through the property so that a forced connection resolves to the reference
            // marker's trace selection.
            TraceSelection traceConnection = this.TraceConnection;

            IMarkerTrace newTrace = m_parent.GetAssociatedTrace(m_measurement, traceConnection);

            if (newTrace != m_trace)
            {
                // Supported-domain tables are rebuilt before the switch so that domain checks
                // match the new trace; with no trace both stay empty.
                m_traceDomains.Clear();
                m_traceDomainsArray = null;

                if (newTrace != null && newTrace.SupportedDomains != null)
                {
                    foreach (IXDomainDescription domain in newTrace.SupportedDomains)
                    {
                        m_traceDomains.Add(domain.DomainID, domain);
                    }
                    // Keeps a copy so callers of ConnectedTraceDomains cannot alter the trace's
                    // own array.
                    m_traceDomainsArray = newTrace.SupportedDomains.Clone() as IXDomainDescription[];
                }

                // Events are only held while the marker is enabled, so unsubscribe is skipped for
                // a disabled marker that never subscribed.
                if (m_trace != null && Enabled)
                {
                    UnsubscribeTraceEvents();
                }

                // The field must hold the new trace before subscribing, because
                // SubscribeTraceEvents works on m_trace.
                m_trace = newTrace;

                if (m_trace != null && Enabled)
                {
                    SubscribeTraceEvents();
                }
            }
        }


        /// <summary>
        /// Removes connections to the associated trace
        /// </summary>
        private void UnsubscribeTraceEvents()
        {
            if (m_trace != null)
            {
                m_trace.ValueChanged -= new EventHandler(OnTraceChanged);
                m_trace.XUnitsChanged2 -= new EventHandler(OnTraceXUnitsChanged);
                m_trace.TraceEnabledChanged -= new EventHandler(OnTraceEnabledChanged);
            }
        }


        /// <summary>
        /// Connects the events of the associated trace
        /// </summary>
        private void SubscribeTraceEvents()
        {
            if (m_trace != null)
            {
                m_trace.ValueChanged += new EventHandler(OnTraceChanged);
                m_trace.XUnitsChanged2 += new EventHandler(OnTraceXUnitsChanged);
                m_trace.TraceEnabledChanged += new EventHandler(OnTraceEnabledChanged);

                // Update with trace's latest
                OnTraceXUnitsChanged(this, EventArgs.Empty);
                OnTraceChanged(this, EventArgs.Empty);
            }
        }


        /// <summary>
        /// Called when the x units on the associated trace are changed
        /// </summary>
        /// <param name="sender">Object raising the event</param>
        /// <param name="e">EventArgs applicable to the event</param>
        private void OnTraceXUnitsChanged(object sender, EventArgs e)
        {
            using (ITransaction txn = ISDB.BeginImplicitTransaction())
            {
                try
                {
                    if (m_trace != null)
                    {
                        WaveformValue waveformValue =
                            new WaveformValue(WaveformValue.InvalidValue);

                        // A negative index means no point is located yet, so the invalid default
                        // stays and nothing changes.
                        if (m_wfmPointIndex >= 0)
                        {
                            waveformValue = m_trace[m_wfmPointIndex];
                        }

                        if (waveformValue.yMaximum != WaveformPoint.InvalidValue)
                        {
                            m_wfmValue = waveformValue;
                            Changed(ChangeReason.Change2);
                        }
                    }
                }
                catch
                {
                }
            }
        }


        /// <summary>
        /// Called when the trace connected to this marker changes
        /// </summary>
        /// <param name="sender">Object raising the event</param>
        /// <param name="e">EventArgs applicable to the event</param>
        private void OnTraceEnabledChanged(object sender, EventArgs e)
        {
            using (ISDB.BeginImplicitTransaction())
            {
                Changed(ChangeReason.Change4);
            }
        }


        /// <summary>
        /// Called when the trace connected to this marker changes, causing a re-read of the trace values
        /// </summary>
        /// <param name="sender">Object raising the event</param>
        /// <param name="e">EventArgs applicable to the event</param>
        private void OnTraceChanged(object sender, EventArgs e)
        {
            using (ISDB.BeginImplicitTransaction())
            {
                UpdateYValue();
                UpdateDeltaYValue();
            }
        }


        /// <summary>
        /// Performs ToStrings on this object without transaction stuff used by unit conversion methods
        /// </summary>
        /// <param name="attribute">Attribute to convert to strings</param>
        /// <param name="val">Value to convert to strings</param>
        /// <param name="valid">True if the value being converted is valid as determined by the caller</param>
        /// <returns>The measurement marker's value as strings</returns>
        private string[] InternalToStrings(double val, bool valid, MarkerAttribute attribute)
        {
            string[] retval = null;

            if (m_trace != null)
            {
                retval = m_trace.ToStrings(MarkerNumber, val, attribute);

                // If value is marked invalid, just return--
                // the callee should display an invalid string of some kind
                if (retval != null && !valid)
                {
                    retval = s_invalid;
                }
            }

            return retval;
        }


        /// <summary>
        /// Sets the reference measurement marker connection for dependant x domains
        /// </summary>
        /// <param name="referenceMeasMarker">Reference measurement marker</param>
        private void SetReferenceXDomains(MeasurementMarker referenceMeasMarker)
        {
            foreach (MeasurementMarkerXDomain domain in m_domains)
            {
                domain.SetReference(referenceMeasMarker);
            }   
        }


        /// <summary>
        /// Determines whether a given left/right search mode is permitted
        /// </summary>
        /// <param name="mode">Search mode in question</param>
        /// <returns>True if permitted via capabilities</returns>
        private bool SearchModeEnabled(SearchMode mode)
        {
            // Search modes not listed here are always allowed.
            bool enabled = true;
            AvailableMarkerCapabilities capabilities = m_capabilities.Value;

            switch (mode)
            {
                case SearchMode.NextLeft:
                case SearchMode.NextRight:
                    enabled = ((capabilities & AvailableMarkerCapabilities.NextRightLeft) != 0);
                    break;

                case SearchMode.NextLarger:
                case SearchMode.NextSmaller:
                    enabled = ((capabilities & AvailableMarkerCapabilities.NextSmallerLarger) != 0);
                    break;
            }

            return enabled;
        }
        #endregion
    }
}
