using System;
using System.Collections.Generic;
using System.Xml;
using Zalrotor.RF.RSA.Server;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.PulseAnalysis
    {
    /// <summary>
    /// A cell that contains the results of the pulse measurement.
    /// </summary>
    public partial class SinglePulseResultsArrayCell : CompositeCell, ISinglePulseResultCollectionInternal
        {
        #region Members...
        /// <summary>
        /// The key order of this dictionary sets the order of the saved value lists and the header
        /// names, so the two must enumerate the same way.
        /// </summary>
        Dictionary<PulseResultType, ScalarResultArrayCell> m_results = new Dictionary<PulseResultType, ScalarResultArrayCell>();
        List<SinglePulseDetails> m_pulseDetails = new List<SinglePulseDetails>();
        List<IntensityVector> m_vectors = new List<IntensityVector>();
        RippleScalarResultArrayCell m_rippleCell;
        OvershootScalarResultArrayCell m_overshootCell;
        AnalysisPowerUnits? m_analysisPowerUnits = null;
        int m_zeroBasedSaveIndex;
        int m_firstPulseNumber;
        /// <summary>
        /// -1 marks that no valid value has been seen yet; only valid values raise these maxima.
        /// </summary>
        double m_maxRepetitionInterval = -1;
        double m_maxPulseWidth = -1;
        bool m_saveAll;
        UnitsType m_powerUnits;
        double m_samplingInterval;
        long m_referenceSamples;
        int m_numberValidPulses;
        /// <summary>
        /// A margin of one fifth matches PulseMargin, which returns 1.0 / 5.
        /// </summary>
        const int pulseMarginFractionDenominator = 5;
        #endregion
        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="db"> The instrument state database to which this instance belongs.</param>
        /// <param name="name"> The name of this instance.</param>
        public SinglePulseResultsArrayCell(InstrumentStateDatabase db, string name) : base(db, name)
            {
            using (ISDB.BeginImplicitTransaction())
                {
                CreateChildren();
                }
            }
        #region Parent overrides...
        /// <summary>
        /// Initial setup of the children.
        /// </summary>
        public override void CreateChildren()
            {
            base.CreateChildren();
            IUnitsConverter converter = new AmplitudeConverter();
            ScalarResultArrayCell cell;

            cell = new ScalarResultArrayCell(ISDB, "avgOn", UnitsType.W);
            cell.SetDisplayAttributes(new DisplayAttributes(AttributedEnum.ToString(PulseResultType.AvgON), UnitsType.W, MetricPrefix.m, RoundMode.Significant, 4));
            cell.InitializeDynamicUnits(converter);
            AddChild(cell);
            m_results.Add(PulseResultType.AvgON, cell);

            cell = new ScalarResultArrayCell(ISDB, "pkPower", UnitsType.W);
            cell.SetDisplayAttributes(new DisplayAttributes(AttributedEnum.ToString(PulseResultType.PkPower), UnitsType.W, MetricPrefix.m, RoundMode.Significant, 4));
            cell.InitializeDynamicUnits(converter);
            AddChild(cell);
            m_results.Add(PulseResultType.PkPower, cell);

            cell = new AverageTxResultArrayCell(ISDB, "avgTx", UnitsType.W);
            cell.SetDisplayAttributes(new DisplayAttributes(AttributedEnum.ToString(PulseResultType.AvgTx), UnitsType.W, MetricPrefix.m, RoundMode.Significant, 4));
            cell.InitializeDynamicUnits(converter);
            AddChild(cell);
            m_results.Add(PulseResultType.AvgTx, cell);

            cell = new ScalarResultArrayCell(ISDB, "dutyRatio", UnitsType.None);
            cell.SetDisplayAttributes(new DisplayAttributes(AttributedEnum.ToString(PulseResultType.DutyRatio), UnitsType.None, MetricPrefix.None, RoundMode.Significant, 4));
            AddChild(cell);
            m_results.Add(PulseResultType.DutyRatio, cell);

            cell = new ScalarResultArrayCell(ISDB, "dutyPct", UnitsType.Percent);
            cell.SetDisplayAttributes(new DisplayAttributes(AttributedEnum.ToString(PulseResultType.DutyPct), UnitsType.Percent, MetricPrefix.None, RoundMode.Significant, 4));
            AddChild(cell);
            m_results.Add(PulseResultType.DutyPct, cell);

            cell = new ScalarResultArrayCell(ISDB, "width", UnitsType.s);
            cell.SetDisplayAttributes(new DisplayAttributes(AttributedEnum.ToString(PulseResultType.Width), UnitsType.s, MetricPrefix.m, RoundMode.Significant, 4));
            AddChild(cell);
            m_results.Add(PulseResultType.Width, cell);

            cell = new ScalarResultArrayCell(ISDB, "repRate", UnitsType.Hz);
            cell.SetDisplayAttributes(new DisplayAttributes(AttributedEnum.ToString(PulseResultType.RepRate), UnitsType.Hz, MetricPrefix.m, RoundMode.Significant, 4));
            AddChild(cell);
            m_results.Add(PulseResultType.RepRate, cell);

            cell = new ScalarResultArrayCell(ISDB, "repInt", UnitsType.s);
            cell.SetDisplayAttributes(new DisplayAttributes(AttributedEnum.ToString(PulseResultType.RepInt), UnitsType.s, MetricPrefix.m, RoundMode.Significant, 4));
            AddChild(cell);
            m_results.Add(PulseResultType.RepInt, cell);

            cell = new ScalarResultArrayCell(ISDB, "rise", UnitsType.s);
            cell.SetDisplayAttributes(new DisplayAttributes(AttributedEnum.ToString(PulseResultType.Rise), UnitsType.s, MetricPrefix.m, RoundMode.Significant, 4));
            AddChild(cell);
            m_results.Add(PulseResultType.Rise, cell);

            cell = new ScalarResultArrayCell(ISDB, "fall", UnitsType.s);
            cell.SetDisplayAttributes(new DisplayAttributes(AttributedEnum.ToString(PulseResultType.Fall), UnitsType.s, MetricPrefix.m, RoundMode.Significant, 4));
            AddChild(cell);
            m_results.Add(PulseResultType.Fall, cell);

            m_rippleCell = new RippleScalarResultArrayCell(ISDB, "ripple", UnitsType.Percent);
            m_rippleCell.SetDisplayAttributes(new DisplayAttributes(AttributedEnum.ToString(PulseResultType.Ripple), UnitsType.Percent, MetricPrefix.None, RoundMode.Significant, 4));
            AddChild(m_rippleCell);
            m_results.Add(PulseResultType.Ripple, m_rippleCell);

            cell = new ScalarResultArrayCell(ISDB, "rippleDB", UnitsType.dB);
            cell.SetDisplayAttributes(new DisplayAttributes(AttributedEnum.ToString(PulseResultType.RippleDB), UnitsType.dB, MetricPrefix.None, RoundMode.Significant, 4));
            AddChild(cell);
            m_results.Add(PulseResultType.RippleDB, cell);

            cell = new ScalarResultArrayCell(ISDB, "droop", UnitsType.Percent);
            cell.SetDisplayAttributes(new DisplayAttributes(AttributedEnum.ToString(PulseResultType.Droop), UnitsType.Percent, MetricPrefix.None, RoundMode.Significant, 4));
            AddChild(cell);
            m_results.Add(PulseResultType.Droop, cell);

            cell = new ScalarResultArrayCell(ISDB, "droopDB", UnitsType.dB);
            cell.SetDisplayAttributes(new DisplayAttributes(AttributedEnum.ToString(PulseResultType.DroopDB), UnitsType.dB, MetricPrefix.None, RoundMode.Significant, 4));
            AddChild(cell);
            m_results.Add(PulseResultType.DroopDB, cell);

            m_overshootCell = new OvershootScalarResultArrayCell(ISDB, "overshoot", UnitsType.Percent);
            m_overshootCell.SetDisplayAttributes(new DisplayAttributes(AttributedEnum.ToString(PulseResultType.Overshoot), UnitsType.Percent, MetricPrefix.None, RoundMode.Significant, 4));
            AddChild(m_overshootCell);
            m_results.Add(PulseResultType.Overshoot, m_overshootCell);

            cell = new ScalarResultArrayCell(ISDB, "overshootDB", UnitsType.dB);
            cell.SetDisplayAttributes(new DisplayAttributes(AttributedEnum.ToString(PulseResultType.OvershootDB), UnitsType.dB, MetricPrefix.None, RoundMode.Significant, 4));
            AddChild(cell);
            m_results.Add(PulseResultType.OvershootDB, cell);

            cell = new ScalarResultArrayCell(ISDB, "ppPhase", UnitsType.deg);
            cell.SetDisplayAttributes(new DisplayAttributes(AttributedEnum.ToString(PulseResultType.PpPhase), UnitsType.deg, MetricPrefix.None, RoundMode.Significant, 4));
            AddChild(cell);
            m_results.Add(PulseResultType.PpPhase, cell);

            cell = new ScalarResultArrayCell(ISDB, "ppFreq", UnitsType.Hz);
            cell.SetDisplayAttributes(new DisplayAttributes(AttributedEnum.ToString(PulseResultType.PpFreq), UnitsType.Hz, MetricPrefix.m, RoundMode.Significant, 4));
            AddChild(cell);
            m_results.Add(PulseResultType.PpFreq, cell);

            cell = new ScalarResultArrayCell(ISDB, "rmsFreqErr", UnitsType.Hz);
            cell.SetDisplayAttributes(new DisplayAttributes(AttributedEnum.ToString(PulseResultType.RMSFreqErr), UnitsType.Hz, MetricPrefix.m, RoundMode.Significant, 4));
            AddChild(cell);
            m_results.Add(PulseResultType.RMSFreqErr, cell);

            cell = new ScalarResultArrayCell(ISDB, "pkFreqErr", UnitsType.Hz);
            cell.SetDisplayAttributes(new DisplayAttributes(AttributedEnum.ToString(PulseResultType.PkFreqErr), UnitsType.Hz, MetricPrefix.m, RoundMode.Significant, 4));
            AddChild(cell);
            m_results.Add(PulseResultType.PkFreqErr, cell);

            cell = new ScalarResultArrayCell(ISDB, "rmsPhsErr", UnitsType.deg);
            cell.SetDisplayAttributes(new DisplayAttributes(AttributedEnum.ToString(PulseResultType.RMSPhaseErr), UnitsType.deg, MetricPrefix.None, RoundMode.Significant, 4));
            AddChild(cell);
            m_results.Add(PulseResultType.RMSPhaseErr, cell);

            cell = new ScalarResultArrayCell(ISDB, "pkPhsErr", UnitsType.deg);
            cell.SetDisplayAttributes(new DisplayAttributes(AttributedEnum.ToString(PulseResultType.PkPhaseErr), UnitsType.deg, MetricPrefix.None, RoundMode.Significant, 4));
            AddChild(cell);
            m_results.Add(PulseResultType.PkPhaseErr, cell);

            cell = new ScalarResultArrayCell(ISDB, "freqDev", UnitsType.Hz);
            cell.SetDisplayAttributes(new DisplayAttributes(AttributedEnum.ToString(PulseResultType.FreqDev), UnitsType.Hz, MetricPrefix.m, RoundMode.Significant, 4));
            AddChild(cell);
            m_results.Add(PulseResultType.FreqDev, cell);

            cell = new ScalarResultArrayCell(ISDB, "phsDev", UnitsType.deg);
            cell.SetDisplayAttributes(new DisplayAttributes(AttributedEnum.ToString(PulseResultType.PhaseDev), UnitsType.deg, MetricPrefix.None, RoundMode.Significant, 4));
            AddChild(cell);
            m_results.Add(PulseResultType.PhaseDev, cell);

            cell = new ScalarResultArrayCell(ISDB, "iprSidelobeLevel", UnitsType.dB);
            cell.SetDisplayAttributes(new DisplayAttributes(AttributedEnum.ToString(PulseResultType.IPRSidelobeAmplitude), UnitsType.dB, MetricPrefix.m, RoundMode.Significant, 4));
            AddChild(cell);
            m_results.Add(PulseResultType.IPRSidelobeAmplitude, cell);

            cell = new ScalarResultArrayCell(ISDB, "iprSidelobeOffsetTime", UnitsType.s);
            cell.SetDisplayAttributes(new DisplayAttributes(AttributedEnum.ToString(PulseResultType.IPRSidelobeOffsetTime), UnitsType.s, MetricPrefix.m, RoundMode.Significant, 4));
            AddChild(cell);
            m_results.Add(PulseResultType.IPRSidelobeOffsetTime, cell);

            cell = new ScalarResultArrayCell(ISDB, "time", UnitsType.s);
            // Time uses custom rounding, unlike every other result here.
            cell.SetDisplayAttributes(new DisplayAttributes(AttributedEnum.ToString(PulseResultType.Time), UnitsType.s, MetricPrefix.m, RoundMode.Decimal, -9));
            AddChild(cell);
            m_results.Add(PulseResultType.Time, cell);
            }

        /// <summary>
        /// Saves to the given archive, based on information in the state database.
        /// </summary>
        /// <param name="archive"> The archive to save to.</param>
        /// <param name="saveWhat"> The subset to save.</param>
        public override void Save(CellArchive archive, SaveSubset saveWhat)
            {
            base.Save(archive, saveWhat);
            SaveResultsHeader(archive, saveWhat);
            if (m_saveAll)
                {
                for (int i = 0; i < m_numberValidPulses; ++i)
                    SaveElement(archive, saveWhat, i);
                }
            else
                {
                // Without SaveAll, only the selected pulse is saved, and nothing is saved when
                // that index is at or beyond the valid count.
                if ((m_zeroBasedSaveIndex) < (m_numberValidPulses))
                    {
                    SaveElement(archive, saveWhat, m_zeroBasedSaveIndex);
                    }
                }
            }

        #endregion

        #region ISinglePulseResultCollection members...
        /// <summary>
        /// Property returns the number of elements in this result.
        /// </summary>
        public int Count
            {
            get
                {
                int count;
                using(this.ISDB.BeginImplicitTransaction())
                    {
                    count = m_pulseDetails.Count;
                    }
                return count;
                }
            }
        /// <summary>
        /// Method returns the given results for the given pulse.
        /// </summary>
        /// <param name="resultType">The result to return.</param>
        /// <param name="pulseIndex">The zero-based pulse index to return.</param>
        /// <returns></returns>
        public IScalarResult GetResult(PulseResultType resultType, int pulseIndex)
            {
            if (m_results.ContainsKey(resultType))
                return m_results[resultType].GetElement(pulseIndex);
            else
                return null;
            }

        /// <summary>
        /// Method retrieves the pulse details for the given pulse.
        /// </summary>
        /// <param name="pulseIndex">The zero-based pulse index to return.</param>
        /// <returns>The values or null if the pulse index is not valid.</returns>
        public PulseDetails? GetDetails(int pulseIndex)
            {
            using(this.ISDB.BeginImplicitTransaction())
                {
                if (ValidPulseIndex(pulseIndex))
                    {
                    // convert any power values to the proper units.
                    PulseDetails ret = m_pulseDetails[pulseIndex].Details;
                    ret.RefLevelForPulthWidthFall = ConvertOut(ret.RefLevelForPulthWidthFall);
                    ret.RefLevelForPulthWidthRise = ConvertOut(ret.RefLevelForPulthWidthRise);
                    ret.RippleU = ConvertOut(ret.RippleU);
                    ret.RippleL = ConvertOut(ret.RippleL);
                    ret.YRiseTop = ConvertOut(ret.YRiseTop);
                    ret.YTopFall = ConvertOut(ret.YTopFall);
                    ret.YBaseRise = ConvertOut(ret.YBaseRise);
                    ret.YFallBase = ConvertOut(ret.YFallBase);
                    ret.YOvershoot = ConvertOut(ret.YOvershoot);

                    return ret;
                    }
                else
                    return null;
                }
            }

        /// <summary>
        /// Method retrieves the vector for the given result for the given pulse index.
        /// </summary>
        /// <param name="resultType">The result to return.</param>
        /// <param name="zeroBasedPulseIndex">The zero-based pulse index to return.</param>
        /// <param name="waveform">The waveform instance to which the vector will be copied.</param>
        /// <returns> The result of the operation. This may return PulseValueStatus:Invalid if there was an error, or the given result type was invalid.</returns>
        public PulseValueStatus GetIntensityWaveform(PulseResultType resultType, int zeroBasedPulseIndex, ExplicitXWaveform waveform)
            {
            PulseValueStatus ret = PulseValueStatus.Invalid;

            using(this.ISDB.BeginImplicitTransaction())
                {
                // be sure to take care of yUnits;
                // if waveform power and trace power mismatch, invalidate (there are no results for this now)
                if (resultType == PulseResultType.AvgTx && !UnitsTypeHelper.IsPower(m_powerUnits))
                    {
                    waveform.Invalidate();
                    }
                else if (FromIntensityVector(resultType))
                    {
                    ret = CopyFromIntensityVector(resultType, zeroBasedPulseIndex, waveform);
                    }
                else
                    {
                    ret = CopyFromOtherVectors(resultType, zeroBasedPulseIndex, waveform);
                    }
                }
            return ret;
            }

        /// <summary>
        /// Returns the recordset ID (recordset for that record length size) for the given pulse.
        /// </summary>
        /// <param name="pulseIndex">The pulse index. This index ignores any pulses that are pre-pended on the first recordset.</param>
        /// <returns>The ID, or -1 if not valid.</returns>
        public int GetRecordsetId(int pulseIndex)
            {
            using(this.ISDB.BeginImplicitTransaction())
                {
                int ret = -1;
                if (ValidPulseIndex(pulseIndex))
                    {
                    ret = m_pulseDetails[pulseIndex].RecordsetId;
                    }
                return ret;
                }
            }

        /// <summary>
        /// This property returns the maximum pulse width found in all fragments, in seconds.
        /// </summary>
        public double MaxPulseWidth
            {
            get
                {
                double ret;
                using(this.ISDB.BeginImplicitTransaction())
                    {
                    ret = m_maxPulseWidth;
                    }
                return ret;
                }
            }
        /// <summary>
        /// This property returns the maximum repetition interval (between pulses) found in all fragments, in seconds.
        /// </summary>
        public double MaxRepetitionInterval
            {
            get
                {
                double ret;
                using(this.ISDB.BeginImplicitTransaction())
                    {
                    ret = m_maxRepetitionInterval;
                    }
                return ret;
                }
            }
        /// <summary>
        /// Method returns true if the given result and pulse index correspond to an invalid pulse-to-pulse result.
        /// </summary>
        /// <param name="resultType"></param>
        /// <param name="pulseIndex"></param>
        /// <returns></returns>
        public bool PulsePulsePhaseInvalid(PulseResultType resultType, int pulseIndex)
            {
            bool ret = false;
            if(resultType == PulseResultType.PpPhase)
                {
                ret = true;
                IScalarResult cell = GetResult(resultType, pulseIndex);
                if(cell != null)
                    {
                    // A missing result, or one that is invalidated, counts as invalid. Any result
                    // type other than pulse-to-pulse phase always returns false.
                    ret = GetResult(resultType, pulseIndex).Status == ResultStatus.Invalid;
                    }

                }
            return ret;
            }

        /// <summary>
        /// This property gives the margin around a pulse, as a fraction of the pulse width.
        /// A margin of a fifth of the pulse width is used.
        /// Range is 0-1.
        /// </summary>
        public double PulseMargin
            {
            get
                {
                return (1.0 / 5);
                }
            }
        #endregion
        #region ISinglePulseResultCollectionInternal members...
        /// <summary>
        /// Sets the "on-off cycle structure" details for the given pulse.
        /// </summary>
        /// <param name="pulseIndex">The zero-based pulse index.</param>
        /// <param name="details">The details to set.</param>
        /// <param name="fragmentIndex">The fragment index where these details were found.</param>
        /// <param name="samplingInterval"> The sampling interval for this fragment.</param>
        /// <param name="fragmentOffset"> The fragment offset.</param>
        /// <param name="analysisComplete">True if this is the end of the analysis.</param>
        public void SetDetails(int pulseIndex, PulseDetails details, int fragmentIndex, double samplingInterval, long fragmentOffset, bool analysisComplete)
            {
            long riseLoc, fallLoc, afterRiseLoc, afterFallLoc, endLoc;
            int endFrag;
            bool beforeRiseOK, beforeFallOK, afterFallOK, afterRiseOK;

            using(ISDB.BeginImplicitTransaction())
                {
                // Details for pulses beyond the valid count are dropped without any error.
                if(!ValidPulseIndex(pulseIndex))
                    return;
                m_pulseDetails[pulseIndex].Details = details;
                m_pulseDetails[pulseIndex].FragmentIndex = fragmentIndex;
                m_pulseDetails[pulseIndex].FragmentOffset = fragmentOffset;
                if(analysisComplete)
                    {
                    // The sampling interval is stored only on the final call, so waveforms built
                    // before analysis completes use the previous interval.
                    m_samplingInterval = samplingInterval;
                    //get peak power location
                    beforeRiseOK = GetPulseSampleIndices(pulseIndex, IntensityVectorPoint.BeforeRise, out endLoc, out endFrag, out riseLoc);
                    beforeFallOK = GetPulseSampleIndices(pulseIndex, IntensityVectorPoint.BeforeFall, out endLoc, out endFrag, out fallLoc);
                    afterFallOK = GetPulseSampleIndices(pulseIndex, IntensityVectorPoint.AfterFall, out endLoc, out endFrag, out afterFallLoc);
                    afterRiseOK = GetPulseSampleIndices(pulseIndex, IntensityVectorPoint.AfterRise, out endLoc, out endFrag, out afterRiseLoc);
                    // All four edge points must resolve; if any one fails, the whole rise, fall
                    // and margin set is marked invalid.
                    if(beforeRiseOK && beforeFallOK && afterFallOK && afterRiseOK)
                        {
                        // Edge times are converted to seconds relative to the reference sample.
                        // For example, a location of 1200 with a reference of 1000 at 1 µs per
                        // sample gives 200 µs.
                        m_pulseDetails[pulseIndex].Details.BeforeRise = (riseLoc - m_referenceSamples) * samplingInterval;
                        m_pulseDetails[pulseIndex].Details.BeforeFall = (fallLoc - m_referenceSamples) * samplingInterval;
                        m_pulseDetails[pulseIndex].Details.AfterRise = (afterRiseLoc - m_referenceSamples) * samplingInterval;
                        m_pulseDetails[pulseIndex].Details.AfterFall = (afterFallLoc - m_referenceSamples) * samplingInterval;
                        m_pulseDetails[pulseIndex].Details.RiseFallAndMarginValid = PulseValueStatus.Valid;
                        }
                    else
                        {
                        m_pulseDetails[pulseIndex].Details.RiseFallAndMarginValid = PulseValueStatus.Invalid;
                        }
                    }
                }
            }
        /// <summary>
        /// Method sets the reference index for the pulse time.
        /// </summary>
        /// <param name="referenceSamples"></param>
        public void SetReference(long referenceSamples)
            {
            using(this.ISDB.BeginImplicitTransaction())
                {
                m_referenceSamples = referenceSamples;
                }
            }

        /// <summary>
        ///  Sets the scalar results for the given pulse.
        /// </summary>
        /// <param name="pulseIndex"> The pulse index.</param>
        /// <param name="scalars"> The details to set.</param>
        /// <param name="timeSpan"> The acquisition time span.</param>
        /// <param name="analysisComplete"> True if the end of the analysis.</param>
        public void SetScalars(int pulseIndex, PulseScalars scalars, AcquisitionTimeSpan timeSpan, bool analysisComplete)
            {
            using (this.ISDB.BeginImplicitTransaction())
                {
                SetScalar(PulseResultType.AvgON, pulseIndex, timeSpan, scalars.OnAmplitude, analysisComplete);
                SetScalar(PulseResultType.PkPower, pulseIndex, timeSpan,  scalars.PeakAmplitude, analysisComplete);
                SetScalar(PulseResultType.AvgTx, pulseIndex, timeSpan,  scalars.AverageTXAmplitude, analysisComplete);
                SetScalar(PulseResultType.Width, pulseIndex, timeSpan, scalars.PulseWidthTime, analysisComplete);
                SetScalar(PulseResultType.Rise, pulseIndex, timeSpan,  scalars.RiseTime, analysisComplete);
                SetScalar(PulseResultType.Fall, pulseIndex, timeSpan,  scalars.FallTime, analysisComplete);
                SetScalar(PulseResultType.RepInt, pulseIndex, timeSpan, scalars.RepetitionInt, analysisComplete);
                SetScalar(PulseResultType.RepRate, pulseIndex, timeSpan,  scalars.RepetitionRate, analysisComplete);
                SetScalar(PulseResultType.DutyPct, pulseIndex, timeSpan,  scalars.DutyCyclePct, analysisComplete);
                SetScalar(PulseResultType.DutyRatio, pulseIndex, timeSpan,  scalars.DutyCycle, analysisComplete);
                SetScalar(PulseResultType.Droop, pulseIndex, timeSpan,  scalars.Droop, analysisComplete);
                SetScalar(PulseResultType.DroopDB, pulseIndex, timeSpan,  scalars.DroopDB, analysisComplete);
                SetScalar(PulseResultType.RippleDB, pulseIndex, timeSpan,  scalars.TopRippleDB, analysisComplete);
                SetScalar(PulseResultType.OvershootDB, pulseIndex, timeSpan,  scalars.OvershootDB, analysisComplete);
                SetScalar(PulseResultType.PpPhase, pulseIndex, timeSpan, scalars.PulseToPulseCarrierPhase, analysisComplete);
                SetScalar(PulseResultType.PpFreq, pulseIndex, timeSpan, scalars.PulseToPulseCarrierFreq, analysisComplete);
                SetScalar(PulseResultType.RMSFreqErr, pulseIndex, timeSpan, scalars.RMSFreqErr, analysisComplete);
                SetScalar(PulseResultType.PkFreqErr, pulseIndex, timeSpan, scalars.PkFreqErr, analysisComplete);
                SetScalar(PulseResultType.RMSPhaseErr, pulseIndex, timeSpan, scalars.RMSPhaseErr, analysisComplete);
                SetScalar(PulseResultType.PkPhaseErr, pulseIndex, timeSpan, scalars.PkPhaseErr, analysisComplete);
                SetScalar(PulseResultType.FreqDev, pulseIndex, timeSpan, scalars.FreqDeviation, analysisComplete);
                SetScalar(PulseResultType.PhaseDev, pulseIndex, timeSpan, scalars.PhaseDeviation, analysisComplete);
                SetScalar(PulseResultType.IPRSidelobeAmplitude, pulseIndex, timeSpan, scalars.SidelobeLevel, analysisComplete);
                SetScalar(PulseResultType.IPRSidelobeOffsetTime, pulseIndex, timeSpan, scalars.SidelobeOffsetTime, analysisComplete);
                SetScalar(PulseResultType.Time, pulseIndex, timeSpan, scalars.Time, analysisComplete);
                SetRippleScalars(pulseIndex, timeSpan, scalars.TopRippleV, scalars.TopRippleW, analysisComplete);
                SetOvershootScalars(pulseIndex, timeSpan, scalars.OvershootV, scalars.OvershootW, analysisComplete);
                if(scalars.RepetitionInt.Status == PulseValueStatus.Valid)
                    {
                    m_maxRepetitionInterval = Math.Max(m_maxRepetitionInterval, scalars.RepetitionInt.Value);
                    }
                if(scalars.PulseWidthTime.Status == PulseValueStatus.Valid)
                    {
                    m_maxPulseWidth = Math.Max(m_maxPulseWidth, scalars.PulseWidthTime.Value);
                    }
                }
            }
        /// <summary>
        /// This method clears all pulse results, in preparation for another set of new fragments.
        /// </summary>
        public void Clear()
            {
            using(this.ISDB.BeginImplicitTransaction())
                {
                foreach (KeyValuePair<PulseResultType, ScalarResultArrayCell> p in m_results)
                    p.Value.Clear();
                m_pulseDetails.Clear();
                m_vectors.Clear();
                // Clear starts the maxima at double.MinValue, while InvalidateAll uses -1, so
                // callers may see either value before any valid pulse arrives.
                m_maxPulseWidth = double.MinValue;
                m_maxRepetitionInterval = double.MinValue;
                }
            }
        /// <summary>
        /// This method adds an additional element to this result.
        /// </summary>
        public void AddElement()
            {
            // Every result array and the details list grow together, so one pulse index selects
            // the same pulse in each. New elements start invalid.
            foreach (KeyValuePair<PulseResultType, ScalarResultArrayCell> p in m_results)
                {
                p.Value.AddElement(ScalarResult.InvalidValue);
                }
            m_pulseDetails.Add(new SinglePulseDetails());
            }
        /// <summary>
        /// Method to get the intensity vector for the given fragment.
        /// </summary>
        /// <param name="fragmentIndex">The index of the fragment that next needs a vector... this needs to match the order stored, so if there
        /// are collisions in the data, this index will not match.</param>
        /// <param name="intensityVector">On return, contains a pointer to the vector.</param>
        /// <param name="intensityVectorIndex">On return, contains the associated index.</param>
        /// <returns> Returns false if this request could not be handled.</returns>
        public bool GetIntensityVector(int fragmentIndex, out FloatArray intensityVector, out UIntArray intensityVectorIndex)
            {
            IntensityVector vector = null;
            // Vectors are handed out in the order of the calls. An index beyond the list appends
            // one new vector instead of placing it at that index.
            if (fragmentIndex < m_vectors.Count)
                vector = m_vectors[fragmentIndex];
            else
                {
                vector = new IntensityVector();
                m_vectors.Add(vector);
                }

            intensityVector = vector.Vector;
            intensityVectorIndex = vector.Indexes;
            return true;
            }
        /// <summary>
        ///This method is called when the intensity vector is fully filled for the given fragment index.
        /// </summary>
        /// <param name="fragmentIndex">The index of the vector.</param>
        /// <param name="fragmentStart">The start sample in absolute terms for this vector.</param>
        /// <param name="fragmentEnd">The end sample in absolute terms for this vector.</param>
        /// <param name="vectorStart">The analysis start sample in absolute terms for this vector.</param>
        /// <param name="vectorEnd">The analysis end sample in absolute terms for this vector.</param>
        public void IntensityVectorComplete(int fragmentIndex, long fragmentStart, long fragmentEnd, long vectorStart, long vectorEnd)
            {
            // Completion for a fragment that never requested a vector is ignored.
            if (fragmentIndex < m_vectors.Count)
                {
                IntensityVector vector = m_vectors[fragmentIndex];
                vector.Valid = true;
                vector.FragmentStart = fragmentStart;
                vector.FragmentEnd = fragmentEnd;
                vector.VectorStart = vectorStart;
                vector.VectorEnd = vectorEnd;
                }
            }
        /// <summary>
        /// Method retrieves the requested vector for the given pulse index.
        /// </summary>
        /// <param name="which">The vector to return.</param>
        /// <param name="pulseIndex"> The pulse index to return.</param>
        /// <param name="vector"> On exit, contains the vector, or null.</param>
        /// <returns> False if unsuccesful (get should not be tried again).</returns>
        public bool GetVector(PulseVectors which, int pulseIndex, out FloatArray vector)
            {
            vector = null;
            SinglePulseDetails d;

            using(this.ISDB.BeginImplicitTransaction())
                {
                if(ValidPulseIndex(pulseIndex))
                    {
                    d = m_pulseDetails[pulseIndex];
                    switch(which)
                        {
                        case PulseVectors.FreqDeviation:
                            vector = d.FreqDeviation;
                            break;
                        case PulseVectors.FreqError:
                            vector = d.FreqError;
                            break;
                        case PulseVectors.PhaseDeviation:
                            vector = d.PhaseDeviation;
                            break;
                        case PulseVectors.PhaseError:
                            vector = d.PhaseError;
                            break;
                        case PulseVectors.ImpulseResponse:
                            vector = d.ImpulseResponse;
                            break;
                        default:
                            break;
                        }
                    }
                return vector != null;
                }
            }

        /// <summary>
        /// Method returns the given fragment info; false if invalid index.
        /// </summary>
        /// <param name="pulseIndex"></param>
        /// <param name="fragmentOffset"></param>
        /// <param name="fragmentNumber"></param>
        /// <returns></returns>
        public bool GetFragmentInfo(int pulseIndex, out long fragmentOffset, out int fragmentNumber)
            {
            fragmentOffset = 0;
            fragmentNumber = 0;
            bool ret = false;

            using(this.ISDB.BeginImplicitTransaction())
                {
                if(ValidPulseIndex(pulseIndex))
                    {
                    fragmentOffset = m_pulseDetails[pulseIndex].FragmentOffset;
                    fragmentNumber = m_pulseDetails[pulseIndex].FragmentIndex;
                    ret = true;
                    }
                return ret;
                }
            }
        /// <summary>
        ///  This method returns an estimate of the memory usage that is not kept track of by the instrument state database.
        /// </summary>
        /// <param name="firstNPulses"> The first number of pulses that this cell will contain.</param>
        /// <returns></returns>
        public unsafe long GetMemoryUsage(int firstNPulses)
            {
            using(this.ISDB.BeginImplicitTransaction())
                {
                // cell measurements.
                int scalarResults = ((m_results.Keys.Count + 2) * firstNPulses) * sizeof(double);

                // PulseDetails object
                int details = 0;
                details += firstNPulses * sizeof(PulseDetails);

                // freq dev, phase dev, etc.
                long dynamicVectors = 0;
                int temp = 0;
                foreach (SinglePulseDetails pulse in m_pulseDetails)
                    {
                    if (temp++ >= firstNPulses)
                        break;
                    // These capacities are element counts and are multiplied by sizeof(float),
                    // like the intensity vectors below.
                    dynamicVectors += sizeof(float) * pulse.FreqDeviation.Capacity;
                    dynamicVectors += sizeof(float) * pulse.FreqError.Capacity;
                    dynamicVectors += sizeof(float) * pulse.PhaseDeviation.Capacity;
                    dynamicVectors += sizeof(float) * pulse.PhaseError.Capacity;
                    dynamicVectors += sizeof(float) * pulse.ImpulseResponse.Capacity;
                    }
                // intensity vector is generic
                long bigVectors = 0;
                temp = 0;
                // Intensity vectors are stored per fragment but are capped by the pulse count
                // here.
                foreach (IntensityVector vec in m_vectors)
                    {
                    if (temp++ >= firstNPulses)
                        break;
                    bigVectors += sizeof(uint) * vec.Indexes.Capacity;
                    bigVectors += sizeof(float) * vec.Vector.Capacity;
                    }
                long ret = scalarResults + details + dynamicVectors + bigVectors;
                return ret;
                }
            }
       /// <summary>
       /// Method sets the total number of valid pulses.
       /// </summary>
       /// <param name="totalNumberPulses"></param>
        public void SetNumberValidPulses(int totalNumberPulses)
            {
            using(this.ISDB.BeginImplicitTransaction())
                {
                m_numberValidPulses = totalNumberPulses;
                }
            }
       /// <summary>
       /// Method to invalidate all results.
       /// </summary>
        public void InvalidateAll()
            {
            using(this.ISDB.BeginImplicitTransaction())
                {
                foreach(KeyValuePair<PulseResultType, ScalarResultArrayCell> p in m_results)
                    p.Value.Invalidate();
                foreach(SinglePulseDetails d in m_pulseDetails)
                    d.Invalidate();
                foreach(IntensityVector v in m_vectors)
                    v.Clear();
                m_maxPulseWidth = -1;
                m_maxRepetitionInterval = -1;
                }
            }

        #endregion
        #region Other members...
        /// <summary>
        /// This method resets the max pulse indicators;
        /// </summary>
        public void InitializeNewAnalysis()
            {
            using(this.ISDB.BeginImplicitTransaction())
                {
                m_maxPulseWidth = double.MinValue;
                m_maxRepetitionInterval = double.MinValue;
                }
            }

        /// <summary>
        /// The base units should be set to match the displayed units, and controls formatting.
        /// </summary>
        public AnalysisPowerUnits BaseUnits
            {
            set
                {
                using (this.ISDB.BeginImplicitTransaction())
                    {
                    // The format is recomputed only when the units actually change, so repeating
                    // the same value causes no change notifications.
                    if (m_analysisPowerUnits != value)
                        {
                        m_analysisPowerUnits = value;
                        MetricPrefix prefix;
                        RoundMode rounding;
                        int digits;

                       PowerUnitsFormatHelper.GetFormatParameters(value, out m_powerUnits, out prefix, out rounding, out digits);

                        // set up the attributes to match the new/updated units
                        SetupDisplayAttributes(PulseResultType.AvgON, m_powerUnits, prefix, rounding, digits);
                        SetupDisplayAttributes(PulseResultType.PkPower, m_powerUnits, prefix, rounding, digits);
                        SetupDisplayAttributes(PulseResultType.AvgTx, m_powerUnits, prefix, rounding, digits);
                        // Ripple and overshoot switch between their watts and volts stores based
                        // on these units.
                        m_rippleCell.PowerUnits = m_powerUnits;
                        m_overshootCell.PowerUnits = m_powerUnits;

                        }
                    }
                }
            }
        /// <summary>
        /// This property should be set by the instrument when the app state has Save Display of analysis to xml and Traces selected and Display Mode is Individual Pulse.
        /// </summary>
        public bool SaveAllPulses
            {
            set
                {
                using(this.ISDB.BeginImplicitTransaction())
                    {
                    m_saveAll = value;
                    }
                }
            }
        /// <summary>
        /// This property should be set to the zero-based pulse to save.
        /// </summary>
        public int ZeroBasedSaveIndex
            {
            set
                {
                using(this.ISDB.BeginImplicitTransaction())
                    {
                    m_zeroBasedSaveIndex = value;
                    }
                }
            }
        /// <summary>
        /// This property should be set to the one-based value of the first pulse in the current recordset.
        /// </summary>
        public int FirstPulseNumber
            {
            set
                {
                using(this.ISDB.BeginImplicitTransaction())
                    {
                    m_firstPulseNumber = value;
                    }
                }
            }
        #endregion
        #region Helpers...
        private void SetScalar(PulseResultType resultType, int pulseIndex, AcquisitionTimeSpan timeSpan, PulseScalarValue val, bool analysisComplete)
            {
            ScalarResultArrayCell cell = m_results[resultType];
            IScalarResult result = cell.GetElement(pulseIndex);
            if (result == null)
                return;
            switch(val.Status)
                {
                case PulseValueStatus.Valid:
                    result.SetValue(val.Value, timeSpan, val.Units);
                    break;
                case PulseValueStatus.Incomplete:
                    // NotAvailable leaves the earlier value unchanged rather than invalidating it.
                    break;
                case PulseValueStatus.Invalid:
                default:
                    result.Invalidate();
                    break;
                }
            }
        /// <summary>
        /// Sets up ripple as a special case.
        /// </summary>
        /// <param name="pulseIndex"></param>
        /// <param name="timeSpan"></param>
        /// <param name="topRippleV"></param>
        /// <param name="topRippleW"></param>
        /// <param name="analysisComplete"></param>
        private void SetRippleScalars(int pulseIndex, AcquisitionTimeSpan timeSpan, PulseScalarValue topRippleV, PulseScalarValue topRippleW, bool analysisComplete)
            {
            IScalarResult result;
            switch (topRippleV.Status)
                {
                case PulseValueStatus.Valid:
                    result = m_rippleCell.GetElement(pulseIndex);
                    if (result != null)
                        {
                        result.SetValue(topRippleV.Value, timeSpan, topRippleV.Units);
                        }
                    // The watts value is written even when the element lookup returned null,
                    // because the watts store has its own bounds check.
                    m_rippleCell.SetWattsValue(topRippleW.Value, timeSpan, topRippleW.Units, pulseIndex);
                    break;
                case PulseValueStatus.Invalid:
                    result = m_rippleCell.GetElement(pulseIndex);
                    if (result != null)
                        result.Invalidate();
                    m_rippleCell.InvalidateWattsValue(pulseIndex);
                    break;
                // NotAvailable keeps both the linear value and the watts value as they were.
                case PulseValueStatus.Incomplete:
                    default:
                    break;
                }
            }
        /// <summary>
        /// Sets up overshoot as a special case.
        /// </summary>
        /// <param name="pulseIndex"></param>
        /// <param name="timeSpan"></param>
        /// <param name="overshootV"></param>
        /// <param name="overshootW"></param>
        /// <param name="analysisComplete"></param>
        private void SetOvershootScalars(int pulseIndex, AcquisitionTimeSpan timeSpan, PulseScalarValue overshootV, PulseScalarValue overshootW, bool analysisComplete)
            {
            IScalarResult result;
            switch (overshootV.Status)
                {
                case PulseValueStatus.Valid:
                    result = m_overshootCell.GetElement(pulseIndex);
                    if (result != null)
                        {
                        result.SetValue(overshootV.Value, timeSpan, overshootV.Units);
                        }
                    m_overshootCell.SetWattsValue(overshootW.Value, timeSpan, overshootW.Units, pulseIndex);
                    break;
                case PulseValueStatus.Invalid:
                    result = m_overshootCell.GetElement(pulseIndex);
                    if (result != null)
                        result.Invalidate();
                    m_overshootCell.InvalidateWattsValue(pulseIndex);
                    break;
                case PulseValueStatus.Incomplete:
                    default:
                    break;
                }
            }
        private float ConvertOut(float val)
            {
            // The watts value is converted to the current display power units.
            return (float)AmplitudeConverter.convert(RSAMath.SafeConvert(val), UnitsType.W, m_powerUnits);
            }

        /// <summary>
        /// Saves the <Results> tag.
        /// </summary>
        /// <param name="archive"></param>
        /// <param name="saveWhat"></param>
        private void SaveResultsHeader(CellArchive archive, SaveSubset saveWhat)
            {
            archive.Writer.WriteStartElement(ResultElementName);

            // ",," separated list of result names
            string list = String.Empty;
            foreach (PulseResultType result in m_results.Keys)
                list += AttributedEnum.ToString(result) + ",," ;
            archive.Writer.WriteElementString(ValueElementName, list);
            archive.Writer.WriteEndElement();
            }
        /// <summary>
        /// Saves one result collection.
        /// </summary>
        /// <param name="archive"></param>
        /// <param name="saveWhat"></param>
        /// <param name="pulseIndex"></param>
        private void SaveElement(CellArchive archive, SaveSubset saveWhat, int pulseIndex)
            {
            // Pulse numbers in the file start at FirstPulseNumber, so the saved names are
            // one-based within the recordset.
            int number = m_firstPulseNumber + pulseIndex;
            archive.Writer.WriteStartElement(ResultElementName);
            archive.Writer.WriteAttributeString("name", "Pulse" + number.ToString() + ":");

            // "20,Hz,30,Hz,40,Hz," -> <Value>20,Hz,30,Hz,40,Hz,</Value>
            string list = String.Empty;
            foreach (KeyValuePair<PulseResultType, ScalarResultArrayCell> pair in m_results)
                {
                IScalarResult cell = pair.Value.GetElement(pulseIndex);
                if (cell != null)
                    list += XmlConvert.ToString(cell.Value) + "," + cell.BaseUnits.ToString() + ",";
                }
            archive.Writer.WriteElementString(ValueElementName, list);

            archive.Writer.WriteEndElement();
            }
        /// <summary>
        /// Sets up the formatting for all the "single results."
        /// </summary>
        /// <param name="resultType"></param>
        /// <param name="powerUnits"></param>
        /// <param name="prefix"></param>
        /// <param name="rounding"></param>
        /// <param name="digits"></param>
        private void SetupDisplayAttributes(PulseResultType resultType, UnitsType powerUnits, MetricPrefix prefix, RoundMode rounding, int digits)
            {
            ScalarResultArrayCell cell =  m_results[resultType];
            cell.SetUnits(powerUnits);
            cell.SetUnitsPrefix(prefix);
            cell.SetRoundMode(rounding);
            cell.SetNumberRoundingDigits(digits);
            }

        /// <summary>
        /// Gets the start and end sample (in the fragment) region for this results.
        /// </summary>
        /// <param name="resultType"></param>
        /// <param name="zeroBasedPulseIndex"></param>
        /// <param name="startSample"></param>
        /// <param name="startFragment"></param>
        /// <param name="endSample"></param>
        /// <param name="endFragment"></param>
        /// <returns> Returns false if not possible to get results (need to re-analyze).</returns>
        private bool GetSampleIndices(PulseResultType resultType, int zeroBasedPulseIndex, out long startSample, out int startFragment, out long endSample, out int endFragment)
            {
            endSample = endFragment = 0;
            long actualStart;
            bool foundStart = GetPulseSampleIndices(zeroBasedPulseIndex, IntensityVectorPoint.BeforeRise, out startSample, out startFragment, out actualStart);
            if (foundStart)
                {
                switch(resultType)
                    {
                    case PulseResultType.AvgTx:
                    case PulseResultType.RepInt:
                    case PulseResultType.RepRate:
                    case PulseResultType.DutyRatio:
                    case PulseResultType.DutyPct:
                        // Results that span the whole period end at the next pulse's after-rise
                        // point. The last pulse has no next pulse and ends at its own after-fall
                        // point instead.
                        foundStart = GetNextPulseStartSampleIndices(zeroBasedPulseIndex, out endSample, out endFragment);
                        break;
                    default:
                        foundStart = GetPulseSampleIndices(zeroBasedPulseIndex, IntensityVectorPoint.AfterFall, out endSample, out endFragment, out actualStart);
                        break;
                    }
                }
            return foundStart;
            }
        /// <summary>
        /// Gets the start sample (in the fragment) region for the next pulse, or if this is the last pulse the end of this pulse, for this result.
        /// </summary>
        /// <param name="pulseIndex"></param>
        /// <param name="sample"></param>
        /// <param name="fragment"></param>
        /// <returns>Returns false if not possible to get results (need to re-analyze).</returns>
        private bool GetNextPulseStartSampleIndices(int pulseIndex, out long sample, out int fragment)
            {
            long actualStart;
            bool ok;
            // The next pulse is used only when it is among the valid pulses.
            if (pulseIndex < m_numberValidPulses - 1)
                ok = GetPulseSampleIndices(pulseIndex + 1, IntensityVectorPoint.AfterRise, out sample, out fragment, out actualStart);
            else
                ok = GetPulseSampleIndices(pulseIndex, IntensityVectorPoint.AfterFall, out sample, out fragment, out actualStart);
            return ok;
            }

        /// <summary>
        /// Gets the sample and fragment indices for the given index of the intensity waveform.
        /// </summary>
        /// <param name="pulseIndex"></param>
        /// <param name="which"></param>
        /// <param name="sample"></param>
        /// <param name="fragment"></param>
        /// <param name="accumulatedSample"></param>
        /// <returns>Returns false if not possible to get results (need to re-analyze).</returns>
        private bool GetPulseSampleIndices(int pulseIndex, IntensityVectorPoint which, out long sample, out int fragment, out long accumulatedSample)
            {
            sample = fragment = -1;
            accumulatedSample = -1;
            bool ret = false;

            // try to bail early if not valid
            if (pulseIndex >= m_numberValidPulses)
                return ret;

            SinglePulseDetails details = m_pulseDetails[pulseIndex];
            fragment = details.FragmentIndex;

            bool rise = which == IntensityVectorPoint.AfterRise || which == IntensityVectorPoint.BeforeRise;

            // get the absolute sample index of where we need to get samples
            long sampleLocation = rise ? details.Details.RiseIndex : details.Details.FallIndex;

            // Only the pulse count is range-checked here; the fragment index recorded by
            // SetDetails must also be a valid index into m_vectors, or this line throws.
            IntensityVector d = m_vectors[fragment];

            // find the margin location; pulse margin should be a fixed amount of the pulse width....

            int margin = (details.Details.FallIndex - details.Details.RiseIndex) / pulseMarginFractionDenominator;

            // if there is a vector, then we are ok...
            if (d != null)
                {
                // to keep things relative to intensity vector start, we need to offset the index wrto vector start.
                sampleLocation += d.FragmentStart;
                // Before-points move back by the margin but never before VectorStart; after-points
                // move forward by the margin but never past VectorEnd. Both clamps work in
                // absolute sample terms, so FragmentStart is added first.
                if (which == IntensityVectorPoint.BeforeRise || which == IntensityVectorPoint.BeforeFall)
                    sampleLocation = Math.Max(sampleLocation - margin, d.VectorStart);
                else
                    sampleLocation = Math.Min(sampleLocation + margin, d.VectorEnd);
                accumulatedSample = sampleLocation;
                // The returned sample is relative to the fragment start, while accumulatedSample
                // keeps the absolute location that SetDetails uses for its time values.
                sample = sampleLocation - d.FragmentStart;
                ret = true;
                }
            return ret;
            }

        /// <summary>
        /// Copies the fragment between the given start indices, into the waveform.
        /// </summary>
        /// <param name="startSample"></param>
        /// <param name="startFragment"></param>
        /// <param name="endSample"></param>
        /// <param name="endFragment"></param>
        /// <param name="waveform"></param>
        /// <returns></returns>
        private PulseValueStatus CopyToWaveform(long startSample, int startFragment, long endSample, int endFragment, ExplicitXWaveform waveform)
            {
            // deal with splitting the process up into fragments; and fragmentation caused by skipping fragments during analysis
            int count = GetMaxWaveformCount(startSample, startFragment, endSample, endFragment);
            waveform.SetCount(count);
            waveform.SetYUnits(UnitsType.W);
            int point = 0;
            try
                {
                WaveformPoint p;
                p = new WaveformPoint();
                long expected = -1;
                // iterate over each of the fragments, and its samples
                for (int fragment = startFragment; fragment <= endFragment; ++fragment)
                    {
                    IntensityVector iv = m_vectors[fragment];
                    // An empty vector means this fragment was cleared by InvalidateAll or never
                    // filled, and the whole waveform is rejected.
                    if (iv.Indexes.Count == 0 || iv.Vector.Count == 0)
                        {
                        return PulseValueStatus.Invalid;
                        }

                    int indexCount = iv.Indexes.Count - 1;

                    // the start and end indicies for this vector
                    int index0 = (fragment == startFragment) ? (int)startSample : (int)(iv.VectorStart - iv.FragmentStart);
                    int index1 = (fragment == endFragment) ? (int)endSample : (int)(iv.VectorEnd - iv.FragmentStart);

                    // if we have skipped a fragment, we need an invalid marker
                    if (expected >= 0 && (iv.FragmentStart - expected > 1))
                        {
                        waveform.SetPoint(point++, WaveformPoint.Invalid);
                        }

                    // we expect the next fragment to immediately follow
                    expected = iv.FragmentEnd;

                    // j iterates over each sample=index in the intensity vector
                    for (int j = index0; j <= index1; ++j)
                        {
                        // k is the index (relative to intensity vector start, not fragment offset), l is the number of samples at that index
                        int k = (int)iv.Indexes[j];
                        // This must match the count computed in GetMaxWaveformCount, or the
                        // waveform would be sized too small.
                        int l = (j < indexCount) ? (int)iv.Indexes[j + 1] - k : 1;

                        // we need to support an index with multiple samples in this case
                        // because of decimation in swept mode
                        // we just fill in more points in the result waveform for this single intensity
                        // vector point
                        double dx = m_samplingInterval / (double)l;
                        for (int n = 0; n < l; ++n)
                            {
                            // x-values are relative to m_referenceSamples; this number could be >0, but typically we make it align with 0
                            // the intensity vector could be started in the middle of the pulse though....
                            p.x = ((iv.FragmentStart + j - m_referenceSamples) * m_samplingInterval) + (n * dx);

                            float value = iv.Vector[k + n];
                            // if is ok to be negative, because it is relative anyway..
                            float valueInWatts = (float)AmplitudeConverter.convert(RSAMath.SafeConvert(value), UnitsType.W, UnitsType.V);

                            // IQA-60 via RSA 3.5 IPR features.  need to get dbm intensity vector aligned to same set of x-values.
                            // the adjusted y-value is dbV which will not align to any dbm value.  We presently track a watts intensity vector.
                            // we can thus use the watts intensity vector to determine whether we want a valid or invalid y-value.
                            float outputValue = valueInWatts == 0.0f ? WaveformPoint.InvalidValue : value;

                            p.yMaximum = p.yMinimum = outputValue;
                            waveform.SetPoint(point++, p);
                            }
                        }
                    }
                }
            catch (IndexOutOfRangeException)
                {
                waveform.SetCount(0);
                return PulseValueStatus.Invalid;
                }
            waveform.SetCount(point);
            // A single point cannot be drawn as a trace, so one point counts as a failure.
            if (point <= 1)
                return PulseValueStatus.Invalid;
            return PulseValueStatus.Valid;
            }

        /// <summary>
        /// This method returns the maximum count for the given sample range.
        /// </summary>
        /// <param name="startSample"></param>
        /// <param name="startFragment"></param>
        /// <param name="endSample"></param>
        /// <param name="endFragment"></param>
        /// <returns></returns>
        private int GetMaxWaveformCount(long startSample, int startFragment, long endSample, int endFragment)
            {
            int count = 0;
            // iterate over each of the fragments, and its samples = see loops below
            for (int fragment = startFragment; fragment <= endFragment; ++fragment)
                {
                // Ten extra slots per fragment leave room for the invalid markers that
                // CopyToWaveform inserts at gaps between fragments. The final count is trimmed to
                // the points actually written.
                count += 10; // whenever we have a fragment break, we "skip"; we can handle up to 10 skips.  see above when we actually set the point.
                IntensityVector iv = m_vectors[fragment];
                int indexCount = iv.Indexes.Count - 1;

                // the start and end indicies for this vector
                int index0 = (fragment == startFragment) ? (int)startSample : (int)(iv.VectorStart - iv.FragmentStart);
                int index1 = (fragment == endFragment) ? (int)endSample : (int)(iv.VectorEnd - iv.FragmentStart);

                // An end index past the stored indexes means the vector no longer covers this
                // pulse. A zero count makes the copy fail instead of reading out of range.
                if (index0 >= iv.Indexes.Count || index1 >= iv.Indexes.Count)
                    {
                    return 0;
                    }

                // j iterates over each sample=index in the intensity vector
                for (int j = index0; j <= index1; ++j)
                    {
                    // k is the index (relative to intensity vector start, not fragment offset), l is the number of samples at that index
                    int k = (int)iv.Indexes[j];
                    // The number of samples at index j is the distance to the next stored index.
                    // The last index always counts as one sample. For example, indexes 0, 3 and 4
                    // give counts of 3, 1 and 1.
                    int l = (j < indexCount) ? (int)iv.Indexes[j + 1] - k : 1;

                    count += l;
                    }
                }
            return count;
            }
        /// <summary>
        /// Returns false if the given index is invalid.
        /// </summary>
        /// <param name="i"></param>
        /// <returns></returns>
        private bool ValidPulseIndex(int i)
            {
            // An index must be below both the valid-pulse count and the number of stored details.
            // The two counts are set separately and can differ.
            return (i >= 0 && i < m_numberValidPulses && i < Count);
            }

        /// <summary>
        /// Returns true if this measurement comes from the intensity vector; false otherwise.
        /// </summary>
        /// <param name="resultType"></param>
        /// <returns></returns>
        private bool FromIntensityVector(PulseResultType resultType)
            {
            bool ret = true;
            switch(resultType)
                {
                case PulseResultType.RMSFreqErr:
                case PulseResultType.PkFreqErr:
                case PulseResultType.RMSPhaseErr:
                case PulseResultType.PkPhaseErr:
                case PulseResultType.FreqDev:
                case PulseResultType.PhaseDev:
                case PulseResultType.IPRSidelobeAmplitude:
                case PulseResultType.IPRSidelobeOffsetTime:
                    ret = false;
                    break;
                default:
                    break;
                }
            return ret;
            }
        /// <summary>
        /// Method to copy the intensity vector region of the given result into the waveform.
        /// </summary>
        /// <param name="resultType"></param>
        /// <param name="pulseIndex"></param>
        /// <param name="waveform"></param>
        /// <returns></returns>
        private PulseValueStatus CopyFromIntensityVector(PulseResultType resultType, int pulseIndex, ExplicitXWaveform waveform)
            {
            PulseValueStatus ret = PulseValueStatus.Invalid;
            long startSample, endSample;
            int startFragment, endFragment;

            // try to get the result cell for this pulse; get its status; if not valid, we have to handle things separately (we do not have an intensity vector for those)
            IScalarResult r = GetResult(resultType, pulseIndex);
            if (r != null && r.Status == ResultStatus.ValidComplete)
                {
                // first get indices for this results
                bool ok = GetSampleIndices(resultType, pulseIndex, out startSample, out startFragment, out endSample, out endFragment);
                if(ok)
                    {
                    ret = CopyToWaveform(startSample, startFragment, endSample, endFragment, waveform);
                    }
                }
            return ret;
            }
        /// <summary>
        /// This method is used for results that do not come from the intensity vector, and copies the information to the waveform.
        /// </summary>
        /// <param name="resultType"></param>
        /// <param name="pulseIndex"></param>
        /// <param name="waveform"></param>
        /// <returns></returns>
        private PulseValueStatus CopyFromOtherVectors(PulseResultType resultType, int pulseIndex, ExplicitXWaveform waveform)
            {
            PulseValueStatus ret = PulseValueStatus.Invalid;
            if (ValidPulseIndex(pulseIndex))
                {
                SinglePulseDetails d = m_pulseDetails[pulseIndex];
                FloatArray v = null;
                double start = d.Details.FreqPhaseVectorsStartTime;
                double interval;
                switch(resultType)
                    {
                    case PulseResultType.FreqDev:
                        ret = d.Details.FreqDeviationValid;
                        v = d.FreqDeviation;
                        break;
                    case PulseResultType.PhaseDev:
                        ret = d.Details.PhaseDeviationValid;
                        v = d.PhaseDeviation;
                        break;
                    case PulseResultType.RMSFreqErr:
                    case PulseResultType.PkFreqErr:
                        ret = d.Details.FreqErrorValid;
                        v = d.FreqError;
                        break;
                    case PulseResultType.RMSPhaseErr:
                    case PulseResultType.PkPhaseErr:
                        ret = d.Details.PhaseErrorValid;
                        v = d.PhaseError;
                        break;
                    case PulseResultType.IPRSidelobeAmplitude:
                    case PulseResultType.IPRSidelobeOffsetTime:
                        // The impulse response uses its own trace start, not the frequency and
                        // phase start time.
                        start = d.Details.XTraceStart;
                        ret = d.Details.ImpulseResponseValid;
                        v = d.ImpulseResponse;
                        break;
                    default:
                        return ret;
                    }
                if (ret == PulseValueStatus.Valid)
                    {
                    // since two vectors are different sample rates we need to specify an explicit x-axis
                    waveform.SetCount(v.Count);
                    // A vector reported as valid but empty is downgraded to Invalid.
                    if(v.Count > 0)
                        {
                        interval = m_samplingInterval;
                        WaveformPoint p = new WaveformPoint();
                        for(int i = 0; i < waveform.Count; ++i)
                            {
                            // The x axis starts at the vector's own start time and steps by the
                            // analysis sampling interval.
                            p.x = start + interval * i;
                            p.yMaximum = p.yMinimum = v[i];
                            waveform.SetPoint(i, p);
                            }
                        }
                    else
                        ret = PulseValueStatus.Invalid;
                    }
                }
            return ret;
            }
        #endregion

        /// <summary>
        /// This class represents a scalar result that is a power value, but has both V and W values, and exists in both the V and W unit attributes as requested.
        /// The estimator classes always keep track of both V and W values, even though the displayed value could be a conversion of one of them.  That way we preserve precision.
        /// This class is different than a regular scalar result, because it has converts on demand using the W value when possible, rather than the V value (which would be higher precision with converting).
        /// </summary>
        public class RippleScalarResultArrayCell : ScalarResultArrayCell
            {
            bool m_isPowerUnits;
            List<double> m_valuesWatts = new List<double>();

            /// <summary>
            /// Constructor.
            /// </summary>
            /// <param name="db"></param>
            /// <param name="cellName"></param>
            /// <param name="internalUnits"></param>
            public RippleScalarResultArrayCell(InstrumentStateDatabase db, string cellName, UnitsType internalUnits) : base(db, cellName, internalUnits)
                {
                }

            /// <summary>
            /// Constructor.
            /// </summary>
            /// <param name="db"> The instrument state database.</param>
            /// <param name="cellName"> The name of the cell.</param>
            /// <param name="info"> For limit testing </param>
            public RippleScalarResultArrayCell(InstrumentStateDatabase db, string cellName, ResultLimitInformation info)
                : base(db, cellName, info)
                {
                }

            /// <summary>
            /// The reference used in power-specific operations; will mirror what the pulse analyzer uses 'base power units' Dbm, DbmV, or Dbw.
            /// </summary>
            public UnitsType PowerUnits
                {
                set
                    {
                    using(this.ISDB.BeginImplicitTransaction())
                        {
                        bool ispower = UnitsTypeHelper.IsPower(value);
                        if (ispower != m_isPowerUnits)
                            {
                            m_isPowerUnits = ispower;
                            Changed(ChangeReason.ValueChanged);
                            }
                        }
                    }
                }
            /// <summary>
            /// This method adds a result to the array, and adds the extra value to the watts value.
            /// </summary>
            public override void AddElement(double val)
                {
                base.AddElement(val);
                // The watts list grows along with the base array, so the same index addresses
                // both.
                m_valuesWatts.Add(val);
                }

            /// <summary>
            /// This method removes the last element.
            /// </summary>
            public override void RemoveElement()
                {
                base.RemoveElement();
                if (m_valuesWatts.Count > 0)
                    m_valuesWatts.RemoveAt(m_valuesWatts.Count - 1);
                }

            /// <summary>
            /// Get the value.
            /// </summary>
            protected override double GetValue(UnitsType units, int index)
                {
                if (m_isPowerUnits)
                    {
                    // In power units the value is taken from the separately kept watts value
                    // rather than converted from the volts result.
                    return ConvertOut(m_valuesWatts[index], units);
                    }
                else
                    return base.GetValue(units, index);
                }

            /// <summary>
            /// Set watts.
            /// </summary>
            public SetVal SetWattsValue(double val, AcquisitionTimeSpan timeSpan, UnitsType units, int pulseIndex)
                {
                using(this.ISDB.BeginImplicitTransaction())
                    {
                    if (pulseIndex >= 0 && pulseIndex < m_valuesWatts.Count)
                        {
                        m_valuesWatts[pulseIndex] = val;
                        return SetVal.OK;
                        }
                    return SetVal.NoChange;
                    }
                }
            /// <summary>
            /// Invalidate watts.
            /// </summary>
            public void InvalidateWattsValue(int pulseIndex)
                {
                using(this.ISDB.BeginImplicitTransaction())
                    {
                    if (pulseIndex >= 0 && pulseIndex < m_valuesWatts.Count)
                        {
                        m_valuesWatts[pulseIndex] = ScalarResult.InvalidValue;
                        }
                    }
                }

            /// <summary>
            /// Conversion out with dB.
            /// </summary>
            /// <param name="index"></param>
            /// <returns></returns>
            protected override string[] ToStrings(int index)
                {
                string[] ret = null;
                // An invalid watts value is shown as "--" only while the units are power units.
                if (m_isPowerUnits && index >= 0 && index < m_valuesWatts.Count && m_valuesWatts[index] == ScalarResult.InvalidValue)
                    {
                    ret = new string[2];
                    ret[0] = "--";
                    ret[1] = BaseUnits.ToString();
                    }
                else
                    ret = base.ToStrings(index);
                AppendUnits(ret);
                return ret;
                }
            /// <summary>
            ///  Conversion out with dB.
            /// </summary>
            /// <param name="index"></param>
            /// <returns></returns>
            protected override string[] ToStrings(MetricPrefix prefix, RoundMode mode, int numDigits, int index)
                {
                string[] ret;
                if (m_isPowerUnits && index >= 0 && index < m_valuesWatts.Count && m_valuesWatts[index] == ScalarResult.InvalidValue)
                    {
                    ret = new string[2];
                    ret[0] = "--";
                    ret[1] = BaseUnits.ToString();
                    }
                else
                    ret = base.ToStrings(prefix, mode, numDigits, index);
                AppendUnits(ret);
                return ret;
                }
            private void AppendUnits(string[] ret)
                {
                if (m_isPowerUnits)
                    {
                    // The unit suffix depends only on whether power units are active.
                    ret[1] = ret[1] + "W";
                    return;
                    }
                ret[1] = ret[1] + "V";
                }
            }

        /// <summary>
        /// This class represents a scalar result that is a power value, but has both V and W values, and exists in both the V and W unit attributes as requested.
        /// The estimator classes always keep track of both V and W values, even though the displayed value could be a conversion of one of them.  That way we preserve precision.
        /// This class is different than a regular scalar result, because it has converts on demand using the W value when possible, rather than the V value.
        /// </summary>
        public class OvershootScalarResultArrayCell : RippleScalarResultArrayCell
            {
            /// <summary>
            /// Constructor.
            /// </summary>
            /// <param name="db"></param>
            /// <param name="cellName"></param>
            /// <param name="internalUnits"></param>
            public OvershootScalarResultArrayCell(InstrumentStateDatabase db, string cellName, UnitsType internalUnits) : base(db, cellName, internalUnits)
                {
                }
            /// <summary>
            /// Constructor.
            /// </summary>
            /// <param name="db"></param>
            /// <param name="cellName"></param>
            /// <param name="info"></param>
            public OvershootScalarResultArrayCell(InstrumentStateDatabase db, string cellName, ResultLimitInformation info)
                : base(db, cellName, info)
                {
                }
            }

        /// <summary>
        /// Special for average tx power (power only).
        /// </summary>
        public class AverageTxResultArrayCell : ScalarResultArrayCell
            {
            /// <summary>
            /// Constructor.
            /// </summary>
            /// <param name="db"></param>
            /// <param name="cellName"></param>
            /// <param name="internalUnits"></param>
            public AverageTxResultArrayCell(InstrumentStateDatabase db, string cellName, UnitsType internalUnits) : base(db, cellName, internalUnits)
                {
                }

            /// <summary>
            /// Constructor.
            /// </summary>
            /// <param name="db"></param>
            /// <param name="cellName"></param>
            /// <param name="info"></param>
            public AverageTxResultArrayCell(InstrumentStateDatabase db, string cellName, ResultLimitInformation info)
                : base(db, cellName, info)
                {
                }

            /// <summary>
            /// Adds the power condition.
            /// </summary>
            /// <param name="index"></param>
            /// <returns></returns>
            protected override bool IsValid(int index)
                {
                // Average transmitted power is valid only while the base units are a power unit.
                return UnitsTypeHelper.IsPower(BaseUnits) && base.IsValid(index);
                }
            }


        #region Private types and enums...

        /// <summary>
        /// Private class just to store intensity vector information compactly.
        /// </summary>
        private class IntensityVector
            {
            public FloatArray Vector;
            public UIntArray Indexes;
            public bool Valid;
            public long FragmentStart;
            public long FragmentEnd;
            public long VectorStart;
            public long VectorEnd;

            public IntensityVector()
                {
                this.Vector = new FloatArray();
                this.Indexes = new UIntArray();
                this.Valid = false;
                }
            public void Clear()
                {
                this.Vector.Count = 0;
                this.Indexes.Count = 0;
                this.Valid = false;
                }
            }
        /// <summary>
        /// Private class to store pulse details; with some properties that cannot be passed back to analysis libraries.
        /// </summary>
        private class SinglePulseDetails
            {
            public PulseDetails Details;
            public int FragmentIndex, RecordsetId;
            public long FragmentOffset;

            public FloatArray FreqDeviation;
            public FloatArray PhaseDeviation;
            public FloatArray FreqError;
            public FloatArray PhaseError;
            public FloatArray ImpulseResponse;

            public SinglePulseDetails()
                {
                FreqDeviation = new FloatArray();
                PhaseDeviation = new FloatArray();
                FreqError = new FloatArray();
                PhaseError = new FloatArray();
                ImpulseResponse = new FloatArray();
                }
            public void Invalidate()
                {
                Details.Invalidate();
                }
            }
        enum IntensityVectorPoint
            {
            BeforeRise,
            BeforeFall,
            AfterFall,
            AfterRise,
            }
        #endregion
        }
    }
