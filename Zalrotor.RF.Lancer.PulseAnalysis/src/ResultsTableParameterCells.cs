using System.Collections.Generic;
using Zalrotor.RF.RSA.Server;
using Zalrotor.RF.RSA.Shared;
using Zalrotor.RF.Lancer.PluginsShared;

namespace Zalrotor.RF.Lancer.PulseAnalysis
{
	/// <summary>
	/// Result-table settings. Reference level and power units come from the shared analysis
	/// parameters, and each pulse result type gets its own enable switch.
	/// </summary>
	public class ResultsTableParameterCells : ParameterCellsBase, IResultsTableParameters
	{
		#region Private Members
		private NumericCell m_referenceLevel;
		private EnumCell<AnalysisPowerUnits> m_powerUnits;
		private BooleanCell m_trackManualFrequencyOffset; // not currently saved
		private Dictionary <PulseResultType, BooleanCell> m_enableCollection;
		private PulseMeasurement m_measurement;
		#endregion

		#region Constructor
		//Internal Constructor to prevent "new" usage outside the assembly
		internal ResultsTableParameterCells(InstrumentStateDatabase db, string name, IAnalysis analysis, PulseMeasurement measurement)
            : base(db, name, analysis)
		{
			m_measurement = measurement;
			Initialize();
		}
		#endregion

		#region IResultsTableParameters Members
		public INumericParameter ReferenceLevel
		{
			get { return m_referenceLevel; }
		}

		public IEnumParameter<AnalysisPowerUnits> PowerUnits
		{
			get { return m_powerUnits; }
		}

		public IBooleanParameter GetEnableParameter(PulseResultType result)
		{
			// Returns null for a result type that has no enable cell, and callers must handle
			// that.
			if (m_enableCollection.ContainsKey(result))
				return m_enableCollection[result];
			return null;
		}
		#endregion
		protected override void Initialize()
		{
			// Skipped while m_measurement is null. If the base constructor calls this, the field
			// is not yet assigned. The constructor here calls it again afterwards, and
			// CreateDependencies needs m_measurement.
			if (m_measurement != null)
				base.Initialize();
		}
		#region Create Children

		public override void CreateChildren()
		{
			//call to base class to create shared children
			base.CreateChildren();

			m_referenceLevel = AnalysisParameters.RFReferenceLevel as NumericCell;
			m_powerUnits = AnalysisParameters.PowerUnits as EnumCell<AnalysisPowerUnits>;

			//This cell should not be savable, it is only to be used in TCL
			m_trackManualFrequencyOffset = new BooleanCell(this.ISDB, "trackm_trackManualFrequencyOffset", true, true);
			m_trackManualFrequencyOffset.Savable = false;
			m_trackManualFrequencyOffset.UpdateFunction = UpdateTrackManualFrequencyOffsetCell;
			AddChild(m_trackManualFrequencyOffset);

			//Get the result types
			PulseResultType[] array = PulseResults.GetResultTypes();
			m_enableCollection = new Dictionary<PulseResultType, BooleanCell>();
			for (int i = 0; i < array.Length; i++)
			{
				PulseResultType result = array[i];

				//Create Displayable Name
				string displayName = "Use " + AttributedEnum.ToString(result);
				//Get Default
				bool defaultState = false;
				// Only Average, StandardDeviation and Overall are on by default.
				switch (result)
				{
					case PulseResultType.AvgON:
					case PulseResultType.PkPower:
					case PulseResultType.Width:
						defaultState = true;
						break;
				}
					

				//Create the booleancell, and add it to the collection
				BooleanCell enableCell = new BooleanCell(ISDB, "enable" + i, defaultState, defaultState);
				enableCell.SetDisplayAttributes(displayName);
				AddChild(enableCell);
				m_enableCollection.Add(result, enableCell);
			}
		}
		#endregion

		#region Dependencies

		public override void CreateDependencies()
		{
			base.CreateDependencies();

			// Makes the update function below run when the manual frequency offset changes.
			m_trackManualFrequencyOffset.MakeDependentOn(m_measurement.Parameters.ManualFrequencyOffset);

			// When either of these cells change, we need to recompute settings and clear results
			// Note: If we change more than one parameter at once, these will only be 
			// called once, though computations that are in progress will be redone
			AddParameterForSettingsChange(m_measurement.Parameters.FrequencyOffsetType);
			AddParameterForSettingsChange(m_measurement.Parameters.ManualFrequencyOffset);
		}
		#endregion

		#region Analysis

		public override void ResetToDefaults()
		{
			base.ResetToDefaults();
			using (ISDB.BeginImplicitTransaction())
			{
				ISDB.SuspendConstraintResolution = true;
				m_measurement.Parameters.MakeDefaultCurrent();
			}
		}
		#endregion
		#region Update Functions
		void UpdateTrackManualFrequencyOffsetCell(Cell _cell)
		{
			// set m_trackManualFrequencyOffset to reflect the value for the current frequency
			// but only when a new value for Manual Frequency Offset is entered (not just another freq in the list)
			if (ISDB.CellChangeReasonIncludes(m_measurement.Parameters.ManualFrequencyOffset, ChangeReason.ValueChanged))
			{
				// While the offset is automatic, its changes no longer trigger a settings
				// recompute, but a manual value does. Only a user entry switches this.
				if (m_measurement.Parameters.ManualFrequencyOffset.Auto)
					RemoveParameterForSettingsChange(m_measurement.Parameters.ManualFrequencyOffset);
				else
					AddParameterForSettingsChange(m_measurement.Parameters.ManualFrequencyOffset);
			}
		}
		#endregion
	}
}
