/*
 * Builds the DPX trace parameter tree: a bitmap, max, min and average traces, a math trace, a
 * hidden flag for whether the hardware supports independent traces, and enum cells holding the
 * processing choice of each trace. CreateChildren, run from the constructor, creates every cell,
 * adds it as a child and files each trace under its track index in m_traces. CreateDependencies
 * subscribes this composite to the independence flag, so Update runs when that flag changes.
 * Update then reconfigures the three traces and, while independence is unsupported, keeps the max
 * and min processing values equal.
 */
using System;
using Zalrotor.RF.RSA.Shared;
using Zalrotor.RF.RSA.Server;
using Zalrotor.RF.Lancer.PluginsShared;


namespace Zalrotor.RF.Lancer.Measurements
{

    public class DPSATracesCells : CompositeCell, IDPSATraces
    {
        private DPSABitmapParametersCells m_bitmap;
        private DPSATraceParametersCells m_trace1;
        private DPSATraceParametersCells m_trace2;
        private DPSATraceParametersCells m_trace3;
        private MathTraceCells m_traceMath;
        private TraceCells[] m_traces;
        private BooleanCell m_supportsIndependentTraces;

        /// <summary>
        /// Processing type shared by the max and min traces.
        /// </summary>
        private EnumCell<TraceProcessing> processingMinMax;

        /// <summary>
        /// Processing cells handed to the max and min traces; Update mirrors each into the other
        /// while lockMinMaxProcessing is true.
        /// </summary>
        private EnumCell<TraceProcessing> processing1;
        private EnumCell<TraceProcessing> processing2;
        /// <summary>
        /// Starts true, so mirroring is on before the flag is first seen; Update sets it to the
        /// inverse of the independence flag each time that flag changes.
        /// </summary>
        private bool lockMinMaxProcessing = true;

        public DPSATracesCells(InstrumentStateDatabase db, string name)
            : base(db, name)
        {
            ChildrenInheritSaveSubsetMembership = true;
            CreateChildren();
        }

        #region IDPSATraces Members

        IDPSABitmapParameters IDPSATraces.BitmapTrace
        {
            get { return m_bitmap; }
        }

        IDPSATraceParameters IDPSATraces.Trace1
        {
            get { return m_trace1; }
        }

        IDPSATraceParameters IDPSATraces.Trace2
        {
            get { return m_trace2; }
        }

        IDPSATraceParameters IDPSATraces.Trace3
        {
            get { return m_trace3; }
        }

        IMathTraceParameters IDPSATraces.MathTrace
        {
            get { return m_traceMath; }
        }

        IBooleanParameter IDPSATraces.SupportsIndependentTraces
        {
            get { return m_supportsIndependentTraces; }
        }

        /// <summary>
        /// MaxTrace, MinTrace and AvgTrace return the same objects as Trace1, Trace2 and Trace3.
        /// </summary>
        IDPSATraceParameters IDPSATraces.MaxTrace
        {
            get { return m_trace1; }
        }

        IDPSATraceParameters IDPSATraces.MinTrace
        {
            get { return m_trace2; }
        }

        IDPSATraceParameters IDPSATraces.AvgTrace
        {
            get { return m_trace3; }
        }

        

        #endregion

