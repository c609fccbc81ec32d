/*
 * Turns the unwrapped trace of a digital demodulation measurement into trellis diagram data. Each
 * sample gets a horizontal position in symbols, folded into a window hScale symbols wide, and a
 * vertical value shifted by a multiple of a wrap range so that each sweep starts near zero.
 * CreateChildren must run before CreateDependencies and Update, because both use the cells it
 * creates. Update copies the measurement's symbol offset when the unwrapped trace changes. It then
 * rebuilds three reusable waveforms whenever the scale, offset, symbol offset or either unwrapped
 * trace changes, and publishes them with the unwrapped trace's acquisition span.
 */
using System;
using Zalrotor.RF.RSA.Server;
using Zalrotor.RF.RSA.Shared;
using Zalrotor.RF.Lancer.PluginsShared;

namespace Zalrotor.RF.Lancer.GPDigitalDemodAnalysis {
    public class TrellisDiagramResultCells : DiagramResultCells, ITrellisDiagramResults {
        

        private WaveformCell m_traceForWrap;
        private EnumCell<GPModulationType> m_modType;
        private WaveformCell m_unwrappedTrace;
        private WaveformCell m_unwrappedTraceAtSymbolMiddle;
        /// <summary>
        /// These are reusable buffers that Update resizes and refills on each pass before handing
        /// them to ResultTrace, TraceForWrap and MaxOnlyResultTrace.
        /// </summary>
        private ImplicitXWaveform m_waveform = new ImplicitXWaveform(0, true);
        private ImplicitXWaveform m_waveformForWrap = new ImplicitXWaveform(0, true);
        private ImplicitXWaveform m_maxOnlyWaveform = new ImplicitXWaveform(0, false);


        public TrellisDiagramResultCells(InstrumentStateDatabase db, string name, IAnalysis analysis, IDiagramMeasurementInformation measInfo
                                   , GPDigitalDemodMeasurement measurement, DiagramParameterCells paramCells)
            : base(db, name, analysis, measInfo, measurement, paramCells) {
        }

        #region ITrellisDiagramResults Members

        public IWaveformResult TraceForWrap
        {
            get { return m_traceForWrap; }
        }

        public IEnumParameter<GPModulationType> ModulationType
        {
            get { return m_modType; }
        }

        /// <summary>
        /// Returns the spacing between horizontal graticule lines, which the trellis graticule
        /// renderer reads on each modulation change: π/4 DQPSK gets 180; GFSK, 4-FSK and D8PSK get
        /// 45; every other type gets 90.
        /// </summary>
        public double GetVerticalGridStep(GPModulationType modType)
        {
            switch (modType)
            {
                case GPModulationType.PIOverFourDQPSK:
                    return 180.0;
                case GPModulationType.Gfsk:
                    return 45.0;
                case GPModulationType.MSK_HP:
                    return 90.0;
                case GPModulationType.FSK4:
                    return 45.0;
                case GPModulationType.QPSK:
                    return 90.0;
                case GPModulationType.D8PSK:
                    return 45.0;
                case GPModulationType.BPSK:
					return 90.0;
                default:
                    return 90.0;
            }
        }

        public IWaveformResult UnwrappedTrace
        {
            get { return m_unwrappedTrace; }
        }

        public IWaveformResult UnwrappedTraceAtSymbolMiddle
        {
            get { return m_unwrappedTraceAtSymbolMiddle; }
        }
        #endregion

