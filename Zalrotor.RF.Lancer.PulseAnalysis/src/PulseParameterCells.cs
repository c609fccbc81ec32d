/*
 * Builds, links and maintains the tree of setting cells for pulse analysis in an
 * InstrumentStateDatabase, and reports display scaling for each pulse result type. CreateChildren
 * must run before CreateDependencies because the second method links and registers the cells the
 * first one constructs. After that, the database calls the private Update functions when a cell
 * changes, and each one acts only on the change reasons it tests. The cell pairs that sync both
 * ways are ManualFrequencyOffset with FrequencyOffsetType, PulseNumber with ZeroBasedPulseNumber,
 * and ChirpSlope with its tracking flag. m_restoreInProgress is raised during Restore and Touch so
 * that automatic copying of the measured frequency error pauses. The nested Obsolete* cells raise
 * a Restored flag when read back, are not written on save, and their values are moved once into
 * the current cells.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using Zalrotor.RF.Lancer;
using Zalrotor.RF.Lancer.PluginsShared;
using Zalrotor.RF.RSA.Server;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.PulseAnalysis
{
    public partial class PulseParameterCells :
        ParameterCellsBase, IPulseParameters, IDefaultable
    {
        /// <summary>
        /// Bounds for the time-axis results in GetVerticalScaling, in seconds: from 1 ns per scale
        /// step up to 5,000,000 s.
        /// </summary>
        private const decimal maxTimeScale = 5000000M;
        private const decimal minTimeScale = 1e-9M;

        /// <summary>
        /// Bounds for the frequency-axis results in GetVerticalScaling, in hertz. The 30 GHz
        /// maximum equals the full span of the ±15 GHz bottom range used with it.
        /// </summary>
        private const decimal maxFrequencyScale = 30000000000M;
        private const decimal minFrequencyScale = 0.1M;
		/// <summary>
		/// Read once in CreateChildren as the upper limit of MaxNumberOfPulses. A later change to
		/// this static does not alter the range of a cell that already exists.
		/// </summary>
		public static int MaxNumberPulses = 10000;

		public NumericCell PowerThreshold;
		public NumericCell TimeThreshold;
		public EnumCell<PulseMeasurementFilter> MeasurementFilter;
        public NumericCell MeasurementBW;
        public NumericCell MeasurementFilterBW;
        public BooleanCell EnableMaxNumberOfPulses;
        public NumericCell MaxNumberOfPulses;
        public ObsoleteEnumCell<PulseFrequencyOffsetType> FrequencyOffsetType;
        public NumericCell ManualFrequencyOffset;
        public NumericCell FrequencyError;
        public EnumCell<PulseSignalType> SignalType;
        public EnumCell<PulseFiftyPercentLevel> FiftyPercentLevel;
        public EnumCell<PulseRiseFall> RiseFall;
        public NumericCell PhaseMeasurementLocation;
        public ObsoleteNumericCell RipplePortionOfPulseTop;
        public EnumCell<PulsePointLocationMethod> PointLocationMethod;
        public EnumCell<PulseResultType> ResultType;
        public NumericCell PulseNumber;
        public NumericCell ZeroBasedPulseNumber;
        public BooleanCell AllPulses;
        public BooleanCell TrainResults;
        public IEnumParameter<AnalysisPowerUnits> PowerUnits;
        public NumericCell EstimatedChirpLength;
        public NumericCell ChirpSlope;
        public NumericCell EstimatedChirpSlope;
        public ObsoleteBooleanCell AutoFreqPhaseMeasurementTime;
        public BooleanCell EnableIPRAmpCorrection;
        public NumericCell IPRKeepOutTime;
        public EnumCell<PulseMeasurementTimeType> MeasTimeType;
        public PulseMeasTimeCells FreqDomainMeasTime;
        public PulseMeasTimeCells RippleMeasTime;
        public PulseMeasTimeCells OvershootMeasTime;
        public PulseMeasTimeCells ImpulseResponseMeasTime;

        /// <summary>
        /// True only while base.Restore or base.Touch runs. UpdateManualFrequencyOffsetCell reads
        /// it so that an auto ManualFrequencyOffset is not overwritten from FrequencyError during
        /// those calls.
        /// </summary>
        bool m_restoreInProgress = false;
        BooleanCell m_trackAutoChirpSlope; // Used to determine if the Chirp Slope should be updated with its Auto Value (Estimated Chirp Slope).

        public PulseParameterCells(InstrumentStateDatabase ISDB, string name, IAnalysis analysis)
            : base(ISDB, name, analysis)
        {
        }

		#region IPulseParameters Members

		/// <summary>
		/// These explicit implementations return the public cell fields through the parameter
		/// interfaces, so consumers of IPulseParameters see the same cell objects this class
		/// creates and updates.
		/// </summary>
		INumericParameter IPulseParameters.PowerThreshold
		{ get{ return PowerThreshold; } }
		INumericParameter IPulseParameters.TimeThreshold
		{ get { return TimeThreshold; } }
		IEnumParameter<PulseMeasurementFilter> IPulseParameters.MeasurementFilter
		{ get { return MeasurementFilter; } }
        INumericParameter IPulseParameters.MeasurementBW
        { get { return MeasurementBW; } }
        INumericParameter IPulseParameters.MeasurementFilterBW
        { get { return MeasurementFilterBW; } }
        IBooleanParameter IPulseParameters.EnableMaxNumberOfPulses
        { get { return EnableMaxNumberOfPulses; } }
        INumericParameter IPulseParameters.MaxNumberOfPulses
        { get { return MaxNumberOfPulses; } }
        IEnumParameter<PulseFrequencyOffsetType> IPulseParameters.FrequencyOffsetType
        { get { return FrequencyOffsetType; } }
		INumericParameter IPulseParameters.ManualFrequencyOffset
		{ get { return ManualFrequencyOffset; } }
        INumericParameter IPulseParameters.FrequencyError
        { get { return FrequencyError; } }
        IEnumParameter<PulseSignalType> IPulseParameters.SignalType
        { get { return SignalType; } }
        IEnumParameter<PulseFiftyPercentLevel> IPulseParameters.FiftyPercentLevel
        { get { return FiftyPercentLevel; } }
        IEnumParameter<PulseRiseFall> IPulseParameters.RiseFall
        { get { return RiseFall; } }
        INumericParameter IPulseParameters.PhaseMeasurementLocation
        { get { return PhaseMeasurementLocation; } }
        IEnumParameter<PulsePointLocationMethod> IPulseParameters.PointLocationMethod
        { get { return PointLocationMethod; } }
        IEnumParameter<PulseResultType> IPulseParameters.ResultType
        { get { return ResultType; } }
        INumericParameter IPulseParameters.PulseNumber
        { get { return PulseNumber; } }
        INumericParameter IPulseParameters.ZeroBasedPulseNumber
        { get { return ZeroBasedPulseNumber; } }
        INumericParameter IPulseParameters.EstimatedChirpLength
        { get { return EstimatedChirpLength; } }
        INumericParameter IPulseParameters.EstimatedChirpSlope
        { get { return EstimatedChirpSlope; } }
        INumericParameter IPulseParameters.ChirpSlope
        { get { return ChirpSlope; } }
        IBooleanParameter IPulseParameters.EnableIPRAmpCorrection
        { get { return EnableIPRAmpCorrection; } }
        INumericParameter IPulseParameters.IPRKeepOutTime
        { get { return IPRKeepOutTime; } }
        IEnumParameter<PulseMeasurementTimeType> IPulseParameters.MeasTimeType
        { get { return MeasTimeType; } }
        IPulseMeasTime IPulseParameters.FreqDomainMeasTime
        { get { return FreqDomainMeasTime; } }
        IPulseMeasTime IPulseParameters.RippleMeasTime
        { get { return RippleMeasTime; } }
        IPulseMeasTime IPulseParameters.OvershootMeasTime
        { get { return OvershootMeasTime; } }
        IPulseMeasTime IPulseParameters.ImpulseResponseMeasTime
        { get { return ImpulseResponseMeasTime; } }

        #endregion

        #region IPulseLimits Members

        /// <summary>
        /// Fills every out value for the given result type. It first sets neutral defaults, and the
        /// switch then overrides them for the result types that have a numeric axis.
        /// </summary>
        public void GetVerticalScaling(
            PulseResultType resultType,
            out decimal minBottom,
            out decimal maxBottom,
            out decimal minScale,
            out decimal maxScale,
            out MetricPrefix prefix,
            out UnitsType units,
            out RoundMode rounding,
            out int numDigits,
            out OffsetMode offsetMode
            )
        {
            // These defaults are what a result type with no case below returns, for example the
            // default ResultType value AvgON: zero bounds and scales, no units or prefix, 0 digits
            // and OffsetMode.Undefined.
            minBottom = 0;
            maxBottom = 0;
            minScale = 0;
            maxScale = 0;
            prefix = MetricPrefix.None;
            units = UnitsType.None;
            rounding = RoundMode.Significant;
            numDigits = 0;
            offsetMode = OffsetMode.Undefined;

            switch (resultType)
            {
                // Durations and repetition interval share one time axis: the bottom runs from 0 to
                // maxTimeScale, the scale runs from 1 ns to maxTimeScale, and a metric prefix is
                // chosen automatically.
                case PulseResultType.Width:
                case PulseResultType.Rise:
                case PulseResultType.Fall:
                case PulseResultType.RepInt:
					minBottom = 0;
					maxBottom = maxTimeScale;
					minScale = minTimeScale;
					maxScale = maxTimeScale;
					prefix = MetricPrefix.Auto;
					units = UnitsType.s;
					rounding = RoundMode.Significant;
					numDigits = 3;
					break;
                // Frequency results may be negative, so the bottom spans ±15 GHz and
                // OffsetMode.Mid is set. A bottom of -15 GHz with the maximum 30 GHz scale reaches
                // +15 GHz.
                case PulseResultType.RepRate:
                case PulseResultType.PpFreq:
                case PulseResultType.RMSFreqErr:
                case PulseResultType.PkFreqErr:
                case PulseResultType.FreqDev:
					minBottom = -15000000000M;
					maxBottom = 15000000000M;
					minScale = minFrequencyScale;
					maxScale = maxFrequencyScale;
					prefix = MetricPrefix.Auto;
					units = UnitsType.Hz;
					rounding = RoundMode.Significant;
					numDigits = 3;
					offsetMode = OffsetMode.Mid;
					break;
                // Percentage results run from 0 to 100 with a finest scale of 0.01, and no prefix
                // is applied.
                case PulseResultType.DutyPct:
                case PulseResultType.Ripple:
					minBottom = 0;
					maxBottom = 100;
					minScale = 0.01M;
					maxScale = 100;
					prefix = MetricPrefix.None;
					units = UnitsType.Percent;
					rounding = RoundMode.Significant;
					numDigits = 3;
					break;
                // DutyRatio is the only case that sets numDigits to -4. Its range is the 0 to 1
                // ratio form of DutyPct.
                case PulseResultType.DutyRatio:
					minBottom = 0;
					maxBottom = 1;
					minScale = 0.0001M;
					maxScale = 1;
					prefix = MetricPrefix.None;
					units = UnitsType.None;
					rounding = RoundMode.Significant;
					numDigits = -4;
					break;
                case PulseResultType.RippleDB:
					minBottom = 0;
					maxBottom = 1000;
					minScale = 0.01M;
					maxScale = 1000;
					prefix = MetricPrefix.None;
					units = UnitsType.dB;
					rounding = RoundMode.Significant;
					numDigits = 3;
					break;
                // Droop may be negative. With a bottom of -100 and the maximum scale of 200, the
                // axis can reach +100.
                case PulseResultType.Droop:
					minBottom = -100;
					maxBottom = 100;
					minScale = 0.01M;
					maxScale = 200;
					prefix = MetricPrefix.None;
					units = UnitsType.Percent;
					rounding = RoundMode.Significant;
					numDigits = 3;
					break;
                case PulseResultType.DroopDB:
					minBottom = -100;
					maxBottom = 1000;
					minScale = 0.01M;
					maxScale = 1000;
					prefix = MetricPrefix.None;
					units = UnitsType.dB;
					rounding = RoundMode.Significant;
					numDigits = 3;
					break;
                case PulseResultType.Overshoot:
					minBottom = 0;
					maxBottom = 1000;
					minScale = 0.0001M;
					maxScale = 1000;
					prefix = MetricPrefix.None;
					units = UnitsType.Percent;
					rounding = RoundMode.Significant;
					numDigits = 3;
					break;
                case PulseResultType.OvershootDB:
					minBottom = 0;
					maxBottom = 1000;
					minScale = 0.0001M;
					maxScale = 1000;
					prefix = MetricPrefix.None;
					units = UnitsType.dB;
					rounding = RoundMode.Significant;
					numDigits = 3;
					break;
                // Peak-to-peak phase is centred: the bottom runs from -180 to 180 degrees, and a
                // 360 degree scale covers one full turn.
                case PulseResultType.PpPhase:
					minBottom = -180;
					maxBottom = 180;
					minScale = 0.01M;
					maxScale = 360;
					prefix = MetricPrefix.None;
					units = UnitsType.deg;
					rounding = RoundMode.Significant;
					numDigits = 3;
					offsetMode = OffsetMode.Mid;
					break;
                case PulseResultType.RMSPhaseErr:
                case PulseResultType.PkPhaseErr:
                case PulseResultType.PhaseDev:
					// Phase error and deviation results get bounds of a tenth of decimal.MaxValue
					// in either direction, far wider than the ±180 degree range of PpPhase. They
					// keep the Mid offset mode.
					minBottom = -(decimal.MaxValue / 10);
					maxBottom = decimal.MaxValue / 10;
					minScale = 0.01M;
					maxScale = decimal.MaxValue / 10;
					prefix = MetricPrefix.None;
					units = UnitsType.deg;
					rounding = RoundMode.Significant;
					numDigits = 3;
					offsetMode = OffsetMode.Mid;
					break;
                // The two IPR sidelobe results anchor at OffsetMode.Beginning. The amplitude
                // bottom is never above 0 dB, and the offset time bottom may be negative or
                // positive.
                case PulseResultType.IPRSidelobeAmplitude:
					minBottom = -1000;
					maxBottom = 0;
					minScale = 0.01M;
					maxScale = 1000;
					prefix = MetricPrefix.None;
					units = UnitsType.dB;
					rounding = RoundMode.Significant;
					numDigits = 3;
					offsetMode = OffsetMode.Beginning;
					break;
                case PulseResultType.IPRSidelobeOffsetTime:
					minBottom = -10000;
					maxBottom = 10000;
					minScale = minTimeScale;
					maxScale = 10000;
					prefix = MetricPrefix.Auto;
					units = UnitsType.s;
					rounding = RoundMode.Significant;
					numDigits = 3;
					offsetMode = OffsetMode.Beginning;
					break;
			}
		}
		#endregion

		#region ParameterCellsBase Members

		/// <summary>
		/// Constructs every child cell, sets its default, range, increment policy and display text,
		/// and adds it to this node. Links that need cells created later in this method are made at
		/// the end of the method or in CreateDependencies.
		/// </summary>
		public override void CreateChildren()
		{
			// The base children are created first, because PowerUnits below reads
			// AnalysisParameters from the base.
			base.CreateChildren();

			#region Pulse Settings
			// Most of the cells that follow are added to SaveSubset.ApplicationSetup and are saved
			// with an application setup. Cells that set Savable to false are not.
			MeasurementFilter = new EnumCell<PulseMeasurementFilter>(
				ISDB,
				"measurementFilter",
				PulseMeasurementFilter.Gaussian,
				PulseMeasurementFilter.Gaussian);

			MeasurementFilter.SetDisplayAttributes("Measurement Filter");
			MeasurementFilter.SaveSubsetMembership |= SaveSubset.ApplicationSetup;
			AddChild(MeasurementFilter);

			// MeasurementBW starts in auto mode. UpdateMeasurementBW switches auto off or on when
			// MeasurementFilter changes, which is why the cell depends on the filter.
			MeasurementBW = new NumericCell(ISDB, "measurementBW", 20e6M, 20e6M);
            MeasurementBW.InitializeAuto(true, true);
			MeasurementBW.SetDisplayAttributes(new DisplayAttributes("Measurement Bandwidth", UnitsType.Hz, MetricPrefix.Auto));
            MeasurementBW.InitRange(152, 110e6M);
			MeasurementBW.InitIncrementPolicy(IncrementPolicySet.Coarse, IncrPolicy.Decade);
            MeasurementBW.InitIncrementProportion(IncrementPolicySet.Fine, 0.01M);
			MeasurementBW.UpdateFunction = UpdateMeasurementBW;
			MeasurementBW.MakeDependentOn(MeasurementFilter);
			AddChild(MeasurementBW);

			// The filter bandwidth starts with auto off. Its range tops out at 55 MHz, half of the
			// 110 MHz maximum of MeasurementBW.
			MeasurementFilterBW = new NumericCell(ISDB, "measurementFilterBW", 20e6M, 20e6M);
            MeasurementFilterBW.InitializeAuto(false, false);
			MeasurementFilterBW.SetDisplayAttributes(new DisplayAttributes("Filter Bandwidth", UnitsType.Hz, MetricPrefix.Auto));
			MeasurementFilterBW.SaveSubsetMembership |= SaveSubset.ApplicationSetup;
			MeasurementFilterBW.InitRange(100, 55e6M);
			MeasurementFilterBW.InitIncrementPolicy(IncrementPolicySet.Fine, IncrPolicy.IncrProportion);
			MeasurementFilterBW.InitIncrementProportion(IncrementPolicySet.Fine, 0.01M);
			MeasurementFilterBW.InitIncrementPolicy(IncrementPolicySet.Coarse, IncrPolicy.Decade);
			MeasurementFilterBW.UpdateFunction = UpdateMeasurementFilterBW;
			MeasurementFilterBW.MakeDependentOn(MeasurementFilter);
			AddChild(MeasurementFilterBW);

			SignalType = new EnumCell<PulseSignalType>(
				ISDB,
				"signalType",
				PulseSignalType.CWConstantPhase,
				PulseSignalType.CWConstantPhase);

			SignalType.SetDisplayAttributes("Modulation Type");
			SignalType.SaveSubsetMembership |= SaveSubset.ApplicationSetup;
			AddChild(SignalType);

			// The power threshold is limited to -70 to -3 dBm and steps by 1 dB (fine) or 10 dB
			// (coarse).
			PowerThreshold = new NumericCell(
				ISDB,
				"powerThreshold",
				-10,
				-10);

			PowerThreshold.SetDisplayAttributes(new DisplayAttributes(
				"Power Threshold",
				UnitsType.dBm));
			PowerThreshold.SaveSubsetMembership |= SaveSubset.ApplicationSetup;
			PowerThreshold.InitRange(-70, -3);
			PowerThreshold.InitIncrementSize(IncrementPolicySet.Fine, 1.0M);
			PowerThreshold.InitIncrementSize(IncrementPolicySet.Coarse, 10.0M);
			AddChild(PowerThreshold);

			EnableMaxNumberOfPulses = new BooleanCell(
				ISDB,
				"enableMaxNumberOfPulses",
				false,
				false);

			EnableMaxNumberOfPulses.SetDisplayAttributes("Enable Max Pulses");
			EnableMaxNumberOfPulses.SaveSubsetMembership |= SaveSubset.ApplicationSetup;
			AddChild(EnableMaxNumberOfPulses);

			MaxNumberOfPulses = new NumericCell(
				ISDB,
				"maxNumberOfPulses",
				100,
				100);
			// Integer mode keeps the pulse count whole. Its range of 1 to MaxNumberPulses is
			// captured here.
			MaxNumberOfPulses.IntegerMode = true;

			MaxNumberOfPulses.SetDisplayAttributes(new DisplayAttributes(
				"Max Pulses"));
			MaxNumberOfPulses.SaveSubsetMembership |= SaveSubset.ApplicationSetup;
			MaxNumberOfPulses.InitRange(1, MaxNumberPulses);
			MaxNumberOfPulses.InitIncrementSize(IncrementPolicySet.Fine, 1.0M);
			MaxNumberOfPulses.InitIncrementSize(IncrementPolicySet.Coarse, 10.0M);
			AddChild(MaxNumberOfPulses);

			TimeThreshold = new NumericCell(
				ISDB,
				"timeThreshold",
				1e-9M,
				1e-9M);

			TimeThreshold.SetDisplayAttributes(new DisplayAttributes(
				"Mimimum OFF time",
				UnitsType.s,
				MetricPrefix.Auto,
				RoundMode.Fixed,
				3));
			TimeThreshold.SaveSubsetMembership |= SaveSubset.ApplicationSetup;
			// The minimum OFF time runs from 1 ns to 100 ms and steps by 5 % (fine) or 50 %
			// (coarse) of its value.
			TimeThreshold.InitRange(1*1e-9M, 0.1M);
			TimeThreshold.InitIncrementPolicy(IncrementPolicySet.Fine, IncrPolicy.IncrProportion);
			TimeThreshold.InitIncrementProportion(IncrementPolicySet.Fine, .05M);
			TimeThreshold.InitIncrementPolicy(IncrementPolicySet.Coarse, IncrPolicy.IncrProportion);
			TimeThreshold.InitIncrementProportion(IncrementPolicySet.Coarse, .5M);
			AddChild(TimeThreshold);

			// This cell is of an Obsolete type: it is restored from archives but not written on
			// save. Its value only drives the auto state of ManualFrequencyOffset.
			FrequencyOffsetType = new ObsoleteEnumCell<PulseFrequencyOffsetType>(
				ISDB,
				"frequencyOffsetType",
				PulseFrequencyOffsetType.Auto,
				PulseFrequencyOffsetType.Auto);

			FrequencyOffsetType.SetDisplayAttributes("Pulse Frequency Reference");
			FrequencyOffsetType.SaveSubsetMembership |= SaveSubset.ApplicationSetup;

			// The enum follows ManualFrequencyOffset only when that cell's Auto state changes
			// (DefaultChanged). Auto maps to Auto and any other state maps to Manual, so the
			// archived type stays consistent with the offset cell.
			FrequencyOffsetType.UpdateFunction = (cell) =>
				{
					if (ISDB.CellChangeReasonIncludes(ManualFrequencyOffset, ChangeReason.DefaultChanged))
					{
						FrequencyOffsetType.Value = ManualFrequencyOffset.Auto ?
							PulseFrequencyOffsetType.Auto : PulseFrequencyOffsetType.Manual;
					}
				};
			AddChild(FrequencyOffsetType);

			ManualFrequencyOffset = new NumericCell(
				ISDB,
				"manualFrequencyOffset",
				0,
				0,
				6);
			// Auto mode means the offset shows the measured FrequencyError.
			// UpdateManualFrequencyOffsetCell decides when auto is on.
			ManualFrequencyOffset.InitializeAuto(true, true);
			ManualFrequencyOffset.SetDisplayAttributes(new DisplayAttributes(
				"Pulse Frequency Ref Offset",
				UnitsType.Hz,
				MetricPrefix.Auto,
				RoundMode.Significant,
				4));
			ManualFrequencyOffset.SaveSubsetMembership |= SaveSubset.ApplicationSetup;
			ManualFrequencyOffset.InitRange(
				-50*1000M,
				50*1000M);
			ManualFrequencyOffset.InitIncrementPolicy(IncrementPolicySet.Fine, IncrPolicy.IncrProportion);
			ManualFrequencyOffset.InitIncrementProportion(IncrementPolicySet.Fine, 0.05M);
			ManualFrequencyOffset.InitIncrementPolicy(IncrementPolicySet.Coarse, IncrPolicy.IncrProportion);
			ManualFrequencyOffset.InitIncrementProportion(IncrementPolicySet.Coarse, 0.5M);
			ManualFrequencyOffset.MinimumValueForProportionalIncrement = 20M;
			// The update function below tests ManualFrequencyOffset's own DefaultChanged reason,
			// and this self-dependency goes with that test.
			ManualFrequencyOffset.MakeDependentOn(ManualFrequencyOffset);
			ManualFrequencyOffset.UpdateFunction = UpdateManualFrequencyOffsetCell;
			AddChild(ManualFrequencyOffset);

			FrequencyError = new NumericCell(
				ISDB,
				"frequencyError",
				0,
				0,
				6);
			// FrequencyError is never saved. UpdateFrequencyError copies the manual offset into it
			// while the offset is not in auto mode.
			FrequencyError.Savable = false;
			FrequencyError.SetDisplayAttributes(new DisplayAttributes(
				"Frequency Error",
				UnitsType.Hz,
				MetricPrefix.Auto,
				RoundMode.Significant,
				4));
			FrequencyError.UpdateFunction = UpdateFrequencyError;
			AddChild(FrequencyError);

			FiftyPercentLevel = new EnumCell<PulseFiftyPercentLevel>(
				ISDB,
				"fiftyPercentLevel",
				PulseFiftyPercentLevel.Voltage,
				PulseFiftyPercentLevel.Voltage);

			FiftyPercentLevel.SetDisplayAttributes("50% Level");
			FiftyPercentLevel.SaveSubsetMembership |= SaveSubset.ApplicationSetup;
			AddChild(FiftyPercentLevel);

			RiseFall = new EnumCell<PulseRiseFall>(
				ISDB,
				"riseFall",
				PulseRiseFall.TenNinety,
				PulseRiseFall.TenNinety);

			RiseFall.SetDisplayAttributes("Rise/Fall");
			RiseFall.SaveSubsetMembership |= SaveSubset.ApplicationSetup;
			AddChild(RiseFall);

			// The restored value of this Obsolete percentage is moved into
			// RippleMeasTime.RelativeLengthCell by UpdateRippleMeasTimeRelativeLengthCell.
			RipplePortionOfPulseTop = new ObsoleteNumericCell(
				ISDB,
				"ripplePortionOfPulseTop",
				50,
				50);

			RipplePortionOfPulseTop.SetDisplayAttributes(new DisplayAttributes(
				"Ripple Portion of Pulse Top",
				UnitsType.Percent));
			RipplePortionOfPulseTop.SaveSubsetMembership |= SaveSubset.ApplicationSetup;
			RipplePortionOfPulseTop.InitRange(10, 100);
			RipplePortionOfPulseTop.InitIncrementSize(IncrementPolicySet.Fine, 1.0M);
			RipplePortionOfPulseTop.InitIncrementSize(IncrementPolicySet.Coarse, 10.0M);
			AddChild(RipplePortionOfPulseTop);

			PhaseMeasurementLocation = new NumericCell(
				ISDB,
				"phaseMeasurementLocation",
				0.5e-6M,
				0.5e-6M);

			PhaseMeasurementLocation.SetDisplayAttributes(new DisplayAttributes(
				"Phase Measurement Location",
				UnitsType.s,
				MetricPrefix.Auto,
				RoundMode.Fixed,
				3));
			PhaseMeasurementLocation.SaveSubsetMembership |= SaveSubset.ApplicationSetup;
			PhaseMeasurementLocation.InitRange(5e-9M, .1M);
			PhaseMeasurementLocation.InitIncrementPolicy(IncrementPolicySet.Fine, IncrPolicy.IncrProportion);
			PhaseMeasurementLocation.InitIncrementProportion(IncrementPolicySet.Fine, .05M);
			PhaseMeasurementLocation.InitIncrementPolicy(IncrementPolicySet.Coarse, IncrPolicy.IncrProportion);
			PhaseMeasurementLocation.InitIncrementProportion(IncrementPolicySet.Coarse, .5M);
			AddChild(PhaseMeasurementLocation);

			PointLocationMethod = new EnumCell<PulsePointLocationMethod>(
				ISDB,
				"pointLocationMethod",
				PulsePointLocationMethod.Independent,
				PulsePointLocationMethod.Independent);

			PointLocationMethod.SetDisplayAttributes("100% Level");
			PointLocationMethod.SaveSubsetMembership |= SaveSubset.ApplicationSetup;
			AddChild(PointLocationMethod);

			ResultType = new EnumCell<PulseResultType>(
				ISDB,
				"resultType",
				PulseResultType.AvgON,
				PulseResultType.AvgON);

			ResultType.SetDisplayAttributes("Selected Result");
			ResultType.SaveSubsetMembership |= SaveSubset.ApplicationSetup;
			// ResultType selects the result shown. It is not touchable and is not in the settings
			// change list, so changing it alone does not count as a settings change.
			ResultType.Touchable = false;

			// Remove PULSE_CLUSTER from list of enums.  We only want to create an enum member that can be displayed, which
			//	PULSE_CLUSTER is not.
			List<PulseResultType> resultTypes = new List<PulseResultType>();

			// Rebuilds Range without PulseResultType.Time, keeping every other member in its
			// original order.
			foreach (PulseResultType resultType in ResultType.Range)
			{
				if (resultType != PulseResultType.Time)
					resultTypes.Add(resultType);
			}
			ResultType.Range = resultTypes.ToArray();

			AddChild(ResultType);

			PulseNumber = new NumericCell(
				ISDB,
				"pulseNumber",
				0,
				0);
			PulseNumber.IntegerMode = true;
			PulseNumber.SetDisplayAttributes("Pulse Number");
			PulseNumber.SaveSubsetMembership |= SaveSubset.ApplicationSetup;
			// The range starts as 1 to 1. PulseNumber's minimum is also the offset used to convert
			// to ZeroBasedPulseNumber and back.
			PulseNumber.InitRange(1, 1);
			PulseNumber.InitIncrementSize(IncrementPolicySet.Fine, 1.0M);
			PulseNumber.InitIncrementSize(IncrementPolicySet.Coarse, 10.0M);
			PulseNumber.UpdateFunction = UpdatePulseNumber;
			AddChild(PulseNumber);

			ZeroBasedPulseNumber = new NumericCell(
				ISDB,
				"zeroBasedPulseNumber",
				0,
				0);
			ZeroBasedPulseNumber.IntegerMode = true;
			ZeroBasedPulseNumber.Savable = false;
			ZeroBasedPulseNumber.Defaultable = false;
			ZeroBasedPulseNumber.SetDisplayAttributes(
				new DisplayAttributes("Zero Based Pulse Number"));
			// ZeroBasedPulseNumber is never saved or defaulted. Its range is recomputed from
			// PulseNumber's range in UpdateZeroBasedPulseNumber.
			ZeroBasedPulseNumber.InitRange(0, 0);
			ZeroBasedPulseNumber.InitIncrementSize(IncrementPolicySet.Fine, 1.0M);
			ZeroBasedPulseNumber.InitIncrementSize(IncrementPolicySet.Coarse, 10.0M);
			ZeroBasedPulseNumber.UpdateFunction = UpdateZeroBasedPulseNumber;
			ZeroBasedPulseNumber.MakeDependentOn(PulseNumber);
			AddChild(ZeroBasedPulseNumber);

			// AllPulses and TrainResults are neither saved, defaulted nor touched, so their values
			// live only for the session.
			AllPulses = new BooleanCell(
				ISDB,
				"allPls",
				false,
				false);
			AllPulses.Savable = false;
			AllPulses.Defaultable = false;
			AllPulses.Touchable = false;
			AddChild(AllPulses);

			TrainResults = new BooleanCell(
				ISDB, "train", false, false);
			TrainResults.Savable = false;
			TrainResults.Defaultable = false;
			TrainResults.Touchable = false;
			AddChild(TrainResults);

            // PowerUnits shares the parameter object held by AnalysisParameters. It is not added
            // as a child here.
            PowerUnits = AnalysisParameters.PowerUnits;

            EstimatedChirpLength = new NumericCell(ISDB, "estimatedChirpLength", 0, 0);
            EstimatedChirpLength.InitRange(0, 100);
            EstimatedChirpLength.SetDisplayAttributes("Estimated Chirp Length");
			EstimatedChirpLength.Savable = false;
			EstimatedChirpLength.SetNumericDisplayAttributes(
				UnitsType.s,
				MetricPrefix.Auto,
				RoundMode.Fixed,
				3);
			AddChild(EstimatedChirpLength);

			// The chirp slope is limited to ±100e9. In auto mode it takes its value from
			// EstimatedChirpSlope.
			ChirpSlope = new NumericCell(ISDB, "chirpSlope", 0, 0, 6);
			ChirpSlope.InitRange(-100e9M, 100e9M);
			ChirpSlope.SetDisplayAttributes("Chirp Slope");
			ChirpSlope.SaveSubsetMembership |= SaveSubset.ApplicationSetup;
			ChirpSlope.SetNumericDisplayAttributes(
				UnitsType.None,
				MetricPrefix.Auto,
				RoundMode.Significant,
				4);

			ChirpSlope.InitIncrementPolicy(IncrementPolicySet.Fine, IncrPolicy.IncrProportion);
			ChirpSlope.InitIncrementSize(IncrementPolicySet.Fine, 0.01M);

			ChirpSlope.InitIncrementPolicy(IncrementPolicySet.Coarse, IncrPolicy.Incr125);

			ChirpSlope.MinimumValueForProportionalIncrement = 20M;

			ChirpSlope.InitializeAuto(true, true);
			// The self-dependency lets UpdateChirpSlopeCell react to ChirpSlope's own
			// DefaultChanged reason when auto mode is toggled.
			ChirpSlope.MakeDependentOn(ChirpSlope);
			ChirpSlope.UpdateFunction = UpdateChirpSlopeCell;
			AddChild(ChirpSlope);

			// UpdateTrackAutoChirpSlopeCell mirrors ChirpSlope.Auto into this cell. Because it is
			// in the settings change list, toggling auto registers as a settings change even while
			// ChirpSlope itself is off that list.
			m_trackAutoChirpSlope = new BooleanCell(ISDB, "trackAutoChirpSlope", true, true);
			m_trackAutoChirpSlope.UpdateFunction = UpdateTrackAutoChirpSlopeCell;
			AddChild(m_trackAutoChirpSlope);

			EstimatedChirpSlope = new NumericCell(ISDB, "estimatedChirpSlope", 0, 0);
			EstimatedChirpSlope.SetDisplayAttributes("Estimated Chirp Slope");
			EstimatedChirpSlope.Savable = false;
			EstimatedChirpSlope.SetNumericDisplayAttributes(
				UnitsType.None,
				MetricPrefix.Auto,
				RoundMode.Significant,
				4);
			AddChild(EstimatedChirpSlope);

			// The restored value of this Obsolete flag is not used. Its restore only triggers
			// UpdateFreqDomainMeasTimeCell to reset the frequency-domain measurement time.
			AutoFreqPhaseMeasurementTime = new ObsoleteBooleanCell(ISDB, "autoMeasTime", true, true);

			AutoFreqPhaseMeasurementTime.SetDisplayAttributes("Meas Time Auto");
			AutoFreqPhaseMeasurementTime.SaveSubsetMembership |= SaveSubset.ApplicationSetup;

			AddChild(AutoFreqPhaseMeasurementTime);

			EnableIPRAmpCorrection = new BooleanCell(ISDB, "enableIPRAmpCorrection", true, true);

			EnableIPRAmpCorrection.SetDisplayAttributes("Enable IPR amplitude correction");
			EnableIPRAmpCorrection.SaveSubsetMembership |= SaveSubset.ApplicationSetup;

			AddChild(EnableIPRAmpCorrection);

			IPRKeepOutTime = new NumericCell(ISDB, "iprKeepOutTime", 0, 0);
			IPRKeepOutTime.InitRange(0, 100);
			IPRKeepOutTime.SetDisplayAttributes("IPR keep out time");
			IPRKeepOutTime.SaveSubsetMembership |= SaveSubset.ApplicationSetup;
			IPRKeepOutTime.SetNumericDisplayAttributes(
				UnitsType.s,
				MetricPrefix.Auto,
				RoundMode.Fixed,
				3);

			IPRKeepOutTime.InitIncrementPolicy(IncrementPolicySet.Fine, IncrPolicy.IncrProportion);
			IPRKeepOutTime.InitIncrementSize(IncrementPolicySet.Fine, 0.01M);

			IPRKeepOutTime.InitIncrementPolicy(IncrementPolicySet.Coarse, IncrPolicy.Incr125);
			AddChild(IPRKeepOutTime);

			#endregion

			#region PulseMeasTime Settings
			// MeasTimeType is added without a save subset or a settings-change registration.
			MeasTimeType = new EnumCell<PulseMeasurementTimeType>(
				ISDB,
				"measTimeType",
				PulseMeasurementTimeType.FreqDomainLinearity,
				PulseMeasurementTimeType.FreqDomainLinearity);
			AddChild(MeasTimeType);

			FreqDomainMeasTime = new PulseMeasTimeCells(
				ISDB,
				"freqDomainMeasTime",
				"Frequency domain measurement time",
				PulseMeasurementTimeMethodType.Relative,
				100,
				0,
				1e-6M,
				100);

			FreqDomainMeasTime.UpdateFunction = UpdateFreqDomainMeasTimeCell;
			FreqDomainMeasTime.SaveSubsetMembership |= SaveSubset.ApplicationSetup;
			AddChild(FreqDomainMeasTime);

			RippleMeasTime = new PulseMeasTimeCells(
				ISDB,
				"rippleMeasTime",
				"Ripple measurement time",
				PulseMeasurementTimeMethodType.Relative,
				100,
				0,
				1e-6M,
				50);
			// Sets the ripple time method to Relative explicitly after construction, so it matches
			// the method that UpdateRippleMeasTimeRelativeLengthCell assigns when converting
			// restored settings.
			RippleMeasTime.TimeMethodCell.Value = PulseMeasurementTimeMethodType.Relative;

			// Only the relative length cell gets an update function here. RippleMeasTime's other
			// cells keep the behaviour PulseMeasTimeCells gives them.
			RippleMeasTime.RelativeLengthCell.UpdateFunction = UpdateRippleMeasTimeRelativeLengthCell;
			RippleMeasTime.SaveSubsetMembership |= SaveSubset.ApplicationSetup;
			AddChild(RippleMeasTime);

			OvershootMeasTime = new PulseMeasTimeCells(
				ISDB,
				"overshootMeasTime",
				"Overshoot measurement time",
				PulseMeasurementTimeMethodType.Relative,
				100,
				0,
				1e-6M,
				25);
			// The overshoot relative length is restricted to 0.01 to 100.
			OvershootMeasTime.RelativeLengthCell.InitRange(0.01M, 100);
			OvershootMeasTime.SaveSubsetMembership |= SaveSubset.ApplicationSetup;
			AddChild(OvershootMeasTime);

			ImpulseResponseMeasTime = new PulseMeasTimeCells(
				ISDB,
				"iprMeasTime",
				"Impulse response measurement time",
				PulseMeasurementTimeMethodType.Relative,
				100,
				0,
				1e-6M,
				100);
			ImpulseResponseMeasTime.SaveSubsetMembership |= SaveSubset.ApplicationSetup;
			AddChild(ImpulseResponseMeasTime);
			#endregion

			PulseNumber.MakeDependentOn(ZeroBasedPulseNumber);
		} // end CreateChildren

		/// <summary>
		/// Adds the cross-links between cells and registers the cells whose changes count as a
		/// settings change. It expects every field to be set already by CreateChildren.
		/// </summary>
		public override void CreateDependencies()
		{
			base.CreateDependencies();

			// The ManualFrequencyOffset cell depends on the FrequencyError
			//  cell, because the ManualFrequencyOffset cell may need to
			//  update its value from it, and on the FrequencyOffsetType cell,
			//  because its Auto state follows the restored offset type.
			ManualFrequencyOffset.MakeDependentOn(FrequencyError);
			// FrequencyOffsetType and ManualFrequencyOffset depend on each other. Loops are held
			// back because the offset cell reacts to the type only when the type was restored, and
			// the type reacts only to the offset's Auto change.
			ManualFrequencyOffset.MakeDependentOn(FrequencyOffsetType);

            // ManualFrequencyOffset.Auto also is updated whenever the SignalType changed, to make sure can input ManualFrequencyOffset when signal type is Chirp
            ManualFrequencyOffset.MakeDependentOn(SignalType);

			FrequencyOffsetType.MakeDependentOn(ManualFrequencyOffset);

			// The chirp slope chain runs EstimatedChirpSlope → ChirpSlope → m_trackAutoChirpSlope.
			// A new estimate updates an auto slope, and an Auto toggle is mirrored into the
			// tracking flag.
			m_trackAutoChirpSlope.MakeDependentOn(ChirpSlope);
			ChirpSlope.MakeDependentOn(EstimatedChirpSlope);

			// These two links let a restored RipplePortionOfPulseTop or
			// AutoFreqPhaseMeasurementTime be moved into the matching measurement time cells.
			RippleMeasTime.RelativeLengthCell.MakeDependentOn(RipplePortionOfPulseTop);
			
			FreqDomainMeasTime.MakeDependentOn(AutoFreqPhaseMeasurementTime);

			// ResultType, PulseNumber, FrequencyOffsetType, FrequencyError, the estimate cells and
			// AutoFreqPhaseMeasurementTime are not registered here. ManualFrequencyOffset and
			// ChirpSlope are then added to or removed from this list by their update functions as
			// their Auto state changes.
			AddParameterForSettingsChange(MeasurementFilter);
			AddParameterForSettingsChange(MeasurementBW);
			AddParameterForSettingsChange(MeasurementFilterBW);
			AddParameterForSettingsChange(PowerThreshold);
			AddParameterForSettingsChange(TimeThreshold);
			AddParameterForSettingsChange(EnableMaxNumberOfPulses);
			AddParameterForSettingsChange(MaxNumberOfPulses);
			AddParameterForSettingsChange(ManualFrequencyOffset);
			AddParameterForSettingsChange(SignalType);
			AddParameterForSettingsChange(FiftyPercentLevel);
			AddParameterForSettingsChange(RiseFall);
			AddParameterForSettingsChange(PhaseMeasurementLocation);
			AddParameterForSettingsChange(RipplePortionOfPulseTop);
			AddParameterForSettingsChange(PointLocationMethod);
			AddParameterForSettingsChange(ChirpSlope);
			AddParameterForSettingsChange(m_trackAutoChirpSlope);
			AddParameterForSettingsChange(EnableIPRAmpCorrection);
			AddParameterForSettingsChange(IPRKeepOutTime);

			AddParameterForSettingsChange(FreqDomainMeasTime.TimeMethodCell);
			AddParameterForSettingsChange(FreqDomainMeasTime.RefLevelCell);
			AddParameterForSettingsChange(FreqDomainMeasTime.StartOffsetCell);
			AddParameterForSettingsChange(FreqDomainMeasTime.AbsoluteLengthCell);
			AddParameterForSettingsChange(FreqDomainMeasTime.RelativeLengthCell);

			AddParameterForSettingsChange(RippleMeasTime.TimeMethodCell);
			AddParameterForSettingsChange(RippleMeasTime.RefLevelCell);
			AddParameterForSettingsChange(RippleMeasTime.StartOffsetCell);
			AddParameterForSettingsChange(RippleMeasTime.AbsoluteLengthCell);
			AddParameterForSettingsChange(RippleMeasTime.RelativeLengthCell);

			AddParameterForSettingsChange(OvershootMeasTime.TimeMethodCell);
			AddParameterForSettingsChange(OvershootMeasTime.RefLevelCell);
			AddParameterForSettingsChange(OvershootMeasTime.StartOffsetCell);
			AddParameterForSettingsChange(OvershootMeasTime.AbsoluteLengthCell);
			AddParameterForSettingsChange(OvershootMeasTime.RelativeLengthCell);

			AddParameterForSettingsChange(ImpulseResponseMeasTime.TimeMethodCell);
			AddParameterForSettingsChange(ImpulseResponseMeasTime.RefLevelCell);
			AddParameterForSettingsChange(ImpulseResponseMeasTime.StartOffsetCell);
			AddParameterForSettingsChange(ImpulseResponseMeasTime.AbsoluteLengthCell);
			AddParameterForSettingsChange(ImpulseResponseMeasTime.RelativeLengthCell);
		}

		/// <summary>
		/// Default values are written to these three cells directly before the base reset runs, and
		/// only when this node is defaultable.
		/// </summary>
		public override void MakeDefaultCurrent()
		{
			if (Defaultable)
			{
				// These must be reset to their default values with the
				//  InternalSetValue call.
				MeasurementBW.InternalSetValue(MeasurementBW.DefaultValueDecimal);
				MeasurementFilterBW.InternalSetValue(MeasurementFilterBW.DefaultValueDecimal);
				MaxNumberOfPulses.InternalSetValue(MaxNumberOfPulses.DefaultValueDecimal);
			}
			base.MakeDefaultCurrent();
		}

		/// <summary>
		/// m_restoreInProgress covers the whole base restore, so update functions fired during it
		/// skip the FrequencyError copy into an auto ManualFrequencyOffset.
		/// </summary>
		public override void Restore(CellArchive archive, SaveSubset restoreWhat)
		{
			m_restoreInProgress = true;

			base.Restore(archive, restoreWhat);

			m_restoreInProgress = false;
		}

		/// <summary>
		/// Touch raises the same flag as Restore, so the FrequencyError copy is skipped while
		/// touched cells are processed.
		/// </summary>
		public override void Touch()
		{
			m_restoreInProgress = true;

			base.Touch();

			m_restoreInProgress = false;
		}

		#endregion

        /// <summary>
        /// On save, cells marked IShouldntSave (the three Obsolete cell types) are left out. On
        /// restore (save false) they pass to the base rule, so old archives can still fill them.
        /// </summary>
        protected override bool ChildShouldPersist(Cell child, SaveSubset saveWhat, bool save)
        {
            if (save && child is IShouldntSave)
                return false;

            return base.ChildShouldPersist(child, saveWhat, save);
        }

		/// <summary>
		/// Runs only when MeasurementFilter's value changed. NoFilter turns MeasurementBW auto off,
		/// and every other filter turns it on.
		/// </summary>
		private void UpdateMeasurementBW(Cell _cell)
		{
			if (ISDB.CellChangeReasonIncludes(
				MeasurementFilter,
				ChangeReason.ValueChanged))
			{
				if (MeasurementFilter.Value == PulseMeasurementFilter.NoFilter)
				{
					MeasurementBW.Auto = false;
				}
				else
				{
					MeasurementBW.Auto = true;
				}
			}
		}

		/// <summary>
		/// Runs only when MeasurementFilter's value changed. Gaussian turns MeasurementFilterBW
		/// auto off, and every other filter turns it on.
		/// </summary>
		private void UpdateMeasurementFilterBW(Cell _cell)
		{
			if (ISDB.CellChangeReasonIncludes(
				MeasurementFilter,
				ChangeReason.ValueChanged))
			{
				if (MeasurementFilter.Value == PulseMeasurementFilter.Gaussian)
				{
					MeasurementFilterBW.Auto = false;
				}
				else
				{
					MeasurementFilterBW.Auto = true;
				}
			}
		}

		// don't let cell change when the Freq Error type is Auto
		private void UpdateFrequencyError(Cell _cell)
		{
			// When the offset is manual, its value is copied into FrequencyError, so the reported
			// frequency error equals the user's offset.
			if (ISDB.CellChangeReasonIncludes(
					ManualFrequencyOffset, ChangeReason.ValueChanged))
			{
				if (!ManualFrequencyOffset.Auto)
					FrequencyError.ValueDecimal = ManualFrequencyOffset.ValueDecimal;
			}
		}

		/// <summary>
		/// Converts a zero-based change back to the one-based number. With a minimum of 1, a
		/// zero-based value of 6 becomes pulse 7.
		/// </summary>
		private void UpdatePulseNumber(Cell _cell)
		{
			if (ISDB.CellChangeReasonIncludes(
				ZeroBasedPulseNumber,
				ChangeReason.ValueChanged))
			{
				PulseNumber.ValueDecimal = ZeroBasedPulseNumber.ValueDecimal + PulseNumber.MinimumDecimal;
			} 
		}

		/// <summary>
		/// Keeps ZeroBasedPulseNumber as PulseNumber minus its minimum. On Change4, the range is
		/// also rebuilt as 0 to (max − min), so a PulseNumber range of 1 to 50 with value 7 gives 0
		/// to 49 with value 6.
		/// </summary>
		private void UpdateZeroBasedPulseNumber(Cell _cell)
		{
			if (ISDB.CellChangeReasonIncludes(
				PulseNumber,
				ChangeReason.Change4))
			{
				ZeroBasedPulseNumber.SetRangeDecimal(0m, (PulseNumber.MaximumDecimal - PulseNumber.MinimumDecimal));
				ZeroBasedPulseNumber.ValueDecimal = PulseNumber.ValueDecimal - PulseNumber.MinimumDecimal;
			}

			if (ISDB.CellChangeReasonIncludes(
				PulseNumber,
				ChangeReason.ValueChanged))
			{
                ZeroBasedPulseNumber.ValueDecimal = PulseNumber.ValueDecimal - PulseNumber.MinimumDecimal;
			}
		}

		/// <summary>
		/// Moves a restored RipplePortionOfPulseTop into the ripple measurement time as a Relative
		/// length. Clearing Restored afterwards means later edits of the Obsolete cell are not
		/// copied.
		/// </summary>
		private void UpdateRippleMeasTimeRelativeLengthCell(Cell _cell)
		{
			if (ISDB.CellChangeReasonIncludes(
				RipplePortionOfPulseTop,
				ChangeReason.ValueChanged))
			{
				if (RipplePortionOfPulseTop.Restored)
				{
					RippleMeasTime.TimeMethod.Value = PulseMeasurementTimeMethodType.Relative;
					RippleMeasTime.RelativeLengthCell.Value = RipplePortionOfPulseTop.Value;
					RipplePortionOfPulseTop.Restored = false;
				}
			}
		}

		/// <summary>
		/// When the Obsolete auto-time flag is restored, the frequency-domain time is reset to
		/// Relative with a length of 100, whatever value was restored. The flag is then cleared so
		/// this happens once per restore.
		/// </summary>
		private void UpdateFreqDomainMeasTimeCell(Cell _cell)
		{
			if (ISDB.CellChangeReasonIncludes(
				AutoFreqPhaseMeasurementTime,
				ChangeReason.ValueChanged))
			{
				if (AutoFreqPhaseMeasurementTime.Restored)
				{
					FreqDomainMeasTime.TimeMethodCell.Value = PulseMeasurementTimeMethodType.Relative;
					FreqDomainMeasTime.RelativeLengthCell.Value = 100;
					AutoFreqPhaseMeasurementTime.Restored = false;
				}
			}
		}

		/// <summary>
		/// Works in three steps. It sets the offset's Auto state from the offset type and signal
		/// type, keeps the settings change list in step with that Auto state, and copies
		/// FrequencyError into the offset while it is in auto mode.
		/// </summary>
		private void UpdateManualFrequencyOffsetCell(Cell _cell)
		{
			// The type only counts when it was restored. This stops the FrequencyOffsetType update
			// function, which writes the type from ManualFrequencyOffset.Auto, from feeding back
			// into here.
			bool freqTypeWasRestored = ISDB.CellChangeReasonIncludes(
				FrequencyOffsetType, ChangeReason.ValueChanged)
				&& FrequencyOffsetType.Restored;

			if (freqTypeWasRestored || ISDB.CellChangeReasonIncludes(
				SignalType, ChangeReason.ValueChanged))
			{

				// Auto requires both the Auto offset type and a signal that is not LinearChirp. A
				// restored Auto type with a LinearChirp signal therefore leaves the offset manual
				// and editable.
				bool offsetTypeAuto = FrequencyOffsetType.Value == PulseFrequencyOffsetType.Auto && (SignalType.Value != PulseSignalType.LinearChirp);

                ManualFrequencyOffset.Auto = offsetTypeAuto;
                if (freqTypeWasRestored)
                {
                    FrequencyOffsetType.Restored = false;
                }
			}

			// A manual offset is a user setting and stays in the settings change list. An auto
			// offset only shows the measured error, so it is removed from the list.
			if (ISDB.CellChangeReasonIncludes(
				ManualFrequencyOffset,
				ChangeReason.DefaultChanged))
			{
				// Remove or add the manual frequency offset from the settings change list when
				// the type changes (Indirect because of dependency)
				if (ManualFrequencyOffset.Auto)
				{
					RemoveParameterForSettingsChange(ManualFrequencyOffset);
				}
				else
				{
					AddParameterForSettingsChange(ManualFrequencyOffset);
				}
			}

			// if the freq error has changed then copy the value to the
			//  manual freq offset value (if the manual cell is Auto)
			if (ISDB.CellChangeReasonIncludes(
				ManualFrequencyOffset,
				ChangeReason.DefaultChanged) || ISDB.CellChangeReasonIncludes(
				FrequencyError,
				ChangeReason.ValueChanged))
			{
				// The copy uses InternalSetValue and is skipped during Restore and Touch. At other
				// times an auto offset mirrors each new FrequencyError, for example 1.2 kHz.
				if (ManualFrequencyOffset.Auto && !m_restoreInProgress)
				{
					ManualFrequencyOffset.InternalSetValue(FrequencyError.Value);
				}
			}
		}

		/// <summary>
		/// Acts when ChirpSlope's Auto state changes or a new estimate arrives. In auto mode the
		/// slope leaves the settings change list and copies EstimatedChirpSlope; in manual mode it
		/// is registered and keeps its value.
		/// </summary>
		private void UpdateChirpSlopeCell(Cell _cell)
		{
			if (ISDB.CellChangeReasonIncludes(
				ChirpSlope,
				ChangeReason.DefaultChanged) || ISDB.CellChangeReasonIncludes(
				EstimatedChirpSlope,
				ChangeReason.ValueChanged))
			{
				// Remove or add the chirp slope from the settings change list when
				// the type changes (Indirect because of dependency)
				if (ChirpSlope.Auto)
				{
					RemoveParameterForSettingsChange(ChirpSlope);

					ChirpSlope.InternalSetValue(EstimatedChirpSlope.Value);
				}
				else
				{
					AddParameterForSettingsChange(ChirpSlope);
				}
			}
		}

		/// <summary>
		/// Copies ChirpSlope.Auto into m_trackAutoChirpSlope, and only when ChirpSlope's Auto state
		/// (DefaultChanged) changes.
		/// </summary>
		private void UpdateTrackAutoChirpSlopeCell(Cell _cell)
		{
			if (ISDB.CellChangeReasonIncludes(
				ChirpSlope,
				ChangeReason.DefaultChanged))
			{
				m_trackAutoChirpSlope.Value = ChirpSlope.Auto;
			}
		}

        /// <summary>
        /// This numeric cell is skipped on save through IShouldntSave but still read on restore.
        /// Restored becomes true after each restore and stays true until an update function clears
        /// it.
        /// </summary>
        public class ObsoleteNumericCell : NumericCell, IShouldntSave
        {
            public ObsoleteNumericCell(InstrumentStateDatabase db, string name, decimal initialValue, decimal defaultValue)
                : base(db, name, initialValue, defaultValue)
            { }
            public bool Restored;
            public override void Restore(CellArchive archive, SaveSubset restoreWhat)
            {
                base.Restore(archive, restoreWhat);
                Restored = true;
            }
        }

        /// <summary>
        /// This is the boolean form of the same pattern. UpdateFreqDomainMeasTimeCell clears
        /// Restored after applying the reset.
        /// </summary>
        public class ObsoleteBooleanCell : BooleanCell, IShouldntSave
        {
            public ObsoleteBooleanCell(InstrumentStateDatabase db, string name, bool initialValue, bool defaultValue) : base(db, name, initialValue, defaultValue) { }
            public bool Restored;
            public override void Restore(CellArchive archive, SaveSubset restoreWhat)
            {
                base.Restore(archive, restoreWhat);
                Restored = true;
            }
        }

        /// <summary>
        /// This is the enum form of the same pattern. UpdateManualFrequencyOffsetCell clears
        /// Restored once it has set the offset's Auto state from the restored type.
        /// </summary>
        public class ObsoleteEnumCell<T> : EnumCell<T>, IShouldntSave
        {
            public ObsoleteEnumCell(InstrumentStateDatabase db, string name, T initialValue, T defaultValue) : base(db, name, initialValue, defaultValue) { }
            public bool Restored;
            public override void Restore(CellArchive archive, SaveSubset restoreWhat)
            {
                base.Restore(archive, restoreWhat);
                Restored = true;
            }
        }

    } // end class 
} // end namespace 
