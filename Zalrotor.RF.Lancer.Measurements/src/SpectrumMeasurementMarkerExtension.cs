/*
 * Adds one extra reading to spectrum measurement markers: the marker level plus the results'
 * noise-marker correction, named with the spectrum measurement's display name. The nested result
 * reads the marker and correction through its parent's internal properties each time a value is
 * requested. The extension hands that single result to the base during construction. While
 * MarkerNoiseMode is on, the result is shown in the table and the built-in marker results are
 * ignored.
 */
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.Measurements
{
    public class SpectrumMeasurementMarkerExtension : MeasurementMarkerExtensionBase
    {
        /// <summary>
        /// Reports the corrected value in dBm/Hz and deltas in dB; its interface members forward to
        /// the base class.
        /// </summary>
        public class dBmPerHzExtendedResult : ExtendedMarkerResultBase, IExtendedMarkerResult
        {
            public static string name = SpectrumAnalyzerMeasurement.DisplayName;
            SpectrumMeasurementMarkerExtension m_parent;

            public dBmPerHzExtendedResult(SpectrumMeasurementMarkerExtension parent):
                base(-1, RoundMode.Decimal, MetricPrefix.None, UnitsType.dB, true, true, name)
            {
                m_parent = parent;
            }

            public override bool ShowInTable
            {
                get
                {
                    return m_parent.MarkerNoiseMode.Value;
                }
            }

            protected override void GetValue(out double val, out bool valid)
            {
                GetExtendedValue(m_parent.Marker.YValue, out val, out valid);
            }
            protected override void GetDeltaValue(out double val, out bool valid)
            {
                // The same correction is added to the marker's delta value.
                GetExtendedValue(m_parent.Marker.DeltaYValue, out val, out valid);
            }

            protected override UnitsType GetUnits(bool delta)
            {
                if (delta)
                    return UnitsType.dB;
                return UnitsType.dBmPerHz;
            }

            /// <summary>
            /// Valid only for a dBm marker whose value is not WaveformPoint.InvalidValue; otherwise
            /// the raw value comes back with valid false. Example: a -70 dBm marker with a
            /// correction of -50 gives -120.
            /// </summary>
            void GetExtendedValue(double markerYValue, out double val, out bool valid)
            {
                valid = (m_parent.Marker.YUnits == UnitsType.dBm &&
                    markerYValue != Zalrotor.RF.RSA.Shared.WaveformPoint.InvalidValue);
                val = markerYValue;
                if (valid)
                {
                    val = markerYValue + m_parent.Results.NoiseMarkerCorrection.Value;
                }
            }

            #region IExtendedMarkerResult Members

            void IExtendedMarkerResult.GetValue(out bool updated, out double value)
            {
                base.GetValue(out updated, out value);
            }

            void IExtendedMarkerResult.GetDeltaValue(out bool updated, out double value)
            {
                base.GetDeltaValue(out updated, out value);
            }

            string IExtendedMarkerResult.Name
            {
                get { return base.Name; }
            }

            double IExtendedMarkerResult.Value
            {
                get { return base.Value; }
            }

            double IExtendedMarkerResult.DeltaValue
            {
                get { return base.DeltaValue; }
            }

            bool IExtendedMarkerResult.SupportsDelta
            {
                get { return base.SupportsDelta; }
            }

            #endregion
        }

        SpectrumAnalyzerResultCells m_results;
        ISpectrumAnalyzerParameters m_parameters;
        IMeasurementMarkerParameter m_marker;

        public SpectrumMeasurementMarkerExtension(ISpectrumAnalyzerResults results, ISpectrumAnalyzerParameters parameters, IMeasurementMarkerParameter marker)
            : base(false)
        {
            Initialize(results, parameters, marker);
        }

        internal IBooleanParameter MarkerNoiseMode
        {
            get { return m_parameters.MarkerNoiseMode; }
        }
        
        internal ISpectrumAnalyzerResults Results
        {
            get { return m_results; }
        }

        internal IMeasurementMarkerParameter Marker
        {
            get { return m_marker; }
        }

        public override bool IgnoreBuiltinResults
        {
            get
            {
                return m_parameters.MarkerNoiseMode.Value;
            }
        }
        void Initialize(ISpectrumAnalyzerResults results, ISpectrumAnalyzerParameters parameters, IMeasurementMarkerParameter marker)
        {
            // The `as` cast yields null when results is another type; Results returns this field.
            m_results = results as SpectrumAnalyzerResultCells;
	
            m_parameters = parameters;
            m_marker = marker;

            // A one-item list; the same result also goes to SetExtendedResults as its second
            // argument.
            IExtendedMarkerResult dBmPerHz_result = new dBmPerHzExtendedResult(this);
            IExtendedMarkerResult[] exResults = new IExtendedMarkerResult[]{dBmPerHz_result};

            this.SetExtendedResults(exResults, dBmPerHz_result);
        }
    }
}
