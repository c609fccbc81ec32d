/*
 * Collects pulse-train measurement results as a tree of instrument state database cells, one
 * composite child per result kind (two each for ripple and overshoot), each holding max, min and
 * avg scalar cells plus a float array and an x-scale. Most kinds are registered in a dictionary
 * keyed by result type. Ripple and overshoot instead sit in separate V and W fields and are chosen
 * by whether the current power units count as power. The BaseUnits setter stores those units and
 * reformats the amplitude results and the on threshold. GetResult, the array getters and
 * GetFFTTraceResult route a result type to its cell, and GetFFTTraceResult copies the array into a
 * waveform. The nested PulseTrainResult builds its three statistic children from its constructors;
 * the ripple subclass defers that until its power units are set, and the AvgTx subclass prints
 * placeholder strings when its base units are not power.
 */
using System;
using System.Collections.Generic;
using Zalrotor.RF.RSA.Shared;
using Zalrotor.RF.RSA.Server;

namespace Zalrotor.RF.Lancer.PulseAnalysis
{
    /// <summary>
    /// The result-type dictionary holds every kind except Ripple and Overshoot. Those two each need
    /// a V cell and a W cell under the same type, so they are kept in dedicated fields and selected
    /// by units at every lookup.
    /// </summary>
    public class PulseTrainResultsCell : CompositeCell, IPulseTrainResultsInternal, IPulseTrainResults
    {
        #region Properties

        /// <summary>
        /// Frequency error, chirp slope and cumulative pulse count are plain scalar cells outside
        /// the dictionary, so GetResult, InvalidateAll and the array methods never reach them.
        /// </summary>
        private ScalarResultCell m_freqError;
        private ScalarResultCell m_estimatedChirpSlope;
        /// <summary>
        /// Read by GetFFTTraceResult, which refuses to build a trace while this holds fewer than
        /// two pulses.
        /// </summary>
        private ScalarResultCell m_cumPulses;
        /// <summary>
        /// Gets the amplitude converter and is reformatted by the BaseUnits setter together with
        /// the three amplitude results.
        /// </summary>
        private ScalarResultCell m_onThreshold;
        /// <summary>
        /// The W cells are chosen when the units count as power and the V cells otherwise; both
        /// have Percent as internal units and differ only in displayed suffix.
        /// </summary>
        private PulseTrainResult m_rippleW;
        private PulseTrainResult m_rippleV;
        private PulseTrainResult m_overshootW;
        private PulseTrainResult m_overshootV;
        /// <summary>
        /// Written only through the out parameter in the BaseUnits setter; until then it holds
        /// default(UnitsType). GetResult, GetArrayResult and AverageTxInvalid all branch on it.
        /// </summary>
        private UnitsType m_powerUnits;
        /// <summary>
        /// Zero until SetArrayResultFullScale is called; GetFFTTraceResult returns it as xLength.
        /// </summary>
        private float m_arrayResultFullScale;
        /// <summary>
        /// Null means BaseUnits has never been set, so the first assignment always applies
        /// formatting even when it equals a later value.
        /// </summary>
        private AnalysisPowerUnits? m_analysisPowerUnits;
        // Array of results
        private Dictionary<PulseResultType, PulseTrainResult> m_results = new Dictionary<PulseResultType, PulseTrainResult>();

        #endregion

        #region construction

        /// <summary>
        /// Construction creates the whole child tree at once, so every field above is non-null once
        /// the constructor returns.
        /// </summary>
        public PulseTrainResultsCell(InstrumentStateDatabase db, string name)
            : base(db, name)
        {
            // Set before the children exist so each child inherits this cell's save-subset
            // membership; the Time result is the one child that overrides this.
            base.ChildrenInheritSaveSubsetMembership = true;
            // The implicit transaction groups all the child additions made by CreateChildren into
            // one database change.
            using (base.ISDB.BeginImplicitTransaction())
            {
                this.CreateChildren();
            }
        }