        public override void CreateChildren()
        {
            base.CreateChildren();

            ImplicitXWaveform wfmForWrap = new ImplicitXWaveform(0, true);
            m_traceForWrap = new WaveformCell(ISDB, "traceForWrap", wfmForWrap, MarkerX.Time, new TraceCells(ISDB, "traceForWrap", "Trace For Wrap", TraceSelection.None, false, true));
            m_traceForWrap.SaveSubsetMembershipDontInherit = SaveSubset.SelectedResults;
            AddChild(m_traceForWrap);

            // Starts at BPSK and is not saved with the state.
            m_modType = new EnumCell<GPModulationType>(ISDB, "modType", GPModulationType.BPSK, GPModulationType.BPSK);
            m_modType.Savable = false;
            AddChild(m_modType);

            ImplicitXWaveform wfm = new ImplicitXWaveform(0, false);
            m_unwrappedTrace = new WaveformCell(ISDB, "unwrappedTrace", wfm, MarkerX.Time, new TraceCells(ISDB, "unwrappedTrace", "Unwrapped Trace", TraceSelection.None, false, true));
            m_unwrappedTrace.SaveSubsetMembershipDontInherit = SaveSubset.SelectedResults;
            AddChild(m_unwrappedTrace);

            wfm = new ImplicitXWaveform(0, false);
            m_unwrappedTraceAtSymbolMiddle = new WaveformCell(ISDB, "unwrappedTraceAtSymbolMiddle"
                                                    , wfm, MarkerX.Time, new TraceCells(ISDB, "unwrappedTraceAtSymbolMiddle", "Unwrapped Trace At Symbol Middle", TraceSelection.None, false, true));
            m_unwrappedTraceAtSymbolMiddle.SaveSubsetMembershipDontInherit = SaveSubset.SelectedResults;
            AddChild(m_unwrappedTraceAtSymbolMiddle);
        }

        public override void CreateDependencies()
        {
            base.CreateDependencies();
            // Each cell listed here is also tested in Update's rebuild condition, so a change to
            // any one of them causes a rebuild.
            MakeDependentOn(this.Measurement.Parameters.DiagramHorizontalScale);
            MakeDependentOn(this.Measurement.Parameters.DiagramHorizontalOffset);
            MakeDependentOn(m_symbolOffset);
            MakeDependentOn(m_unwrappedTraceAtSymbolMiddle);
            MakeDependentOn(m_unwrappedTrace);
        }

