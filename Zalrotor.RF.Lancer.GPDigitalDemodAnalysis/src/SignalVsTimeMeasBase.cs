/*
 * Shared base for the signal-versus-time digital demod measurements. Initialize resolves the demod
 * measurement implementation and the analysis parameters before running base initialization.
 * CreateCells asks the subclass for its parameter and result cells, adds both to the cell
 * collection, and then builds the marker trace array from the result traces. Traces exposes that
 * array to the marker searches named in MarkerSearchSupport. The only accepted source settings
 * type is the RF input one.
 */
using System;
using Zalrotor.RF.RSA.Shared;
using Zalrotor.RF.RSA.Server;
using Zalrotor.RF.Lancer.DSPLWrapper;
using System.Windows.Forms;



using Zalrotor.RF.Lancer.Sources;

namespace Zalrotor.RF.Lancer.GPDigitalDemodAnalysis
{
    /// <summary>
    /// This is the base measurement class for the signal vs. time digital demod measurements.
    /// For each Analysis type (IQvsT, etc.), a class derived from this implements the ProcessResults()
    /// method.  The results are then placed in the Analysis' ResultCells.
    /// </summary>
    internal abstract class SignalVsTimeMeasBase : GPDigitalDemodMeasurementBase
    {
        /// <summary>
        /// Supplied by the subclass constructor. Type reads its MeasViewInformation.
        /// </summary>
        protected ISignalVsTimeMeasurementInformation m_measInfo;
        protected GPDigitalDemodMeasurement m_demodMeasurement = null;
        protected IGPDigitalDemodParameters m_demodAnalysisParams;
        protected SignalVsTimeParameterCells m_paramCells;
        protected SignalVsTimeResultCells m_resultCells;

        /// <summary>
        /// Initialize a new instance of the SignalVsTimeMeasBase class
        /// </summary>
        public SignalVsTimeMeasBase(IRSASystem system, ISignalVsTimeMeasurementInformation measInfo)
            : base(system)
        {
            m_measInfo = measInfo;
        }

        public override IMeasurementViewInformation Type
        {
            get { return m_measInfo.MeasViewInformation; }
        }

        public override System.Type[] SupportedSourcesSettings
        {
            get { return s_supportSources; }
        }

        /// <summary>
        /// A single static array shared by every instance, listing the RF input settings interface
        /// as the only supported type.
        /// </summary>
        private static System.Type[] s_supportSources = new Type[] { typeof(Lancer.Sources.IRFInputSourceSettings) };

        public override void Initialize(IAnalysis analysis)
        {
            // The as cast yields null when Implementation is some other type, which is why the
            // subclasses check this field before using it.
            m_demodMeasurement = Implementation as GPDigitalDemodMeasurement;
            m_demodAnalysisParams = MeasurementsFactory.GetGPDigitalDemodParameters(analysis);
            base.Initialize(analysis);
        }

        public override IMarkerTrace[] Traces
        {
            get
            {
                return m_markerTraces;
            }
        }

        /// <summary>
        /// Null until CreateCells has run SetMarkerTraces.
        /// </summary>
        protected IMarkerTrace[] m_markerTraces;

        protected override AvailableMarkerCapabilities MarkerSearchSupport
        {
            get { return AvailableMarkerCapabilities.MinimumMaximum | 
                         AvailableMarkerCapabilities.NextRightLeft |
                         AvailableMarkerCapabilities.NextSmallerLarger; }
        }

        protected override void CreateCells(InstrumentStateDatabase db, CompositeCell collection)
        {
            // The cells must exist before SetMarkerTraces, because it reads the trace count from
            // m_paramCells.
            CreateParamAndResultCells(out m_paramCells, out m_resultCells);

            collection.AddChild(m_paramCells);

            collection.AddChild(m_resultCells);

            SetMarkerTraces(m_resultCells);
        }

        private void SetMarkerTraces(SignalVsTimeResultCells results)
        {
            // The array length follows the number of generic traces in the parameter cells. For
            // example, a count of 2 fills slots 0 and 1 from ResultTrace and ResultTrace2, and any
            // slot past the fourth stays null.
            int count = m_paramCells.GenericTraces.Traces.Length;
            m_markerTraces = new IMarkerTrace[count];

            // The as cast leaves a slot null when a result trace does not implement IMarkerTrace.
            m_markerTraces[0] = results.ResultTrace as IMarkerTrace;

            if(count >= 2) 
                m_markerTraces[1] = results.ResultTrace2 as IMarkerTrace;

            if (count >= 3)
                m_markerTraces[2] = results.ResultTrace3 as IMarkerTrace;

            if (count >= 4)
                m_markerTraces[3] = results.ResultTrace4 as IMarkerTrace;

        }
        /// <summary>
        /// An implementation must assign both out values. They are stored in m_paramCells and
        /// m_resultCells and added to the collection.
        /// </summary>
        protected abstract void CreateParamAndResultCells(out SignalVsTimeParameterCells paramCells, out SignalVsTimeResultCells m_resultCells);
    }
}
