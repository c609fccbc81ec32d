using System;
using Zalrotor.RF.RSA.Server;
using Zalrotor.RF.RSA.Shared;
using Zalrotor.RF.Lancer.DSPLWrapper;
using Zalrotor.RF.Lancer.PluginsShared;

namespace Zalrotor.RF.Lancer.Measurements
{
	/// <summary>
	/// Collection of <see cref="Zalrotor.RF.RSA.Server.Cell">Cells</see> for the Spectrum Analyzer Traces
	/// </summary>
	public class SpectrumTraceParametersCells : FunctionDetectionProcessedTraceCells, ISpectrumAnalyzerTraceParameters
	{
		#region Constructors ...
		/// <summary>
		/// Initializes the new instance of the <see cref="SpectrumTraceParametersCells"/> class.
		/// </summary>
		/// <param name="db">The database root cell.</param>
		/// <param name="name">Unique name of the trace cell collection.</param>
		/// <param name="description">Description of the trace.</param>
		/// <param name="parameters">Spectrum measurement parameters.</param>
		/// <param name="trace">Trace specifier.</param>
		/// <param name="defaultActive">Default active state of the trace.</param>
		/// <param name="defaultEnabled">Default enabled state of the trace.</param>
		public SpectrumTraceParametersCells(
			InstrumentStateDatabase db,
			string name,
			string description,
			ISpectrumAnalyzerParameters parameters,
			TraceSelection trace,
			bool defaultActive,
			bool defaultEnabled)
			: base(db, name, description, trace, SpectrumAnalyzerTracesCells.TraceFileExtension, SpectrumAnalyzerTracesCells.TraceFileExtension, defaultActive, defaultEnabled)
		{
			m_parameters = parameters;
		}
		#endregion

		/// <summary>
		/// Gets the multi trace processing variable
		/// </summary>
		public IEnumParameter<TraceProcessing> MultiTraceProcessing
		{
			get
			{
				return m_multiTraceProcessing;
			}
		}

		/// <summary>
		/// Gets the detection mode.
		/// </summary>
		public IEnumParameter<TraceDetection> Detection
		{
			get
			{
				return m_detection;
			}
		}

		#region FunctionDetectionProcessedTraceCells Implementation
		/// <summary>
		/// Gets the default detection setting for derived classes.
		/// </summary>
		protected override TraceDetection DefaultDetection
		{
			get
			{
				// Trace 2 defaults to minimum detection; every other trace to normal.
				return (Trace == TraceSelection.Trace2) ? TraceDetection.NegativePeak : TraceDetection.PositiveAndNegativePeak;
			}
		}

		/// <summary>
		/// Gets the default multi trace processing setting for derived classes.
		/// </summary>
		protected override TraceProcessing DefaultProcessing
		{
			get
			{
				// Processing defaults: trace 1 Min, trace 2 Max, all others Average.
				if (Trace == TraceSelection.Trace1)
				{
					return TraceProcessing.MinHold;
				}
				else if (Trace == TraceSelection.Trace2)
				{
					return TraceProcessing.MaxHold;
				}
				else
				{
					return TraceProcessing.Average;
				}
			}
		}

		/// <summary>
		/// Gets the name of the trace processing cell for derived classes.
		/// </summary>
		protected override string TraceProcessingCellName
		{
			get
			{
				return "process";
			}
		}

		/// <summary>
		/// Gets the name of the detection cell for derived classes.
		/// </summary>
		protected override string DetectionCellName
		{
			get
			{
				return "detectionExternal";
			}
		}
		#endregion

		#region Cell overrides
		/// <summary>
		/// Creates this cell's children cells.
		/// </summary>
		public override void CreateChildren()
		{
			base.CreateChildren();

			// The external detection cell is always saved in full and never reset to default,
			// because its value is mirrored from whichever internal cell is active.
			m_detection.InheritSaveSubsetMembership = false;
			m_detection.SaveSubsetMembership = SaveSubset.All;
			m_detection.Defaultable = false;
			m_detection.UpdateFunction = UpdateDetectionExternal;

			// Create an internal and external detection Enum Cell for AutoCISPRDetector support
			m_detection_NonCISPR = new EnumCell<TraceDetection>(ISDB, "detection", DefaultDetection, DefaultDetection);
			m_detection_NonCISPR.SaveSubsetMembershipDontInherit = SaveSubset.All;
			m_detection_NonCISPR.UpdateFunction = UpdateDetectionInternal;
			m_detection_NonCISPR.Range = new TraceDetection[] {
				TraceDetection.PositiveAndNegativePeak,
				TraceDetection.Average,
				TraceDetection.NegativePeak,
				TraceDetection.PositivePeak };
			AddChild(m_detection_NonCISPR);

			TraceDetection cisprDefault = TraceDetection.CISPRAvg;
			m_detection_CISPR = new EnumCell<TraceDetection>(ISDB, "detection_cispr", cisprDefault, cisprDefault);
			m_detection_CISPR.SaveSubsetMembershipDontInherit = SaveSubset.All;
			m_detection_CISPR.UpdateFunction = UpdateDetectionInternal;
			// Without fast frame only broadband average is offered in CISPR mode;
			// FastFrameSupported widens this range.
			m_detection_CISPR.Range =new TraceDetection[] { TraceDetection.CISPRAvg };
			AddChild(m_detection_CISPR);
		}

