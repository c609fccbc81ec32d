using Zalrotor.RF.RSA.Server;
using Zalrotor.RF.RSA.Shared;
using Zalrotor.RF.Lancer.PluginsShared;

namespace Zalrotor.RF.Lancer.GPDigitalDemodAnalysis
{
      /// <summary>
      /// Serves the IQ results interface from the shared signal-vs-time cells; ITrace and QTrace
      /// map onto the inherited m_trace and m_trace2.
      /// </summary>
      public class IQVsTimeResultCells : SignalVsTimeResultCells, IIQVsTimeResults
    {
        private BooleanCell m_isRemovedQOffset;
        private WaveformCell m_iTraceBuffer;
        private WaveformCell m_qTraceBuffer;
        private WaveformCell m_iTraceBufferRemovedQOffset;
        private WaveformCell m_qTraceBufferRemovedQOffset;
        private ImplicitXWaveform m_copyWaveform;

        /// <summary>
        /// Only forwards to the base constructor; the buffer and flag fields stay null until
        /// CreateChildren runs.
        /// </summary>
        public IQVsTimeResultCells(InstrumentStateDatabase db, string name, IAnalysis analysis, ISignalVsTimeMeasurementInformation measInfo, GPDigitalDemodMeasurement measurement, SignalVsTimeParameterCells paramCells)
            : base(db,name,analysis,measInfo,measurement, paramCells)
            {}



        #region IWaveformResult Members

        public IWaveformResult ITrace
        {
            get { return m_trace; }
        }

        public IWaveformResult QTrace
        {
            get  { return m_trace2; }
        }

        /// <summary>
        /// Tells which pair fed the traces at the last rebuild: true means the offset-removed
        /// buffers.
        /// </summary>
        public IBooleanParameter IsRemovedQOffset
        {
            get { return m_isRemovedQOffset; }
        }

        public IWaveformResult ITraceBuffer
        {
            get { return m_iTraceBuffer; }
        }

        public IWaveformResult QTraceBuffer
        {
            get { return m_qTraceBuffer; }
        }

        public IWaveformResult ITraceBufferRemovedQOffset
        {
            get { return m_iTraceBufferRemovedQOffset; }
        }

        public IWaveformResult QTraceBufferRemovedQOffset
        {
            get { return m_qTraceBufferRemovedQOffset; }
        }

        #endregion

        #region Cell Members
        public override void CreateChildren()
        {
            base.CreateChildren();

            // Holds whether the displayed traces came from the offset-removed buffers. It is not
            // savable because Update always sets it again from the current data.
            m_isRemovedQOffset = new BooleanCell(ISDB, "isRemovedQOffset", false, false);
            m_isRemovedQOffset.Savable = false;
            AddChild(m_isRemovedQOffset);

            // Each buffer cell gets its own new waveform object; w is reassigned before every
            // later cell, so no two cells share one.
            ImplicitXWaveform w = new ImplicitXWaveform(0, false);
            ITraceParameters s = new TraceCells(ISDB, "iTraceBuffer", "I Trace Buffer", TraceSelection.Trace1, false, true);
            m_iTraceBuffer = new WaveformCell(ISDB, "iTraceBuffer", w, MarkerX.Time, s);
            // The four buffers below belong to the mock-data save subset. They are set explicitly
            // rather than inherited from the parent cell.
            m_iTraceBuffer.SaveSubsetMembershipDontInherit = SaveSubset.SelectedTrace;
            AddChild(m_iTraceBuffer);

            w = new ImplicitXWaveform(0, false);
            s = new TraceCells(ISDB, "qTraceBuffer", "Q Trace Buffer", TraceSelection.Trace1, false, true);
            m_qTraceBuffer = new WaveformCell(ISDB, "qTraceBuffer", w, MarkerX.Time, s);
            m_qTraceBuffer.SaveSubsetMembershipDontInherit = SaveSubset.SelectedTrace;
            AddChild(m_qTraceBuffer);

            w = new ImplicitXWaveform(0, false);
            s = new TraceCells(ISDB, "iTraceBufferRemovedQOffset", "I Trace Buffer Removed Q Offset", TraceSelection.Trace1, false, true);
            m_iTraceBufferRemovedQOffset = new WaveformCell(ISDB, "iTraceBufferRemovedQOffset", w, MarkerX.Time, s);
            m_iTraceBufferRemovedQOffset.SaveSubsetMembershipDontInherit = SaveSubset.SelectedTrace;
            AddChild(m_iTraceBufferRemovedQOffset);

            w = new ImplicitXWaveform(0, false);
            s = new TraceCells(ISDB, "qTraceBufferRemovedQOffset", "Q Trace Buffer Removed Q Offset", TraceSelection.Trace1, false, true);
            m_qTraceBufferRemovedQOffset = new WaveformCell(ISDB, "qTraceBufferRemovedQOffset", w, MarkerX.Time, s);
            m_qTraceBufferRemovedQOffset.SaveSubsetMembershipDontInherit = SaveSubset.SelectedTrace;
            AddChild(m_qTraceBufferRemovedQOffset);

            // Keeps the waveform object behind ITrace as scratch space for Update. This must come
            // after base.CreateChildren, which creates that trace.
            m_copyWaveform = ITrace.GetValue() as ImplicitXWaveform;
        }
        public override void CreateDependencies()
        {
            base.CreateDependencies();
            MakeDependentOn(Measurement.Parameters.RemoveQOffset);
            MakeDependentOn(m_qTraceBuffer);
        }
        #endregion