        /// <summary>
        /// Every result cell follows the same steps: construct with its internal units, set display
        /// attributes, attach the amplitude converter for amplitude results only, add as a child,
        /// and register it in the dictionary. Dictionary.Add throws on a duplicate key, so each
        /// registered type may appear only once.
        /// </summary>
        public override void CreateChildren()
        {
            // The base composite runs its own child setup before this class adds its result cells.
            base.CreateChildren();

            // One converter instance is shared by AvgON, PkPower, AvgTx and the on-threshold cell,
            // the only cells given dynamic units here.
            IUnitsConverter amplitudeConverter = new AmplitudeConverter();

            // 0
            PulseTrainResult cell = new PulseTrainResult(base.ISDB, "avgOn", PulseResultType.AvgON, UnitsType.V);
            // PulseTrainResult.SetDisplayAttributes rewrites LongName for each of its max, min and
            // avg children, so only units and rounding matter in the attributes passed here.
            cell.SetDisplayAttributes(new DisplayAttributes(AttributedEnum.ToString(PulseResultType.AvgON), UnitsType.V, MetricPrefix.None, RoundMode.Significant, 4));
            cell.InitializeDynamicUnits(amplitudeConverter);
            this.AddChild(cell);
            this.m_results.Add(PulseResultType.AvgON, cell);

            // 1
            cell = new PulseTrainResult(base.ISDB, "pkPower", PulseResultType.PkPower, UnitsType.V);
            cell.SetDisplayAttributes(new DisplayAttributes(AttributedEnum.ToString(PulseResultType.PkPower), UnitsType.V, MetricPrefix.None, RoundMode.Significant, 4));
            cell.InitializeDynamicUnits(amplitudeConverter);
            this.AddChild(cell);
            this.m_results.Add(PulseResultType.PkPower, cell);

            // 2
            cell = new AvgTxPulseTrainResult(base.ISDB, "avgTx", PulseResultType.AvgTx, UnitsType.V);
            cell.SetDisplayAttributes(new DisplayAttributes(AttributedEnum.ToString(PulseResultType.AvgTx), UnitsType.V, MetricPrefix.None, RoundMode.Significant, 4));
            cell.InitializeDynamicUnits(amplitudeConverter);
            this.AddChild(cell);
            this.m_results.Add(PulseResultType.AvgTx, cell);

            // 9
            cell = new PulseTrainResult(base.ISDB, "dutyRatio", PulseResultType.DutyRatio, UnitsType.None);
            cell.SetDisplayAttributes(new DisplayAttributes(AttributedEnum.ToString(PulseResultType.DutyRatio), UnitsType.None, MetricPrefix.None, RoundMode.Significant, 4));
            this.AddChild(cell);
            this.m_results.Add(PulseResultType.DutyRatio, cell);

            // 8
            cell = new PulseTrainResult(base.ISDB, "dutyPct", PulseResultType.DutyPct, UnitsType.Percent);
            cell.SetDisplayAttributes(new DisplayAttributes(AttributedEnum.ToString(PulseResultType.DutyPct), UnitsType.Percent, MetricPrefix.None, RoundMode.Significant, 4));
            this.AddChild(cell);
            this.m_results.Add(PulseResultType.DutyPct, cell);

            // 3
            cell = new PulseTrainResult(base.ISDB, "width", PulseResultType.Width, UnitsType.s);
            cell.SetDisplayAttributes(new DisplayAttributes(AttributedEnum.ToString(PulseResultType.Width), UnitsType.s, MetricPrefix.None, RoundMode.Significant, 4));
            this.AddChild(cell);
            this.m_results.Add(PulseResultType.Width, cell);

            // 7
            cell = new PulseTrainResult(base.ISDB, "repRate", PulseResultType.RepRate, UnitsType.Hz);
            cell.SetDisplayAttributes(new DisplayAttributes(AttributedEnum.ToString(PulseResultType.RepRate), UnitsType.Hz, MetricPrefix.None, RoundMode.Significant, 4));
            this.AddChild(cell);
            this.m_results.Add(PulseResultType.RepRate, cell);

            // 6
            cell = new PulseTrainResult(base.ISDB, "repInt", PulseResultType.RepInt, UnitsType.s);
            cell.SetDisplayAttributes(new DisplayAttributes(AttributedEnum.ToString(PulseResultType.RepInt), UnitsType.s, MetricPrefix.None, RoundMode.Significant, 4));
            this.AddChild(cell);
            this.m_results.Add(PulseResultType.RepInt, cell);

            // 4
            cell = new PulseTrainResult(base.ISDB, "rise", PulseResultType.Rise, UnitsType.s);
            cell.SetDisplayAttributes(new DisplayAttributes(AttributedEnum.ToString(PulseResultType.Rise), UnitsType.s, MetricPrefix.None, RoundMode.Significant, 4));
            this.AddChild(cell);
            this.m_results.Add(PulseResultType.Rise, cell);

            // 5
            cell = new PulseTrainResult(base.ISDB, "fall", PulseResultType.Fall, UnitsType.s);
            cell.SetDisplayAttributes(new DisplayAttributes(AttributedEnum.ToString(PulseResultType.Fall), UnitsType.s, MetricPrefix.None, RoundMode.Significant, 4));
            this.AddChild(cell);
            this.m_results.Add(PulseResultType.Fall, cell);

            // 10
            this.m_rippleV = new RipplePulseTrainResult(this.ISDB, "rippleV", PulseResultType.Ripple, UnitsType.Percent, UnitsType.V);
            this.m_rippleV.SetDisplayAttributes(new DisplayAttributes(AttributedEnum.ToString(PulseResultType.Ripple), UnitsType.Percent, MetricPrefix.None, RoundMode.Significant, 4));
            this.AddChild(this.m_rippleV);
            this.m_rippleW = new RipplePulseTrainResult(this.ISDB, "rippleW", PulseResultType.Ripple, UnitsType.Percent, UnitsType.W);
            this.m_rippleW.SetDisplayAttributes(new DisplayAttributes(AttributedEnum.ToString(PulseResultType.Ripple), UnitsType.Percent, MetricPrefix.None, RoundMode.Significant, 4));
            this.AddChild(this.m_rippleW);
            // 11
            cell = new PulseTrainResult(this.ISDB, "rippleDB", PulseResultType.RippleDB, UnitsType.dB);
            cell.SetDisplayAttributes(new DisplayAttributes(AttributedEnum.ToString(PulseResultType.RippleDB), UnitsType.dB, MetricPrefix.None, RoundMode.Significant, 4));
            this.AddChild(cell);
            this.m_results.Add(PulseResultType.RippleDB, cell);

            // 12
            cell = new PulseTrainResult(base.ISDB, "droop", PulseResultType.Droop, UnitsType.Percent);
            cell.SetDisplayAttributes(new DisplayAttributes(AttributedEnum.ToString(PulseResultType.Droop), UnitsType.Percent, MetricPrefix.None, RoundMode.Significant, 4));
            this.AddChild(cell);
            this.m_results.Add(PulseResultType.Droop, cell);

            // 13
            cell = new PulseTrainResult(base.ISDB, "droopDB", PulseResultType.DroopDB, UnitsType.dB);
            cell.SetDisplayAttributes(new DisplayAttributes(AttributedEnum.ToString(PulseResultType.DroopDB), UnitsType.dB, MetricPrefix.None, RoundMode.Significant, 4));
            this.AddChild(cell);
            this.m_results.Add(PulseResultType.DroopDB, cell);

            // 14
            this.m_overshootV = new OvershootPulseTrainResult(this.ISDB, "overshootV", PulseResultType.Overshoot, UnitsType.Percent, UnitsType.V);
            this.m_overshootV.SetDisplayAttributes(new DisplayAttributes(AttributedEnum.ToString(PulseResultType.Overshoot), UnitsType.Percent, MetricPrefix.None, RoundMode.Significant, 4));
            this.AddChild(this.m_overshootV);
            this.m_overshootW = new OvershootPulseTrainResult(this.ISDB, "overshootW", PulseResultType.Overshoot, UnitsType.Percent, UnitsType.W);
            this.m_overshootW.SetDisplayAttributes(new DisplayAttributes(AttributedEnum.ToString(PulseResultType.Overshoot), UnitsType.Percent, MetricPrefix.None, RoundMode.Significant, 4));
            this.AddChild(this.m_overshootW);
            // 15
            cell = new PulseTrainResult(this.ISDB, "overshootDB", PulseResultType.OvershootDB, UnitsType.dB);
            cell.SetDisplayAttributes(new DisplayAttributes(AttributedEnum.ToString(PulseResultType.OvershootDB), UnitsType.dB, MetricPrefix.None, RoundMode.Significant, 4));
            this.AddChild(cell);
            this.m_results.Add(PulseResultType.OvershootDB, cell);

            // 16
            cell = new PulseTrainResult(base.ISDB, "ppPhase", PulseResultType.PpPhase, UnitsType.deg);
            cell.SetDisplayAttributes(new DisplayAttributes(AttributedEnum.ToString(PulseResultType.PpPhase), UnitsType.deg, MetricPrefix.None, RoundMode.Significant, 4));
            this.AddChild(cell);
            this.m_results.Add(PulseResultType.PpPhase, cell);

            // 17
            cell = new PulseTrainResult(base.ISDB, "ppFreq", PulseResultType.PpFreq, UnitsType.Hz);
            cell.SetDisplayAttributes(new DisplayAttributes(AttributedEnum.ToString(PulseResultType.PpFreq), UnitsType.Hz, MetricPrefix.None, RoundMode.Significant, 4));
            this.AddChild(cell);
            this.m_results.Add(PulseResultType.PpFreq, cell);

            // 18
            cell = new PulseTrainResult(base.ISDB, "rmsFreqErr", PulseResultType.RMSFreqErr, UnitsType.Hz);
            cell.SetDisplayAttributes(new DisplayAttributes(AttributedEnum.ToString(PulseResultType.RMSFreqErr), UnitsType.Hz, MetricPrefix.None, RoundMode.Significant, 4));
            this.AddChild(cell);
            this.m_results.Add(PulseResultType.RMSFreqErr, cell);

            // 19
            cell = new PulseTrainResult(base.ISDB, "pkFreqErr", PulseResultType.PkFreqErr, UnitsType.Hz);
            cell.SetDisplayAttributes(new DisplayAttributes(AttributedEnum.ToString(PulseResultType.PkFreqErr), UnitsType.Hz, MetricPrefix.None, RoundMode.Significant, 4));
            this.AddChild(cell);
            this.m_results.Add(PulseResultType.PkFreqErr, cell);

            // 20
            cell = new PulseTrainResult(base.ISDB, "rmsPhsErr", PulseResultType.RMSPhaseErr, UnitsType.deg);
            cell.SetDisplayAttributes(new DisplayAttributes(AttributedEnum.ToString(PulseResultType.RMSPhaseErr), UnitsType.deg, MetricPrefix.None, RoundMode.Significant, 4));
            this.AddChild(cell);
            this.m_results.Add(PulseResultType.RMSPhaseErr, cell);

            // 21
            cell = new PulseTrainResult(base.ISDB, "pkPhsErr", PulseResultType.PkPhaseErr, UnitsType.deg);
            cell.SetDisplayAttributes(new DisplayAttributes(AttributedEnum.ToString(PulseResultType.PkPhaseErr), UnitsType.deg, MetricPrefix.None, RoundMode.Significant, 4));
            this.AddChild(cell);
            this.m_results.Add(PulseResultType.PkPhaseErr, cell);

            // 22
            cell = new PulseTrainResult(base.ISDB, "freqDev", PulseResultType.FreqDev, UnitsType.Hz);
            cell.SetDisplayAttributes(new DisplayAttributes(AttributedEnum.ToString(PulseResultType.FreqDev), UnitsType.Hz, MetricPrefix.None, RoundMode.Significant, 4));
            this.AddChild(cell);
            this.m_results.Add(PulseResultType.FreqDev, cell);

            // 23
            cell = new PulseTrainResult(base.ISDB, "phsDev", PulseResultType.PhaseDev, UnitsType.deg);
            cell.SetDisplayAttributes(new DisplayAttributes(AttributedEnum.ToString(PulseResultType.PhaseDev), UnitsType.deg, MetricPrefix.None, RoundMode.Significant, 4));
            this.AddChild(cell);
            this.m_results.Add(PulseResultType.PhaseDev, cell);

            // 24
            cell = new PulseTrainResult(base.ISDB, "iprSidelobeLevel", PulseResultType.IPRSidelobeAmplitude, UnitsType.dB);
            cell.SetDisplayAttributes(new DisplayAttributes(AttributedEnum.ToString(PulseResultType.IPRSidelobeAmplitude), UnitsType.dB, MetricPrefix.None, RoundMode.Significant, 4));
            this.AddChild(cell);
            this.m_results.Add(PulseResultType.IPRSidelobeAmplitude, cell);

            // 25
            cell = new PulseTrainResult(base.ISDB, "iprSidelobeOffsetTime", PulseResultType.IPRSidelobeOffsetTime, UnitsType.s);
            cell.SetDisplayAttributes(new DisplayAttributes(AttributedEnum.ToString(PulseResultType.IPRSidelobeOffsetTime), UnitsType.s, MetricPrefix.None, RoundMode.Significant, 4));
            this.AddChild(cell);
            this.m_results.Add(PulseResultType.IPRSidelobeOffsetTime, cell);

            // 26
            cell = new PulseTrainResult(base.ISDB, "time", PulseResultType.Time, UnitsType.s);
            cell.SetDisplayAttributes(new DisplayAttributes(AttributedEnum.ToString(PulseResultType.Time), UnitsType.s, MetricPrefix.None, RoundMode.Decimal, -9));
            // Time opts out of the inherited save-subset membership and is placed in the Result
            // subset explicitly, unlike every other child here.
            cell.SaveSubsetMembershipDontInherit = SaveSubset.Result;
            this.AddChild(cell);
            this.m_results.Add(PulseResultType.Time, cell);

            #region Not in results cell "Results" list

            // freqError
            this.m_freqError = new ScalarResultCell(base.ISDB, "freqErr", UnitsType.Hz);
            // The three scalar cells below are marked not savable, so they are not persisted with
            // the instrument state.
            this.m_freqError.Savable = false;
            this.AddChild(this.m_freqError);

            // estimatedChirpSlope
            this.m_estimatedChirpSlope = new ScalarResultCell(base.ISDB, "estimatedChirpSlope", UnitsType.None);
            this.m_estimatedChirpSlope.Savable = false;
            this.AddChild(this.m_estimatedChirpSlope);

            // CumPulses
            this.m_cumPulses = new ScalarResultCell(base.ISDB, "cumPls", Zalrotor.RF.RSA.Shared.UnitsType.None);
            this.m_cumPulses.Savable = false;
            this.AddChild(this.m_cumPulses);

            #endregion

            #region Not in the results cell m_results array, but present in IPulseTrainResults

            // Appears in IPulseTrainResults via OnThreshold but not in the dictionary; it receives
            // the same unit formatting as the amplitude results.
            this.m_onThreshold = new ScalarResultCell(base.ISDB, "onThresh", UnitsType.V);
            this.m_onThreshold.InitializeDynamicUnits(amplitudeConverter);
            this.m_onThreshold.Savable = false;
            this.AddChild(this.m_onThreshold);

            #endregion
        }

