/*
 * Folds the measurement's unwrapped time-domain trace into an eye-style diagram whose width is a
 * chosen number of symbols. CreateChildren builds the FSK unit deviation, modulation type and
 * Q-offset cells plus two unwrapped source traces. CreateDependencies ties this cell to the
 * diagram scale, offset, symbol offset, Q-offset switch and unwrapped trace. Update maps each
 * source sample to a position inside that symbol window and writes I/Q or frequency-deviation
 * traces from four reusable waveform buffers. Two update functions switch the frequency-deviation
 * traces between Hz and unitless, depending on whether the modulation is FSK with a valid unit
 * deviation.
 */
using System;
using System.Diagnostics;
using Zalrotor.RF.RSA.Shared;
using Zalrotor.RF.RSA.Server;
using Zalrotor.RF.Lancer.PluginsShared;


namespace Zalrotor.RF.Lancer.GPDigitalDemodAnalysis
{
    public class IQDiagramResultCells : DiagramResultCells, IIQDiagramResults
    {
        #region IIQDiagramResults Members

        /// <summary>
        /// ITrace, QTrace and FreqDevTrace expose the base class trace cells; Update fills ITrace
        /// and QTrace for non-FSK modulation and FreqDevTrace for FSK.
        /// </summary>
        public IWaveformResult ITrace
        {
            get { return m_trace; }
        }

        public IWaveformResult QTrace
        {
            get { return m_trace2; }
        }

        #endregion

        #region IIQDiagramResults Members

        public IWaveformResult FreqDevTrace
        {
            get { return m_trace3; }
        }

        /// <summary>
        /// Interface callers get the IScalarResult view, while the public FSKUnitDeviation property
        /// below returns the same object as its concrete ScalarResultCell type.
        /// </summary>
        IScalarResult IIQDiagramResults.FSKUnitDeviation
        {
            get
            {
                return m_fskunitdeviation;
            }
        }

        /// <summary>
        /// Both helpers defer to the measurement parameters, so FSK classification comes from one
        /// place for Update and both update functions.
        /// </summary>
        public bool IsFSK( GPModulationType modType )
        {
            return Measurement.Parameters.IsFSK( modType );
        }

        public int GetFSKNumber( GPModulationType modType )
        {
            return Measurement.Parameters.GetFSKNumber( modType );
        }

        public IBooleanParameter IsRemovedQOffset
        {
            get
            {
                return m_isRemovedQOffset;
            }
        }

        /// <summary>
        /// As with FSKUnitDeviation, interface callers get the parameter view and the public
        /// ModulationType property returns the concrete EnumCell.
        /// </summary>
        IEnumParameter<GPModulationType> IIQDiagramResults.ModulationType
        {
            get
            {
                return m_modType;
            }
        }



        public ScalarResultCell FSKUnitDeviation
        {
            get { return m_fskunitdeviation; }
        }
        public EnumCell<GPModulationType> ModulationType
        {
            get { return m_modType; }
        }

        public IWaveformResult UnwrappedTrace
        {
            get { return m_unwrappedTrace; }
        }

