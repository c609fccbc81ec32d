/*
 * Abstract base for the diagram measurements built on the general-purpose digital demodulation
 * results. Its view type comes from an IDiagramMeasurementInformation object supplied by the
 * derived class. Initialize looks up the shared demodulation measurement and its analysis
 * parameters and stores them in protected fields before calling the base Initialize. CreateCells
 * then asks the derived class for its parameter and result cells, attaches both to the cell
 * collection, and builds the marker trace array from the result traces.
 */
using System;
using Zalrotor.RF.RSA.Shared;
using Zalrotor.RF.RSA.Server;
using Zalrotor.RF.Lancer.PluginsShared;
using Zalrotor.RF.Lancer.Sources;

namespace Zalrotor.RF.Lancer.GPDigitalDemodAnalysis
{
    internal abstract class DiagramMeasBase : GPDigitalDemodMeasurementBase
    {
        public DiagramMeasBase( IRSASystem system, IDiagramMeasurementInformation measInfo ) : base( system )
        {
            m_measInfo = measInfo;
        }

        /// <summary>
        /// Fill in the parameters and results cells for use by the derived measurement.
        /// </summary>
        abstract protected void CreateParamAndResultCells( out DiagramParameterCells paramCells, out DiagramResultCells m_resultCells );

        public override IMeasurementViewInformation Type { get { return m_measInfo.MeasViewInformation; } }

        public override Type[] SupportedSourcesSettings { get { return s_supportSources; } }

        public override void Initialize( IAnalysis analysis )
        {
            // The 'as' cast yields null when Implementation is not a GPDigitalDemodMeasurement;
            // derived ProcessResults methods check for that null before reading results.
            m_demodMeasurement = Implementation as GPDigitalDemodMeasurement;
            m_demodAnalysisParams = MeasurementsFactory.GetGPDigitalDemodParameters( analysis );

            base.Initialize( analysis );
        }

        public override IMarkerTrace[] Traces
        {
            get { return m_markerTraces; }
        }

        protected override AvailableMarkerCapabilities MarkerSearchSupport
        {
            get { return AvailableMarkerCapabilities.MinimumMaximum | AvailableMarkerCapabilities.MinimumMaximum | AvailableMarkerCapabilities.MarkerToCenter; }
        }

        protected override void CreateCells( InstrumentStateDatabase db, CompositeCell collection )
        {
            // The derived class fills both fields here, and this must come before SetMarkerTraces
            // because that method sizes its array from m_paramCells.
            CreateParamAndResultCells( out m_paramCells, out m_resultCells );
            collection.AddChild( m_paramCells );
            collection.AddChild( m_resultCells );
            SetMarkerTraces( m_resultCells );
        }

        private void SetMarkerTraces( DiagramResultCells results )
        {
            // The array length follows the number of generic traces in the parameter cells. Slot 0
            // is filled unconditionally, so at least one trace is required. With three traces, for
            // example, the slots take ResultTrace, ResultTrace2 and ResultTrace3, and ResultTrace4
            // is ignored. A result trace that does not implement IMarkerTrace leaves a null slot.
            int index = m_paramCells.GenericTraces.Traces.Length;
            m_markerTraces = new IMarkerTrace[index];

            m_markerTraces[ 0 ] = results.ResultTrace as IMarkerTrace;

            if( index >= 2 )
                m_markerTraces[ 1 ] = results.ResultTrace2 as IMarkerTrace;
                
            if( index >= 3 )
                m_markerTraces[2] = results.ResultTrace3 as IMarkerTrace;
            
            if( index >= 4 )
                m_markerTraces[3] = results.ResultTrace4 as IMarkerTrace;
        }

        protected IDiagramMeasurementInformation m_measInfo;
        protected GPDigitalDemodMeasurement m_demodMeasurement;
        protected IGPDigitalDemodParameters m_demodAnalysisParams;
        protected DiagramParameterCells m_paramCells;
        protected DiagramResultCells m_resultCells;
        /// <summary>
        /// RF input source settings are the only source type these diagram measurements report as
        /// supported.
        /// </summary>
        private static Type[] s_supportSources = { typeof(IRFInputSourceSettings) };
        protected IMarkerTrace[] m_markerTraces;
    }
}
