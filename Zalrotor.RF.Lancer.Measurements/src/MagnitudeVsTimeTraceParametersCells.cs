    using Zalrotor.RF.RSA.Server;
    using Zalrotor.RF.RSA.Shared;
    using Zalrotor.RF.Lancer.PluginsShared;

namespace Zalrotor.RF.Lancer.Measurements
{
        /// <summary>
        /// Trace parameter cells for a magnitude versus time trace; only the per-trace defaults for
        /// processing and detection differ from the base class.
        /// </summary>
        public class MagnitudeVsTimeTraceParametersCells : FunctionDetectionProcessedTraceCells, ISignalVsTimeTraceParameters
        {
            /// <summary>
            /// Initializes a new instance of the <see cref="MagnitudeVsTimeTraceParametersCells"/> class.
            /// </summary>
            /// <param name="db">The db.</param>
            /// <param name="name">The name.</param>
            /// <param name="description">The description.</param>
            /// <param name="trace">The trace.</param>
            /// <param name="saveExtension">The save extension.</param>
            /// <param name="recallExtension">The recall extension.</param>
            /// <param name="defaultActive">if set to <c>true</c> [default active].</param>
            /// <param name="defaultEnabled">if set to <c>true</c> [default enabled].</param>
            public MagnitudeVsTimeTraceParametersCells(InstrumentStateDatabase db, string name,
                string description, TraceSelection trace,
                string saveExtension, string recallExtension,
                bool defaultActive = false, bool defaultEnabled = false)

                : base(db, name, description, trace,
                saveExtension, recallExtension,
                defaultActive, defaultEnabled)
            {
            }


            #region IProcessedTraceParameters Members


            /// <summary>
            /// Gets the default processing.
            /// </summary>
            /// <value>The default processing.</value>
            protected override TraceProcessing DefaultProcessing
            {
                get
                {
                    // Defaults by trace: Trace2 adds with positive peak, Trace3 overwrites with
                    // average, and every other trace, Trace1 included, has no processing with
                    // positive peak.
                    if (this.Trace == TraceSelection.Trace2)
                    {
                        return TraceProcessing.Average;
                    }
                    else if (this.Trace == TraceSelection.Trace3)
                    {
                        return TraceProcessing.None;
                    }
                    else
                    {
                        return TraceProcessing.None;
                    }
                }
            }

            /// <summary>
            /// Gets the default detection.
            /// </summary>
            /// <value>The default detection.</value>
            protected override TraceDetection DefaultDetection
            {
                get
                {
                    // These cases must stay in step with DefaultProcessing so each trace gets a
                    // matching pair of defaults.
                    if (this.Trace == TraceSelection.Trace2)
                    {
                        return TraceDetection.PositivePeak;
                    }
                    else if (this.Trace == TraceSelection.Trace3)
                    {
                        return TraceDetection.Average;
                    }
                    else
                    {
                        return TraceDetection.PositivePeak;
                    }
                }
            }

            /// <summary>
            /// Gets the multi trace processing.
            /// </summary>
            /// <value>The multi trace processing.</value>
            public IEnumParameter<TraceProcessing> MultiTraceProcessing
            {
                get
                {
                    // m_multiTraceProcessing and m_detection are fields of the base class, exposed
                    // here to satisfy ISignalVsTimeTraceParameters.
                    return this.m_multiTraceProcessing;
                }
            }

            /// <summary>
            /// Gets the detection.
            /// </summary>
            /// <value>The detection.</value>
            public IEnumParameter<TraceDetection> Detection
            {
                get
                {
                    return this.m_detection;
                }
            }

            #endregion

        }

}
