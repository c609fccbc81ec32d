/*
 * Specializes the axis cells for frequency. It builds Hz parameters for start, stop, center, span
 * and step size, then passes them to the base Initialize. Center and span defaults come from the
 * running system's sources when those are present, and otherwise fall back to built-in values.
 */
using System;
using Zalrotor.RF.RSA.Server;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.PluginsShared
{
    public class FrequencyControlCells : AxisControlCells
    {
        /// <summary>
        /// Same as the five-argument constructor with centerSavable set to false.
        /// </summary>
        public FrequencyControlCells(InstrumentStateDatabase db, decimal defaultSpan, bool spanMaxTrackCFRange, string cellPrefix)
          : base(db, "freqParams")
        {
            Initialize(spanMaxTrackCFRange, cellPrefix, false);
        }
        public FrequencyControlCells(InstrumentStateDatabase db, decimal defaultSpan, bool spanMaxTrackCFRange, string cellPrefix, bool centerSavable)
          : base(db, "freqParams")
        {
            Initialize(spanMaxTrackCFRange, cellPrefix, centerSavable);
        }
        private void Initialize(bool spanMaxTrackCFRange, string cellPrefix, bool centerSavable)
        {
            this.ChildrenInheritSaveSubsetMembership = true;

            // figure out the app specific defaults
            double defaultFreq = 1.5e9;
            // Fallbacks of 1.5 GHz center and 40 MHz span, replaced below when RSASystem.System
            // supplies DefaultCF or DefaultSpan.
            double defaultSpan = 40e6;
            if ((RSASystem.System != null) && (RSASystem.System.Sources.DefaultCF != null))
            {
                defaultFreq = RSASystem.System.Sources.DefaultCF.Value;
            }
            if ((RSASystem.System != null) && (RSASystem.System.Sources.DefaultSpan != null))
            {
                defaultSpan = RSASystem.System.Sources.DefaultSpan.Value;
            }

            // int.MaxValue is passed as decimalDigits to every child cell built from these
            // parameters.
            AxisControlCellsParameters parameters = new AxisControlCellsParameters(int.MaxValue);
            parameters.BaseUnits = UnitsType.Hz;
            parameters.Prefix = MetricPrefix.Auto;
            parameters.Start = new AxisControlCellParameters(defaultFreq, "Start Frequency");
            // Start, stop and center all start at the same default frequency.
            parameters.Stop = new AxisControlCellParameters(defaultFreq, "Stop Frequency");
            parameters.Center = new AxisControlCellParameters(defaultFreq, "Center Frequency");
            parameters.Range = new AxisControlCellParameters(defaultSpan, "Span");
            // The step size defaults to 1 MHz.
            parameters.StepSize = new AxisControlCellParameters(1e6, "Step Size");
            parameters.RangeMaxTrackCenterRange = spanMaxTrackCFRange;
            parameters.CenterSavable = centerSavable;
            parameters.CellNamePrefix = cellPrefix;
            Initialize(parameters);

            // Must follow Initialize, because RangeCell returns null until CreateChildren has run.
            this.RangeCell.IntegerMode = true;
        }
    }
}
