using System;
using Zalrotor.RF.RSA.Shared;
using Zalrotor.RF.RSA.Server;
using Zalrotor.RF.RSA.HI;

namespace Zalrotor.RF.Lancer.PluginsShared
{
	/// <summary>
	/// Summary description for VertAxisCell..
	/// </summary>
	public class VerticalCells : CompositeCell
	{
		/// <summary>
		/// Holds the scale, bottom, top and offset cells; only one of bottom, top or offset drives
		/// the window, chosen by the mode.
		/// </summary>
		private OffsetScaleCells m_cells;
		private BooleanCell m_autoScale;
		private OffsetMode m_mode;
		private AxisWindow m_yAxisWindow;
		private UnitsType m_units;
		private IWaveformResult[] m_results;
				
		// this is neccesary for when the autoscale may 
		// not get results.
		private bool m_pendingAutoscale;
		
		private decimal m_minScale;
		private decimal m_maxScale;
		private decimal m_minBottomOfGraph;
		private decimal m_maxBottomOfGraph;
		private decimal m_minTopOfGraph;
		private decimal m_maxTopOfGraph;
		private decimal m_minOffset;
		private decimal m_maxOffset;
		private ITraceParameters[] m_resultParameters;
		private int m_numDigits;
		
		
		/// <summary>
		/// Create a VerticalCells set of Cells for adjusting the scaling of a vertical
		/// axis.
		/// </summary>
		public VerticalCells(InstrumentStateDatabase db,
			decimal minBottomOfGraph,
			decimal maxBottomOfGraph,
			decimal minScale,
			decimal maxScale,
			UnitsType units) : base(db,"vertCells")
		{
			// Defaults: top range is bottom plus scale and offset range is bottom plus half the
			// scale. For example, bottom -100..0 with scale 1..20 gives top -99..20 and offset
			// -99.5..10.
			Initialize(db,
				minBottomOfGraph,
				maxBottomOfGraph,
				minScale,
				maxScale,
				minBottomOfGraph + minScale,
				maxBottomOfGraph + maxScale,
				minBottomOfGraph + (decimal)(minScale/2),
				maxBottomOfGraph + (decimal)(maxScale/2),
				units,
				OffsetMode.Beginning,
				int.MaxValue);
		}
		
		/// <summary>
		/// Create a VerticalCells set of Cells for adjusting the scaling of a vertical
		/// axis.
		/// </summary>
		public VerticalCells(InstrumentStateDatabase db,
			decimal minBottomOfGraph,
			decimal maxBottomOfGraph,
			decimal minScale,
			decimal maxScale,
			UnitsType units,
			OffsetMode offsetMode) : base(db,"vertCells")
		{
			Initialize(db,
				minBottomOfGraph,
				maxBottomOfGraph,
				minScale,
				maxScale,
				minBottomOfGraph + minScale,
				maxBottomOfGraph + maxScale,
				minBottomOfGraph + (decimal)(minScale/2),
				maxBottomOfGraph + (decimal)(maxScale/2),
				units,
				offsetMode,
				int.MaxValue);
		}

		/// <summary>
		/// Create a VerticalCells set of Cells for adjusting the scaling of a vertical
		/// axis.
		/// </summary>
		public VerticalCells(InstrumentStateDatabase db,
			decimal minBottomOfGraph,
			decimal maxBottomOfGraph,
			decimal minScale,
			decimal maxScale,
			decimal minTopOfGraph,
			decimal maxTopOfGraph,
			decimal minOffset,
			decimal maxOffset,
			UnitsType units,
			OffsetMode offsetMode,
			int numDigits) : base(db,"vertCells")
		{
			Initialize(db,minBottomOfGraph,
				maxBottomOfGraph,
				minScale,
				maxScale,
				minTopOfGraph,
				maxTopOfGraph,
				minOffset,
				maxOffset,
				units,
				offsetMode,numDigits);
		}
		