		/// <summary>
		/// Creates this cell's dependencies.
		/// </summary>
		public override void CreateDependencies()
		{
			base.CreateDependencies();

			MakeDependentOn(m_parameters.CISPRMode);

			// Dependency links are built once here, so the external cell follows the internal cell
			// for the mode in force at startup.
			ChangeCISPRMode(m_parameters.CISPRMode.Value);
		}

		/// <summary>
		/// Implements the cell's algorithm for its state calculation.
		/// </summary>
		/// <remarks>
		/// Used to ensure setting of the automatic CISPR detection mode.
		/// </remarks>
		public override void Update()
		{
			base.Update();

			// Determine if we are using CISPR mode
			if (ISDB.ParameterChangeReasonIncludes(m_parameters.CISPRMode, ChangeReason.ValueChanged))
			{
				ChangeCISPRMode(m_parameters.CISPRMode.Value);
			}
		}
		#endregion

		#region Update Cell functions

		/// <summary>
		/// Cell notification function to update the external detection
		/// </summary>
		/// <param name="_cell">Interacting cell</param>
		private void UpdateDetectionExternal(Cell _cell)
		{
			bool cisprMode = m_parameters.CISPRMode.Value;
			// Copies inward to outward only when the cell for the current mode is the one that
			// changed, so a change in the inactive mode's cell does not show.
			if ((cisprMode && ISDB.CellChangeReasonIncludes(m_detection_CISPR, ChangeReason.ValueChanged))
				|| (!cisprMode && ISDB.CellChangeReasonIncludes(m_detection_NonCISPR, ChangeReason.ValueChanged)))
			{
				SetDetectionExternal(cisprMode);
			}
		}

		/// <summary>
		/// Cell notification function to update the internal detection
		/// </summary>
		/// <param name="_cell">Interacting cell</param>
		private void UpdateDetectionInternal(Cell _cell)
		{
			// Runs only when the external detection changed: picking a CISPR detector there
			// switches CISPR mode on, and any other detector switches it off.
			if (ISDB.CellChangeReasonIncludes(m_detection, ChangeReason.ValueChanged))
			{
				EnumCell<TraceDetection> detectionCell = _cell as EnumCell<TraceDetection>;
				if (detectionCell != null)
				{
					TraceDetection detection = m_detection.Value;
					m_parameters.CISPRMode.Value = CISPRWrapper.IsCISPRDetector(SpectrumMeasurementsSharedParameterCells.ConvertTraceDetection(detection));
					SetDetectionInternal(detection);
				}
			}
		}
		#endregion

		/// <summary>
		/// Sets value indicating whether the hw/fw supports fastframe (and thus 
		/// therefore readthrough) for the traces.
		/// </summary>
		public bool FastFrameSupported
		{
			set
			{
				// Passing false leaves the ranges as they were; ranges are never narrowed again.
				if (value == true)
				{
					m_detection_CISPR.Range = new TraceDetection[] {
						TraceDetection.CISPRPk,
						TraceDetection.CISPRAvg,
						TraceDetection.CISPRAvg, };
					m_detection.Range = new TraceDetection[] {
						TraceDetection.PositiveAndNegativePeak,
						TraceDetection.Average,
						TraceDetection.NegativePeak,
						TraceDetection.PositivePeak,
						TraceDetection.CISPRPk,
						TraceDetection.CISPRAvg,
						TraceDetection.CISPRAvg, };
				}
			}
		}

		#region Local functions

		/// <summary>
		/// Change the CISPR mode by building/breaking the dependency chains
		/// </summary>
		/// <param name="cisprMode">CISPR mode</param>
		private void ChangeCISPRMode(bool cisprMode)
		{
			// First clear out links that might exist
			m_detection.RemoveDependencyOn(m_detection_CISPR);
			// All four links are removed first so at most one internal cell is ever linked both
			// ways with the external cell.
			m_detection.RemoveDependencyOn(m_detection_NonCISPR);
			m_detection_CISPR.RemoveDependencyOn(m_detection);
			m_detection_NonCISPR.RemoveDependencyOn(m_detection);

			// Now make the correct dependency link
			if (cisprMode)
			{
				m_detection.MakeDependentOn(m_detection_CISPR);
				m_detection_CISPR.MakeDependentOn(m_detection);
			}
			else
			{
				m_detection.MakeDependentOn(m_detection_NonCISPR);
				m_detection_NonCISPR.MakeDependentOn(m_detection);
			}

			// After relinking, the external cell takes the saved detector of the new mode.
			SetDetectionExternal(cisprMode);
		}

		/// <summary>
		/// Sets the external detection
		/// </summary>
		/// <param name="cisprMode">CISPR mode</param>
		private void SetDetectionExternal(bool cisprMode)
		{
			m_detection.Value = cisprMode ? m_detection_CISPR.Value : m_detection_NonCISPR.Value;
		}

		/// <summary>
		/// Sets the internal detection
		/// </summary>
		/// <param name="detection">Detection value</param>
		private void SetDetectionInternal(TraceDetection detection)
		{
			// The detector goes to the internal cell for the current CISPR mode, which the caller
			// has just set from that same detector.
			if (m_parameters.CISPRMode.Value)
			{
				m_detection_CISPR.Value = detection;
			}
			else
			{
				m_detection_NonCISPR.Value = detection;
			}
		}
		#endregion

		#region Implementation
		private EnumCell<TraceDetection> m_detection_NonCISPR;
		private EnumCell<TraceDetection> m_detection_CISPR;
		private ISpectrumAnalyzerParameters m_parameters;
		#endregion
	}
}