        public IWaveformResult UnwrappedTraceRemovedQOffset
        {
            get { return m_unwrappedTraceRemovedQOffset; }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// The four buffers start with zero points and are resized with SetCount on every fold in
        /// Update, so they are reused rather than rebuilt; the max-only pair gets false instead of
        /// true as the second argument.
        /// </summary>
        public IQDiagramResultCells( InstrumentStateDatabase db, string name,
            IAnalysis analysis, IDiagramMeasurementInformation measInfo,
            GPDigitalDemodMeasurement measurement, DiagramParameterCells paramCells )
            : base( db, name, analysis, measInfo, measurement, paramCells )
        {
            m_waveform = new ImplicitXWaveform(0, true);
            m_waveform2 = new ImplicitXWaveform(0, true);
            m_maxOnlyWaveform = new ImplicitXWaveform(0, false);
            m_maxOnlyWaveform2 = new ImplicitXWaveform(0, false);
        }//constructor

        public override void CreateChildren()
        {
            base.CreateChildren();
            // This cell, the modulation type and the Q-offset flag are marked not savable, so they
            // stay out of saved state.
            m_fskunitdeviation = new ScalarResultCell(ISDB, ("fskunitdeviation"));
            m_fskunitdeviation.SetDisplayAttributes(new DisplayAttributes("FSK Unit Deviation",
                                                    UnitsType.None, MetricPrefix.None, RoundMode.None, 4));
            m_fskunitdeviation.Savable = false;
            AddChild(m_fskunitdeviation);

            // One converter built on the unit deviation cell is shared by both frequency-deviation
            // traces, so both rescale from the same value, with Hz as their base Y unit.
            FSKResultConverter FSKConverter = new FSKResultConverter(m_fskunitdeviation);
            m_trace3.InitializeDynamicYUnits(FSKConverter, UnitsType.Hz);
            m_trace3.SetYDisplayAttributes(new DisplayAttributes(String.Empty, UnitsType.Hz, MetricPrefix.None,
                RoundMode.None, 3));
            // The Y display of this trace is switched between Hz and unitless by
            // UpdateFreqDevTrace.
            m_trace3.UpdateFunction = new Cell.CellUpdateFunction(UpdateFreqDevTrace);
            
            m_maxOnlyTrace3.InitializeDynamicYUnits(FSKConverter, UnitsType.Hz);
            m_maxOnlyTrace3.UpdateFunction = new Cell.CellUpdateFunction(UpdateMaxOnlyResultTrace3);

            // OQPSK is given as both initial values.
            m_modType = new EnumCell<GPModulationType>( ISDB, "modType",
                GPModulationType.OQPSK, GPModulationType.OQPSK );
            m_modType.Savable = false;
            AddChild( m_modType );

            m_isRemovedQOffset = new BooleanCell( ISDB, "isRemovedQOffset", false, false );
            m_isRemovedQOffset.Savable = false;
            AddChild( m_isRemovedQOffset );

            ImplicitXWaveform unwrappedTraceWaveform = new ImplicitXWaveform(0, true);
            TraceCells unwrappedTraceCells = new TraceCells( ISDB, "unwrappedTrace", "Unwrapped Trace",
                TraceSelection.Default, false, true );
            m_unwrappedTrace = new WaveformCell( ISDB, "unwrappedTrace", unwrappedTraceWaveform,
                MarkerX.Time, unwrappedTraceCells );
            // Both unwrapped traces are put in the Result save subset directly instead of
            // inheriting membership from the parent.
            m_unwrappedTrace.SaveSubsetMembershipDontInherit = SaveSubset.Result;
            AddChild( m_unwrappedTrace );

            unwrappedTraceWaveform = new ImplicitXWaveform(0, true);
            unwrappedTraceCells = new TraceCells( ISDB, "unwrappedTraceRemovedQOffset", "Unwrapped Trace Removed Q Offset",
                TraceSelection.Default, false, true );
            m_unwrappedTraceRemovedQOffset = new WaveformCell( ISDB, "unwrappedTraceRemovedQOffset",
                unwrappedTraceWaveform, MarkerX.Time, unwrappedTraceCells );
            m_unwrappedTraceRemovedQOffset.SaveSubsetMembershipDontInherit = SaveSubset.Result;
            AddChild( m_unwrappedTraceRemovedQOffset );
        }//CreateChildren

        public override void CreateDependencies()
        {
            base.CreateDependencies();
            // Update re-folds the diagram when any of these change; the Q-offset-removed trace is
            // not a dependency and is only read during the fold.
            MakeDependentOn( Measurement.Parameters.DiagramHorizontalScale );
            MakeDependentOn( Measurement.Parameters.DiagramHorizontalOffset );
            MakeDependentOn( m_symbolOffset );
            MakeDependentOn( Measurement.Parameters.RemoveQOffset );
            MakeDependentOn( m_unwrappedTrace );

            // Each frequency-deviation trace depends on itself as well as on modulation type and
            // unit deviation, so its update function also reacts to a new trace value.
            m_trace3.MakeDependentOn(m_trace3);
            m_trace3.MakeDependentOn( m_modType );
            m_trace3.MakeDependentOn(m_fskunitdeviation);

            m_maxOnlyTrace3.MakeDependentOn(m_maxOnlyTrace3);
            m_maxOnlyTrace3.MakeDependentOn( m_modType );
            m_maxOnlyTrace3.MakeDependentOn(m_fskunitdeviation);
        }//CreateDependencies

        public override void Update()
        {
            base.Update();
            // A new unwrapped trace brings a new symbol offset, copied from the measurement
            // results before the fold below reads m_symbolOffset.
            if( ISDB.ParameterChangeReasonIncludes( m_unwrappedTrace, ChangeReason.ValueChanged ) )
            {
                m_symbolOffset.SetValue( Measurement.ResultCells.SymbolOffset.Value,
                    Measurement.ResultCells.SymbolOffset.TimeSpan );
            }

            if(ISDB.ParameterChangeReasonIncludes(Measurement.Parameters.DiagramHorizontalScale, ChangeReason.ValueChanged)
                || ISDB.ParameterChangeReasonIncludes(Measurement.Parameters.DiagramHorizontalOffset, ChangeReason.ValueChanged)
                || ISDB.ParameterChangeReasonIncludes(m_symbolOffset, ChangeReason.ValueChanged)
                || ISDB.ParameterChangeReasonIncludes(Measurement.Parameters.RemoveQOffset, ChangeReason.ValueChanged)
                || ISDB.ParameterChangeReasonIncludes(m_unwrappedTrace, ChangeReason.ValueChanged) )
            {
                // On an invalid source trace or a zero unit deviation the output traces keep
                // whatever they held before.
                if( m_unwrappedTrace.Status == ResultStatus.Invalid )
                {
                    return;
                }
                // A zero unit deviation means there are no symbols, so there is nothing to fold.
                if (m_fskunitdeviation.Value == 0) // Needed for measurements with no symbols, like Rise And Fall time
                {
                    return;
                }
                WaveformCell trace;
                // The Q-offset-removed trace is used only when requested and non-empty; otherwise
                // the plain unwrapped trace is folded, and m_isRemovedQOffset records which one
                // was used.
                if( Measurement.Parameters.RemoveQOffset.Value && 0 < m_unwrappedTraceRemovedQOffset.Count )
                {
                    trace = m_unwrappedTraceRemovedQOffset;
                    m_isRemovedQOffset.SetValue(true);
                }
                else
                {
                    trace = m_unwrappedTrace;
                    m_isRemovedQOffset.SetValue(false);
                }

                int count = trace.Count;
                double xStart, xStop;
                trace.GetXRange( out xStart, out xStop );
                AcquisitionTimeSpan timeSpan = trace.TimeSpan;
                double horizontalScale = Measurement.Parameters.DiagramHorizontalScale.Value;
                double horizontalOffset = Measurement.Parameters.DiagramHorizontalOffset.Value;
                double PPS = this.PointsPerSymbol.Value;
                // Converts the symbol-offset time to a sample index using the spacing
                // (xStop-xStart)/(count-1). Example: xStart 0, xStop 1 ms and 1001 samples give 1
                // µs spacing, so a 3 µs offset gives index 3. An index below zero or beyond one
                // symbol (PPS) aborts the fold.
                int firstIndex = RSAMath.RoundInt( (m_symbolOffset.Value - xStart) / ((xStop - xStart) / (count - 1)) );
                if( firstIndex < 0 || PPS < firstIndex )
                {
                    return;
                }

                // Both output pairs take the source length and time axis, so sample i in each
                // buffer matches sample i of the source.
                m_waveform.SetCount(count);
                m_waveform2.SetCount(count);
                m_waveform.SetXScaling(xStart, xStop, UnitsType.s);
                m_waveform2.SetXScaling(xStart, xStop, UnitsType.s);
                WaveformPoint point = new WaveformPoint();

                m_maxOnlyWaveform.SetCount(count);
                m_maxOnlyWaveform2.SetCount(count);
                m_maxOnlyWaveform.SetXScaling(xStart, xStop, UnitsType.s);
                m_maxOnlyWaveform2.SetXScaling(xStart, xStop, UnitsType.s);
                WaveformPoint maxOnlyPoint = new WaveformPoint();

                for( int i = 0; i < count; i++ )
                {
                    // The remainder of (i-firstIndex) over PPS*horizontalScale samples, divided by
                    // PPS, is the sample's position in symbols. C# % keeps the sign of the
                    // dividend, so samples before firstIndex come out negative and are shifted by
                    // the offset check below.
                    float value = (float)( (i - firstIndex) % (PPS * horizontalScale) / PPS );
                    // A sample after the first that lands on a symbol boundary is moved up one
                    // window, to the right edge when the offset is zero, so it ends the previous
                    // sweep.
                    if( Math.Round( value * PPS ) == 0 && 0 < i )
                        value += (float)horizontalScale;
                    // Wraps the position into [horizontalOffset,
                    // horizontalOffset+horizontalScale]. Example with PPS 8, scale 2, offset 0,
                    // firstIndex 3: i=4 gives 1%16/8 = 0.125; i=19 gives 0, moved to the edge, so
                    // 2; i=2 gives -0.125, below the offset, so 1.875.
                    if( value < horizontalOffset )
                        value += (float)horizontalScale;
                    if( horizontalOffset + horizontalScale < value )
                        value -= (float)horizontalScale;

                    if(IsFSK(m_modType.Value))
                    {
                        // For FSK the x position is the folded value, and the y value holds the
                        // deviation sample, scaled for display by the dynamic y units.
                        point.yMinimum = value;
                    }
                    else
                    {
                        point.yMinimum = value;
                    }
                    // The folded position travels in yMinimum; m_waveform takes the source point's
                    // yMaximum and m_waveform2 its yMinimum, reusing one point object.
                    point.yMaximum = trace[i].yMaximum;
                    m_waveform.SetPoint( i, point );

                    point.yMaximum = trace[i].yMinimum;
                    m_waveform2.SetPoint( i, point );

                    // The max-only buffers carry only the sample value in yMaximum; no folded
                    // position is set on them.
                    maxOnlyPoint.yMaximum = trace[i].yMaximum;
                    m_maxOnlyWaveform.SetPoint(i, maxOnlyPoint);

                    maxOnlyPoint.yMaximum = trace[i].yMinimum;
                    m_maxOnlyWaveform2.SetPoint(i, maxOnlyPoint);
                }//for each point

                if(IsFSK(m_modType.Value))
                {
                    FreqDevTrace.SetValue(m_waveform, timeSpan);
                    MaxOnlyResultTrace3.SetValue(m_maxOnlyWaveform, timeSpan);
                }
                else
                {
                    ITrace.SetValue(m_waveform, timeSpan);
                    QTrace.SetValue(m_waveform2, timeSpan);

                    MaxOnlyResultTrace.SetValue(m_maxOnlyWaveform, timeSpan);
                    MaxOnlyResultTrace2.SetValue(m_maxOnlyWaveform2, timeSpan);
                }
            }//ISDB.ParameterChangeReason
        }//Update

        #endregion

        #region Private Methods

        /// <summary>
        /// For FSK with a valid unit deviation the Y axis becomes unitless with decimal rounding;
        /// otherwise it returns to Hz, the base unit given to InitializeDynamicYUnits.
        /// </summary>
        private void UpdateFreqDevTrace( Cell _cell )
        {
            if( ISDB.ParameterChangeReasonIncludes( m_trace3, ChangeReason.ValueChanged ) 
                || ISDB.ParameterChangeReasonIncludes(m_modType, ChangeReason.ValueChanged)
                || ISDB.ParameterChangeReasonIncludes(m_fskunitdeviation, ChangeReason.ValueChanged))
            {
                if ( this.IsFSK( m_modType.Value ) && ( m_fskunitdeviation.Value != ScalarResult.InvalidValue ) )
                {
                    m_trace3.SetYDisplayAttributes( new DisplayAttributes( String.Empty, UnitsType.None, MetricPrefix.None,
                        RoundMode.Decimal, 3 ) );
                }
                else
                {
                    m_trace3.SetYDisplayAttributes( new DisplayAttributes( String.Empty, UnitsType.Hz, MetricPrefix.None,
                        RoundMode.None, 3 ) );
                }
            }
        }

        /// <summary>
        /// Mirrors UpdateFreqDevTrace for the max-only trace, but sets only the Y units and leaves
        /// the display attributes alone.
        /// </summary>
        private void UpdateMaxOnlyResultTrace3(Cell _cell)
        {
            if (ISDB.ParameterChangeReasonIncludes(m_maxOnlyTrace3, ChangeReason.ValueChanged)
                || ISDB.ParameterChangeReasonIncludes(m_modType, ChangeReason.ValueChanged)
                || ISDB.ParameterChangeReasonIncludes(m_fskunitdeviation, ChangeReason.ValueChanged))
            {
                UnitsType units;
                if (this.IsFSK(m_modType.Value) && (m_fskunitdeviation.Value != ScalarResult.InvalidValue))
                {
                    units = UnitsType.None;
                }
                else
                {
                    units = UnitsType.Hz;
                }
                m_maxOnlyTrace3.SetYUnits(units);
            }
        }

        #endregion


        #region Data Members

        private WaveformCell m_unwrappedTrace;
        private WaveformCell m_unwrappedTraceRemovedQOffset;
        /// <summary>
        /// Scratch buffers for Update: the first pair carry folded position plus value, the
        /// max-only pair carry values only.
        /// </summary>
        private ImplicitXWaveform m_waveform;
        private ImplicitXWaveform m_waveform2;
        private ImplicitXWaveform m_maxOnlyWaveform;
        private ImplicitXWaveform m_maxOnlyWaveform2;
        /// <summary>
        /// Scale for the FSK traces; a value of zero makes Update skip the fold.
        /// </summary>
        private ScalarResultCell m_fskunitdeviation;
        private BooleanCell m_isRemovedQOffset;
        private EnumCell<GPModulationType> m_modType;

        #endregion
    }//class
}//namespace
