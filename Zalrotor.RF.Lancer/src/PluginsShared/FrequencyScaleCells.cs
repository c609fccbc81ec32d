namespace Zalrotor.RF.Lancer.PluginsShared
{
    using Zalrotor.RF.RSA.Server;
    using Zalrotor.RF.RSA.Shared;

    /// <summary>
    /// Frequency display scale cells
    /// </summary>
    public class FrequencyScaleCells : HorizontalScaleCells
    {
        /// <summary>
        /// Display start and stop mirror the offset (midpoint) and scale (width) pair; each side
        /// recomputes the other through its update function.
        /// </summary>
        private NumericCell dispStart;
        private NumericCell dispStop;

        private LogFrequencyAxisWindow logFreqAxisWindow;
        private IBooleanParameter logFrequencyDisplay;
        private bool logMode;

#region Constructor

        /// <summary>
        /// Constructor is expected to be used in linear display mode
        /// </summary>
        /// <param name="db"> Instrument State Database</param>
        /// <param name="name">Name of the container cell</param>
        /// <param name="centerCell">Center</param>
        /// <param name="spanCell">Span</param>
        public FrequencyScaleCells(InstrumentStateDatabase db, string name, NumericCell centerCell, NumericCell spanCell)
            : base(db, name, 0, UnitsType.None)
        {
            this.ChildrenInheritSaveSubsetMembership = true;

            // Offset and scale are seeded from the caller's center and span values, so the
            // display starts out matching the span cells.
            this.InitializeCenter(
                centerCell,
                spanCell,
                centerCell.ValueDecimal,
                spanCell.ValueDecimal,
                true);

            // setting the attributes
            this.OffsetCell.SetDisplayAttributes(new DisplayAttributes(string.Empty, "Offset", UnitsType.None, MetricPrefix.Auto, RoundMode.None, 0));
            this.ScaleCell.SetDisplayAttributes(new DisplayAttributes(string.Empty, "Scale", UnitsType.None, MetricPrefix.Auto, RoundMode.None, 0));
        }

        /// <summary>
        /// Constructor is expected to be used in log display mode
        /// </summary>
        /// <param name="db"> Instrument State Database</param>
        /// <param name="name">Name of the container cell</param>
        /// <param name="centerCell">Center</param>
        /// <param name="spancell">Span</param>
        /// <param name="logFrequencyDisplay">A flag to indicate whether the frequency display mode is in log or linear</param>
        public FrequencyScaleCells(InstrumentStateDatabase db, string name, NumericCell centerCell, NumericCell spancell, IBooleanParameter logFrequencyDisplay)
            : this(db, name, centerCell, spancell)
        {
            // Stays null when the linear-only constructor is used, so log mode can then never be
            // switched on by this object.
            this.logFrequencyDisplay = logFrequencyDisplay;
        }

#endregion

#region Interface

        /// <summary>
        /// Gets FrequencyDisplayStart.
        /// </summary>
        public INumericParameter FrequencyDisplayStart
        {
            get { return this.dispStart; }
        }

        /// <summary>
        /// Gets FrequencyDisplayStop.
        /// </summary>
        public INumericParameter FrequencyDisplayStop
        {
            get { return this.dispStop; }
        }

        /// <summary>
        /// Gets LogFrequencyAxisWindow.
        /// </summary>
        public IAxisWindow LogFrequencyAxisWindow
        {
            get { return this.logFreqAxisWindow.AxisWindow; }
        }

        /// <summary>
        /// Creates the cells for the frequency scale cells
        /// </summary>
        public override void CreateChildren()
        {
            base.CreateChildren();

            // Both offset and scale recompute from start and stop, so an edit to either display
            // edge refreshes both.
            this.OffsetCell.UpdateFunction = new Cell.CellUpdateFunction(this.UpdateDisplayOffsetScale);
            this.ScaleCell.UpdateFunction = new Cell.CellUpdateFunction(this.UpdateDisplayOffsetScale);

            // Start and stop are not saved with the setup; they are always rebuilt from offset and
            // scale, which are.
            this.dispStart = new NumericCell(this.ISDB, "dispStart", 1.0m, 1.0m);
            this.dispStart.SetDisplayAttributes(new DisplayAttributes("Display Start", UnitsType.None, MetricPrefix.Auto, RoundMode.Decimal, 4));
            this.dispStart.SetIncrementPolicy(IncrementPolicySet.Fine, IncrPolicy.IncrFixed);
            this.dispStart.SetIncrementPolicy(IncrementPolicySet.Coarse, IncrPolicy.IncrProportion);
            this.dispStart.SetIncrementProportion(IncrementPolicySet.Coarse, 0.01);
            this.dispStart.UpdateFunction = new Cell.CellUpdateFunction(this.UpdateDisplayStartStop);
            this.dispStart.Savable = false;
            this.AddChild(this.dispStart);

            this.dispStop = new NumericCell(this.ISDB, "dispStop", 10.0m, 10.0m);
            this.dispStop.SetDisplayAttributes(new DisplayAttributes("Display Stop", UnitsType.None, MetricPrefix.Auto, RoundMode.Decimal, 4));
            this.dispStop.SetIncrementPolicy(IncrementPolicySet.Fine, IncrPolicy.IncrFixed);
            this.dispStop.SetIncrementPolicy(IncrementPolicySet.Coarse, IncrPolicy.IncrProportion);
            this.dispStop.SetIncrementProportion(IncrementPolicySet.Coarse, 0.01);
            this.dispStop.UpdateFunction = new Cell.CellUpdateFunction(this.UpdateDisplayStartStop);
            this.dispStop.Savable = false;
            this.AddChild(this.dispStop);

            // Created after both display cells exist because the axis window is bound to them.
            this.logFreqAxisWindow = new LogFrequencyAxisWindow(this.ISDB, this.dispStart, this.dispStop, this.Zoomed, this.ResetScaleCell);
        }

        /// <summary>
        /// Creates the dependencies
        /// </summary>
        public override void CreateDependencies()
        {
            base.CreateDependencies();

            // Offset and start depend on each other in both directions; the change-reason checks
            // in the update functions decide which way a given transaction flows.
            this.OffsetCell.MakeDependentOn(this.dispStart);
            this.OffsetCell.MakeDependentOn(this.dispStop);

            this.dispStart.MakeDependentOn(this.OffsetCell);
            this.dispStart.MakeDependentOn(this.ScaleCell);

            if (this.logFrequencyDisplay != null)
            {
                // Makes Update run when the log/linear flag changes.
                this.MakeDependentOn(this.logFrequencyDisplay);
            }
        }

#endregion

#region Base class override

        /// <summary>
        /// This function determines if a cell is Zoom initiator or not.
        /// </summary>
        /// <param name="cell">Cell that is updated</param>
        /// <returns>Returns true when the cell is zoom initiator</returns>
        protected override bool IsZoomInitiator(Cell cell)
        {
            // Edits to the display edges or the log axis window count as zoom actions, so they
            // mark the view as zoomed.
            return base.IsZoomInitiator(cell) || cell == this.dispStart || cell == this.dispStop || this.logFreqAxisWindow.IsZoomInitiator(cell);
        }

        /// <summary>
        /// Sets the offset limits
        /// </summary>
        /// 
        protected override void SetOffsetLimits()
        {
            // In log mode offset and scale are left unbounded because start and stop carry the
            // real limits; during restore or defaulting the ranges are left as they are.
            if (this.logMode)
            {
                if (!this.RestoringSetup && !this.ISDB.Defaulting)
                {
                    OffsetCell.SetRange(double.MinValue, double.MaxValue);
                    ScaleCell.SetRange(double.MinValue, double.MaxValue);
                }
            }
            else
            {
                base.SetOffsetLimits();
            }
        }

        /// <summary>
        /// Updates the cells
        /// </summary>
        public override void Update()
        {
            base.Update();
            // Runs only when the log flag value itself changed, not on every update.
            if (this.ISDB.ParameterChangeReasonIncludes(this.logFrequencyDisplay, ChangeReason.ValueChanged))
            {
                this.logMode = this.logFrequencyDisplay.Value;
                               
                // Raising the minimum to 1.0 may clamp start (for example 0.2 becomes 1.0); any
                // clamp counts as a zoom so the altered view is kept.
                double displayStartVal = this.dispStart.Value;
                this.dispStart.Minimum = (this.logMode) ? 1.0 : double.MinValue;
                if (displayStartVal != this.dispStart.Value)
                {
                    this.Zoomed.Value = true;
                }
                // Limits must be reapplied after logMode changes because they depend on it.
                this.SetOffsetLimits();
            }
        }

#endregion


#region UpdateFunctions

        /// <summary>
        /// Updates display offset and scale cells.
        /// </summary>
        /// <param name="cell">Cell that is updated.</param>
        private void UpdateDisplayOffsetScale(Cell cell)
        {
            if (this.ISDB.CellChangeReasonIncludes(this.dispStart, ChangeReason.ValueChanged) ||
                this.ISDB.CellChangeReasonIncludes(this.dispStop, ChangeReason.ValueChanged))
            {
                // In log mode offset and scale follow the edges on every change, not only when the
                // user zooms.
                if (this.IsZoomInitiator(this.ISDB.TransactionInitiator) || this.logMode)
                {
                    double start = this.FrequencyDisplayStart.Value;
                    double stop = this.FrequencyDisplayStop.Value;

                    // For example, start 2 and stop 10 give offset 6 and scale 8.
                    this.OffsetCell.Value = (start + stop) / 2.0;
                    this.ScaleCell.Value = stop - start;
                }
            }
        }

        /// <summary>
        /// Updates display start and stop
        /// </summary>
        /// <param name="cell">Cell that is updated.</param>
        private void UpdateDisplayStartStop(Cell cell)
        {
            if (this.ISDB.CellChangeReasonIncludes(this.OffsetCell, ChangeReason.ValueChanged) ||
                this.ISDB.CellChangeReasonIncludes(this.ScaleCell, ChangeReason.ValueChanged))
            {
                double offset = this.OffsetCell.Value;
                double scale = this.ScaleCell.Value;

                // For example, offset 6 and scale 8 give start 2 and stop 10.
                double start = offset - (scale / 2.0);
                double stop = offset + (scale / 2.0);

                // Start and stop are rounded to three decimals; if start's setter
                // also rounds, the view is marked as zoomed.
                double setStart = System.Math.Round(start, 3);
                SetVal ret = this.dispStart.SetValue(setStart);
                if (ret == SetVal.Quantized || ret == SetVal.Quantized)
                {
                    Zoomed.Value = true;
                }
               
                this.dispStop.Value = System.Math.Round(stop, 3);
            }
        }

        #endregion
    }
}
