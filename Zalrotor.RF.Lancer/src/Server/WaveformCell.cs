/*
 * Holds one trace's waveform in the instrument state database and reports its changes as
 * change-reason bits. The measurement pushes each new result through SetValue, which copies it
 * into the cell's own waveform object, sets the result status and raises ValueChanged plus
 * separate bits for point-count and unit changes. Views, markers and unit adaptors read the trace
 * through the getters or subscribe to the events. Restore swaps in a clone that holds the saved
 * points and keeps the earlier object as the prefiltered value. Most reads and writes of the
 * waveform run inside an implicit database transaction.
 */
using System;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.RSA.Server
{
    /// <summary>
    /// A result cell holding one waveform (a trace): the measurement sets it, views and markers
    /// read it. The x domain says what markers on the trace measure.
    /// </summary>
    public partial class WaveformCell : SavableTraceCell, IWaveformResult
    {
        /// <summary>
        /// The generic change bits are given this cell's meanings. The events at the end subscribe
        /// to exactly these bits, and SetValue, Restore and the unit setters raise them.
        /// </summary>
        private const ChangeReason s_countChanged = ChangeReason.Change1;
        private const ChangeReason s_valueChanged2 = ChangeReason.Change2;
        private const ChangeReason s_yUnitsChanged = ChangeReason.Change3;
        private const ChangeReason s_xUnitsChanged = ChangeReason.Change4;

        /// <summary>
        /// SetValue copies into this object, and GetValue hands out this same reference. Only
        /// Restore replaces it, with a clone.
        /// </summary>
        private IWaveform m_waveform;
        /// <summary>
        /// Holds the last waveform passed to SetValue, or the object held before a Restore. It is
        /// null until one of them runs, and then GetPrefilteredValue falls back to m_waveform.
        /// </summary>
        private IWaveform m_prefiltered;
        private IXDomainDescription m_xDomain;
        private ITraceParameters m_parameters;
        private DisplayAttributes m_xDisplayAttributes;
        // The count last reported: the processing may fill the cell's own waveform (the
        // prefiltered value) before SetValue, so the count is compared with this, not read anew.
        private int m_count;

        /// <summary>
        /// Passes null limit information to the full constructor.
        /// </summary>
        public WaveformCell(InstrumentStateDatabase db, string name, IWaveform waveform, IXDomainDescription xDomain, ITraceParameters parameters)
            : this(db, name, waveform, xDomain, parameters, null)
        {
        }

        /// <summary>
        /// A parameters object that is not an ISavableTraceParameters reaches the base as null,
        /// because the cast uses as.
        /// </summary>
        public WaveformCell(InstrumentStateDatabase db, string name, IWaveform waveform, IXDomainDescription xDomain, ITraceParameters parameters, ResultLimitInformation info)
            : base(db, name, parameters as ISavableTraceParameters, info)
        {
            m_cellType = "Waveform";
            // Every later SetValue copies into the waveform given here. SetValue, the getters and
            // the unit setters all dereference it, so it must not be null.
            m_waveform = waveform;
            m_xDomain = xDomain;
            m_parameters = parameters;
        }

        public IXDomainDescription XDomain { get { return m_xDomain; } }

        public SetVal SetValue(IWaveform waveform, AcquisitionTimeSpan timeSpan)
        {
            return SetValue(waveform, timeSpan, true);
        }

        public SetVal SetValue(IWaveform waveform, AcquisitionTimeSpan timeSpan, bool fullResults)
        {
            using (ISDB.BeginImplicitTransaction())
            {
                // A trace shown from a file (or frozen) keeps its points.
                if (ReadOnly)
                {
                    return SetVal.NoChange;
                }
                // The units are captured before the copy so the flags below can compare the old
                // units with the new ones.
                UnitsType oldX = m_waveform.XUnits;
                UnitsType oldY = m_waveform.YUnits;
                // When the processing has filled this cell's own waveform, the argument is the
                // same object and there is nothing to copy. Otherwise the field keeps its object
                // and CopyFrom is called on it, so references already taken from GetValue still
                // point at the displayed waveform.
                if (waveform != m_waveform)
                {
                    m_prefiltered = waveform;
                    m_waveform.CopyFrom(waveform);
                }
                SetAcquisitionTimeSpan(timeSpan);
                // The status is partial when fullResults is false. The two-argument overload
                // always passes true.
                SetStatus(fullResults ? ResultStatus.ValidComplete : ResultStatus.ValidPartial);
                NewValue();
                // ValueChanged and ValueChanged2 are raised on every call that gets past ReadOnly.
                // A change from 801 to 1601 points also adds the count bit, and the stored count
                // then becomes 1601 for the next comparison.
                ChangeReason reason = ChangeReason.ValueChanged | s_valueChanged2;
                if (m_count != m_waveform.Count) reason |= s_countChanged;
                m_count = m_waveform.Count;
                if (oldX != m_waveform.XUnits) reason |= s_xUnitsChanged;
                if (oldY != m_waveform.YUnits) reason |= s_yUnitsChanged;
                Changed(reason);
            }
            return SetVal.OK;
        }

        /// <summary>
        /// Saves the points with the waveform's units and x range (the trace file of Save Trace).
        /// </summary>
        public override void Save(CellArchive archive, SaveSubset saveWhat)
        {
            base.Save(archive, saveWhat);
            using (ISDB.BeginImplicitTransaction())
            {
                ((IWaveformInternal)m_waveform).Save(archive.Writer);
            }
        }

        /// <summary>
        /// Restores the saved points; read from a trace file, the trace then shows that file. The
        /// processing goes on filling the waveform it holds (the prefiltered value): the restored
        /// points are a waveform of their own, which SetValue replaces once the trace is live again.
        /// </summary>
        public override void Restore(CellArchive archive, SaveSubset restoreWhat)
        {
            base.Restore(archive, restoreWhat);
            using (ISDB.BeginImplicitTransaction())
            {
                // This must run before the clone. It keeps the object the processing still fills,
                // or the earlier prefiltered value, as the prefiltered value.
                m_prefiltered = GetPrefilteredValue();
                // Restoring into a clone leaves that object untouched, so the restored points live
                // only in the new one.
                m_waveform = m_waveform.Clone();
                ((IWaveformInternal)m_waveform).Restore(archive.Reader);
                // The count is reset so that the next SetValue compares against the restored
                // count. All three value bits are raised whether or not the count changed.
                m_count = m_waveform.Count;
                SetStatus(ResultStatus.ValidComplete);
                NewValue();
                Changed(ChangeReason.ValueChanged | s_valueChanged2 | s_countChanged);
            }
            // This runs after the transaction has closed.
            UpdateRestoreParameters(archive, restoreWhat);
        }

        public IWaveform GetPrefilteredValue()
        {
            // Before the first SetValue or Restore there is no separate prefiltered value, so the
            // displayed waveform is returned.
            using (ISDB.BeginImplicitTransaction())
                return m_prefiltered ?? m_waveform;
        }

        public IWaveform GetValue()
        {
            using (ISDB.BeginImplicitTransaction())
                return m_waveform;
        }

        public WaveformPoint GetClosestPoint(double x)
        {
            using (ISDB.BeginImplicitTransaction())
                return m_waveform.GetClosestPoint(x);
        }

        public void GetYRange(out float min, out float max)
        {
            using (ISDB.BeginImplicitTransaction())
                m_waveform.GetYRange(out min, out max);
        }

        public void GetXRange(out double min, out double max)
        {
            using (ISDB.BeginImplicitTransaction())
                m_waveform.GetXRange(out min, out max);
        }

        /// <summary>
        /// Time stamps of the input data between two x values (seconds from the result's time
        /// reference).
        /// </summary>
        public void GetInputDataRange(double startX, double endX, out TimeStamp startTimestamp, out TimeStamp endTimestamp)
        {
            using (ISDB.BeginImplicitTransaction())
            {
                // The x values are seconds added to the time reference: startX 0.002 gives the
                // reference plus 0.002 s. The decimal casts throw OverflowException for NaN, for
                // infinities or for magnitudes beyond the range of decimal.
                TimeStamp reference = TimeSpan.TimeReference;
                startTimestamp = TimeStamp.Add(reference, (decimal)startX);
                endTimestamp = TimeStamp.Add(reference, (decimal)endX);
            }
        }

        public double ConvertX(double val, UnitsType fromUnits, UnitsType toUnits)
        {
            return m_waveform.ConvertX(val, fromUnits, toUnits);
        }

        public double ConvertY(float val, UnitsType fromUnits, UnitsType toUnits)
        {
            return m_waveform.ConvertY(val, fromUnits, toUnits);
        }

        public bool MinMax
        {
            get { return m_waveform.MinMax; }
            set { m_waveform.SetMinMax(value); }
        }

        /// <summary>
        /// The index is passed straight to the waveform, so range checking is left to the waveform.
        /// </summary>
        public WaveformPoint this[int index]
        {
            get
            {
                using (ISDB.BeginImplicitTransaction())
                    return m_waveform[index];
            }
        }

        public int Count
        {
            get
            {
                using (ISDB.BeginImplicitTransaction())
                    return m_waveform.Count;
            }
        }

        public UnitsType XUnits { get { return m_waveform.XUnits; } }
        public UnitsType YUnits { get { return m_waveform.YUnits; } }
        public ITraceParameters Parameters { get { return m_parameters; } }
        public bool EquallySpacedX { get { return m_waveform.EquallySpacedX; } }
        public DisplayAttributes XDisplayAttributes { get { return m_xDisplayAttributes; } }

        /// <summary>
        /// s_xUnitsChanged is raised only when the units differ, so setting the same units again
        /// notifies no one.
        /// </summary>
        public void SetXUnits(UnitsType units)
        {
            using (ISDB.BeginImplicitTransaction())
            {
                if (units != m_waveform.XUnits)
                {
                    m_waveform.SetXUnits(units);
                    Changed(s_xUnitsChanged);
                }
            }
        }

        public void SetYUnits(UnitsType units)
        {
            using (ISDB.BeginImplicitTransaction())
            {
                if (units != m_waveform.YUnits)
                {
                    m_waveform.SetYUnits(units);
                    Changed(s_yUnitsChanged);
                }
            }
        }

        public void SetXDisplayAttributes(DisplayAttributes attributes)
        {
            m_xDisplayAttributes = attributes;
        }

        /// <summary>
        /// Unit adaptors such as TimeDynamicUnitsCellAdaptor call this with their converter and
        /// internal units. A waveform that is not an IWaveformInternal is left as it is.
        /// </summary>
        public void InitializeDynamicXUnits(IUnitsConverter converter, UnitsType internalUnits)
        {
            IWaveformInternal w = m_waveform as IWaveformInternal;
            if (w != null)
            {
                w.InitializeDynamicXUnits(converter, internalUnits);
            }
        }

        public void InitializeDynamicYUnits(IUnitsConverter converter, UnitsType internalUnits)
        {
            IWaveformInternal w = m_waveform as IWaveformInternal;
            if (w != null)
            {
                w.InitializeDynamicYUnits(converter, internalUnits);
            }
        }

        public override void Invalidate()
        {
            using (ISDB.BeginImplicitTransaction())
            {
                // A trace shown from a file (or frozen) keeps its points and status.
                if (!ReadOnly)
                {
                    m_waveform.Invalidate();
                    base.Invalidate();
                }
            }
        }

        /// <summary>
        /// Each event maps to one change bit, and addEvent registers the handler for that bit. A
        /// handler therefore fires on any Changed call whose reason includes the bit.
        /// </summary>
        public event EventHandler ValueChanged
        {
            add { addEvent(value, ChangeReason.ValueChanged); }
            remove { removeEvent(value, ChangeReason.ValueChanged); }
        }

        /// <summary>
        /// SetValue raises this when the point count differs from the last reported count, and
        /// every Restore raises it.
        /// </summary>
        public event EventHandler CountChanged
        {
            add { addEvent(value, s_countChanged); }
            remove { removeEvent(value, s_countChanged); }
        }

        public event EventHandler ValueChanged2
        {
            add { addEvent(value, s_valueChanged2); }
            remove { removeEvent(value, s_valueChanged2); }
        }

        /// <summary>
        /// SetYUnits raises this, and so does SetValue when the copy changes the Y units.
        /// </summary>
        public event EventHandler YUnitsChanged
        {
            add { addEvent(value, s_yUnitsChanged); }
            remove { removeEvent(value, s_yUnitsChanged); }
        }

        public event EventHandler XUnitsChanged
        {
            add { addEvent(value, s_xUnitsChanged); }
            remove { removeEvent(value, s_xUnitsChanged); }
        }
    }
}
