using System;

using Zalrotor.RF.RSA.Shared;
using Zalrotor.RF.RSA.Server;
using Zalrotor.RF.Lancer.PluginsShared;

namespace Zalrotor.RF.Lancer.Measurements {
    /// <summary>
    /// Groups the cells of the four magnitude-versus-time traces; trace four is a math trace built
    /// from the other three.
    /// </summary>
    public class MagnitudeVsTimeTracesCells : CompositeCell, IMagnitudeVsTimeTraces
    {
        #region Private Members
        /// <summary>
        /// The measurement information of the trace
        /// </summary>
        private ISignalVsTimeMeasurementInformation m_measInfo;
        /// <summary>
        /// The cells pertaining to trace one
        /// </summary>
        private MagnitudeVsTimeTraceParametersCells m_trace1;
        /// <summary>
        /// The cells pertaining to trace two
        /// </summary>
        private MagnitudeVsTimeTraceParametersCells m_trace2;
        /// <summary>
        /// The cells pertaining to trace three
        /// </summary>
        private MagnitudeVsTimeTraceParametersCells m_trace3;
        /// <summary>
        /// The cells pertaining to trace four
        /// </summary>
        private MathTraceCells m_trace4;
        /// <summary>
        /// An array of signal vs time trace cells
        /// </summary>
        private TraceCells[] m_traces;

        #endregion

        #region Construction and Initialization

        /// <summary>
        /// Constructor for Query Trace Parameters Cells
        /// </summary>
        /// <param name="db">The ISDB</param>
        /// <param name="name">A string, pertaining to the base path</param>
        /// <param name="measInfo">The information pertaining to the measurement</param>
        public MagnitudeVsTimeTracesCells(InstrumentStateDatabase db, string name, ISignalVsTimeMeasurementInformation measInfo)
            : base(db, name)
        {
            m_measInfo = measInfo;

            // Set before CreateChildren so the trace cells pick up the save subset membership when
            // added.
            this.ChildrenInheritSaveSubsetMembership = true;
            CreateChildren();
        }

        /// <summary>
        /// Creates the children for the Magnitude vs Time trace cells, instantiates the four traces
        /// </summary>
        public override void CreateChildren()
        {
            base.CreateChildren();

            // Slot order matches the trace numbers: index 0 is trace 1 and index 3 is the math
            // trace.
            m_traces = new TraceCells[4];

            // Trace One
            m_trace1 = new MagnitudeVsTimeTraceParametersCells(this.ISDB,
                                                               "trace1",
                                                               m_measInfo.Trace1Name,
                                                               TraceSelection.Trace1,
                                                               m_measInfo.SaveTraceFileExtension,
                                                               m_measInfo.SaveTraceFileExtension,
                                                               true,
                                                               true);
            // Only trace one gets the two extra true arguments; traces two and three use the
            // constructor defaults.
            m_traces[0] = m_trace1;
            AddChild(m_trace1);

            // Trace Two
            m_trace2 = new MagnitudeVsTimeTraceParametersCells(this.ISDB,
                                                               "trace2",
                                                               m_measInfo.Trace2Name,
                                                               TraceSelection.Trace2,
                                                               m_measInfo.SaveTraceFileExtension,
                                                               m_measInfo.SaveTraceFileExtension);
            m_traces[1] = m_trace2;
            AddChild(m_trace2);

            // Trace Three
            m_trace3 = new MagnitudeVsTimeTraceParametersCells(this.ISDB,
                                                               "trace3",
                                                               m_measInfo.Trace3Name,
                                                               TraceSelection.Trace3,
                                                               m_measInfo.SaveTraceFileExtension,
                                                               m_measInfo.SaveTraceFileExtension);
            m_traces[2] = m_trace3;
            AddChild(m_trace3);

            // Trace Four
            m_trace4 = new MathTraceCells(this.ISDB,
                                                              "trace4",
                                                              m_measInfo.Trace4Name,
                                                              TraceSelection.Trace4,
                                                              m_measInfo.SaveTraceFileExtension, false, false, 
                                                              new TraceSelection[] { TraceSelection.Trace1, TraceSelection.Trace2, TraceSelection.Trace3},
                                                              TraceSelection.Trace1,TraceSelection.Trace2);
            m_traces[3] = m_trace4;
            AddChild(m_trace4);


            
        }


        #endregion

        #region Public Members

        #region Properties

        /// <summary>
        /// Gets the values contained in m_traces
        /// </summary>
        public TraceCells[] Traces
        {
            // Returns a copy so callers cannot replace entries in m_traces; the cells themselves
            // are shared.
            get
            {
                TraceCells[] vector = new TraceCells[m_traces.Length];
                m_traces.CopyTo(vector, 0);
                return vector;
            }
        }

        /// <summary>
        /// Gets trace one
        /// </summary>
        public ISignalVsTimeTraceParameters Trace1
        {
            get { return m_trace1; }
        }

        /// <summary>
        /// Gets trace two
        /// </summary>
        public ISignalVsTimeTraceParameters Trace2
        {
            get { return m_trace2; }
        }

        /// <summary>
        /// Gets trace three
        /// </summary>
        public ISignalVsTimeTraceParameters Trace3
        {
            get { return m_trace3; }
        }

        /// <summary>
        /// Gets trace four
        /// </summary>
        public IMathTraceParameters Trace4
        {
            get { return m_trace4; }
        }


        #endregion

        #endregion


    }
}
