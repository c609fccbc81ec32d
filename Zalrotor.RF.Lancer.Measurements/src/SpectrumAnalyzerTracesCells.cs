/*
 * Holds the spectrum analyzer trace cells in the instrument state database: three spectrum traces,
 * one math trace and a spectrogram trace owned by the shared cells. The constructor stores its
 * inputs and then builds the children, so they exist before the rest of the class is used.
 * Dependencies on the detection and enable cells of the first three traces let Update raise a
 * separate detectors-changed reason. Read-only properties give out the traces, a copy of the trace
 * array, the enabled CISPR detectors and the shared trace-points parameter.
 */
using System;
using Zalrotor.RF.Lancer.DSPLWrapper;
using Zalrotor.RF.Lancer.PluginsShared;
using Zalrotor.RF.RSA.Server;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.Measurements
{
    /// =======================================================================
    /// <summary>
    /// The instrument state cell container for the trace parameters
    /// </summary>
    public class SpectrumAnalyzerTracesCells : CompositeCell, ISpectrumAnalyzerTraces
    {
        public static string TraceFileExtension = "Specan";
        /// <summary>
        /// Passed to the math trace cells when they are created.
        /// </summary>
        public static string MathTraceFileExtension = "SaMath";

        private MeasurementsSharedCells m_sharedCells;
        private ISpectrumAnalyzerParameters m_parameters;
        private SpectrumTraceParametersCells m_trace1;
        private SpectrumTraceParametersCells m_trace2;
        private SpectrumTraceParametersCells m_trace3;
        private MathTraceCells m_trace4;
        /// <summary>
        /// Five slots filled by CreateChildren in order: traces 1 to 3, the math trace, then the
        /// shared spectrogram trace.
        /// </summary>
        private TraceCells[] m_traces;

        /// -------------------------------------------------------------------
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="name">The name of the panel</param>
        /// <param name="parameters">The SA parameters</param>
        /// <param name="sharedCells">The container cells for some shared parameters</param>
        public SpectrumAnalyzerTracesCells(InstrumentStateDatabase db, string name,
            ISpectrumAnalyzerParameters parameters, MeasurementsSharedCells sharedCells)
            : base(db, name)
        {
            // Set before CreateChildren runs, so the flag is in place when the children are added.
            ChildrenInheritSaveSubsetMembership = true;
            m_sharedCells = sharedCells;
            m_parameters = parameters;
            // Called last because CreateChildren reads m_parameters and m_sharedCells.
            CreateChildren();
        }

        /// -------------------------------------------------------------------
        /// <summary>
        ///  Create all the IS Cells
        /// </summary>
        public override void CreateChildren()
        {
            base.CreateChildren();
            // Bitwise OR adds ApplicationSetup while keeping whatever membership the base already
            // set.
            SaveSubsetMembership |= SaveSubset.ApplicationSetup;

            // Create all the traces
            m_traces = new TraceCells[5];

            // Primary trace.
            m_trace1 = new SpectrumTraceParametersCells(ISDB, "trace1", "Trace 1", m_parameters, TraceSelection.Trace1, true, true);
            m_traces[0] = m_trace1;
            AddChild(m_trace1);
            // Secondary traces
            m_trace2 = new SpectrumTraceParametersCells(ISDB, "trace2", "Trace 2", m_parameters, TraceSelection.Trace2, false, false);
            m_traces[1] = m_trace2;
            AddChild(m_trace2);
            m_trace3 = new SpectrumTraceParametersCells(ISDB, "trace3", "Trace 3", m_parameters, TraceSelection.Trace3, false, false);
            m_traces[2] = m_trace3;
            AddChild(m_trace3);
            m_trace4 = new MathTraceCells(ISDB, "trace4", "Math", TraceSelection.Trace4, MathTraceFileExtension, 
                false, false, 
                new TraceSelection[]{TraceSelection.Trace1, TraceSelection.Trace2, TraceSelection.Trace3, TraceSelection.Trace4},
                TraceSelection.Trace1, TraceSelection.Trace2);
            m_traces[3] = m_trace4;
            AddChild(m_trace4);
            // Last trace is special and needs to persist
            SavableTraceCells savableTrace = m_sharedCells.SpecanParameterCells.SelectedSpectrogramTraceParameters;
            m_traces[4] = savableTrace;
            AddChildNotParent(savableTrace);
        }

        /// <summary>
        /// Only detection and enable of traces 1 to 3 are watched; the math and spectrogram traces
        /// do not trigger Update here.
        /// </summary>
        public override void CreateDependencies()
        {
            base.CreateDependencies();
            MakeDependentOn(m_trace1.Detection);
            MakeDependentOn(m_trace2.Detection);
            MakeDependentOn(m_trace3.Detection);
            MakeDependentOn(m_trace1.Enable);
            MakeDependentOn(m_trace2.Enable);
            MakeDependentOn(m_trace3.Enable);
        }

        /// <summary>
        /// After the base update, a value change in any of the six watched cells raises the custom
        /// detectors-changed reason once, even if several changed together.
        /// </summary>
        public override void Update()
        {
            base.Update();
            if (ISDB.ParameterChangeReasonIncludes(m_trace1.Detection, ChangeReason.ValueChanged) ||
                ISDB.ParameterChangeReasonIncludes(m_trace2.Detection, ChangeReason.ValueChanged) ||
                ISDB.ParameterChangeReasonIncludes(m_trace3.Detection, ChangeReason.ValueChanged) ||
                ISDB.ParameterChangeReasonIncludes(m_trace1.Enable, ChangeReason.ValueChanged) ||
                ISDB.ParameterChangeReasonIncludes(m_trace2.Enable, ChangeReason.ValueChanged) ||
                ISDB.ParameterChangeReasonIncludes(m_trace3.Enable, ChangeReason.ValueChanged))
            {
                Changed((ChangeReason)((int)changeReason.DetectorsChanged));
            }
        }

        /// <summary>
        /// Internal changed reasons
        /// </summary>
        public enum changeReason
        {
            /// <summary>
            /// 16384 is the single bit 1 &lt;&lt; 14; it is cast into ChangeReason when raised in
            /// Update.
            /// </summary>
            DetectorsChanged = 16384
        }

        #region ISpectrumAnalyzerTraces

        /// <summary>
        /// The available traces
        /// </summary>
        public TraceCells[] Traces
        {
            get
            {
                // Copies the array, so callers cannot replace its slots, though the entries still
                // point to the same cell objects.
                TraceCells[] tempTraces = new TraceCells[m_traces.Length];
                m_traces.CopyTo(tempTraces, 0);    // don't let it be tampered with ...
                return tempTraces;
            }
        }

        /// <summary>
        /// The SA trace detectors in use
        /// </summary>
        public TraceDetection[] CISPRDetectorsInUse
        {
            // Checks traces 1 to 3 in order and returns an empty array when none qualifies; two
            // traces with the same detector both add it, so duplicates can occur.
            get
            {
                System.Collections.Generic.List<TraceDetection> detectors = new System.Collections.Generic.List<TraceDetection>();
                AddCISPRDetector(detectors, m_trace1);
                AddCISPRDetector(detectors, m_trace2);
                AddCISPRDetector(detectors, m_trace3);
                return detectors.ToArray();
            }
        }

        /// <summary>
        /// A disabled trace is skipped without checking its detector; an enabled one has its
        /// detection converted for the CISPR wrapper, and the original TraceDetection value is what
        /// gets added.
        /// </summary>
        private void AddCISPRDetector(System.Collections.Generic.List<TraceDetection> list, SpectrumTraceParametersCells trace)
        {
            if (trace.Enable.Value)
            {
                if (CISPRWrapper.IsCISPRDetector(SpectrumMeasurementsSharedParameterCells.ConvertTraceDetection(trace.Detection.Value)))
                {
                    list.Add(trace.Detection.Value);
                }
            }
        }

        /// <summary>
        /// Pushed only to the three spectrum traces, not to the math or spectrogram trace.
        /// </summary>
        public bool FastFrameSupported
        {
            set
            {
                m_trace1.FastFrameSupported = value;
                m_trace2.FastFrameSupported = value;
                m_trace3.FastFrameSupported = value;
            }
        }

        /// <summary>
        /// The first SA trace (that can be no frills)
        /// </summary>
        public ISpectrumAnalyzerTraceParameters Trace1
        {
            get
            {
                return m_trace1;
            }
        }

        /// <summary>
        /// The second SA trace (that cannot be no frills)
        /// </summary>
        public ISpectrumAnalyzerTraceParameters Trace2
        {
            get
            {
                return m_trace2;
            }
        }

        /// <summary>
        /// The third SA trace (that cannot be no frills)
        /// </summary>
        public ISpectrumAnalyzerTraceParameters Trace3
        {
            get
            {
                return m_trace3;
            }
        }

        /// <summary>
        /// The MATH SA trace (that cannot be no frills)
        /// </summary>
        public IMathTraceParameters Trace4
        {
            get
            {
                return m_trace4;
            }
        }

        /// <summary>
        /// The Spectrogram SA trace (that cannot be no frills)
        /// </summary>
        public ISavableTraceParameters Trace5
        {
            // Read from the shared cells on each call, not from the m_traces copy, so it follows
            // their current value.
            get
            {
                return m_sharedCells.SpecanParameterCells.SelectedSpectrogramTraceParameters;
            }
        }

        /// <summary>
        /// The number of trace points
        /// </summary>
        public IEnumParameter<SpectrumTracePoints> NumberTracePoints
        {
            get
            {
                // This parameter lives in the shared cells and is handed out directly.
                return m_sharedCells.SpecanParameterCells.SpectrumMeasurementTracePoints;
            }
        }
        #endregion
    }
} // namespace Zalrotor.RF.Lancer.Measurements
