/*
 * Groups linked start, stop, center, range and optional step-size numeric cells into one composite
 * cell in the instrument state database. The constructor only names the composite. Initialize
 * stores the parameter object and builds the children from it. CreateDependencies then wires the
 * children to each other, so it relies on CreateChildren having filled the fields. Two update
 * callbacks keep derived state in line: the quantized range copies the range value, and the
 * step-size maximum follows the center maximum.
 */
using System;
using Zalrotor.RF.RSA.Server;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.PluginsShared
{
    public class AxisControlCells : CompositeCell
    {
        /// <summary>
        /// Default value and display name for one child cell; Default goes through new
        /// decimal(double) and is used as both the initial and the default value.
        /// </summary>
        public class AxisControlCellParameters
        {
            public double Default;
            public string Name = string.Empty;

            public AxisControlCellParameters(double Default, string name)
            {
                this.Default = Default;
                this.Name = name;
            }
        }

        /// <summary>
        /// Start, Stop, Center and Range are dereferenced unconditionally in CreateChildren, so
        /// they must be set; StepSize may be null, and then no step-size cell is created.
        /// </summary>
        public class AxisControlCellsParameters
        {
            public int decimalDigits;
            public AxisControlCellParameters Start;
            public AxisControlCellParameters Stop;
            public AxisControlCellParameters Center;
            public AxisControlCellParameters Range;
            public AxisControlCellParameters StepSize;
            public UnitsType BaseUnits;
            public MetricPrefix Prefix;
            public string BaseUnitsName;
            public bool RangeMaxTrackCenterRange;
            public bool CenterSavable;
            public string CellNamePrefix;


            /// <summary>
            /// Only decimalDigits is set here; every other member must be assigned by the caller
            /// before Initialize.
            /// </summary>
            public AxisControlCellsParameters(int decimalDigits)
            {
                this.decimalDigits = decimalDigits;
            }
        }

        private StartStopCell m_start;
        private StartStopCell m_stop;
        private CenterRangeCell m_center;
        private CenterRangeCell m_range;
        /// <summary>
        /// Hidden child that mirrors the range value but snaps it to its increment step.
        /// </summary>
        private NumericCell m_quantizedRange;
        private NumericCell m_stepSize;
        private AxisControlCellsParameters m_parameters;

        public AxisControlCells(InstrumentStateDatabase db, string name)
          : base(db, name)
        {
            this.ChildrenInheritSaveSubsetMembership = true;
        }
        /// <summary>
        /// Must run before CreateDependencies, because CreateChildren reads m_parameters and
        /// CreateDependencies uses the child fields it sets.
        /// </summary>
        public void Initialize(AxisControlCellsParameters parameters)
        {
            m_parameters = parameters;
            CreateChildren();
        }
        #region Public properties
        public NumericCell StartCell { get { return m_start; } }
        public NumericCell StopCell { get { return m_stop; } }
        public NumericCell CenterCell { get { return m_center; } }
        public NumericCell RangeCell { get { return m_range; } }
        /// <summary>
        /// Null when the parameters had no StepSize entry.
        /// </summary>
        public NumericCell StepSize { get { return m_stepSize; } }
        /// <summary>
        /// Reads and writes the center cell's EnableTracking flag directly.
        /// </summary>
        public bool AutoStepsize
        {
            get { return m_center.EnableTracking; }
            set { m_center.EnableTracking = value; }
        }
        #endregion

        public override void CreateChildren()
        {
            // The boolean argument is true here and false for the stop cell, which is the only
            // difference in how the two are constructed.
            m_start = new StartStopCell(base.ISDB, true, m_parameters.CellNamePrefix + "start", new decimal(m_parameters.Start.Default), new decimal(m_parameters.Start.Default), m_parameters.decimalDigits);
            m_start.SetDisplayAttributes(new DisplayAttributes(string.Empty,
              m_parameters.Start.Name,
              m_parameters.BaseUnits,
              m_parameters.Prefix,
              RoundMode.None));
            // Start and stop are kept out of defaulting, touching and saving; center takes all
            // three flags from CenterSavable, and range keeps whatever the cell class sets by
            // default.
            m_start.Defaultable = false;
            m_start.Touchable = false;
            m_start.Savable = false;
            AddChild(m_start);

            m_stop = new StartStopCell(base.ISDB, false, m_parameters.CellNamePrefix + "stop", new decimal(m_parameters.Stop.Default), new decimal(m_parameters.Stop.Default), m_parameters.decimalDigits);
            m_stop.SetDisplayAttributes(new DisplayAttributes(string.Empty,
              m_parameters.Stop.Name,
              m_parameters.BaseUnits,
              m_parameters.Prefix,
              RoundMode.None));
            m_stop.Defaultable = false;
            m_stop.Touchable = false;
            m_stop.Savable = false;
            AddChild(m_stop);

            m_center = new CenterRangeCell(base.ISDB, true, m_parameters.CellNamePrefix + "center", new decimal(m_parameters.Center.Default), new decimal(m_parameters.Center.Default), m_parameters.decimalDigits);
            m_center.SetDisplayAttributes(new DisplayAttributes(string.Empty,
              m_parameters.Center.Name,
              m_parameters.BaseUnits,
              m_parameters.Prefix,
              RoundMode.None));
            m_center.Defaultable = m_parameters.CenterSavable;
            m_center.Touchable = m_parameters.CenterSavable;
            m_center.Savable = m_parameters.CenterSavable;
            AddChild(m_center);

            // Unlike center, range also receives RangeMaxTrackCenterRange as a constructor
            // argument.
            m_range = new CenterRangeCell(base.ISDB, false, m_parameters.CellNamePrefix + "range", new decimal(m_parameters.Range.Default), new decimal(m_parameters.Range.Default), m_parameters.RangeMaxTrackCenterRange, m_parameters.decimalDigits);
            // Fine increments use the 1-2-4 sequence and coarse increments step by decades.
            m_range.InitIncrementPolicy(IncrementPolicySet.Fine, IncrPolicy.Incr124);
            m_range.InitIncrementPolicy(IncrementPolicySet.Coarse, IncrPolicy.Decade);
            m_range.SetDisplayAttributes(new DisplayAttributes(string.Empty,
              m_parameters.Range.Name,
              m_parameters.BaseUnits,
              m_parameters.Prefix,
              RoundMode.None));
            AddChild(m_range);

            // Used when other cells need to track the span while quantized to the step size.
            m_quantizedRange = new NumericCell(base.ISDB, m_parameters.CellNamePrefix + "quantRange", new decimal(0), new decimal(0));
            // Runs UpdateRangeForStepSize whenever this cell updates, which CreateDependencies
            // triggers from range changes.
            m_quantizedRange.UpdateFunction = UpdateRangeForStepSize;
            m_quantizedRange.InitIncrementPolicy(IncrementPolicySet.Fine, IncrPolicy.Incr124); // increment defaults
            // Every value written here is snapped to the increment step, so it can differ from the
            // raw range value.
            m_quantizedRange.QuantizeValueToIncrementStep = NumericCell.QuantizeIncrementType.Always;
            m_quantizedRange.Savable = false;
            m_quantizedRange.Defaultable = false;
            AddChild(m_quantizedRange);

            // The step-size cell exists only when a StepSize entry was supplied; later code checks
            // m_stepSize for null.
            if (m_parameters.StepSize != null)
            {
                m_stepSize = new NumericCell(base.ISDB, m_parameters.CellNamePrefix + "stepSize", new decimal(m_parameters.StepSize.Default), new decimal(m_parameters.StepSize.Default), m_parameters.decimalDigits);
                m_stepSize.InitializeAuto(false, true);
                // Step size cannot go below 1.0 in base units.
                m_stepSize.SetMinimum(1.0);
                m_stepSize.InitIncrementPolicy(IncrementPolicySet.Fine, IncrPolicy.Incr124); // increment defaults
                // Coarse increments are a proportion, set to 0.01 on the next line, tied to the
                // range cell through ProportionIncrementCell.
                m_stepSize.InitIncrementPolicy(IncrementPolicySet.Coarse, IncrPolicy.IncrProportion);
                m_stepSize.SetIncrementProportion(IncrementPolicySet.Coarse, 0.01);
                m_stepSize.ProportionIncrementCell = m_range;
                // Uses significant rounding to 4 digits, whereas every other child uses
                // RoundMode.None.
                m_stepSize.SetDisplayAttributes(new DisplayAttributes(string.Empty, m_parameters.StepSize.Name, m_parameters.BaseUnits, m_parameters.Prefix
                  , RoundMode.Significant, 4));
                m_stepSize.UpdateFunction = UpdateStepSize;
                AddChild(m_stepSize);
            }
        }

        public override void CreateDependencies()
        {
            m_start.SetDependees(m_center, m_range, m_stop);
            m_stop.SetDependees(m_center, m_range, m_start);
            // m_stepSize is null here when no step size was configured.
            m_center.SetDependees(m_center, m_start, m_stop, m_range, m_quantizedRange, m_stepSize);
            m_range.SetDependees(m_center, m_start, m_stop, m_range, m_quantizedRange);

            base.CreateDependencies(); // so they get their dependees

            LinkCell.TrackWhat trackFlags = LinkCell.TrackWhat.Minimum | LinkCell.TrackWhat.Maximum; // if SA start track min, and this always tracks start
            // Each link gets a fresh GUID in its name, so repeated calls never produce duplicate
            // cell names; both links tie an edge cell to center with minimum and maximum tracking.
            LinkCell startLink = new LinkCell(base.ISDB, "Link-" + System.Guid.NewGuid().ToString(), (INumericParameter) m_start, (INumericSetting) m_center, trackFlags);
            AddChild(startLink);
            LinkCell stopLink = new LinkCell(base.ISDB, "Link-" + System.Guid.NewGuid().ToString(), (INumericParameter) m_stop, (INumericSetting) m_center, trackFlags);
            AddChild(stopLink);

            // Makes range changes drive UpdateRangeForStepSize on the quantized cell.
            m_quantizedRange.MakeDependentOn(m_range);

            if (m_stepSize != null)
            {
                m_stepSize.MakeDependentOn(m_center);
            }
        }

        /// <summary>
        /// Copies the range value only when range's change reason includes ValueChanged, so other
        /// kinds of range change leave the quantized value as it was.
        /// </summary>
        private void UpdateRangeForStepSize(Cell thisCell)
        {
            if (ISDB.CellChangeReasonIncludes(m_range, ChangeReason.ValueChanged))
            {
                NumericCell cell = thisCell as NumericCell;
                if (cell != null)
                {
                    cell.ValueDecimal = m_range.ValueDecimal;
                }
            }
        }

        /// <summary>
        /// When the center value changes, the step-size maximum is reset to the center cell's
        /// maximum.
        /// </summary>
        private void UpdateStepSize(Cell thisCell)
        {
            if (ISDB.CellChangeReasonIncludes(m_center, ChangeReason.ValueChanged))
            {
                m_stepSize.MaximumDecimal = m_center.MaximumDecimal;
            }
        }
    }
}