        #region Analysis Members
        public override void Update()
        {
            // Runs the base update before the IQ-specific steps below.
            base.Update();

            // A new Q buffer means new demodulated data, so the symbol offset and its time span
            // are taken from the measurement's result cells.
            if (ISDB.ParameterChangeReasonIncludes(m_qTraceBuffer, ChangeReason.ValueChanged))
            {
                m_symbolOffset.SetValue(Measurement.ResultCells.SymbolOffset.Value, Measurement.ResultCells.SymbolOffset.TimeSpan);
            }

            // The displayed traces are rebuilt when either the Remove Q Offset setting or the Q
            // buffer is marked invalid. CreateDependencies registers both, and that is what brings
            // these change reasons here.
            if (ISDB.ParameterChangeReasonIncludes(Measurement.Parameters.RemoveQOffset,ChangeReason.ValueChanged) ||
                ISDB.ParameterChangeReasonIncludes(m_qTraceBuffer,ChangeReason.ValueChanged))
            {
                // A Q buffer with status None holds no result, so the displayed traces keep their
                // previous contents.
                if (m_qTraceBuffer.Status != ResultStatus.Invalid)
                {
                    AcquisitionTimeSpan ats;
                    if(Measurement.Parameters.RemoveQOffset.Value &&  0 < m_iTraceBufferRemovedQOffset.Count)
                    {
                        ats = m_iTraceBufferRemovedQOffset.TimeSpan;
                        m_qTraceBufferRemovedQOffset.GetValue(m_copyWaveform);
                        m_trace2.SetValue(m_copyWaveform, ats);
                        m_iTraceBufferRemovedQOffset.GetValue(m_copyWaveform);
                        m_trace.SetValue(m_copyWaveform, ats);
                        m_isRemovedQOffset.SetValue(true);
                    }
                    else
                    {
                        ats = m_iTraceBuffer.TimeSpan;
                        m_qTraceBuffer.GetValue(m_copyWaveform);
                        m_trace2.SetValue(m_copyWaveform, ats);
                        m_iTraceBuffer.GetValue(m_copyWaveform);
                        m_trace.SetValue(m_copyWaveform, ats);
                        // The flag is set on every rebuild, so it always matches the pair last
                        // copied.
                        m_isRemovedQOffset.SetValue(false);
                    }
                }
            }
        }
        #endregion

    }
}