		public override void Update()
		{
			base.Update();
			// A fresh unwrapped trace brings a new symbol offset from the measurement's results.
			// It is copied before the rebuild so the new trace is aligned with the matching
			// offset.
			if (ISDB.ParameterChangeReasonIncludes(m_unwrappedTrace, ChangeReason.ValueChanged))
			{
				m_symbolOffset.SetValue(this.Measurement.ResultCells.SymbolOffset.Value
										, this.Measurement.ResultCells.SymbolOffset.TimeSpan);
			}

			if (   ISDB.ParameterChangeReasonIncludes(this.Measurement.Parameters.DiagramHorizontalScale, ChangeReason.ValueChanged)
				|| ISDB.ParameterChangeReasonIncludes(this.Measurement.Parameters.DiagramHorizontalOffset, ChangeReason.ValueChanged)
				|| ISDB.ParameterChangeReasonIncludes(m_symbolOffset, ChangeReason.ValueChanged)
				|| ISDB.ParameterChangeReasonIncludes(m_unwrappedTraceAtSymbolMiddle, ChangeReason.ValueChanged)
				|| ISDB.ParameterChangeReasonIncludes(this.m_unwrappedTrace, ChangeReason.ValueChanged))
			{
				// An invalid trace leaves the published traces as they were.
				if (m_unwrappedTrace.Status != ResultStatus.Invalid)
				{
					// -[ Get Names of Cells To Use In The Calculation ]--------
					int m_unwrappedTraceWFMCount = m_unwrappedTrace.Count;
					int m_unwrappedTraceAtSymbolMiddleWFMCount = m_unwrappedTraceAtSymbolMiddle.Count;
					double unWrappedXStart;
					double unWrappedXStop;
					m_unwrappedTrace.GetXRange(out unWrappedXStart, out unWrappedXStop);
					AcquisitionTimeSpan acqSpan = this.m_unwrappedTrace.TimeSpan;
					double hScale = this.Measurement.Parameters.DiagramHorizontalScale.Value;
					double hOffset = this.Measurement.Parameters.DiagramHorizontalOffset.Value;
					GPModulationType modulationType = this.m_modType.Value;


                    // -[ Get Symbol Values and Display Window Width ]----------
                    double x_increment = PointsPerSymbol.Value;
					double symbolOffset = this.m_symbolOffset.Value;

					// overlapIndex is the sample nearest the symbol offset: with a trace from 0 to
					// 99 µs over 100 points (1 µs spacing) and an offset of 3 µs, it is 3, so the
					// diagram starts 3 samples in.
					int overlapIndex = RSAMath.RoundInt((symbolOffset - unWrappedXStart) / ((unWrappedXStop - unWrappedXStart) / (m_unwrappedTraceWFMCount - 1)));

					int destinationCount = 0;
					// The offset must fall within the first symbol, from 0 to PointsPerSymbol
					// samples in. Otherwise, or if fewer than two samples would remain, the count
					// stays 0 and empty waveforms are published.
					if (overlapIndex >= 0 && overlapIndex <= x_increment)
					{
						destinationCount = m_unwrappedTraceWFMCount - overlapIndex;

						// Make sure that we'll have at least two points in the destination waveform.
						if (destinationCount < 2 || m_unwrappedTraceWFMCount < destinationCount)
						{
							destinationCount = 0;
						}
					}

					// Setup the destination waveform.
					this.m_waveform.SetCount(destinationCount);
					this.m_waveformForWrap.SetCount(destinationCount);
					this.m_maxOnlyWaveform.SetCount(destinationCount);
					if (destinationCount > 0) // if count is zero then skip calculated values.
					{
						// The output X axis runs in seconds from the symbol offset to the end of
						// the unwrapped trace.
						m_waveform.SetXScaling(symbolOffset, unWrappedXStop, UnitsType.s);
						m_waveformForWrap.SetXScaling(symbolOffset, unWrappedXStop, UnitsType.s);
						WaveformPoint point = new WaveformPoint();
						m_maxOnlyWaveform.SetXScaling(symbolOffset, unWrappedXStop, UnitsType.s);
						WaveformPoint maxPoint = new WaveformPoint();

						// -[ Get Wrap Value For Vertical ]-------
						double verticalWrapRange = GetVerticalWrapRange(m_modType.Value);
						// -[ Create Simplified Trellis Diagram ]---------------
						double offset = 0.0;
						// offset is the multiple of the wrap range subtracted during the current
						// sweep; it is recomputed only at window starts, so it holds for a whole
						// sweep.
						for (int x = 0; x < destinationCount; x++)
						{
							// This is the position in symbols within the window: with 8 points per
							// symbol and hScale 2, the window is 16 samples, so x 20 gives 4 / 8 =
							// 0.5.
							float point_yMinimum = (float)((x % (x_increment * hScale)) / x_increment);
							float point_yMaximum = this.m_unwrappedTrace[overlapIndex + x].yMaximum;
							float actualDiffFromOffset = (float)(point_yMaximum - offset);
							// True at the first sample of each window (x 0, 16, 32 in the example
							// above), which starts a new sweep.
							if (Math.Round(point_yMinimum * x_increment) == 0)
							{
								// A window start after the first is placed at hScale (the right
								// edge when hOffset is 0), so it closes the previous sweep.
								if (x > 0)
								{
									// Add offset because of modulation filter.
									point_yMinimum += (float)hScale;
								}

								if (modulationType == GPModulationType.PIOverTwoDBPSK)
								{
									// Pi/2 BPSK has two alternating constellations.
									offset = verticalWrapRange * Math.Floor(point_yMaximum / verticalWrapRange);
									// offset is first the largest multiple of the range not above
									// y; these tests move it to the nearest multiple. With range
									// 11.25, y 20 gives 11.25; the remaining 8.75 exceeds 5.625,
									// so offset becomes 22.5, leaving -2.5.
									if (point_yMaximum - offset < -verticalWrapRange / 2)
									{
										offset -= verticalWrapRange;
									}
									else if (point_yMaximum - offset > verticalWrapRange / 2)
									{
										offset += verticalWrapRange;
									}
								}
								else if (x_increment == 1)
								{
									// Hold test
									offset = verticalWrapRange * Math.Floor(point_yMaximum / verticalWrapRange);

									// Get index in array of next symbols.
									int ndx = (int)(x / (int)Math.Round(x_increment));
									// With one point per symbol, ndx is x itself. If the trace
									// rises toward the symbol-middle value, offset goes up one
									// range, so the sweep starts between -range and 0 instead of
									// between 0 and range.
									if (ndx < m_unwrappedTraceAtSymbolMiddleWFMCount)
									{
										// Get magnitude at the symbol middle.
										float unw_mainPoint = this.m_unwrappedTraceAtSymbolMiddle[ndx].yMaximum;

										// Check if change in slope.
										if (point_yMaximum < unw_mainPoint)
										{
											offset += verticalWrapRange;
										}
									}
								}
								else
								{
									// Dot the i's test.

									offset = verticalWrapRange * Math.Floor(point_yMaximum / verticalWrapRange);

									// Get index half a symbol ahead.
									int ndx = overlapIndex + x + (int)Math.Round(x_increment / 2);
									// Looks half a symbol ahead, which is 4 samples at 8 points
									// per symbol. For example, with range 90, y 200 and 230 ahead:
									// floor gives 180, and the rise lifts it to 270, so the sweep
									// starts at -70.
									if (ndx < m_unwrappedTraceWFMCount)
									{
										// Get magnitude half a symbol ahead.
										float unw_mainPoint = this.m_unwrappedTrace[ndx].yMaximum;

										// Check if change in slope.
										if (point_yMaximum < unw_mainPoint)
										{
											offset += verticalWrapRange;
										}
									}
								}

								// actualDiffFromOffset was computed before the offset update, and
								// only the very first sample recomputes it. Later window-start
								// samples therefore keep the previous sweep's offset in the main
								// and max-only traces.
								if (x == 0)
								{
									actualDiffFromOffset = (float)(point_yMaximum - offset);
								}
							}

							// Folds the position into the window from hOffset to hOffset + hScale
							// by at most one window width: with hOffset -0.5 and hScale 2, 1.75
							// becomes -0.25.
							if (point_yMinimum < hOffset)
							{
								point_yMinimum = point_yMinimum + (float)hScale;
							}
							if ((hOffset + hScale) < point_yMinimum)
							{
								point_yMinimum = point_yMinimum - (float)hScale;
							}

							point.yMinimum = point_yMinimum;
							point.yMaximum = actualDiffFromOffset;
							m_waveform.SetPoint(x, point);

							// The wrap trace always uses the current offset, so at window starts
							// after the first it differs from the main trace.
							point.yMaximum = (float)(point_yMaximum - offset);
							m_waveformForWrap.SetPoint(x, point);

							maxPoint.yMaximum = actualDiffFromOffset;
							m_maxOnlyWaveform.SetPoint(x, maxPoint);
						}
					}

					// Published even when the count is 0, so a rejected offset yields empty traces
					// rather than the previous ones.
					this.ResultTrace.SetValue(this.m_waveform, acqSpan);
					this.TraceForWrap.SetValue(this.m_waveformForWrap, acqSpan);
					this.MaxOnlyResultTrace.SetValue(this.m_maxOnlyWaveform, acqSpan);
				}
			}
		}

        /// <summary>
        /// Returns the height of one sweep band: 11.25 for π/2 DBPSK and 90 for every other type;
        /// the offsets in Update are always multiples of it.
        /// </summary>
        private double GetVerticalWrapRange(GPModulationType modType)
        {
			switch (modType)
			{
				case GPModulationType.PIOverTwoDBPSK:
					return 11.25;
				default:
					return 90.0;
			}
        }
    }
}
