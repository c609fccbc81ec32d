namespace Zalrotor.RF.RSA.Shared
{
    using System;
    using System.Collections;
    using System.ComponentModel;
    using Zalrotor.RF.Lancer;

    /// <summary>
    /// Provides extended marker parameter values and settings informatoin
    /// for a particular measurement.
    /// </summary>
    public interface IMeasurementMarkerParameter : IMarkerParameter
    {
        /// <summary>
        /// Per-domain X positions that can be set, unlike Xs on the base marker.
        /// </summary>
        IMeasurementMarkerXDomainCollection X { get; }

        /// <summary>
        /// Returns the y value of the point of interest on the trace used for this 
        /// marker with the attributes in the pass-in <see cref="MarkerAttribute"/>.
        /// </summary>
        double YValue { get; }

        double DeltaYValue { get; }

        /// <summary>
        /// Trace point index the marker resolves to.
        /// </summary>
        long TracePointIndex { get; }

        /// <summary>
        /// Selects which trace the marker reads from; the allowed choices are listed in
        /// SupportedTraceConnections.
        /// </summary>
        TraceSelection TraceConnection { get; set; }

        TraceSelection[] SupportedTraceConnections { get; }

        string Measurement { get; }

        /// <summary>
        /// Gets the Y units used internally to represent this marker's Y value.
        /// </summary>
        UnitsType YUnits { get; }

        /// <summary>
        /// Optional extension, for example to turn markers into noise markers.
        /// </summary>
        IMeasurementMarkerParameterExtension Extension { get; set; }

        /// <summary>
        /// Gets the marker node that owns this <see cref="MarkerMeasurementParameter"/>.
        /// </summary>
        IMarkerParameter MarkerParent { get; }

        bool TraceEnabled { get; }

        [Browsable(false)]
        IEnumSetting<AvailableMarkerCapabilities> Capabilities { get; }

        /// <summary>
        /// Write-only; sets the width used by local peak search.
        /// </summary>
        double LocalPeakSearchWidth
        {
            set;
        }

        /// <summary>
        /// X domains of the trace the marker is connected to.
        /// </summary>
        IXDomainDescription[] ConnectedTraceDomains
        {
            get;
        }

        event EventHandler YValueChanged;
        event EventHandler TraceConnectionChanged;
        event EventHandler TraceEnabledChanged;

        string[] ToStrings(MarkerAttribute attribute);
        string[] ToStrings(double val, MarkerAttribute attribute);

        /// <summary>
        /// Returns the waveform value at the marker point.
        /// </summary>
        void GetValue(out WaveformValue pointValue);

        /// <summary>
        /// Attempt to search for the marker at the specified location
        /// along the horizontal (x) axis.
        /// </summary>
        /// <param name="xValues">
        /// The new values.
        /// </param>
        /// <returns>
        /// SetVal.Success if the marker has been found.
        /// Other value otherwise.
        /// </returns>
        SetVal SetXValues(SearchMode mode, params IMarkerXValue[] xValues);

        /// <summary>
        /// Attempt to search for the marker at the specified location
        /// along the horizontal (x) axis.
        /// </summary>
        /// <param name="deltaXValues">
        /// The new delta values.
        /// </param>
        /// <returns>
        /// SetVal.Success if the marker has been found.
        /// Other value otherwise.
        /// </returns>
        SetVal SetDeltaXValues(SearchMode mode, params IMarkerXValue[] deltaXValues);
    }

    /// <summary>
    /// Sets members of the <see cref="MeasurementMarkerParameter"/> that affect
    /// how other markers are calculated and displayed.  For example, a Measurement
    /// may specify that all markers should be noise markers.
    /// </summary>
    /// <remarks>
    /// In the desktop platform, RBW is set to change the markers used in the
    /// spectrum measurements.  Time domain doesn't have an extension because only
    /// one point is displayed and so there is not the concept of a special feature
    /// such as noise markers.
    /// </remarks>
    public interface IMeasurementMarkerParameterExtension : IDisposable
    {
        /// <summary>
        /// Write-only back-reference to the marker this extension serves.
        /// </summary>
        IMeasurementMarkerParameter MeasurementMarker { set; }
        IExtendedMarkerResult[] ExtendedResults { get; }
        /// <summary>
        /// Returns the extended result with the given name.
        /// </summary>
        IExtendedMarkerResult GetExtendedResult(string name);
        bool IgnoreBuiltinResults { get; }  // if true, builtin results are ignored
        IExtendedMarkerResult SelectedExtendedResults { get; }    // results about this selection
        // null indicates that there is no results for SelectedExtendedResults
    }

    /// <summary>
    /// Marker X domain bound to a trace, so values can be set, stepped and converted.
    /// </summary>
    public interface IMeasurementMarkerXDomain : IMarkerXDomain
    {
        UnitsType TraceUnits { get; }

        SetVal SetValue(double x);

        SetVal SetDeltaValue(double x);

        /// <summary>
        /// Steps the marker left by decrementAmount using the step rule from the policy set;
        /// returns the outcome as a SetVal.
        /// </summary>
        SetVal Decrement(IncrementPolicySet policySet, long decrementAmount);

        /// <summary>
        /// Steps the marker right by incrementAmount using the step rule from the policy set;
        /// returns the outcome as a SetVal.
        /// </summary>
        SetVal Increment(IncrementPolicySet policySet, long incrementAmount);

        /// <summary>
        /// Converts x from fromUnits into the trace's own units.
        /// </summary>
        double ConvertToTrace(double x, UnitsType fromUnits);

        /// <summary>
        /// Converts x from the trace's own units into toUnits.
        /// </summary>
        double ConvertFromTrace(double x, UnitsType toUnits);

        double Convert(double x, UnitsType fromUnits, UnitsType toUnits);
    }

    /// <summary>
    /// Trace-bound X domains of a marker, looked up by their domain description.
    /// </summary>
    public interface IMeasurementMarkerXDomainCollection : IEnumerable
    {
        IMeasurementMarkerXDomain this[IXDomainDescription domain] { get; }
        int Count { get; }
    }
}
