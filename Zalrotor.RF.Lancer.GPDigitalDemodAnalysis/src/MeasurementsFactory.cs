/*
 * Registers the digital demodulation measurements and views when either demod software option is
 * enabled, and attaches each created measurement facade to one shared GPDigitalDemodMeasurement
 * per analysis. The shared implementation is created with the first facade for an analysis and
 * kept in a dictionary keyed by analysis ID, and the analysis cells are enabled at that point.
 * When its last facade is removed, it is disposed, dropped from the dictionary and the cells are
 * disabled. Initialize also stores this instance statically so that the static parameter lookup
 * can reach the analysis state.
 */
using System;
using System.Collections.Specialized;
using Zalrotor.RF.RSA.Server;
using Zalrotor.RF.RSA.Shared;
using Zalrotor.RF.Lancer;
using Zalrotor.RF.Lancer.PluginsShared;

namespace Zalrotor.RF.Lancer.GPDigitalDemodAnalysis
{
    /// <summary>
    /// Factory for creating digital demodulation analysis measurements.
    /// </summary>
    public class MeasurementsFactory : MeasurementFactoryBase
    {
        /// <summary>
        /// Set by Initialize, and until then GetGPDigitalDemodParameters returns null. A later
        /// Initialize on another instance replaces it.
        /// </summary>
        private static MeasurementsFactory s_factory;

        public MeasurementsFactory()
		{
		}

        /// <summary>
        /// The per-analysis state object must stay a GPDemodCells, because the cell lookups below
        /// cast the analysis state to that type and treat any other type as missing.
        /// </summary>
        protected override Cell CreateCells(IAnalysis analysis)
        {
            return new GPDemodCells(Sys.ISDB as InstrumentStateDatabase, analysis, "GPDemod");
        }

        /// <summary>
        /// Returns null when no factory has been initialized or when the analysis state does not
        /// implement IGPDigitalDemodParameters.
        /// </summary>
        public static IGPDigitalDemodParameters GetGPDigitalDemodParameters(IAnalysis analysis)
        {
            IGPDigitalDemodParameters analysisParams = null;

            if (s_factory != null)
            {
                analysisParams = s_factory.GetAnalysisState(analysis.ID) as IGPDigitalDemodParameters;
            }

            return analysisParams;
        }

        override public string Name
        {
            get { return "GPDD"; }
        }

        public override void Initialize(IRSASystem system)
        {
            s_factory = this;
            // If neither option is enabled, nothing is added, but base.Initialize still runs.
            if (system.Options.EnabledOptions.SoftwareOptionEnabled((int)LancerSoftwareOptions.GPDemod) ||
                system.Options.EnabledOptions.SoftwareOptionEnabled((int)LancerSoftwareOptions.GPDemodStinger))
            {
                // Each measurement type is registered with its views; some view classes expose
                // several view descriptions, while others share the measurement's information
                // object.
                base.AddMeasInfo(typeof(ConstellationMeasurement), ConstellationMeasurement.Information);
                foreach (IMeasurementViewInformation info in ConstellationView.Information)
                {
                    base.AddViewInfo(typeof(ConstellationView), info);
                }

                base.AddMeasInfo(typeof(SignalQualityMeasurement), SignalQualityMeasurement.Information);
                foreach (IMeasurementViewInformation info in SignalQualityView.Information)
                {
                    base.AddViewInfo(typeof(SignalQualityView), info);
                }

                base.AddMeasInfo(typeof(SymbolTableMeasurement), SymbolTableMeasurement.Information);
                foreach (IMeasurementViewInformation info in SymbolTableView.Information)
                {
                    base.AddViewInfo(typeof(SymbolTableView), info);
                }

                base.AddMeasInfo(typeof(PhaseErrorVsTimeMeasurement), PhaseErrorInformation.Information);
                base.AddViewInfo(typeof(PhaseErrorVsTimeView), PhaseErrorInformation.Information);

                base.AddMeasInfo(typeof(MagnitudeErrorVsTimeMeasurement), MagnitudeErrorInformation.Information);
                base.AddViewInfo(typeof(MagnitudeErrorVsTimeView), MagnitudeErrorInformation.Information);

                base.AddMeasInfo(typeof(EVMVsTimeMeasurement), EVMVsTimeInformation.Information);
                base.AddViewInfo(typeof(EVMVsTimeView), EVMVsTimeInformation.Information);

                base.AddMeasInfo(typeof(IQDiagramMeasurement), IQDiagramInformation.Information);
                foreach (IMeasurementViewInformation info in IQDiagramView.Information)
                {
                    base.AddViewInfo(typeof(IQDiagramView), info);
                }

                base.AddMeasInfo(typeof(TrellisDiagramMeasurement), TrellisDiagramInformation.Information);
                foreach (IMeasurementViewInformation info in TrellisDiagramView.Information)
                {
                    base.AddViewInfo(typeof(TrellisDiagramView), info);
                }

                base.AddMeasInfo(typeof(IQVsTimeMeasurement), IQVsTimeInformation.Information);
                base.AddViewInfo(typeof(IQVsTimeView), IQVsTimeInformation.Information);

                base.AddMeasInfo(typeof(FrequencyVsTimeMeasurement), FrequencyVsTimeInformation.Information);
                base.AddViewInfo(typeof(FrequencyVsTimeView), FrequencyVsTimeInformation.Information);
            }

            base.Initialize(system);
        }