        #endregion

        /// <summary>
        /// Write-only. Setting a new value recomputes the display units, prefix, rounding mode and
        /// rounding digits from the analysis power units and applies them to AvgON, PkPower, AvgTx
        /// and the on threshold.
        /// </summary>
        public AnalysisPowerUnits BaseUnits
        {
            set
            {
                MetricPrefix prefix;
                RoundMode rounding;
                int numRoundingDigits;
                using (ITransaction trans = this.ISDB.BeginImplicitTransaction())
                {
                    // Skips all work when the value is unchanged, so repeated sets with the same
                    // units leave the cells untouched.
                    if ((this.m_analysisPowerUnits == null) || (this.m_analysisPowerUnits.Value != value))
                    {
                        this.m_analysisPowerUnits = value;

                        // Writes m_powerUnits directly through the out parameter. That field later
                        // decides ripple and overshoot routing and the AvgTx validity check, so
                        // those follow the latest units even though their own formatting is not
                        // changed here.
                        PowerUnitsFormatHelper.GetFormatParameters(value, out this.m_powerUnits, out prefix, out rounding, out numRoundingDigits);

                        // Uses the dictionary overload, which throws for a type that is not
                        // registered; only these three amplitude types are passed.
                        SetupDisplayAttributes(PulseResultType.AvgON, this.m_powerUnits, prefix, rounding, numRoundingDigits);
                        SetupDisplayAttributes(PulseResultType.PkPower, this.m_powerUnits, prefix, rounding, numRoundingDigits);
                        SetupDisplayAttributes(PulseResultType.AvgTx, this.m_powerUnits, prefix, rounding, numRoundingDigits);

                        // The on threshold is a single ScalarResultCell, not a PulseTrainResult,
                        // so it goes through the cell overload.
                        SetupDisplayAttributes(m_onThreshold, this.m_powerUnits, prefix, rounding, numRoundingDigits);
                    }
                }
            }
        }
        /// <summary>
        /// Same as InvalidateAll: statistics are invalidated, while arrays and x-scales keep their
        /// contents.
        /// </summary>
        public void Clear()
        {
            this.InvalidateAll();
        }