		/// <summary>
		/// Create a VerticalCells set of Cells for adjusting the scaling of a vertical
		/// axis with a specific scale.
		/// </summary>
		public VerticalCells(InstrumentStateDatabase db,
			string name,
			decimal minBottomOfGraph,
			decimal maxBottomOfGraph,
			decimal minScale,
			decimal maxScale,
			UnitsType units) : base(db,name)
		{
			Initialize(db,
				minBottomOfGraph,
				maxBottomOfGraph,
				minScale,
				maxScale,
				minBottomOfGraph + minScale,
				maxBottomOfGraph + maxScale,
				minBottomOfGraph + (decimal)(minScale/2),
				maxBottomOfGraph + (decimal)(maxScale/2),
				units,
				OffsetMode.Beginning,
				int.MaxValue);
		}
		
		/// <summary>
		/// Create a VerticalCells set of Cells for adjusting the scaling of a vertical
		/// axis with a specific scale.
		/// </summary>
		public VerticalCells(InstrumentStateDatabase db,
			string name,
			decimal minBottomOfGraph,
			decimal maxBottomOfGraph,
			decimal minScale,
			decimal maxScale,
			UnitsType units,
			OffsetMode offsetMode) : base(db,name)
		{
			Initialize(db,
				minBottomOfGraph,
				maxBottomOfGraph,
				minScale,
				maxScale,
				minBottomOfGraph + minScale,
				maxBottomOfGraph + maxScale,
				minBottomOfGraph + (decimal)(minScale/2),
				maxBottomOfGraph + (decimal)(maxScale/2),
				units,
				offsetMode,
				int.MaxValue);
		}

		/// <summary>
		/// Create a VerticalCells set of Cells for adjusting the scaling of a vertical
		/// axis.
		/// </summary>
		public VerticalCells(InstrumentStateDatabase db,
			string name,
			decimal minBottomOfGraph,
			decimal maxBottomOfGraph,
			decimal minScale,
			decimal maxScale,
			decimal minTopOfGraph,
			decimal maxTopOfGraph,
			decimal minOffset,
			decimal maxOffset,
			Zalrotor.RF.RSA.Shared.UnitsType units,
			Zalrotor.RF.RSA.Shared.OffsetMode offsetMode,
			int numDigits) : base(db, name)
		{
			Initialize(db,minBottomOfGraph,
				maxBottomOfGraph,
				minScale,
				maxScale,
				minTopOfGraph,
				maxTopOfGraph,
				minOffset,
				maxOffset,
				units,
				offsetMode,numDigits);
		}
		
		/// <summary>
		/// ScaleCell is the cell that selects the scale
		/// </summary>
        public Zalrotor.RF.RSA.Server.NumericCell ScaleCell 
		{
			get { return m_cells.ScaleCell; }
		}

		/// <summary>
		/// TopOfGraphCell is the cell that selects the top of the graph
		/// </summary>
        public Zalrotor.RF.RSA.Server.NumericCell TopOfGraphCell 
		{
			get { return m_cells.EndOfGraphCell; }
		}

		/// <summary>
		/// BottomOfGraphCell is the cell that selects the bottom of the graph
		/// </summary>
        public Zalrotor.RF.RSA.Server.NumericCell BottomOfGraphCell 
		{
			get { return m_cells.BeginningOfGraphCell; }
		}

		/// <summary>
		/// OffsetCell is the cell that selects the center point of the vertical axis. 
		/// </summary>
        public Zalrotor.RF.RSA.Server.NumericCell OffsetCell
		{
			get { return m_cells.OffsetCell; }
		}
	

		/// <summary>
		/// An auto-scale button can set the cell to true to auto-scale all the way around 
		/// </summary>
		public BooleanCell AutoScaleCell { get { return m_autoScale; } }

