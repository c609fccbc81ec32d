/*
 * Holds the error-versus-time trace settings as a composite cell with a single trace child. That
 * child is created in the constructor and exposed both as a one-element array and as a typed
 * single trace.
 */
using System;

using Zalrotor.RF.Lancer.PluginsShared;
using Zalrotor.RF.RSA.Server;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.GPDigitalDemodAnalysis
{
	/// <summary>
	///This class contains the parameters that drive the GPDigitalDemodAnalysis measurement's displays.
	/// </summary>
	/// <remarks> 
	/// </remarks>
	///<TestStage Level="Implemented">Alpha</TestStage>
	public class ErrorVsTimeTracesCells : CompositeCell, IErrorVsTimeTraces
	{
        #region Member Variables

        //Create cell array for one trace
        private ErrorVsTimeTraceParameterCells m_trace;
        private TraceCells[] m_traces;
        private IAnalysis m_analysis;

        #endregion
        //------------------------------------------------------------------------------
        #region Constructor/Destructor
        public ErrorVsTimeTracesCells( InstrumentStateDatabase db, string name, IAnalysis analysis )
            : base( db, name )
        {
            // The analysis is stored before CreateChildren runs because the child trace needs it
            // to find the shared demod parameters.
            m_analysis = analysis;
            this.ChildrenInheritSaveSubsetMembership = true;
            CreateChildren( );
        }
        #endregion
		//------------------------------------------------------------------------------
        #region CreateChildren
        public override void CreateChildren()
        {
            base.CreateChildren();

            //use just one trace for this measurement
            m_traces = new TraceCells[ 1 ];

            // Trace1 is created with defaultActive and defaultEnabled both true.
            m_trace = new ErrorVsTimeTraceParameterCells( ISDB, "trace", "Trace", TraceSelection.Trace1, true, true, m_analysis );
            m_traces[ 0 ] = m_trace;

            AddChild( m_trace );
        }
        #endregion

        #region IErrorVsTimeTraces Members
        /// <summary>
        /// A new array is returned on each call, so callers can't replace the stored trace by
        /// writing into it. Its element is the same object that Trace returns.
        /// </summary>
        public TraceCells[] Traces
        {
            get
            {
                //return only 1 trace
                TraceCells[] newTrace = new TraceCells[ m_traces.Length ];
                m_traces.CopyTo( newTrace, 0 );
                return newTrace;
            }
        }

        public IErrorVsTimeTraceParameters Trace
        {
            get 
            { 
                return m_trace; 
            }
        }

        #endregion
	}
}