        #region IPulseTrainResults Members

        /// <summary>
        /// Discards the x-scale. Returns null for a type with no cell; Ripple and Overshoot resolve
        /// through m_powerUnits.
        /// </summary>
        public FloatArray GetArrayResult(PulseResultType resultType)
        {
            float temp;
            return this.GetArrayResult(resultType, out temp);
        }

        /// <summary>
        /// Selects by the units argument rather than the stored m_powerUnits, so the caller may ask
        /// for the V or W array regardless of the current setting.
        /// </summary>
        public FloatArray GetArrayResultRipple(UnitsType units)
        {
            if (UnitsTypeHelper.IsPower(units))
            {
                return this.m_rippleW.ArrayResult;
            }
            return this.m_rippleV.ArrayResult;
        }

        public FloatArray GetArrayResultOvershoot(UnitsType units)
        {
            if (UnitsTypeHelper.IsPower(units))
            {
                return this.m_overshootW.ArrayResult;
            }
            return this.m_overshootV.ArrayResult;
        }

        /// <summary>
        /// Sets the X-Scale for the result data. This overrides the FFT trace result for the Pulse Train
        /// results, which will by default return the time of the first pulse and the width of the results
        /// array (number of pulses)
        /// </summary>
        /// <param name="resultType">Pulse tran result type.</param>
        /// <param name="xScale">The x scale in seconds per point.</param>
        public void SetArrayResultXScaling(PulseResultType resultType, float xScale)
        {
            // Looks only in the dictionary. Ripple and Overshoot are never found here and are
            // silently ignored, as is any other unregistered type; use the Ripple and Overshoot
            // variants for those.
            PulseTrainResult resultCell = null;
            if (this.m_results.ContainsKey(resultType))
            {
                resultCell = this.m_results[resultType];
            }

            if (resultCell != null)
            {
                resultCell.ArrayResultXScale = xScale;
            }
        }

        /// <summary>
        /// Only one of the two cells is updated per call, so the V and W cells can carry different
        /// x-scales.
        /// </summary>
        public void SetArrayResultXScalingRipple(UnitsType units, float xScale)
        {
            if (UnitsTypeHelper.IsPower(units))
            {
                this.m_rippleW.ArrayResultXScale = xScale;
            }
            else
            {
                this.m_rippleV.ArrayResultXScale = xScale;
            }
        }

        public void SetArrayResultXScalingOvershoot(UnitsType units, float xScale)
        {
            if (UnitsTypeHelper.IsPower(units))
            {
                this.m_overshootW.ArrayResultXScale = xScale;
            }
            else
            {
                this.m_overshootV.ArrayResultXScale = xScale;
            }
        }

        /// <summary>
        /// Only stored here; GetFFTTraceResult returns it unchanged as the trace length.
        /// </summary>
        public void SetArrayResultFullScale(float fullScale)
        {
            this.m_arrayResultFullScale = fullScale;
        }

        /// <summary>
        /// Like the array getter, chooses V or W from the argument and forwards the statistic
        /// lookup, which returns null for a statistic other than Avg, Max or Min.
        /// </summary>
        public IScalarResult GetResultRipple(StatisticsType statisticsType, UnitsType powerUnits)
        {
            if (UnitsTypeHelper.IsPower(powerUnits))
            {
                return this.m_rippleW.GetResult(statisticsType);
            }
            return this.m_rippleV.GetResult(statisticsType);
        }

        public IScalarResult GetResultOvershoot(StatisticsType statisticsType, UnitsType powerUnits)
        {
            if (UnitsTypeHelper.IsPower(powerUnits))
            {
                return this.m_overshootW.GetResult(statisticsType);
            }
            return this.m_overshootV.GetResult(statisticsType);
        }

        #endregion

