/*
 * Sets up a group of axis-control cells in dBm under the fixed name "freqParams". It fills an
 * AxisControlCellsParameters object with default start, stop, center, range and step values and
 * the caller's cell name prefix, and passes it to the base Initialize. It then narrows the center
 * and range limits and turns off automatic step size.
 */
using System;
using Zalrotor.RF.RSA.Server;
using Zalrotor.RF.RSA.Shared;
using Zalrotor.RF.Lancer.PluginsShared;

namespace Zalrotor.RF.Lancer.Measurements
{
	/// <summary>
	/// Summary description for FrequencyOverviewVerticalScaleControlCells.
	/// </summary>
	public class FrequencyOverviewVerticalScaleControlCells : AxisControlCells
	{
		#region Constructors
		public FrequencyOverviewVerticalScaleControlCells(InstrumentStateDatabase db, decimal defaultSpan, string cellPrefix)
			: base(db, "freqParams")
		{
			ChildrenInheritSaveSubsetMembership = true;

			// Construct Parameters object
			AxisControlCellsParameters parameters = new AxisControlCellsParameters(int.MaxValue);
			parameters.BaseUnits = UnitsType.dBm;
			parameters.Prefix = MetricPrefix.None;
			parameters.Start = new AxisControlCellParameters(1, "Vertical Start");
			parameters.Stop = new AxisControlCellParameters(-1, "Vertical Stop");
			// The defaults agree with one another: center (1 + -1) / 2 = 0 and range 1 - (-1) = 2.
			parameters.Center = new AxisControlCellParameters(0, "Vertical Center");
			parameters.Range = new AxisControlCellParameters(2, "Range");
			parameters.StepSize = new AxisControlCellParameters(0.1, "Step Size");
			parameters.RangeMaxTrackCenterRange = true;
			parameters.CellNamePrefix = cellPrefix;

			// Initialize base cell objects
			Initialize(parameters);

			// Adjust ranges
			CenterCell.SetRange(-1.0, 1.0);
			RangeCell.SetRange(.001, 10);

			// Step size stays fixed at 0.1 instead of being computed automatically.
			StepSize.Auto = false;
		}
		#endregion
	}
}