        /// <summary>
        /// The base creates the measurement, and the shared implementation is then attached so that
        /// all facades of one analysis share one GPDigitalDemodMeasurement.
        /// </summary>
        public override Zalrotor.RF.RSA.Shared.IMeasurementInternal CreateMeasurement(Zalrotor.RF.RSA.Shared.IAnalysis analysis, string measurementIdentifier)
        {
            IMeasurementInternal measurement = base.CreateMeasurement(analysis, measurementIdentifier);
            InitializeMeasurementFacade(analysis, measurement);
            return measurement;
        }

        /// <summary>
        /// Maps an analysis ID to its shared GPDigitalDemodMeasurement, and holds at most one entry
        /// per analysis because creation checks it first.
        /// </summary>
        private ListDictionary m_sharedMeasurements = new ListDictionary();

        private void InitializeMeasurementFacade(IAnalysis analysis, IMeasurementInternal measurement)
        {
            Zalrotor.RF.Lancer.PluginsShared.MeasurementFacade facade;

            // Only measurement identifiers this factory supports get an implementation; any other
            // measurement is returned unchanged.
            if (base.IsMeasurementSupported(measurement.Type.MeasurementIdentifier))
            {
                GPDigitalDemodMeasurement impl = CreateDigitalDemodMeasImpl(analysis);
                // Only facades receive the implementation; other measurement objects are left as
                // they were created.
                if ((facade = measurement as MeasurementFacade) != null)
                {
                    facade.Implementation = impl as MeasurementImplementation;
                }
            }
        }

        private GPDigitalDemodMeasurement CreateDigitalDemodMeasImpl(IAnalysis analysis)
        {
            GPDigitalDemodMeasurement impl = GetSharedDigitalDemodMeasurement(analysis.ID);

            // For the first facade of this analysis, build the implementation, give it the
            // analysis cells, watch for its last facade going away, record it and enable the
            // cells. Later calls return the recorded instance.
            if (impl == null)
            {
                impl = new GPDigitalDemodMeasurement(Sys);
                impl.SharedCells = GetAnalysisState(analysis.ID) as GPDemodCells;
                impl.LastFacadeRemoved += this.OnSharedMeasurementLastFacadeRemoved;
                m_sharedMeasurements.Add(analysis.ID, impl);
                EnableCells(analysis.ID, true);
            }
            return impl;
        }

        /// <summary>
        /// Undoes CreateDigitalDemodMeasImpl for the sender's analysis, so the next
        /// CreateMeasurement for it builds a fresh implementation; a sender of any other type is
        /// ignored.
        /// </summary>
        private void OnSharedMeasurementLastFacadeRemoved(object sender, EventArgs e)
        {
            GPDigitalDemodMeasurement sharedSpectrumMeasurement = sender as GPDigitalDemodMeasurement;

            if (sharedSpectrumMeasurement != null)
            {
                sharedSpectrumMeasurement.Dispose();
                RemoveSharedSpectrumMeasurement(sharedSpectrumMeasurement.Analysis.ID);
                EnableCells(sharedSpectrumMeasurement.Analysis.ID, false);
            }
        }

        /// <summary>
        /// Returns null when the analysis has no recorded implementation.
        /// </summary>
        private GPDigitalDemodMeasurement GetSharedDigitalDemodMeasurement(Identifier analysisId)
        {
            GPDigitalDemodMeasurement spectrumMeasurement = null;

            if (m_sharedMeasurements.Contains(analysisId))
            {
                spectrumMeasurement = m_sharedMeasurements[analysisId] as GPDigitalDemodMeasurement;
            }

            return spectrumMeasurement;
        }

        private void RemoveSharedSpectrumMeasurement(Identifier analysisId)
        {
            if (m_sharedMeasurements.Contains(analysisId))
            {
                m_sharedMeasurements.Remove(analysisId);
            }
        }

        /// <summary>
        /// Does nothing when the analysis state is not a GPDemodCells.
        /// </summary>
        private void EnableCells(Identifier analysisId, bool enable)
        {
            GPDemodCells digitalDemodCells = GetAnalysisState(analysisId) as GPDemodCells;

            if (digitalDemodCells != null)
            {
                digitalDemodCells.Enable = enable;
            }
        }
    } // End class
} // End namespace