		/// <summary>
		/// The VerticalAxisWindow determines a valid range of scaling and vertical offset
		/// given the design of this class.
		/// </summary>
		public IAxisWindow VerticalAxisWindow { get { return m_yAxisWindow; } }
		
		/// <summary>
		/// The scale and vertical offset will be based on
		/// the results if they are set.
		/// </summary>
		public IWaveformResult[] Results
		{
			set
			{
				m_results = value;
				// Each new result set makes this group depend on the results again, until a usable
				// range is found in Update.
				MakeDependentOnResults(true);
			}
		}

		public ITraceParameters[] ResultParameters
		{
			set
			{
				m_resultParameters = value;
			}
		}

		/// <summary>
		/// The abstracted way of calculating the Y range
		/// from a bunch of results.
		/// </summary>
		public static bool GetYRange(IWaveformResult[] results,
			ITraceParameters[] resultParameters,
			out float min,
			out float max)
		{
			bool foundResult = false;
			min = float.MaxValue;
			max = float.MinValue;

			// Only results whose parameters exist and are enabled count; with null parameters
			// nothing counts and the method returns false.
			for(int i = 0;i < results.Length; i++)
			{
				if((resultParameters != null) &&
					(i < resultParameters.Length) &&
					(resultParameters[i] != null) &&
					(resultParameters[i].Enable.Value))
				{
					float rMin;
					float rMax;
					IWaveformResult result = results[i];
					if(result != null)
					{
						result.GetYRange(out rMin,out rMax);
						
						// Ranges where either end's magnitude equals the invalid marker are
						// skipped, so one empty trace cannot widen the range.
						if( (Math.Abs(rMin) != WaveformPoint.InvalidValue) &&
							(Math.Abs(rMax) != WaveformPoint.InvalidValue) )
						{
							foundResult = true;
							max = Math.Max(max,rMax);
							min = Math.Min(min,rMin);
						}
					}
				}
			}
			// When false, min and max keep their float.MaxValue and float.MinValue starting values
			// and must not be used.
			return foundResult;
		}

		/// <summary>
		/// Given a minimum and maximum calculate the ideal scale and
		/// offset value. 
		/// </summary>
		public static void SetAutoScaleAndOffset(float min,float max, INumericParameter scaleCell, OffsetScaleCells cells, bool scalePerDiv)
		{
			SetAutoScaleAndOffset(min, max, scaleCell, cells, scalePerDiv, true);
		}

		/// <summary>
		/// Given a minimum and maximum calculate the ideal scale and
		/// offset value. 
		/// </summary>
		public static void SetAutoScaleAndOffset(float min,float max, INumericParameter scaleCell, OffsetScaleCells cells, bool scalePerDiv, bool changeScale)
		{
			try
			{
				// we'll calculate the ideal scale first since 
				// we need that to figure out the bottom of the grid

                decimal divisionsPerScale = 1;
                // In per-division mode the scale cell holds one tenth of the span, so ten
                // divisions cover it.
                if (scalePerDiv)
                    divisionsPerScale = 10;

				// add 10% so we're not at the top when we have 10
				// decimal div =  10% of the total display where 
				// each diviions is maxScale

                decimal decimalDiv = RSAMath.SafeConvert((max - min)*1.1f)/divisionsPerScale;
				// max should be decimal, and (min) should be value

                decimal margin = 0;

				// A flat trace gives a zero span, so the scale falls back to the magnitude of max
				// and the margin is half the displayed span.
				if (changeScale && (decimalDiv == (decimal)0))
				{
                    scaleCell.ValueDecimal = RSAMath.SafeConvert(Math.Abs(max)) / divisionsPerScale;
                    margin = scaleCell.ValueDecimal * (decimal).5 * divisionsPerScale;  // it is used to calculate the new offset
				}
				else
				{
                    if(changeScale == true)
                        scaleCell.ValueDecimal = decimalDiv;
                    // The margin is 5% of the displayed span, split to either side of the data.
                    // For example, scale 66 gives a margin of 3.3.
                    margin = scaleCell.ValueDecimal * (decimal).05 * divisionsPerScale;  // it is used to calculate the new offset
				}

				switch(cells.Mode)
				{
					case OffsetMode.Beginning:
					{
						// Bottom mode puts the graph bottom one margin below min; top mode puts
						// the top one margin above max; center mode uses the midpoint.
						decimal boottomOfGraphOffset = RSAMath.SafeConvert(min) - margin;
						cells.BeginningOfGraphCell.ValueDecimal = boottomOfGraphOffset;
						break;
					}
					case OffsetMode.Mid:
					{
						decimal graphCenterOffset = RSAMath.SafeConvert((max+min)/2);
						cells.OffsetCell.ValueDecimal = graphCenterOffset;
						break;
					}
					case OffsetMode.End:
					{
						decimal topOfGraphOffset = RSAMath.SafeConvert(max) + margin;
						cells.EndOfGraphCell.ValueDecimal = topOfGraphOffset;
						break;
					}
				}
			}
			catch(Exception)
			{
			}
		}

