/*
 * Vertical-axis cells for a decibel graph, adding a dB-per-division cell tied to the scale cell
 * and a trigger cell that restores a default scale and top of graph. CreateChildren builds both
 * cells, and CreateDependencies then links the scale and dB/div cells in both directions. Their
 * update functions convert with scale = 10 × dB/div, and each runs only when the other cell's
 * value changed. SetScale writes scale and top together in one transaction.
 */
using System.Windows.Forms;
using Zalrotor.RF.Lancer.PluginsShared;
using Zalrotor.RF.Lancer.PulseAnalysis;
using Zalrotor.RF.RSA.HI;
using Zalrotor.RF.RSA.Server;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.PulseAnalysis
{
  public class PulseDbVerticalCells : VerticalCells, IVerticalCells
  {
    /// <summary>
    /// 10 dB/div corresponds to 100 in the scale cell under the ×10 relation.
    /// </summary>
    private const decimal defaultDbPerDiv = 10.0M;

    private NumericCell m_dBperDiv;
    private BooleanCell m_resetScale;
	/// <summary>
	/// These defaults are kept only for DoResetScale; the base receives decimal.MinValue/MaxValue
	/// for two of its ranges instead.
	/// </summary>
	protected decimal m_defaultTopOfGraph;
	protected decimal m_defaultScale;

	public PulseDbVerticalCells(InstrumentStateDatabase db, string name, decimal minScale, decimal maxScale, decimal minTopOfGraph, decimal maxTopOfGraph, decimal defaultTopOfGraph, decimal defaultScale, UnitsType units, int numDigits) 
	  : base(db, name, decimal.MinValue, decimal.MaxValue, minScale, maxScale, minTopOfGraph, maxTopOfGraph, decimal.MinValue, decimal.MaxValue, units, OffsetMode.Undefined, numDigits) 
	{
		this.m_defaultTopOfGraph = defaultTopOfGraph;
		this.m_defaultScale = defaultScale;
	}

    public BooleanCell ResetScaleCell
    {
      get
      {
        return this.m_resetScale;
      }
    }

    public NumericCell dBperDivCell
    {
      get
      {
        return this.m_dBperDiv;
      }
    }

    public void SetNumericDisplayAttributes(UnitsType units, MetricPrefix prefix, RoundMode mode, int digits)
    {
      this.ScaleCell.SetNumericDisplayAttributes(units, prefix, mode, digits);
      this.TopOfGraphCell.SetNumericDisplayAttributes(units, prefix, mode, digits);
      this.BottomOfGraphCell.SetNumericDisplayAttributes(units, prefix, mode, digits);
    }

    public void SetRanges(decimal minTopOfGraph, decimal maxTopOfGraph, decimal minScale, decimal maxScale)
    {
      // The bottom of the graph ranges from the lowest top minus the largest scale to the highest
      // top minus the smallest scale. Each default is one of those bounds shifted by half a scale.
      // With min/max top 0/30 and min/max scale 10/100, this gives −100, 20, −95 and 70.
      decimal range = minTopOfGraph - maxScale;
      decimal maxBottomOfGraph = maxTopOfGraph - minScale;
      decimal defaultTopOfGraph = range + (minScale / 2.0M);
      decimal defaultOffset = maxBottomOfGraph + (maxScale / 2.0M);
      this.SetRanges(range, maxBottomOfGraph, minScale, maxScale, minTopOfGraph, maxTopOfGraph, defaultTopOfGraph, defaultOffset);
    }

    public override void CreateChildren()
    {
      base.CreateChildren();
      this.m_resetScale = new BooleanCell(this.ISDB, "StatsVCResetScale", false, false);
      this.m_resetScale.AlwaysChanged = true;
      this.m_resetScale.Savable = false;
      this.m_resetScale.Touchable = false;
      this.m_resetScale.UpdateFunction = new Cell.CellUpdateFunction(this.UpdateResetScale);
      // The self-dependency makes writes to this cell run UpdateResetScale, which resets only when
      // the value actually changed.
      this.m_resetScale.MakeDependentOn(this.m_resetScale);
      this.AddChild(this.m_resetScale);
      NumericCell dBperDiv = new NumericCell(this.ISDB, "dbPerDiv", 10.0M, defaultDbPerDiv);
      // The dB/div range mirrors the scale range divided by ten, so a scale range of 10..200 gives
      // 1..20 dB/div.
      decimal minimum = (decimal)(this.ScaleCell.Minimum / 10.0);
      decimal maximum = (decimal)(this.ScaleCell.Maximum / 10.0);
      dBperDiv.InitRange(minimum, maximum);
      dBperDiv.SetIncrementPolicy(IncrementPolicySet.Fine, IncrPolicy.IncrFixed);
      dBperDiv.SetIncrementPolicy(IncrementPolicySet.Coarse, IncrPolicy.IncrProportion);
      // Coarse steps move by 10% of the current value, while fine steps use a fixed increment.
      dBperDiv.SetIncrementProportion(IncrementPolicySet.Coarse, 0.1);
      dBperDiv.SetDisplayAttributes(new DisplayAttributes("dB/div", "dB Per Div", UnitsType.dB, MetricPrefix.None, RoundMode.Decimal, 3));
      dBperDiv.UpdateFunction = new Cell.CellUpdateFunction(this.UpdateDbPerDiv);
      dBperDiv.ConstraintPriority = NotifyPriority.StatePriority;
      this.m_dBperDiv = dBperDiv;
      this.AddChild(this.m_dBperDiv);
      this.ScaleCell.UpdateFunction = new Cell.CellUpdateFunction(this.UpdateScale);
    }

    public override void CreateDependencies()
    {
      base.CreateDependencies();
      this.ScaleCell.MakeDependentOn(this.m_dBperDiv);
      // Both conversions are exact inverses in decimal, so writing 5 dB/div sets the scale to 50,
      // and the value written back is again 5.
      this.m_dBperDiv.MakeDependentOn(this.ScaleCell);
    }

    private void UpdateResetScale(Cell _cell)
    {
      if (!this.ISDB.CellChangeReasonIncludes(this.m_resetScale, ChangeReason.ValueChanged))
        return;
      this.DoResetScale();
    }

    private void DoResetScale()
    {
      this.ScaleCell.ValueDecimal = this.m_defaultScale;
      this.TopOfGraphCell.ValueDecimal = this.m_defaultTopOfGraph;
    }

    private void UpdateScale(Cell _cell)
    {
      if (!this.ISDB.CellChangeReasonIncludes(this.m_dBperDiv, ChangeReason.ValueChanged))
        return;
      // For example, 2.5 dB/div sets the scale to 25.
      this.ScaleCell.ValueDecimal = this.m_dBperDiv.ValueDecimal * 10.0M;
    }

    private void UpdateDbPerDiv(Cell _cell)
    {
      if (!this.ISDB.CellChangeReasonIncludes(this.ScaleCell, ChangeReason.ValueChanged))
        return;
      this.m_dBperDiv.ValueDecimal = this.ScaleCell.ValueDecimal / 10.0M;
    }

	public void SetScale(decimal offset, decimal length)
	{
	  // The top is placed length above offset, so offset −80 and length 100 give a top of 20.
	  using (this.ISDB.BeginImplicitTransaction())
	  {
		this.ScaleCell.SetValueDecimal(length);
		this.TopOfGraphCell.SetValueDecimal(offset + length);
	  }
	}

	/// <summary>
	/// This axis always reports logarithmic mode.
	/// </summary>
	public bool LogMode
	{
		get
		{
			return true;
		}
	}

    /// <summary>
    /// These explicit interface members expose the base class's cells through IVerticalCells.
    /// </summary>
    NumericCell IVerticalCells.ScaleCell
    {
      get
      {
        return this.ScaleCell;
      }
    }

    NumericCell IVerticalCells.TopOfGraphCell
    {
      get
      {
        return this.TopOfGraphCell;
      }
    }

    NumericCell IVerticalCells.BottomOfGraphCell
    {
      get
      {
        return this.BottomOfGraphCell;
      }
    }

    NumericCell IVerticalCells.OffsetCell
    {
      get
      {
        return this.OffsetCell;
      }
    }

    BooleanCell IVerticalCells.AutoScaleCell
    {
      get
      {
        return this.AutoScaleCell;
      }
    }

    IAxisWindow IVerticalCells.VerticalAxisWindow
    {
      get
      {
        return this.VerticalAxisWindow;
      }
    }
  }
}
