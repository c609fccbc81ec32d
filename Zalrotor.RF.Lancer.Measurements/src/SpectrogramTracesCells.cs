namespace Zalrotor.RF.Lancer.Measurements
{
    using System;
    using System.Collections.Generic;
    using RSA.Server;
    using RSA.Shared;
    using Lancer.DSPLWrapper;
    using Lancer.PluginsShared;

    /// <summary>
    /// Spectrogram Trace Composite Cell which encapsulates the Spectrogram Trace composite cell
    /// </summary>
    public class SpectrogramTracesCells : CompositeCell, ISpectrogramTraces
    {
        #region defines

        /// <summary>
        /// Save file extension
        /// </summary>
        private static string s_traceExtension = "sogram";

        #endregion

        #region declarations

        private ISpectrogramParameters m_parameters;

        private SpectrogramTraceParametersCells m_trace;

        private TraceCells[] m_traces;

        #endregion

        #region constructors

        /// <summary>
        /// Spectrogram Trace Composite Cell which encapsulates the Spectrogram Trace composite cell
        /// </summary>
        /// <param name="db">Global Instrument state database</param>
        /// <param name="name">Name for this cell</param>
        /// <param name="parameters">interface to the parameters used for the spectrogram</param>
        public SpectrogramTracesCells(InstrumentStateDatabase db, string name, ISpectrogramParameters parameters)
            : base(db, name)
        {
            // Child cells inherit this cell's save-subset membership, so the Spectrogram subset
            // added in CreateChildren also covers the trace child.
            ChildrenInheritSaveSubsetMembership = true;
            m_parameters = parameters;
            CreateChildren();
        }

        #endregion

        #region change reasons

        /// <summary>
        /// SpectrogramTracesCells Change Reason
        /// </summary>
        public enum changeReason
        {
            /// <summary>
            /// The detectors in use have changed
            /// </summary>
            DetectorsChanged = 16384
        }

        #endregion

        #region create children / dependencies

        /// <summary>
        /// create child cells and register delegates if necessary
        /// </summary>
        public override void CreateChildren()
        {
            base.CreateChildren();

            SaveSubsetMembership |= SaveSubset.SelectedTrace;

            // Holds a single trace. The same object is kept as m_trace for typed access and in
            // m_traces for the generic Traces property.
            m_traces = new TraceCells[1];
            m_trace = new SpectrogramTraceParametersCells(ISDB, "trace", "Spectrogram Lines", m_parameters, TraceSelection.Trace1, true, true);
            m_traces[0] = m_trace;

            AddChild(m_trace);
        }

        /// <summary>
        /// Create the dependencies of this cell.
        /// </summary>
        public override void CreateDependencies()
        {
            base.CreateDependencies();

            // Depends on both detection and enable, since either one changes the CISPR detectors
            // in use.
            MakeDependentOn(m_trace.Detection);
            MakeDependentOn(m_trace.Enable);
        }

        /// <summary>
        /// Update the cell, performing any validation.
        /// </summary>
        public override void Update()
        {
            base.Update();

            if (ISDB.ParameterChangeReasonIncludes(m_trace.Detection, ChangeReason.ValueChanged) ||
                ISDB.ParameterChangeReasonIncludes(m_trace.Enable, ChangeReason.ValueChanged))
            {
                // Raises the custom reason DetectorsChanged, a flag value of 16384, so listeners
                // can tell a detector change from an ordinary change.
                Changed((ChangeReason)changeReason.DetectorsChanged);
            }
        }

        #endregion

        #region Trace

        /// <summary>
        /// Get all the traces in the acquisition.
        /// </summary>
        public TraceCells[] Traces
        {
            get
            {
                // Returns a copy, so callers cannot replace entries in the internal array.
                TraceCells[] traceArray = new TraceCells[m_traces.Length];
                m_traces.CopyTo(traceArray, 0);
                return traceArray;
            }
        }

        /// <summary>
        /// File extension
        /// </summary>
        public static string TraceFileExtension
        {
            get { return s_traceExtension; }
        }

        /// <summary>
        /// CISPR detectors in use list
        /// </summary>
        public TraceDetection[] CISPRDetectorsInUse
        {
            get
            {
                // Reports a detector only when the trace is enabled and its detection maps to a
                // CISPR detector; otherwise the array is empty, never null.
                if (m_trace.Enable.Value == true
                    && CISPRWrapper.IsCISPRDetector(SpectrumMeasurementsSharedParameterCells.ConvertTraceDetection(m_trace.Detection.Value)))
                {
                    return new TraceDetection[] { m_trace.Detection.Value };
                }
                else
                {
                    return new TraceDetection[0];
                }
            }
        }

        /// <summary>
        /// Set FastFrame enabled status for open UI
        /// </summary>
        public bool FastFrameSupported
        {
            set
            {
                m_trace.FastFrameSupported = value;
            }
        }

        /// <summary>
        /// Trace
        /// </summary>
        public ISpectrogramTraceParameters Trace
        {
            get { return m_trace; }
        }

        #endregion
    }
}