        #region IPulseTrainResultsInternal Members

        public void InvalidateAll()
        {
            // Runs in one implicit transaction so the invalidation of every statistic child is
            // applied as a single database change.
            using (ITransaction trans = this.ISDB.BeginImplicitTransaction())
            {
                // The cells in m_results and the ripple and overshoot W/V cells are invalidated.
                // The scalar cells such as cumPls are left unchanged.
                foreach (KeyValuePair<PulseResultType, PulseTrainResult> kvp in this.m_results)
                {
                    kvp.Value.Invalidate();
                }
                this.m_rippleW.Invalidate();
                this.m_rippleV.Invalidate();
                this.m_overshootW.Invalidate();
                this.m_overshootV.Invalidate();
            }
        }

        /// <summary>
        /// Ripple and Overshoot pick the W cell when m_powerUnits counts as power and the V cell
        /// otherwise. Any other type must be in the dictionary. Returns null for an unknown type,
        /// or when the cell returns null for a statistic other than Avg, Max or Min.
        /// </summary>
        public IScalarResult GetResult(PulseResultType resultType, StatisticsType statisticsType)
        {
            PulseTrainResult resultCell = null;
            if (resultType == PulseResultType.Ripple)
            {
                if (UnitsTypeHelper.IsPower(this.m_powerUnits))
                {
                    resultCell = this.m_rippleW;
                }
                else
                {
                    resultCell = this.m_rippleV;
                }
            }
            else if (resultType == PulseResultType.Overshoot)
            {
                if (UnitsTypeHelper.IsPower(this.m_powerUnits))
                {
                    resultCell = this.m_overshootW;
                }
                else
                {
                    resultCell = this.m_overshootV;
                }
            }
            else if (this.m_results.ContainsKey(resultType))
            {
                resultCell = this.m_results[resultType];
            }

            if (resultCell != null)
            {
                return resultCell.GetResult(statisticsType);
            }

            return null;
        }

        /// <summary>
        /// Fills the waveform from the array result for the given type and reports the x range it
        /// covers. The checks run in order: missing cell or non-positive x-scale, fewer than two
        /// cumulative pulses, invalid average, empty array. Each failure returns early with xStart
        /// and xLength left at zero.
        /// </summary>
        public FFTTraceResultStatus GetFFTTraceResult(PulseResultType resultType, ImplicitXWaveform waveform, out double xStart, out double xLength)
        {
            xStart = xLength = 0.0;

            // Get the array roughly corresponding to the given pulse train result
            float xScale;
            // xScale comes back as -1 for an unknown type and as 0 for a cell whose scale was
            // never set, so the single <= 0 test rejects both.
            FloatArray data = this.GetArrayResult(resultType, out xScale);
            if ((data == null) || (xScale <= 0))
            {
                return FFTTraceResultStatus.InvalidResult;
            }

            // Check that we have data
            if (this.m_cumPulses.Value < 2)
            {
                // Two pulses is the minimum cumulative count accepted before any trace is
                // produced.
                return FFTTraceResultStatus.NotEnoughPulses;
            }

            // Get the actual result info - this is a generic PulseTrainResult with statistics type AVERAGE
            IScalarResult avg = this.GetResult(resultType, StatisticsType.Avg);

            // Is the result valid
            if (avg.Status == ResultStatus.Invalid)
            {
                // Reaching this point means a cell was found, so GetResult with Avg returns that
                // cell's avg child rather than null.
                return FFTTraceResultStatus.InvalidResult;
            }

            // Array size is real size of array for rising, falling, etc, but 1 for scalar cases - time, widthWaveform, etc.
            int arraySize = data.Count;

            // But we aren't sure this really is an array result
            if (arraySize == 0)
            {
                // An array that exists but holds no samples is reported the same way as a missing
                // result.
                return FFTTraceResultStatus.InvalidResult;
            }

            // Setup the waveform, single point has no scaling and you need 2 points to display correctly
            int waveCount = (arraySize < 2) ? 2 : arraySize;
            // Worked example: arraySize 5 and xScale 2e-6 give waveCount 5 and xStop 8e-6.
            // arraySize 1 and xScale 1e-6 give waveCount 2 and xStop 1e-6, with both points copied
            // from data[0].
            xStart = 0.0;
            double xStop = xScale * (waveCount - 1);
            // The waveform is sized to waveCount before any point is written, and points are
            // written at indices 0 through waveCount - 1.
            waveform.SetCount(waveCount);
            waveform.SetXScaling(xStart, xStop);
            // One point object is reused for every index, with yMaximum and yMinimum both set to
            // the sample value, so each point has no vertical spread.
            WaveformPoint wavePoint = new WaveformPoint();

            // Fill in the TraceData waveform data
            int i;
            int j;
            for (i = 0; i < waveCount; i++)
            {
                // With a single sample, j stays at 0 so the second point repeats the only value;
                // otherwise each index copies its own sample.
                j = (arraySize < 2) ? 0 : i;
                wavePoint.yMaximum = wavePoint.yMinimum = data[j];
                waveform.SetPoint(i, wavePoint);
            }

            // The range is the interval over which the results are set, tell the caller that it should not touch any
            // other values.
            xStart = 0.0;
            // Convert ranges to percentage of full scale accounting for array of data
            xLength = m_arrayResultFullScale - xStart;

            // The reported range starts at zero and its length equals m_arrayResultFullScale,
            // because xStart is zero when it is subtracted.
            return FFTTraceResultStatus.OK;
        }

        #endregion

        #region IPulseTrainResults Members

        /// <summary>
        /// These properties hand out the scalar cells themselves. None of them is reset by
        /// InvalidateAll.
        /// </summary>
        public IScalarResult FrequencyError
        {
            get { return this.m_freqError; }
        }

        public IScalarResult EstimatedChirpSlope
        {
            get { return this.m_estimatedChirpSlope; }
        }

        public IScalarResult CumulativeNofPulses
        {
            get { return this.m_cumPulses; }
        }

        public IScalarResult OnThreshold
        {
            get { return this.m_onThreshold; }
        }

        #endregion

        #region IPulseTrainResults Members

        /// <summary>
        /// True only for AvgTx when the stored power units do not count as power. This mirrors the
        /// placeholder strings printed by AvgTxScalarResultCell, which checks the cell's own base
        /// units instead.
        /// </summary>
        public bool AverageTxInvalid(PulseResultType resultType)
        {
            bool ret = false;
            if (resultType == PulseResultType.AvgTx)
            {
                ret = !UnitsTypeHelper.IsPower(this.m_powerUnits);
            }

            return ret;
        }

