/*
 * Lets markers work on a waveform cell through IMarkerTrace. The trace has one x domain,
 * m_xDomain; each marker operation picks from the given x values the one whose DomainID matches it
 * and leaves the rest alone. Positions land on trace points: reads and SetXValue snap to the
 * closest point, steps move by whole point counts clamped to the ends, and peak searches go to
 * SearchHelper, whose result is written into the matching value. Without trace parameters the
 * trace reports itself as Trace1, enabled and active, and named by the cell.
 */
using System;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.RSA.Server
{
    /// <summary>
    /// A trace as markers see it: one x domain (the cell's), positions quantized to the trace's
    /// points, the peak searches done by the trace's SearchHelper.
    /// </summary>
    public partial class WaveformCell : IMarkerTrace
    {
        string IMarkerTrace.Name
        {
            get { return m_parameters == null ? Name : m_parameters.ShortDescription; }
        }

        TraceSelection IMarkerTrace.Trace
        {
            get { return m_parameters == null ? TraceSelection.Trace1 : m_parameters.Trace; }
        }

        bool IMarkerTrace.TraceEnabled
        {
            get
            {
                using (ISDB.BeginImplicitTransaction())
                    return m_parameters == null || m_parameters.Enable.Value;
            }
        }

        bool IMarkerTrace.TraceActive
        {
            get
            {
                using (ISDB.BeginImplicitTransaction())
                    return m_parameters == null || m_parameters.Active.Value;
            }
        }

        IMarkerTraceXUnits[] IMarkerTrace.XUnits
        {
            get { return new IMarkerTraceXUnits[] { new MarkerTraceXUnits(m_xDomain) }; }
        }

        IXDomainDescription[] IMarkerTrace.SupportedDomains
        {
            get { return new IXDomainDescription[] { m_xDomain }; }
        }

        WaveformValue IMarkerTrace.this[long index]
        {
            get
            {
                // An index outside 0 to Count-1 gives WaveformValue.Invalid instead of reading the
                // waveform.
                using (ISDB.BeginImplicitTransaction())
                    return index >= 0 && index < m_waveform.Count ? new WaveformValue(m_waveform[(int)index]) : WaveformValue.Invalid;
            }
        }

        void IMarkerTrace.GetXValue(int markerNumber, long traceIndex, IMarkerXValue val)
        {
            using (ISDB.BeginImplicitTransaction())
            {
                // Valid is cleared before the lookup. An x value of another domain, or an index
                // off the trace, is left with Valid false and its XValue unchanged.
                val.Valid = false;
                if (IsOwnDomain(val) && traceIndex >= 0 && traceIndex < m_waveform.Count)
                {
                    val.XValue = m_waveform[(int)traceIndex].x;
                }
            }
        }

        void IMarkerTrace.GetValue(int markerNumber, IMarkerXValue[] xValues, out WaveformValue val, out long traceIndex)
        {
            using (ISDB.BeginImplicitTransaction())
            {
                val = WaveformValue.Invalid;
                traceIndex = -1;
                IMarkerXValue x = OwnValue(xValues);
                // Only the value in this trace's domain is read. If that value is missing or
                // invalid, or the trace is empty, the result is Invalid with index -1.
                if (x != null && x.Valid && m_waveform.Count > 0)
                {
                    traceIndex = m_waveform.GetIndexOfClosestPoint(x.XValue);
                    val = new WaveformValue(m_waveform[(int)traceIndex]);
                }
            }
        }

        bool IMarkerTrace.LocalPeakSearch(int markerNumber, IMarkerXValue[] currentXValues, double searchWidth, IMarkerXValue[] newXValues)
        {
            IMarkerXValue x = OwnValue(currentXValues);
            double found;
            using (ISDB.BeginImplicitTransaction())
                return SearchHelper != null && x != null && SearchHelper.LocalPeakSearch(m_waveform, x.XValue, searchWidth, out found) && SetFound(newXValues, found);
        }

        bool IMarkerTrace.PeakSearch(int markerNumber, IMarkerXValue[] currentXValues, IMarkerXValue[] newXValues)
        {
            double found;
            using (ISDB.BeginImplicitTransaction())
                return SearchHelper != null && SearchHelper.PeakSearch(m_waveform, out found) && SetFound(newXValues, found);
        }

        bool IMarkerTrace.NextPeak(int markerNumber, MarkerNextPeakMode mode, IMarkerXValue[] currentXValues, IMarkerXValue[] newXValues)
        {
            IMarkerXValue x = OwnValue(currentXValues);
            double found;
            using (ISDB.BeginImplicitTransaction())
                return SearchHelper != null && x != null && SearchHelper.NextPeak(mode, m_waveform, x.XValue, out found) && SetFound(newXValues, found);
        }

        /// <summary>
        /// Moves the proposed position to the nearest trace point; quantized tells whether it moved.
        /// </summary>
        bool IMarkerTrace.SetXValue(int markerNumber, IMarkerXValue[] proposedNewValues, IMarkerXValue[] newXValues, out bool quantized)
        {
            quantized = false;
            IMarkerXValue x = OwnValue(proposedNewValues);
            using (ISDB.BeginImplicitTransaction())
            {
                if (x == null || !x.Valid || m_waveform.Count == 0)
                {
                    return false;
                }
                // For example, with points at x = 1.0, 1.5 and 2.0, a proposal of 1.6 moves to 1.5
                // and reports quantized, while a proposal of 2.0 stays with quantized false.
                double onTrace = m_waveform.GetClosestPoint(x.XValue).x;
                quantized = onTrace != x.XValue;
                return SetFound(newXValues, onTrace);
            }
        }

        IMarkerXValue[] IMarkerTrace.IncrementXValue(int markerNumber, long incrementAmount, IXDomainDescription domain, IMarkerXValue[] currentXValues)
        {
            return Step(incrementAmount, currentXValues);
        }

        IMarkerXValue[] IMarkerTrace.DecrementXValue(int markerNumber, long decrementAmount, IXDomainDescription domain, IMarkerXValue[] currentXValues)
        {
            // A decrement is a step of minus the amount, so both directions share Step's clamping.
            return Step(-decrementAmount, currentXValues);
        }

        string[] IMarkerTrace.ToStrings(int markerNumber, double val, MarkerAttribute attribute)
        {
            FormattedDoubleNumber formatter = new FormattedDoubleNumber(YUnits);
            string[] strings = formatter.GetNumberString(val);
            // A Delta Y reading on a dBm trace is a difference of levels, so it takes dB rather
            // than dBm. The unit name is appended to the second string the formatter returns.
            strings[1] += AttributedEnum.ToString(attribute == MarkerAttribute.MarkerDeltaY && YUnits == UnitsType.dBm ? UnitsType.dB : YUnits);
            return strings;
        }

        string[] IMarkerTrace.ToStrings(int markerNumber, IMarkerXValue val, MarkerAttribute attribute)
        {
            return m_xDomain.ToStrings(val.XValue);
        }

        double IMarkerTrace.ConvertXFromTrace(int markerNumber, IMarkerXValue x, UnitsType toUnits)
        {
            // Converts only a valid value in this trace's domain, and only when the target unit
            // differs from XUnits; otherwise the x value is returned unchanged.
            return x.Valid && IsOwnDomain(x) && toUnits != XUnits ? m_waveform.ConvertX(x.XValue, XUnits, toUnits) : x.XValue;
        }

        double IMarkerTrace.ConvertXToTrace(int markerNumber, IMarkerXValue x, UnitsType fromUnits)
        {
            return x.Valid && IsOwnDomain(x) && fromUnits != XUnits ? m_waveform.ConvertX(x.XValue, fromUnits, XUnits) : x.XValue;
        }

        double IMarkerTrace.ConvertX(int markerNumber, IMarkerXValue x, UnitsType fromUnits, UnitsType toUnits)
        {
            // Unlike the two conversions above, this one converts any x value given, without
            // checking its validity or domain.
            return m_waveform.ConvertX(x.XValue, fromUnits, toUnits);
        }

        event EventHandler IMarkerTrace.XUnitsChanged2
        {
            add { addEvent(value, s_xUnitsChanged); }
            remove { removeEvent(value, s_xUnitsChanged); }
        }

        event EventHandler IMarkerTrace.TraceEnabledChanged
        {
            // Without trace parameters there is no enable cell, so adding or removing a handler
            // does nothing.
            add { if (m_parameters != null) m_parameters.Enable.ValueChanged += value; }
            remove { if (m_parameters != null) m_parameters.Enable.ValueChanged -= value; }
        }

        private bool IsOwnDomain(IMarkerXValue x)
        {
            // Matches on DomainID only. A null value, or a cell without an x domain, matches
            // nothing.
            return x != null && m_xDomain != null && x.Info.DomainID == m_xDomain.DomainID;
        }

        /// <summary>The value of these that is in the trace's x domain, null without one.</summary>
        private IMarkerXValue OwnValue(IMarkerXValue[] xValues)
        {
            // The first match wins when several values share the domain.
            foreach (IMarkerXValue x in xValues)
            {
                if (IsOwnDomain(x))
                {
                    return x;
                }
            }
            return null;
        }

        private bool SetFound(IMarkerXValue[] xValues, double x)
        {
            IMarkerXValue own = OwnValue(xValues);
            if (own != null)
            {
                own.XValue = x;
            }
            return own != null;
        }

        /// <summary>The positions a number of trace points from the current ones, kept on the trace.</summary>
        private IMarkerXValue[] Step(long points, IMarkerXValue[] currentXValues)
        {
            IMarkerXValue[] values = new IMarkerXValue[currentXValues.Length];
            using (ISDB.BeginImplicitTransaction())
            {
                for (int i = 0; i < values.Length; i++)
                {
                    IMarkerXValue x = currentXValues[i];
                    // Each value is copied, so the caller's array stays unchanged, and values of
                    // other domains come back as they were.
                    values[i] = new MarkerXValue(x.Info, x.XValue);
                    if (IsOwnDomain(x) && m_waveform.Count > 0)
                    {
                        // For example, at point index 2 of a 5-point trace, a step of +4 gives
                        // index 6, which is clamped to 4, the last point; a step of -10 is clamped
                        // to 0.
                        long index = m_waveform.GetIndexOfClosestPoint(x.XValue) + points;
                        values[i].XValue = m_waveform[(int)Math.Max(0, Math.Min(m_waveform.Count - 1, index))].x;
                    }
                }
            }
            return values;
        }
    }
}
