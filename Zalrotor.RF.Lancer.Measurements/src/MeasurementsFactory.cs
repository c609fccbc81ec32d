/*
 * Registers the spectrum, spectrogram, signal-versus-time and overview measurements and their
 * views with the base factory, then adjusts each newly created measurement. CreateMeasurement lets
 * the base build the measurement, then attaches spectrum analyzer and spectrogram facades to one
 * implementation per analysis, then links spectrograms to that implementation's parameter cells.
 * Those implementations live in a dictionary keyed by analysis ID and leave it when their last
 * facade is removed. Static members reach shared state through the most recently constructed
 * factory instance.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;

using Zalrotor.RF.RSA.Shared;
using Zalrotor.RF.RSA.Server;

using Zalrotor.RF.Lancer;
using Zalrotor.RF.Lancer.PluginsShared;

namespace Zalrotor.RF.Lancer.Measurements
{
	public class MeasurementsFactory : MeasurementFactoryBase
	{
		#region construction
		/// <summary>
		/// Any later construction overwrites this static reference, so the static accessors always
		/// use the newest factory.
		/// </summary>
		public MeasurementsFactory()
		{
			// Save the single factory instance so it can be found by 
			// public static methods.
			s_factory = this;
		}

		#endregion

		/// <summary>
		/// Returns null until a factory exists and CreateCells has run; otherwise it reads from the
		/// cells built by the most recent CreateCells call, whichever analysis that was.
		/// </summary>
		public static SignalVsTimeSharedParameterCells SignalVTimeParamCells
		{
			get 
			{ 
				if (s_factory != null && s_factory.m_sharedCells != null)
				{
					return s_factory.m_sharedCells.SignalVTimeParameterCells;
				}
				else
				{
					return null;
				}
			}
		}
		/// <summary>
		/// Reads the per-analysis state the base keeps for this ID; the "as" cast yields null if
		/// that state is not a MeasurementsSharedCells.
		/// </summary>
		public static MeasurementsSharedCells GetSpecanSharedCells(IAnalysis analysis)
		{
			if (s_factory != null)
			{
				return s_factory.GetAnalysisState(analysis.ID) as MeasurementsSharedCells;
			}
			else
			{
				return null;
			}
		}

		public override string Name
		{
			get { return "SharedMeasurements"; }
		}
		
		public override void Initialize(IRSASystem system)
		{
			this.AddMeasInfo(typeof(SpectrumAnalyzerMeasurement), SpectrumAnalyzerMeasurement.Information);
			foreach (IMeasurementViewInformation info in SpectrumView.Information)
			{
				this.AddViewInfo(typeof(SpectrumView), info);
			}

			this.AddMeasInfo(typeof(SpectrogramMeasurement), SpectrogramMeasurement.Information);
			foreach (IMeasurementViewInformation info in SpectrogramView.Information)
			{
				this.AddViewInfo(typeof(SpectrogramView), info);
			}

			// DPSA and its views are registered only when both the CT board hardware option and
			// the DPX software option are enabled; otherwise no DPSA measurement can be created.
			if(system.Options.EnabledOptions.HardwareOptionEnabled((int)LancerHardwareOptions.CTBoard) 
				&& system.Options.EnabledOptions.SoftwareOptionEnabled((int)LancerSoftwareOptions.DPX)) 
			{
				this.AddMeasInfo(typeof(DPSAMeasurement), DPSAMeasurement.Information);
				foreach (IMeasurementViewInformation info in DPSAView.Information)
				{
					this.AddViewInfo(typeof(DPSAView), info);
				}
			}

			this.AddMeasInfo(typeof(IQVsTimeMeasurement), IQVsTimeInformation.Information);
			foreach (IMeasurementViewInformation info in IQVsTimeView.Information)
			{
				this.AddViewInfo(typeof(IQVsTimeView), info);
			}

			this.AddMeasInfo(typeof(FrequencyVsTimeMeasurement), FrequencyVsTimeInformation.Information);
			foreach (IMeasurementViewInformation info in FrequencyVsTimeView.Information)
			{
				this.AddViewInfo(typeof(FrequencyVsTimeView), info);
			}

			this.AddMeasInfo(typeof(PhaseVsTimeMeasurement), PhaseVsTimeInformation.Information);
			foreach (IMeasurementViewInformation info in PhaseVsTimeView.Information)
			{
				this.AddViewInfo(typeof(PhaseVsTimeView), info);
			}

			this.AddMeasInfo(typeof(MagnitudeVsTimeMeasurement), MagnitudeVsTimeInformation.Information);
			foreach (IMeasurementViewInformation info in MagnitudeVsTimeView.Information)
			{
				this.AddViewInfo(typeof(MagnitudeVsTimeView), info);
			}

			this.AddMeasInfo(typeof(TimeOverviewMeasurement), TimeOverviewMeasurement.Information);
			foreach (IMeasurementViewInformation info in TimeOverviewView.Information)
			{
				this.AddViewInfo(typeof(TimeOverviewView), info);
			}

			this.AddMeasInfo(typeof(FrequencyOverviewMeasurement), FrequencyOverviewMeasurement.Information);
			foreach (IMeasurementViewInformation info in FrequencyOverviewView.Information)
			{
				this.AddViewInfo(typeof(FrequencyOverviewView), info);
			}

			// All measurement and view information is added before the base initialization runs.
			base.Initialize(system);
		}

		/// <summary>
		/// The order matters: InitializeMeasurementFacade creates the shared implementation when it
		/// is missing, so InitializeSpectrogramLinks can find it. Reversed, the first spectrogram
		/// in an analysis would find none and skip its dependencies.
		/// </summary>
		public override IMeasurementInternal CreateMeasurement(IAnalysis analysis, string measurementIdentifier)
		{
			IMeasurementInternal newMeasurement = base.CreateMeasurement(analysis, measurementIdentifier);

			InitializeMeasurementFacade(analysis, newMeasurement, measurementIdentifier);
			InitializeSpectrogramLinks(analysis, newMeasurement, measurementIdentifier);

			return newMeasurement;
		}

		protected override Cell CreateCells(IAnalysis analysis)
		{
			// Each call replaces this field, so it always holds the cells of the last analysis
			// whose cells were created.
			this.m_sharedCells = new MeasurementsSharedCells(this.Sys.ISDB as InstrumentStateDatabase, "common", analysis);

			return m_sharedCells;
		}
		
		private void InitializeSpectrogramLinks(IAnalysis analysis, IMeasurementInternal meas, string measurementIdentifier)
		{
			// Only spectrogram measurements get dependencies, and only when both the shared
			// implementation and the SpectrogramMeasurement cast are non-null.
			if (measurementIdentifier == SpectrogramMeasurement.MeasId)
			{
				SpectrumMeasurementsImplementation measImpl = this.GetSharedSpectrumMeasurement(analysis.ID);

				SpectrogramMeasurement spectrogram = meas as SpectrogramMeasurement;

				if (measImpl != null && spectrogram != null)
				{
					measImpl.SharedCells.SpecanParameterCells.CreateSpectrogramDependencies(spectrogram);
				}
			}

		}

		private void InitializeMeasurementFacade(IAnalysis analysis, IMeasurementInternal measurement, string measId)
		{
			// Only these two measurement kinds share one implementation; the others keep what the
			// base factory gave them. A measurement that is not a MeasurementFacade still causes
			// the implementation to be created, but it is not attached.
			if (measId == SpectrumAnalyzerMeasurement.MeasId || measId == SpectrogramMeasurement.MeasId)
			{
				SpectrumMeasurementsImplementation measImpl = this.CreateSpectrumMeasImpl(analysis);

				// Set the MeasurementFacade's MeasurementImplementation to be the shared one
				MeasurementFacade facade = measurement as MeasurementFacade;
				if (facade != null)
				{
					facade.Implementation = measImpl;
				}
			}
		}

		/// <summary>
		/// Get-or-create: the first spectrum analyzer or spectrogram in analysis A creates and
		/// stores the implementation, and later ones in A reuse that same object.
		/// </summary>
		private SpectrumMeasurementsImplementation CreateSpectrumMeasImpl(IAnalysis analysis)
		{
			SpectrumMeasurementsImplementation result = this.GetSharedSpectrumMeasurement(analysis.ID);
			if (result == null)
			{
				// Create it
				result = new SpectrumMeasurementsImplementation(this.Sys);
				result.SharedCells = this.GetAnalysisState(analysis.ID) as MeasurementsSharedCells;
				result.LastFacadeRemoved +=new EventHandler(OnSharedSpectrumMeasurementLastFacadeRemoved);
				m_sharedSpectrumMeasurements.Add(analysis.ID, result);
			}

			return result;
		}

		private void OnSharedSpectrumMeasurementLastFacadeRemoved(object sender, EventArgs e)
		{
			SpectrumMeasurementsImplementation measImpl = sender as SpectrumMeasurementsImplementation;
			if (measImpl != null)
			{
				// It is disposed and then dropped from the dictionary, so the next facade in that
				// analysis gets a fresh implementation.
				measImpl.Dispose();
				this.RemoveSharedSpectrumMeasurement(measImpl.Analysis.ID);
			}
		}

		private SpectrumMeasurementsImplementation GetSharedSpectrumMeasurement(Identifier analysisId)
		{
			SpectrumMeasurementsImplementation result = null;

			// Contains is checked first, so an unknown ID gives null.
			if (m_sharedSpectrumMeasurements.Contains(analysisId))
			{
				result = m_sharedSpectrumMeasurements[analysisId] as SpectrumMeasurementsImplementation;
			}

			return result;
		}

		private void RemoveSharedSpectrumMeasurement(Identifier analysisId)
		{

			if (m_sharedSpectrumMeasurements.Contains(analysisId))
			{
				m_sharedSpectrumMeasurements.Remove(analysisId);
			}

		}
		private MeasurementsSharedCells m_sharedCells;
		private static MeasurementsFactory s_factory;
		private ListDictionary m_sharedSpectrumMeasurements = new ListDictionary();
	}
}