        #endregion

        #region Implementation

        /// <summary>
        /// Uses the same routing as GetResult: Ripple and Overshoot choose V or W from
        /// m_powerUnits, and other types come from the dictionary. xScale starts at -1 so a caller
        /// can tell when no cell was found.
        /// </summary>
        private FloatArray GetArrayResult(PulseResultType resultType, out float xScale)
        {
            // Get the result
            PulseTrainResult result = null;
            xScale = -1f;

            if (resultType == PulseResultType.Ripple)
            {
                if (UnitsTypeHelper.IsPower(this.m_powerUnits))
                {
                    result = this.m_rippleW;
                }
                else
                {
                    result = this.m_rippleV;
                }
            }
            else if (resultType == PulseResultType.Overshoot)
            {
                if (UnitsTypeHelper.IsPower(this.m_powerUnits))
                {
                    result = this.m_overshootW;
                }
                else
                {
                    result = this.m_overshootV;
                }
            }
            else if (this.m_results.ContainsKey(resultType))
            {
                result = this.m_results[resultType];
            }

            if (result != null)
            {
                xScale = result.ArrayResultXScale;
                return result.ArrayResult;
            }

            return null;
        }

        /// <summary>
        /// The dictionary indexer throws KeyNotFoundException for an unregistered type; only the
        /// three amplitude types are passed here.
        /// </summary>
        private void SetupDisplayAttributes(PulseResultType resultType, UnitsType powerUnits, MetricPrefix prefix, RoundMode rounding, int digits)
        {
            PulseTrainResult cell = this.m_results[resultType];
            cell.SetUnits(powerUnits);
            cell.SetUnitsPrefix(prefix);
            cell.SetRoundMode(rounding);
            cell.SetNumberRoundingDigits(digits);
        }

        /// <summary>
        /// Applies the same four settings to a standalone scalar cell such as the on threshold.
        /// </summary>
        private void SetupDisplayAttributes(ScalarResultCell cell, UnitsType powerUnits, MetricPrefix prefix, RoundMode rounding, int digits)
        {
            cell.SetUnits(powerUnits);
            cell.SetUnitsPrefix(prefix);
            cell.SetRoundMode(rounding);
            cell.SetNumberRoundingDigits(digits);
        }

        #endregion

        /// <summary>Individual Result container</summary>
        public class PulseTrainResult : CompositeCell
        {
            #region Members
            /// <summary>Type of result data being handled.</summary>
            private PulseResultType m_resultType;

            /// <summary>Maximum of pulse train results.</summary>
            protected ScalarResultCell m_max;

            /// <summary>Minimum of pulse train results.</summary>
            protected ScalarResultCell m_min;

            /// <summary>Average of pulse train results.</summary>
            protected ScalarResultCell m_avg;

            /// <summary>Results array.</summary>
            private FloatArray m_arrayResult;

            /// <summary>Array result x-scaling.</summary>
            private float m_arrayResultXScaling;

            /// <summary>Internal unit definition.</summary>
            protected UnitsType m_internalUnits = UnitsType.None;

            /// <summary>Units Information for this result</summary>
            private ResultLimitInformation m_resultsInfo;
            #endregion

            #region Construction
            /// <summary>Constructor.</summary>
            /// <param name="db">Instrument state database.</param>
            /// <param name="name">Name of this object.</param>
            /// <param name="resultType">Type of result data.</param>
            /// <param name="internalUnits">Internal units.</param>
            public PulseTrainResult(InstrumentStateDatabase db, string name, PulseResultType resultType, UnitsType internalUnits)
                : base(db, name)
            {
                // Initialize is virtual and is called from the constructor, so a derived override
                // runs before the derived constructor body. The ripple subclass depends on this to
                // skip the first call.
                Initialize(resultType, internalUnits, null);
            }

            /// <summary>Constructor.</summary>
            /// <param name="db">InstrumentStateDatabase</param>
            /// <param name="name">Name of cell.</param>
            /// <param name="resultType">Type of result data.</param>
            /// <param name="info">Units information for this result.</param>
            public PulseTrainResult(InstrumentStateDatabase db, string name, PulseResultType resultType, ResultLimitInformation info)
                : base(db, name)
            {
                // When limit information is supplied, internal units are passed as None and
                // CreateResultCell builds the children from the information object instead.
                Initialize(resultType, UnitsType.None, info);
            }
            #endregion

            /// <summary>Gets result interface.</summary>
            /// <param name="type">Type of result.</param>
            /// <returns>if array result valid, valid result. Otherwise null.</returns>
            public virtual IScalarResult GetResult(StatisticsType type)
            {
                // Only Avg, Max and Min map to children; any other statistic yields null, which
                // callers pass through.
                switch (type)
                {
                    case StatisticsType.Avg:
                        return this.m_avg;
                    case StatisticsType.Max:
                        return this.m_max;
                    case StatisticsType.Min:
                        return this.m_min;
                    default:
                        return null;
                }
            }

            /// <summary>Sets Units for scalar result cells.</summary>
            /// <param name="units">Units type.</param>
            public virtual void SetUnits(UnitsType units)
            {
                // Units are pushed to all three statistic children together, so they always
                // display in the same units.
                this.m_max.SetUnits(units);
                this.m_min.SetUnits(units);
                this.m_avg.SetUnits(units);
            }

            /// <summary>Invalidates the child cells.</summary>
            public void Invalidate()
            {
                // Only the statistic children are invalidated; the array result and the x-scale
                // keep their values.
                this.m_max.Invalidate();
                this.m_min.Invalidate();
                this.m_avg.Invalidate();
            }

            /// <summary>Gets array result data.</summary>
            public FloatArray ArrayResult
            {
                get
                {
                    // The array object is created once in Initialize, and this getter always
                    // returns that same object.
                    return this.m_arrayResult;
                }
            }

            /// <summary>Gets and sets array result x-scaling.</summary>
            public float ArrayResultXScale
            {
                get
                {
                    // Defaults to 0 until set, and GetFFTTraceResult treats a non-positive scale
                    // as an invalid result.
                    return this.m_arrayResultXScaling;
                }

                set
                {
                    this.m_arrayResultXScaling = value;
                }
            }