		/// <summary>
		/// alter the ranges for these cells.  The bottom of graph is always relative to the top of graph
		/// (as is offset).  The min bottom of graph will ALSO be the min value that the top of graph, bottom
		/// of graph, and offset can get.
		/// 
		/// Also alter the ranges for the cells to use.
		/// </summary>
		public void SetRanges(decimal minBottomOfGraph,
			decimal maxBottomOfGraph,
			decimal minScale,
			decimal maxScale,
			decimal minTopOfGraph,
			decimal maxTopOfGraph,
			decimal minOffset,
			decimal maxOffset)
		{
			SetRanges(minBottomOfGraph, maxBottomOfGraph, minScale, maxScale, minTopOfGraph, maxTopOfGraph, minOffset, maxOffset, true);
		}

		/// <summary>
		/// alter the ranges for these cells.  The bottom of graph is always relative to the top of graph
		/// (as is offset).  The min bottom of graph will ALSO be the min value that the top of graph, bottom
		/// of graph, and offset can get.
		/// 
		/// Also alter the ranges for the cells to use.
		/// </summary>
		public void SetRanges(decimal minBottomOfGraph,
			decimal maxBottomOfGraph,
			decimal minScale,
			decimal maxScale,
			decimal minTopOfGraph,
			decimal maxTopOfGraph,
			decimal minOffset,
			decimal maxOffset,
            bool resetScale)
		{
			m_minBottomOfGraph	= minBottomOfGraph;
			m_maxBottomOfGraph	= maxBottomOfGraph;
			m_minScale			= minScale;
			m_maxScale			= maxScale;
			m_minTopOfGraph		= minTopOfGraph;
			m_maxTopOfGraph		= maxTopOfGraph;
			m_minOffset			= minOffset;
			m_maxOffset			= maxOffset;

			// The cell ranges are narrowed before the scale reset, so the reset values fall inside
			// the new ranges.
			m_cells.ScaleCell.SetRangeDecimal(m_minScale,m_maxScale);
			m_cells.BeginningOfGraphCell.SetRangeDecimal(m_minBottomOfGraph,m_maxBottomOfGraph);
			m_cells.EndOfGraphCell.SetRangeDecimal(m_minTopOfGraph,m_maxTopOfGraph);
			m_cells.OffsetCell.SetRangeDecimal(m_minOffset,m_maxOffset);
			if(resetScale)
				ResetScale();
		}

        public OffsetMode Mode
		{
			get
			{
				return m_mode;
			}
			set
			{
				// Switching the mode also retargets the axis window at the cell that now anchors
				// the axis.
				m_mode = value;
				m_cells.Mode = m_mode;
				NumericCell winCell = OffsetCell;
				if(m_mode == OffsetMode.Beginning)
					winCell = BottomOfGraphCell;
				else if(m_mode == OffsetMode.End)
					winCell = TopOfGraphCell;
				m_yAxisWindow.SetParameters(winCell,ScaleCell,m_mode);
			}
		}
		
