/*
 * Builds the marker readouts shown for a constellation measurement: magnitude, phase, frequency,
 * symbol number and symbol. The constructor stores the results and parameters, decides once
 * whether the modulation is FSK, and hands five nested result objects to the base class. Each
 * nested result keeps a reference to this parent and reads the parent's current MeasurementMarker
 * whenever its value is asked for. When no marker is set, or its point is invalid, a result
 * reports the shared invalid value. The symbol result takes its index from the symbol number
 * result's Value and formats it as binary or hex through SymbolFormatter, using the parent's
 * parameters at format time.
 */
using System;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.GPDigitalDemodAnalysis
{
    public class ConstellationMeasurementMarkerExtension : MeasurementMarkerExtensionBase
    {
        #region Private Data

        /// <summary>
        /// The nested symbol number and symbol results read this field through their parent to look
        /// up values, so it must be set before any result is read.
        /// </summary>
        IConstellationResults m_results;
        /// <summary>
        /// Only the symbol result's ToString reads this field, and it does so on each call, so
        /// changes to readout mode or digit counts show on the next format.
        /// </summary>
        IGPDigitalDemodParameters m_parameters;

        #endregion Private Data

        #region Construction and Cleanup

        public ConstellationMeasurementMarkerExtension(IConstellationResults results, IGPDigitalDemodParameters parameters)
            : base(true)
        {
            // Called once from the constructor, so every nested result is created with a parent
            // whose fields are already set.
            Initialize(results, parameters);
        }

        private void Initialize(IConstellationResults results, IGPDigitalDemodParameters parameters)
        {
            m_results = results;
            m_parameters = parameters;
            // The modulation type read here is fixed for the lifetime of this extension; later
            // changes do not re-select which results are shown.
            bool fsk = m_results.IsFSK(m_results.ModulationType.Value);

            // The table order is magnitude, phase, frequency, symbol number, symbol.
            IExtendedMarkerResult[] otherResults = new IExtendedMarkerResult[5];
            // Magnitude and phase are only shown in the table for non-FSK modulation, and
            // frequency only for FSK.
            otherResults[0] = new MagnitudeExtendedResult(this, !fsk);
            otherResults[1] = new PhaseExtendedResult(this, !fsk);
            otherResults[2] = new FrequencyExtendedResult(this, fsk);

            // The symbol result reads its index from this symbol number result, so both share one
            // instance.
            SymbolNumberExtendedResult symbolNumberResult = new SymbolNumberExtendedResult(this);
            otherResults[3] = symbolNumberResult;
            // The symbol result keeps the same symbol number instance that sits in slot 3, so both
            // always agree on the current symbol.
            otherResults[4] = new SymbolExtendedResult(this, symbolNumberResult);

            // The symbol number result is handed to the base class as its own argument as well as
            // sitting in the array.
            base.SetExtendedResults(otherResults, symbolNumberResult);
        }

        #endregion Construction and Cleanup

        #region Extended Results

        public class MagnitudeExtendedResult : ExtendedMarkerResultBase, IExtendedMarkerResult, IDisposable
        {
            /// <summary>
            /// Passed to the base constructor when each instance is built, so reassigning this
            /// static field affects only results created afterwards.
            /// </summary>
            public static string name = "Const: Mag";

            ConstellationMeasurementMarkerExtension m_parent;

            /// <summary>
            /// Whether the value appears in the table comes from the caller; the parent passes true
            /// only when the modulation is not FSK.
            /// </summary>
            public MagnitudeExtendedResult(ConstellationMeasurementMarkerExtension parent, bool showInTable)
                : base(-3, RoundMode.Decimal, MetricPrefix.None, UnitsType.None, false, showInTable, name)
            {
                m_parent = parent;
            }

            /// <summary>
            /// Starts from the invalid value and sets valid only when a marker exists and its Y
            /// maximum is not the invalid value; the Y minimum is not checked on its own.
            /// </summary>
            override protected void GetValue(out double val, out bool valid)
            {
                val = WaveformValue.InvalidValue;
                valid = false;
                if (m_parent.MeasurementMarker != null)
                {
                    WaveformValue waveVal;
                    // The marker is asked for its value on every call, so the result always
                    // follows the marker's current position rather than a stored copy.
                    m_parent.MeasurementMarker.GetValue(out waveVal);

                    if (waveVal.yMaximum != WaveformValue.InvalidValue)
                    {
                        float v1 = waveVal.yMaximum;
                        float v2 = waveVal.yMinimum;

                        // Vector length of the point: I 3 and Q 4 give magnitude 5.
                        val = Math.Sqrt(v1 * v1 + v2 * v2);
                        valid = true;
                    }
                }
            }

            #region IExtended implementation

            /// <summary>
            /// The interface takes valid before val, the reverse of the protected override, so
            /// these members only forward to the base class without swapping anything themselves.
            /// </summary>
            void IExtendedMarkerResult.GetValue(out bool valid, out double val)
            {
                base.GetValue(out valid, out val);
            }

            void IExtendedMarkerResult.GetDeltaValue(out bool valid, out double val)
            {
                base.GetDeltaValue(out valid, out val);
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

            #endregion IExtended implementation
        }

        public class PhaseExtendedResult : ExtendedMarkerResultBase, IExtendedMarkerResult, IDisposable
        {
            public static string name = "Const: Phase";

            ConstellationMeasurementMarkerExtension m_parent;

            public PhaseExtendedResult(ConstellationMeasurementMarkerExtension parent, bool showInTable)
                : base(-1, RoundMode.Decimal, MetricPrefix.None, UnitsType.deg, false, showInTable, name)
            {
                m_parent = parent;
            }

            /// <summary>
            /// Falls back to the invalid value and valid false when no marker is set, in the same
            /// way as the magnitude result.
            /// </summary>
            override protected void GetValue(out double val, out bool valid)
            {
                val = WaveformValue.InvalidValue;
                valid = false;
                if (m_parent.MeasurementMarker != null)
                {
                    WaveformValue waveVal;
                    m_parent.MeasurementMarker.GetValue(out waveVal);

                    if (waveVal.yMaximum != WaveformPoint.InvalidValue)
                    {
                        float v1 = waveVal.yMaximum;
                        float v2 = waveVal.yMinimum;

                        // Converts atan2(Q, I) from radians to degrees in the range −180 to 180; I
                        // 0 and Q 1 gives 90.
                        val = Math.Atan2(v2, v1) * 360 / (2 * Math.PI);
                        valid = true;
                    }
                }
            }

            #region IExtended implementation

            void IExtendedMarkerResult.GetValue(out bool valid, out double val)
            {
                base.GetValue(out valid, out val);
            }

            void IExtendedMarkerResult.GetDeltaValue(out bool valid, out double val)
            {
                base.GetDeltaValue(out valid, out val);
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

            #endregion IExtended implementation
        }

        /// <summary>
        /// Reports the marker's Y maximum unchanged; the parent shows it in the table only for FSK
        /// modulation.
        /// </summary>
        public class FrequencyExtendedResult : ExtendedMarkerResultBase, IExtendedMarkerResult, IDisposable
        {
            public static string name = "Const: Freq";

            ConstellationMeasurementMarkerExtension m_parent;

            public FrequencyExtendedResult(ConstellationMeasurementMarkerExtension parent, bool showInTable)
                : base(3, RoundMode.Significant, MetricPrefix.M, UnitsType.Hz, false, showInTable, name)
            {
                m_parent = parent;
            }

            /// <summary>
            /// Valid only when a marker exists and its Y maximum is not the invalid value.
            /// </summary>
            override protected void GetValue(out double val, out bool valid)
            {
                val = WaveformValue.InvalidValue;
                valid = false;
                if (m_parent.MeasurementMarker != null)
                {
                    WaveformValue waveVal;
                    m_parent.MeasurementMarker.GetValue(out waveVal);

                    if (waveVal.yMaximum != WaveformValue.InvalidValue)
                    {
                        // For FSK the marker's Y maximum is shown directly as frequency, in mega
                        // units.
                        val = waveVal.yMaximum;
                        valid = true;
                    }
                }
            }

            #region IExtended implementation

            void IExtendedMarkerResult.GetValue(out bool valid, out double val)
            {
                base.GetValue(out valid, out val);
            }

            void IExtendedMarkerResult.GetDeltaValue(out bool valid, out double val)
            {
                base.GetDeltaValue(out valid, out val);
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

            #endregion IExtended implementation
        }

        /// <summary>
        /// Maps the marker's trace point index to a symbol number through the parent's results; the
        /// base is given false for the table flag, so this value is not shown in the table.
        /// </summary>
        public class SymbolNumberExtendedResult : ExtendedMarkerResultBase, IExtendedMarkerResult, IDisposable
        {
            public static string name = "Sym Num";

            ConstellationMeasurementMarkerExtension m_parent;

            public SymbolNumberExtendedResult(ConstellationMeasurementMarkerExtension parent)
                : base(0, RoundMode.Decimal, MetricPrefix.None, UnitsType.None, false, false, name)
            {
                m_parent = parent;
            }

            /// <summary>
            /// Like the other results, this reports an invalid value when no marker is set before
            /// reading its trace point index.
            /// </summary>
            override protected void GetValue(out double val, out bool valid)
            {
                // Filled by the lookup even when the lookup fails, so the value is always assigned
                // and the returned flag decides validity.
                int symbolNumber;
                val = WaveformValue.InvalidValue;
                valid = false;
                if (m_parent.MeasurementMarker != null)
                {
                    // The trace point index is truncated to an integer before the symbol number
                    // lookup.
                    valid = m_parent.m_results.GetSymbolNumber((int)m_parent.MeasurementMarker.TracePointIndex,
                                                               out symbolNumber);
                    // Assigned whatever the lookup returned; callers must check valid before using
                    // the number.
                    val = symbolNumber;
                }
            }

            #region IExtended implementation

            void IExtendedMarkerResult.GetValue(out bool valid, out double val)
            {
                base.GetValue(out valid, out val);
            }

            void IExtendedMarkerResult.GetDeltaValue(out bool valid, out double val)
            {
                base.GetDeltaValue(out valid, out val);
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

            #endregion IExtended implementation
        }

        /// <summary>
        /// Holds the symbol number result it was built with, so looking up a symbol depends on that
        /// result's value being valid.
        /// </summary>
        public class SymbolExtendedResult : ExtendedMarkerResultBase, IExtendedMarkerResult, IDisposable
        {
            public static string name = "Symbol";

            ConstellationMeasurementMarkerExtension m_parent;
            SymbolNumberExtendedResult m_symbolNumberResult;

            public SymbolExtendedResult(ConstellationMeasurementMarkerExtension parent,
                                        SymbolNumberExtendedResult symbolNumberResult)
                : base(0, RoundMode.Decimal, MetricPrefix.None, UnitsType.None, false, false, name)
            {
                m_parent = parent;
                m_symbolNumberResult = symbolNumberResult;
            }

            /// <summary>
            /// Reports invalid when no marker is set; otherwise the symbol lookup decides validity.
            /// </summary>
            override protected void GetValue(out double val, out bool valid)
            {
                short symbol;
                val = WaveformValue.InvalidValue;
                valid = false;
                if (m_parent.MeasurementMarker != null)
                {
                    // Uses the symbol number result's current Value, so the symbol always follows the
                    // marker's symbol number.
                    valid = m_parent.m_results.GetSymbol((int)m_symbolNumberResult.Value, out symbol);
                    // Copied even when the lookup fails, so only the valid flag tells a real
                    // symbol from a leftover value.
                    val = symbol;
                }
            }

            /// <summary>
            /// Returns two strings, only the first filled; when the lookup fails, the shared
            /// invalid text is returned instead.
            /// </summary>
            override public string[] ToString(ExtendedMarkerResultAttribute attribute)
            {
                double val = 0;
                bool valid = false;
                // Calls the protected override directly, so the symbol is looked up fresh at
                // format time rather than read from a stored value.
                this.GetValue(out val, out valid);

                // The base class holds this static array, so the same array is returned for every
                // invalid read.
                string[] output = ExtendedMarkerResultBase.s_invalid;

                if (valid)
                {
                    // Any readout other than Binary is formatted as hex, using the digit and bit
                    // counts from the demodulation parameters.
                    GPSymbolReadout readOut = m_parent.m_parameters.SymbolReadout.Value;
                    output = new string[2];
                    // Rounded rather than truncated, unlike the waveform formatter.
                    short symbol = (short)Math.Round(val);
                    int digitsPerSymbol = m_parent.m_parameters.DigitsPerSymbol;
                    int bitsPerSymbol = m_parent.m_parameters.BitsPerSymbol;
                    // For symbol 5 with 4 digits, Binary gives "0101"; in hex with 2 digits and 3
                    // bits, the symbol is masked to 5 and gives "05".
                    output[0] = readOut == GPSymbolReadout.Binary ? SymbolFormatter.ConvertToBinary(symbol, digitsPerSymbol) : SymbolFormatter.ConvertToHex(symbol, digitsPerSymbol, bitsPerSymbol);
                }

                return output;
            }

            #region IExtended implementation

            void IExtendedMarkerResult.GetValue(out bool valid, out double val)
            {
                base.GetValue(out valid, out val);
            }

            void IExtendedMarkerResult.GetDeltaValue(out bool valid, out double val)
            {
                base.GetDeltaValue(out valid, out val);
            }

            string IExtendedMarkerResult.Name
            {
                get { return base.Name; }
            }

            /// <summary>
            /// Forwards to the base Value, which the symbol result's lookup reads to find the
            /// symbol at the marker.
            /// </summary>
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

            #endregion IExtended implementation
        }

        #endregion Extended Results
    }
}