            #region ICompositeCell Members

            /// <summary>Creates children.</summary>
            public override void CreateChildren()
            {
                // Reads m_resultsInfo and m_internalUnits, so it must run after Initialize has
                // stored them; Initialize calls it once they are assigned.
                base.CreateChildren();
                // Built through the virtual factory so derived classes such as the AvgTx result
                // can supply their own scalar cell type for all three children.
                this.m_max = CreateResultCell(this.ISDB, "max", this.m_resultsInfo, m_internalUnits);
                this.AddChild(m_max);

                this.m_min = CreateResultCell(this.ISDB, "min", this.m_resultsInfo, m_internalUnits);
                this.AddChild(m_min);

                this.m_avg = CreateResultCell(this.ISDB, "avg", this.m_resultsInfo, m_internalUnits);
                this.AddChild(m_avg);
            }

            #endregion
            /// <summary>Sets up the dynamic units converter.</summary>
            /// <param name="converter">Units converter.</param>
            public void InitializeDynamicUnits(IUnitsConverter converter)
            {
                // Needs the children to exist, so it is valid only after construction has
                // finished.
                this.m_max.InitializeDynamicUnits(converter);
                this.m_min.InitializeDynamicUnits(converter);
                this.m_avg.InitializeDynamicUnits(converter);
            }

            /// <summary>Sets the display attributes.</summary>
            /// <param name="attributes">Attributes to set.</param>
            public override void SetDisplayAttributes(DisplayAttributes attributes)
            {
                // The same attributes object is mutated before each child call. For a Width result
                // the children get long names like "Max: Width", "Min: Width" and "Avg: Width",
                // built from the enum display strings, and the object keeps the Avg name
                // afterward.
                attributes.LongName = AttributedEnum.ToString(StatisticsType.Max) + ": "
                    + AttributedEnum.ToString(this.m_resultType);
                this.m_max.SetDisplayAttributes(attributes);

                attributes.LongName = AttributedEnum.ToString(StatisticsType.Min) + ": "
                    + AttributedEnum.ToString(this.m_resultType);
                this.m_min.SetDisplayAttributes(attributes);

                attributes.LongName = AttributedEnum.ToString(StatisticsType.Avg) + ": "
                    + AttributedEnum.ToString(this.m_resultType);
                this.m_avg.SetDisplayAttributes(attributes);
            }

            /// <summary>Sets the units prefix.</summary>
            /// <remarks>Default/automatic units prefix is not supported.</remarks>
            /// <param name="prefix">Units prefix to set.</param>
            public override void SetUnitsPrefix(MetricPrefix prefix)
            {
                // Prefix, rounding mode and digit count are each forwarded to all three children,
                // keeping their formatting in step.
                this.m_max.SetUnitsPrefix(prefix);
                this.m_min.SetUnitsPrefix(prefix);
                this.m_avg.SetUnitsPrefix(prefix);
            }

            /// <summary>Sets the rounding of the values.</summary>
            /// <param name="mode">Rounding method.</param>
            public override void SetRoundMode(RoundMode mode)
            {
                this.m_max.SetRoundMode(mode);
                this.m_min.SetRoundMode(mode);
                this.m_avg.SetRoundMode(mode);
            }

            /// <summary>Sets the number of rounding digits desired.</summary>
            /// <param name="numDigits">The digits to round to.</param>
            public override void SetNumberRoundingDigits(int numDigits)
            {
                this.m_max.SetNumberRoundingDigits(numDigits);
                this.m_min.SetNumberRoundingDigits(numDigits);
                this.m_avg.SetNumberRoundingDigits(numDigits);
            }


            /// <summary>Initialization routine - must be called after the class is constructed.</summary>
            /// <param name="resultType">Type of result data.</param>
            /// <param name="internalUnits">Base units of data.</param>
            /// <param name="info">Overrides internalUnits to set the base units of the result to something else.</param>
            protected virtual void Initialize(PulseResultType resultType, UnitsType internalUnits, ResultLimitInformation info)
            {
                // Stores the type, units and limit information first, because CreateChildren reads
                // them.
                this.m_resultType = resultType;
                this.m_internalUnits = internalUnits;
                this.m_resultsInfo = info;
                // A fresh empty array is created for every result, so ArrayResult is never null
                // after initialization.
                this.m_arrayResult = new FloatArray();

                // Children inherit save-subset membership, and their creation is grouped in one
                // implicit transaction, as in the outer container's constructor.
                this.ChildrenInheritSaveSubsetMembership = true;
                using (base.ISDB.BeginImplicitTransaction())
                {
                    this.CreateChildren();
                }
            }

            /// <summary>Factory method - allows derived classes to create special versions of ScalarResultCell.</summary>
            /// <param name="db">State database.</param>
            /// <param name="name">Name of the cell.</param>
            /// <param name="info">Used for setting up units in the cell.</param>
            /// <param name="internalUnits"> units.</param>
            /// <returns>A ScalarResultCell or a derivation of one.</returns>
            protected virtual ScalarResultCell CreateResultCell(InstrumentStateDatabase db, string name, ResultLimitInformation info, UnitsType internalUnits)
            {
                // A null info builds the cell from internal units; otherwise the limit information
                // decides the cell's units.
                return info == null ?
                    new ScalarResultCell(db, name, internalUnits) :
                    new ScalarResultCell(db, name, info);
            }    
        }

        /// <summary>This class exists for the ripple cell, it is created with 2 different units, one for each W and V</summary>
        public class RipplePulseTrainResult : PulseTrainResult
        {
            #region Members
            /// <summary>
            /// Null here means the constructor body has not run yet, and Initialize uses that to
            /// skip the call made by the base constructor.
            /// </summary>
            private UnitsType? m_powerUnits = null;
            #endregion

            #region Construction
            public RipplePulseTrainResult(InstrumentStateDatabase db, string name, PulseResultType resultType, UnitsType internalUnits, UnitsType powerUnits)
                : base(db, name, resultType, internalUnits)
            {
                // The order matters: the base constructor calls the overridden Initialize while
                // m_powerUnits is still null, so nothing is created. Children are built only by
                // this second call, once the units needed for the suffix are known.
                this.m_powerUnits = powerUnits;
                // Runs the real initialization, which creates the max, min and avg children and
                // then sets their suffixes in CreateChildren.
                Initialize(resultType, internalUnits, null);
            }