		/// <summary>
		/// Remove the pending autoscale 
		/// </summary>
		public void RemovePendingAutoscale()
		{
			m_pendingAutoscale = false;
		}

		#region Implementation


		/// <summary>
		/// Here's where we setup the cells and create all the
		/// dependency chains.
		/// </summary>
		public override void CreateChildren()
		{
			base.CreateChildren ();

			// The cells are created with zero values and then given their ranges; dBm uses the
			// Unity prefix so no metric prefix is applied.
			m_cells					= new OffsetScaleCells(ISDB,"vScaleCells",0,0,m_mode,m_numDigits);
			m_cells.Mode			= m_mode;

			MetricPrefix prefix = MetricPrefix.None;
			if(m_units == UnitsType.dBm)
				prefix = MetricPrefix.None;

			m_cells.ScaleCell.SetNumericDisplayAttributes(m_units,prefix,RoundMode.Significant,3);
            m_cells.ScaleCell.InitRange(m_minScale, m_maxScale);

			m_cells.BeginningOfGraphCell.SetNumericDisplayAttributes(m_units,prefix,RoundMode.Significant,3);
			m_cells.BeginningOfGraphCell.InitRange(m_minBottomOfGraph,m_maxBottomOfGraph);

			m_cells.EndOfGraphCell.SetNumericDisplayAttributes(m_units,prefix,RoundMode.Significant,3);
			m_cells.EndOfGraphCell.InitRange(m_minTopOfGraph,m_maxTopOfGraph);

			m_cells.OffsetCell.SetNumericDisplayAttributes(m_units,prefix,RoundMode.Significant,3);
			m_cells.OffsetCell.InitRange(m_minOffset,m_maxOffset);

			AddChild(m_cells);

			// These cells want results of computations to do anything
			// meaningful.   The number of dependency chains will be huge
			// since they can go to and from any other cell group, with any
			// set of results.
			//
			// So what we need is cell groups which can be dependent on cell
			// groups without being dependent on the cells themselves.
			m_autoScale = new BooleanCell(ISDB,"VCAutoScale",false,false);
			// The trigger cell is neither saved, touched nor defaulted, and always reports a
			// change, so every press runs an autoscale.
			m_autoScale.Savable = false;
			m_autoScale.Touchable = false;
			m_autoScale.Defaultable = false;
			m_autoScale.AlwaysChanged = true;
			
			m_autoScale.UpdateFunction = new Cell.CellUpdateFunction(UpdateAutoScale);
	
			// Self-dependency makes the update function run whenever the cell itself is set.
			m_autoScale.MakeDependentOn(m_autoScale);

			AddChild(m_autoScale);
			
			NumericCell winCell = OffsetCell;
			if(m_mode == OffsetMode.Beginning)
				winCell = BottomOfGraphCell;
			else if(m_mode == OffsetMode.End)
				winCell = TopOfGraphCell;
			// The window must be built after the cells, since it binds to the cell chosen for the
			// current mode.
			m_yAxisWindow = new AxisWindow(winCell,ScaleCell,m_mode,AutoScaleCell);

		}

		/// <summary>
		/// The Update is to do the autoscaling from the results
		/// if we're dependent on the results.
		/// </summary>
		public override void Update()
		{
			base.Update ();

			//
			// Turn on/off autoscale based on the results if 
			// we don't have results, we wait until there
			// are some results.
			//
			bool usable = false;
			if(m_results != null)
			{
				foreach(IWaveformResult r in m_results)
				{
					// Only results changed by an update in this transaction count as fresh data.
					if(ISDB.CellChangeReasonIncludes(r as Cell,ChangeReason.ValueChanged))
					{
						usable = true;
					}
				}
			}
			if(usable)
			{
				float min,max;
				if(GetYRange(m_results,m_resultParameters,out min,out max))		
				{
					DoPendingAutoScale();
					// Once a usable range is seen, the dependency is dropped so later result
					// updates stop calling Update.
					MakeDependentOnResults(false);
				}
			}

		}