        public override void CreateChildren()
        {
            base.CreateChildren();

			// Choices shared by processingMinMax, processing1 and processing2; processing3 is
			// narrowed below to None and Average.
			TraceProcessing[] processingChoices = new[]
			                                        {
				                                        TraceProcessing.None, 
				                                        TraceProcessing.MaxHold, 
				                                        TraceProcessing.Hold, 
				                                        TraceProcessing.Average
			                                        };

            // No trace is built on this cell; its value is only copied into processing1 and
            // processing2 when Update finds independence unsupported.
            processingMinMax = new EnumCell<TraceProcessing>(ISDB, Descriptors.TraceMinMaxProcessorName, TraceProcessing.None, TraceProcessing.None);
            processingMinMax.Range = processingChoices;
            AddChild(processingMinMax);

            // Create faux trace processing enum cells for each trace
            processing1 = new EnumCell<TraceProcessing>(ISDB, Descriptors.TraceProcessorNames[0], TraceProcessing.None, TraceProcessing.None);
            processing1.Range = processingChoices;
            this.AddChild(processing1);

            processing2 = new EnumCell<TraceProcessing>(ISDB, Descriptors.TraceProcessorNames[1], TraceProcessing.None, TraceProcessing.None);
            processing2.Range = processingChoices;
            this.AddChild(processing2);

		    // Kept only as a local, so Update never links the average trace's processing to the
		    // others.
		    EnumCell<TraceProcessing> processing3 = new EnumCell<TraceProcessing>(ISDB, Descriptors.TraceProcessorNames[2], TraceProcessing.None, TraceProcessing.None);
            processing3.Range = new TraceProcessing[] { TraceProcessing.None, TraceProcessing.Average };
		    this.AddChild(processing3);
            
            // DPx has the bitmap, three traces and the math trace.
            m_traces = new TraceCells[Descriptors.StandardTraceCount];

            // Create trace and math parameters
            m_bitmap = new DPSABitmapParametersCells(ISDB, Descriptors.TraceBitmapName,
                TraceSelection.Trace5,
                false,
                true);
            // Each trace is stored at its DPxLancerMeasurement track index, and Traces returns the
            // array in that index order.
            m_traces[DPxLancerMeasurement.BitmapTrackIndex] = m_bitmap;
            AddChild(m_bitmap);

            m_trace1 = new DPSATraceParametersCells(ISDB,
                Descriptors.TraceMaxName,
                Descriptors.TraceNames[0],
                TraceSelection.Trace1,
                false,
                true,
                processing1);
            m_traces[DPxLancerMeasurement.MaxTraceTrackIndex] = m_trace1;
            AddChild(m_trace1);

            m_trace2 = new DPSATraceParametersCells(ISDB,
                Descriptors.TraceMinName,
                Descriptors.TraceNames[1],
                TraceSelection.Trace2,
                false,
                false,
                processing2);
            m_traces[DPxLancerMeasurement.MinTraceTrackIndex] = m_trace2;
            AddChild(m_trace2);

            m_trace3 = new DPSATraceParametersCells(ISDB,
                Descriptors.TraceAvgName,
                Descriptors.TraceNames[2],
                TraceSelection.Trace3,
                false,
                false,
                processing3);
            m_traces[DPxLancerMeasurement.AvgTraceTrackIndex] = m_trace3;
            AddChild(m_trace3);

            // The math trace may take any of the three standard traces as a source.
            TraceSelection[] mathSources = new[] { TraceSelection.Trace1, TraceSelection.Trace2, TraceSelection.Trace3 };
            m_traceMath = new MathTraceCells(ISDB,
                Descriptors.TraceMathName,
                Descriptors.MathTraceName,
                TraceSelection.Trace4,
                DPSAResultCells.MathTraceFileExtension,
                false,
                false,
                mathSources,
                TraceSelection.Trace3,
                TraceSelection.Trace1);
            m_traces[DPxLancerMeasurement.MathTraceTrackIndex] = m_traceMath;
            AddChild(m_traceMath);

            // The flag is excluded from saving, touching and defaulting; Update only reacts when
            // its change reason includes ValueChanged.
            m_supportsIndependentTraces = new BooleanCell(ISDB, StorageKey.SupportsDPxIndependentTraces, false, false);
            m_supportsIndependentTraces.Savable = false;
            m_supportsIndependentTraces.Touchable = false;
            m_supportsIndependentTraces.Defaultable = false;
            m_supportsIndependentTraces.AlwaysChanged = true;
            AddChild(m_supportsIndependentTraces);
        }

        public override void CreateDependencies()
        {
            base.CreateDependencies();

            // Without this dependency, Update would not be invoked when the hardware flag changes,
            // and trace independence would never be configured.
            MakeDependentOn(m_supportsIndependentTraces);
        }

        public override void Update()
        {
            base.Update();

            // When the hardware changes, configure the traces in instrument setup Independences.
            if (ISDB.CellChangeReasonIncludes(m_supportsIndependentTraces, ChangeReason.ValueChanged))
            {
                bool supportsIndependentTraces = m_supportsIndependentTraces.Value;

                m_trace1.ConfigureTraceIndependence(supportsIndependentTraces);
                m_trace2.ConfigureTraceIndependence(supportsIndependentTraces);
                m_trace3.ConfigureTraceIndependence(supportsIndependentTraces);
                // Unsupported hardware means the max and min traces must share one processing
                // type.
                lockMinMaxProcessing = !supportsIndependentTraces;
                if (lockMinMaxProcessing)
                {
                    // Both cells are seeded from processingMinMax so they start equal before
                    // mirroring begins.
                    processing1.Value = processingMinMax.Value;
                    processing2.Value = processingMinMax.Value;
                    // Subscribing lets later edits to either cell reach the mirroring checks
                    // below. These dependencies are not removed when support returns; the lock
                    // flag alone then stops the mirroring.
                    MakeDependentOn(processing1);
                    MakeDependentOn(processing2);
                }
            }

            // Link min max processing if lockMinMaxProcessing is true.
            if ((ISDB.CellChangeReasonIncludes(processing1, ChangeReason.ValueChanged)) && lockMinMaxProcessing)
            {
                // If both cells changed in one pass, processing1 wins. For example, with MaxHold
                // and Average, this line makes both MaxHold, and the next check copies MaxHold
                // back.
                processing2.Value = processing1.Value;
            }

            if (ISDB.CellChangeReasonIncludes(processing2, ChangeReason.ValueChanged) && lockMinMaxProcessing)
            {
                processing1.Value = processing2.Value;
            }
        }

        #region ITraces Members

        public TraceCells[] Traces
        {
            get
            {
                // Return a copy of the traces array.
                TraceCells[] copy = new TraceCells[m_traces.Length];
                // Shallow copy: callers can replace slots without affecting m_traces, but the
                // trace cells themselves are shared.
                m_traces.CopyTo(copy, 0);
                return copy;
            }
        }

        #endregion
    }
}