            public RipplePulseTrainResult(InstrumentStateDatabase db, string name, PulseResultType resultType, ResultLimitInformation info, UnitsType powerUnits)
                : base(db, name, resultType, info)
            {
                this.m_powerUnits = powerUnits;
                // Same deferred pattern for the limit-information constructor, with internal units
                // passed as None.
                Initialize(resultType, UnitsType.None, info);
            }
            #endregion
            /// <summary>This PulseTrainResult Initialize function... suppresses the initialization until this
            /// object type becomes available - because the parent class enters Create Children to early and needs
            /// the Units
            /// </summary>
            /// <param name="resultType">Resulttype this object holds</param>
            /// <param name="internalUnits">Internal units type of the result</param>
            /// <param name="info">Result limit information</param>
            protected override void Initialize(PulseResultType resultType, UnitsType internalUnits, ResultLimitInformation info)
            {
                // Guards against the call from the base constructor, which happens before
                // m_powerUnits is assigned.
                if (this.m_powerUnits != null)
                {
                    base.Initialize(resultType, internalUnits, info);
                }
            }

            /// <summary>This PulseTrainResult Create Children function... sets the units suffix after the children have been created
            /// It has to wait for the base object to be initialized
            /// </summary>
            public override void CreateChildren()
            {
                // The children must exist before their suffix can be set, so the base creation
                // runs first.
                base.CreateChildren();

                string suffix;
                // Reading Value relies on Initialize having passed its non-null check before
                // CreateChildren ran.
                if (UnitsTypeHelper.IsPower(this.m_powerUnits.Value))
                {
                    // Power units give the W suffix and every other unit gives V, matching the
                    // rippleW and rippleV cells created by the container.
                    suffix = "W";
                }
                else
                {
                    suffix = "V";
                }

                // The same suffix is applied to all three statistic children.
                this.m_max.SetUnitsSuffix(suffix);
                this.m_min.SetUnitsSuffix(suffix);
                this.m_avg.SetUnitsSuffix(suffix);
            }
        }

        /// <summary>This class exists for use with the Voltage and Watt overshoot calculations
        /// Currently, it does nothing more, but maybe incase in the future the units for these 
        /// results are adjusted (but remain dependant on the Power Unit Setting = e.g. V/W=dBm), 
        /// it is now setup to be expanded more easily in the future
        /// </summary>
        public class OvershootPulseTrainResult : RipplePulseTrainResult
        {
            /// <summary>
            /// Adds no behaviour of its own; it inherits the deferred initialization and the W or V
            /// suffix from the ripple class.
            /// </summary>
            public OvershootPulseTrainResult(InstrumentStateDatabase db, string name, PulseResultType resultType, UnitsType internalUnits, UnitsType powerUnits)
                : base(db, name, resultType, internalUnits, powerUnits)
            {
            }

            public OvershootPulseTrainResult(InstrumentStateDatabase db, string name, PulseResultType resultType, ResultLimitInformation info, UnitsType powerUnits)
                : base(db, name, resultType, info, powerUnits)
            {
            }
        }

        /// <summary>This class handles outputting 'N/A' to the user, instead of the number
        /// when the current Power units are dB*.
        /// </summary>
        public class AvgTxPulseTrainResult : PulseTrainResult
        {
            /// <summary>
            /// Behaves as a plain PulseTrainResult except that its factory creates
            /// AvgTxScalarResultCell children.
            /// </summary>
            public AvgTxPulseTrainResult(InstrumentStateDatabase db, string name, PulseResultType resultType, UnitsType internalUnits)
                : base(db, name, resultType, internalUnits)
            {
            }

            public AvgTxPulseTrainResult(InstrumentStateDatabase db, string name, PulseResultType resultType, ResultLimitInformation info)
                : base(db, name, resultType, info)
            {
            }

            /// <summary>
            /// Overrides the factory so that the max, min and avg children are all
            /// AvgTxScalarResultCell.
            /// </summary>
            protected override ScalarResultCell CreateResultCell(InstrumentStateDatabase db, string name, ResultLimitInformation info, UnitsType internalUnits)
            {
                return info == null ?
                    new AvgTxScalarResultCell(db, name, internalUnits) :
                    new AvgTxScalarResultCell(db, name, info);
            }


            /// <summary>Customized scalar result cell for the Average Transmit Power result</summary>
            public class AvgTxScalarResultCell : ScalarResultCell
            {
                /// <summary>
                /// A two-entry array of "--" and an empty string, returned in place of the
                /// formatted value when the base units are not power; the same array instance is
                /// returned on every such call.
                /// </summary>
                static readonly string[] s_invalid = { "--", String.Empty };

                public AvgTxScalarResultCell(InstrumentStateDatabase db, string name, ResultLimitInformation info)
                    : base(db, name, info)
                {
                }

                public AvgTxScalarResultCell(InstrumentStateDatabase db, string name, UnitsType internalUnits)
                    : base(db, name, internalUnits)
                {
                }

                /// <summary>Gets the string representations of the result.</summary>
                /// <remarks>Results are returned in default manner unless the min, max, or average value fail.</remarks>
                /// <returns>Result as a string.</returns>
                public override string[] ToStrings()
                {
                    // Checks the cell's own BaseUnits rather than the container's stored power
                    // units, so the output follows whatever units this cell currently holds.
                    if (UnitsTypeHelper.IsPower(this.BaseUnits))
                    {
                        return base.ToStrings();
                    }

                    return AvgTxScalarResultCell.s_invalid;
                }

                /// <summary>Gets the string representation of the result.</summary>
                /// <param name="prefix">Order of magnitude scalar.</param>
                /// <param name="mode">Rounding method.</param>
                /// <param name="numDigits">Number of digits desired.</param>
                /// <returns>Result as a string.</returns>
                public override string[] ToStrings(MetricPrefix prefix, RoundMode mode, int numDigits)
                {
                    // Same rule as the parameterless overload: formatted output with power units,
                    // otherwise the placeholder array whatever prefix, mode or digit count was
                    // requested.
                    if (UnitsTypeHelper.IsPower(this.BaseUnits))
                    {
                        return base.ToStrings(prefix, mode, numDigits);
                    }

                    return AvgTxScalarResultCell.s_invalid;
                }
            }
        }
    }
}