		/// <summary>
		/// the dispose will remove the vertical axis window if it exists
		/// from children. 
		/// </summary>
		public override void Dispose ()
		{
			base.Dispose ();
			if(m_yAxisWindow!=null)
				m_yAxisWindow.Dispose();
		}

		private void UpdateAutoScale(Cell _cell)
		{
			// Runs only when the cell changed through an update, not through other change reasons.
			if(ISDB.CellChangeReasonIncludes(AutoScaleCell,ChangeReason.ValueChanged))
				DoAutoScale();
		}
		
		private void Initialize(InstrumentStateDatabase db,
			decimal minBottomOfGraph,
			decimal maxBottomOfGraph,
			decimal minScale,
			decimal maxScale,
			decimal minTopOfGraph,
			decimal maxTopOfGraph,
			decimal minOffset,
			decimal maxOffset,
			UnitsType units,
			OffsetMode offsetMode,int numDigits)
		{
			m_minScale			= minScale;
			m_maxScale			= maxScale;
			m_minBottomOfGraph	= minBottomOfGraph;
			m_maxBottomOfGraph	= maxBottomOfGraph;
			m_minTopOfGraph		= minTopOfGraph;
			m_maxTopOfGraph		= maxTopOfGraph;
			m_minOffset			= minOffset;
			m_maxOffset			= maxOffset;

			m_units				= units;
			m_mode				= offsetMode;
			m_numDigits			= numDigits;

			// do this last.
			CreateChildren();
		}
		
		/// <summary>
		/// If the results are availiable use them to
		/// change the scale. This waits until the 
		/// results are availiable.
		/// </summary>
		private void DoAutoScale()
		{
			float min,max;
			if((m_results != null) && (GetYRange(m_results,m_resultParameters,out min,out max)))
			{
				SetAutoScaleAndOffset(min,max,m_cells.ScaleCell,m_cells, false);
				m_pendingAutoscale = false;
			}
			else
			{	
				//
				// The result may not be availiable now or these results
				// may have mathematically returned an unacceptible
				// answer, so we have to set the pending flag.
				//
				m_pendingAutoscale = true;
				// Falling back to the widest scale keeps repeated failed autoscales from shrinking
				// the view.
				ResetScale();
			}
		}
		
		private void DoPendingAutoScale()
		{
			if(m_pendingAutoscale)
				DoAutoScale();
		}

		/// <summary>
		/// A convienience method to reset the scaling values
		/// to the maximum ranges specified. This way if we 
		/// can't autoscale, the scale does not continue getting
		/// smaller.
		/// </summary>
		private void ResetScale()
		{
			m_cells.ScaleCell.ValueDecimal = m_maxScale;
			m_cells.BeginningOfGraphCell.ValueDecimal = m_minBottomOfGraph;
		}
		
		/// <summary>
		/// This is a common technique to try to add our
		/// our self dependent on the results right
		/// before we call a result changeSet, and
		/// remove ourselves immediately afterwards.
		///
		/// The complexity comes from always remembering to 
		/// add the dependency and then remove the dependency.
		/// </summary>

		private void MakeDependentOnResults(bool addDependency)
		{
			if(m_results != null)
			{
				// All dependency edits happen in one implicit transaction, so they take effect
				// together.
				using(ITransaction t = ISDB.BeginImplicitTransaction())
				{
					foreach(IWaveformResult r in m_results)
					{
						if(addDependency)
							MakeDependentOn(r as Cell);
						else
							RemoveDependencyOn(r as Cell);
					}
				}
			}
		}
		#endregion
	}
}
