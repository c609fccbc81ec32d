/*
 * Holds the instrument-state cells for the statistics FFT plot's vertical axis in dB. The scale
 * (full span) and dB/div cells are tied by two-way dependencies with a factor of ten divisions.
 * The bottom-of-graph range is recomputed from the top of graph and the scale range. The
 * auto-scale and reset-scale cells act as triggers: writing them runs update functions that either
 * fit the axis to the current results or restore the defaults. Children are created inside a
 * transaction at construction, and CreateDependencies wires the links afterwards.
 */
using System;
using Zalrotor.RF.RSA.Server;
using Zalrotor.RF.RSA.Shared;
using Zalrotor.RF.Lancer.PluginsShared;

namespace Zalrotor.RF.Lancer.PulseAnalysis
{	
	public class StatisticsFftVerticalCells : CompositeCell, IVerticalCells
	{
		private Zalrotor.RF.Lancer.PluginsShared.OffsetScaleCells m_cells;
		private Zalrotor.RF.RSA.Server.NumericCell m_dBperDiv;
		private Zalrotor.RF.RSA.Server.BooleanCell m_autoScale;
		private Zalrotor.RF.RSA.Server.BooleanCell m_resetScale;

		/// <summary>
		/// SetScaleRange derives the scale limits from maxDbPerDiv: 20*10/20 = 10 dB to 20*10 = 200
		/// dB, which is dB/div 1 to 20 over ten divisions.
		/// </summary>
		static readonly decimal maxDbPerDiv = 20m;
		static readonly decimal defaultDbPerDiv = 10;
		static readonly decimal minDbPerDiv = 1m;

		/// <summary>
		/// Top-of-graph limits, applied in SetTOGRange.
		/// </summary>
		static readonly decimal maxEndOfGraph = 100;
		static readonly decimal defaultEndOfGraph = 0;
		static readonly decimal minEndOfGraph = -200m;

		/// <summary>
		/// Read by GetResultsRange during auto-scale; if m_results is null, auto-scale falls back
		/// to a reset.
		/// </summary>
		private IWaveformResult[] m_results;
		private ITraceParameters[] m_resultParameters;
		/// <summary>
		/// Built over the top-of-graph, scale and reset cells in CreateChildren, and disposed in
		/// Dispose.
		/// </summary>
		private IAxisWindow m_yAxisWindow;


		public StatisticsFftVerticalCells(InstrumentStateDatabase db, string name)
			: base(db, name)
		{
			Initialize(db);
		}

		public Zalrotor.RF.RSA.Shared.IWaveformResult[] Results
		{
			set
			{
				m_results = value;
			}
		}

		public ITraceParameters[] ResultParameters
		{
			set
			{
				m_resultParameters = value;
			}
		}

		public NumericCell dBperDivCell { get { return m_dBperDiv; } }
		public NumericCell ScaleCell { get { return m_cells.ScaleCell; } }
		public NumericCell TopOfGraphCell { get { return m_cells.EndOfGraphCell; } }
		public NumericCell BottomOfGraphCell { get { return m_cells.BeginningOfGraphCell; } }
		public BooleanCell AutoScaleCell { get { return m_autoScale; } }
		public BooleanCell ResetScaleCell { get { return m_resetScale; } }

		public override void Dispose()
		{
			base.Dispose();
			if (m_yAxisWindow != null)
				(m_yAxisWindow as AxisWindow).Dispose();
		}

		#region Create Children
		public override void CreateChildren()
		{
			// The update hooks make bottom-of-graph limits follow top-of-graph changes, and make
			// the scale follow dB/div changes.
			m_cells = new OffsetScaleCells(base.ISDB, "pvScaleCells", 100m, 0m, OffsetMode.Undefined);
			m_cells.BeginningOfGraphCell.UpdateFunction = UpdateBOG;
			m_cells.ScaleCell.UpdateFunction = UpdateScale;
			base.AddChild(m_cells);

			// dB/div is limited to 1..20 with a default of 10; UpdatedBPerDiv keeps it equal to
			// scale / 10.
			m_dBperDiv = new NumericCell(base.ISDB, "dbPerDiv", 10m, defaultDbPerDiv);
			m_dBperDiv.InitRange(1m, maxDbPerDiv);
			m_dBperDiv.SetIncrementPolicy(IncrementPolicySet.Fine, IncrPolicy.Incr125);
			m_dBperDiv.InitIncrementSize(IncrementPolicySet.Coarse, 1);
			m_dBperDiv.SetDisplayAttributes(new DisplayAttributes("dB/div", "dB Per Div", UnitsType.dB, MetricPrefix.None, RoundMode.Significant, 2));
			m_dBperDiv.UpdateFunction = UpdatedBPerDiv;
			base.AddChild(m_dBperDiv);

			m_autoScale = new BooleanCell(base.ISDB, "StatsAutoScale", false, false);
			// AlwaysChanged plus the self-dependency make every write reach UpdateAutoScale, even
			// when the same value is written again; the cell is not saved.
			m_autoScale.AlwaysChanged = true;
			m_autoScale.Savable = false;
			m_autoScale.Touchable = false;
			m_autoScale.UpdateFunction = UpdateAutoScale;
			m_autoScale.MakeDependentOn(m_autoScale);
			base.AddChild(m_autoScale);

			m_resetScale = new BooleanCell(base.ISDB, "StatsResetScale", false, false);
			m_resetScale.AlwaysChanged = true;
			m_resetScale.Savable = false;
			m_resetScale.Touchable = false;
			m_resetScale.UpdateFunction = UpdateResetScale;
			m_resetScale.MakeDependentOn(m_resetScale);
			base.AddChild(m_resetScale);

			// Created last because it reads TopOfGraphCell, ScaleCell and ResetScaleCell, which
			// must already exist.
			m_yAxisWindow = new AxisWindow(TopOfGraphCell, ScaleCell, OffsetMode.Undefined, ResetScaleCell);
		}

		public override void CreateDependencies()
		{
			base.CreateDependencies();
			ConnectDependencies();
		}
		#endregion

		#region Dependencies
		private void ConnectDependencies()
		{
			// Scale and dB/div depend on each other. Each update function copies only when the
			// other cell reports ValueChanged, so one edit gives a single conversion.
			m_cells.ConnectDependencies();
			m_cells.ScaleCell.MakeDependentOn(m_dBperDiv);
			m_dBperDiv.MakeDependentOn(m_cells.ScaleCell);

			m_cells.BeginningOfGraphCell.MakeDependentOn(m_cells.EndOfGraphCell);
			m_cells.ScaleCell.MakeDependentOn(m_cells.BeginningOfGraphCell);
			m_cells.BeginningOfGraphCell.MakeDependentOn(m_cells.ScaleCell);
		}

		/// <summary>
		/// Mirrors ConnectDependencies link by link; a link added there must also be removed here.
		/// </summary>
		private void RemoveDependencies()
		{
			m_cells.RemoveDependencies();
			m_cells.ScaleCell.RemoveDependencyOn(m_dBperDiv);
			m_dBperDiv.RemoveDependencyOn(m_cells.ScaleCell);

			m_cells.BeginningOfGraphCell.RemoveDependencyOn(m_cells.EndOfGraphCell);
			m_cells.ScaleCell.RemoveDependencyOn(m_cells.BeginningOfGraphCell);
			m_cells.BeginningOfGraphCell.RemoveDependencyOn(m_cells.ScaleCell);
		}

		#endregion

		#region Update Functions

		private void UpdateAutoScale(Cell _cell)
		{
			if (ISDB.CellChangeReasonIncludes(m_autoScale, ChangeReason.ValueChanged))
			{
				DoAutoScale();
			}
		}

		private void UpdateResetScale(Cell _cell)
		{
			if (ISDB.CellChangeReasonIncludes(m_resetScale, ChangeReason.ValueChanged))
			{
				DoResetScale();
			}
		}

		/// <summary>
		/// Runs only when dB/div itself changed: it reapplies the 10..200 range, then sets scale =
		/// dB/div * 10, so 5 dB/div gives 50 dB.
		/// </summary>
		private void UpdateScale(Cell _cell)
		{
			if (ISDB.CellChangeReasonIncludes(m_dBperDiv, ChangeReason.ValueChanged))
			{
				SetScaleRange();
				m_cells.ScaleCell.ValueDecimal = m_dBperDiv.ValueDecimal * 10;
			}
		}

		/// <summary>
		/// Inverse of UpdateScale: a scale of 120 dB gives 12 dB/div.
		/// </summary>
		private void UpdatedBPerDiv(Cell _cell)
		{
			if (ISDB.CellChangeReasonIncludes(m_cells.ScaleCell, ChangeReason.ValueChanged))
			{
				m_dBperDiv.ValueDecimal = m_cells.ScaleCell.ValueDecimal / 10;
			}
		}

		/// <summary>
		/// Bottom-of-graph limits are refreshed only when top of graph changes, not when the scale
		/// changes.
		/// </summary>
		private void UpdateBOG(Cell _cell)
		{
			if (ISDB.CellChangeReasonIncludes(m_cells.EndOfGraphCell, ChangeReason.ValueChanged))
			{
				SetBOGRange();
			}
		}

		#endregion
		
		#region Initialization

		private void Initialize(InstrumentStateDatabase db)
		{
			// Children are built inside a transaction; mode, display attributes and ranges are
			// applied afterwards, once the cells exist.
			base.ConstraintPriority = NotifyPriority.MinPriority;
			base.ChildrenInheritSaveSubsetMembership = true;
			using (db.BeginTransaction())
			{
				this.CreateChildren();
			}
			m_cells.Mode = OffsetMode.Undefined;
			m_cells.SetNumericDisplayAttributes(UnitsType.dB, UnitsType.dB, MetricPrefix.None, RoundMode.Significant, 2);
			InitRanges();
		}

		
		private void InitRanges()
		{
			SetTOGRange();
			// Scale starts at the range that matches dB/div 1..20. Bottom of graph starts effectively
			// unbounded; SetBOGRange narrows it once top of graph changes by an action.
			SetScaleRange();
			m_cells.BeginningOfGraphCell.SetRangeDecimal(new decimal(-long.MaxValue), new decimal(long.MaxValue));
		}
		#endregion

		#region Scale Functions
		/// <summary>
		/// Restores dB/div to its default of 10, which through the dependency sets the scale to
		/// 100, and moves top of graph to 0.
		/// </summary>
		private void DoResetScale()
		{
			m_dBperDiv.MakeDefaultCurrent();
			m_cells.EndOfGraphCell.ValueDecimal = 0;
		}

		private void DoAutoScale()
		{
			float min, max;

			bool validRange = GetResultsRange(out min, out max);

			SetAutoScaleAndOffset(validRange, min, max);
		}

		/// <summary>
		/// Returns false with min = max = 0 when no results are set; otherwise the shared helper
		/// decides validity from the result and trace arrays.
		/// </summary>
		private bool GetResultsRange(out float min, out float max)
		{
			bool validRange = false;
			min = 0;
			max = 0;
			if (m_results != null)
			{
				validRange = Zalrotor.RF.Lancer.PluginsShared.VerticalCells.GetYRange(m_results, m_resultParameters, out min, out max);
			}
			return validRange;
		}

		/// <summary>
		/// A valid range lets the shared helper set dB/div and the offset/scale cells from min and
		/// max; an invalid one resets the axis.
		/// </summary>
		private void SetAutoScaleAndOffset(bool validRange, float min, float max)
		{

			if (validRange)
			{
				Zalrotor.RF.Lancer.PluginsShared.VerticalCells.SetAutoScaleAndOffset(min, max, dBperDivCell, m_cells, true);
			}
			else
			{
				DoResetScale();
			}
		}
		#endregion


		#region Range Setting Functions

		#region Top Of Graph Functions
		private void SetTOGRange()
		{
			m_cells.EndOfGraphCell.SetRangeDecimal(minEndOfGraph, maxEndOfGraph);
		}
		#endregion

		#region Scale Functions

		private void SetScaleRange()
		{
			m_cells.ScaleCell.SetRangeDecimal(maxDbPerDiv * 10 / 20, // divisions
											  maxDbPerDiv * 10);
		}
		#endregion

		#region Beginning of Graph Functions

		/// <summary>
		/// Bottom of graph must lie one scale span below top: with top 0 and scale range 10..200,
		/// its range becomes -200..-10.
		/// </summary>
		private void SetBOGRange()
		{
			decimal maxValue = m_cells.EndOfGraphCell.ValueDecimal;

			decimal minScale;
			decimal maxScale;
			m_cells.ScaleCell.GetRangeDecimal(out minScale, out maxScale);

			m_cells.BeginningOfGraphCell.SetRangeDecimal(maxValue - maxScale,
				maxValue - minScale);

		}
		#endregion

		#endregion

		#region IVerticalCells Members

		public IAxisWindow VerticalAxisWindow
		{
			get { return m_yAxisWindow; }
		}

		public void SetScale(decimal offset, decimal length)
		{
		}

		public bool LogMode
		{
			get { return true; }
		}

		public NumericCell OffsetCell
		{
			get { throw new Exception("The method or operation is not implemented."); }
		}

		#endregion
	}


}
