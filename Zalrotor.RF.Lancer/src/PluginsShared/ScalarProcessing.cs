/*
 * Turns a stream of scalar readings into one published result, using an algorithm chosen by the
 * TraceProcessing mode: latest value, running average, max hold or min hold. Add feeds each
 * reading to the algorithm, which updates the shared running value by reference and tracks how
 * many readings count toward a full result. SetValue then publishes that value to the
 * IScalarResult or invalidates it. Parameters given to the setters are registered with a notify
 * helper. Changes to the mode, the trace count or counting enable build a fresh algorithm, while
 * the reset parameter clears the running value.
 */
using System;

using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.PluginsShared
{
    public class ScalarProcessing : IDisposable
    {
        private IScalarResult result;
        private IEnumParameter<TraceProcessing> processingParameter;
        private TraceProcessing processing;
        private INumericParameter numberAveragesParameter;
        private IProcessedTraceParameters processedParameters;
        /// <summary>
        /// Holds the parameter change registrations made by the setters; released in Dispose.
        /// </summary>
        private IsdbNotifyHelper helper = new IsdbNotifyHelper();

        private int numberAverages = 1;
        private bool enabled = true;
        private bool active = true;
        private UnitsType _units = UnitsType.None;

        /// <summary>
        /// Running value shared with the algorithm by reference. It starts at 0 and becomes NaN
        /// after any reset; NaN or ScalarResult.InvalidValue both mean there is no result to
        /// publish.
        /// </summary>
        private double _value;
        private bool fullResultsComplete;
        private IScalarAlgorithm algorithm;

        /// <summary>
        /// No parameters exist yet, so the algorithm is built with null parameters. In the counted
        /// algorithms this means counting off, so FullResultsComplete is true.
        /// </summary>
        public ScalarProcessing()
        {
            algorithm = CreateAlgorithm(processing, processedParameters);
        }

        /// <summary>
        /// Clears the algorithm's count and the running value and invalidates the published result,
        /// but keeps the same algorithm instance and mode.
        /// </summary>
        public void ResetProcessing()
        {
            if (algorithm != null)
            {
                algorithm.Reset();
            }

            if (result != null)
            {
                result.Invalidate();
            }

            _value = double.NaN;
            fullResultsComplete = false;
        }

        public void SetValue(AcquisitionTimeSpan timeSpan)
        {
            SetValue(timeSpan, true);
        }

        /// <summary>
        /// Publishes the current running value with the units of the last Add. An invalid or NaN
        /// value invalidates the result instead, and nothing happens while no result is attached.
        /// </summary>
        public void SetValue(AcquisitionTimeSpan timeSpan, bool fullResult)
        {
            if ((result != null))
            {
                if ((_value == ScalarResult.InvalidValue) || (Double.IsNaN(_value) == true))
                {
                    result.Invalidate();
                }
                else
                {
                    result.SetValue(_value, timeSpan, _units, fullResult);
                }
            }
        }

        public IScalarResult Result
        {
            get
            {
                return result;
            }

            set
            {
                result = value;
            }
        }

        /// <summary>
        /// Rebuilding only on a real change keeps the count when the same mode is set again. A
        /// rebuilt algorithm starts its count at zero but keeps _value, so an average restarts with
        /// weight n = 1 and the next valid reading replaces the old value.
        /// </summary>
        public TraceProcessing Processing
        {
            get
            {
                return processing;
            }
            set
            {
                if (processing != value)
                {
                    processing = value;
                    algorithm = CreateAlgorithm(processing, processedParameters);
                }
            }
        }

        /// <summary>
        /// Assigning the same parameter again returns early, so no second registration is made.
        /// After registering, the handler runs once so processing takes the parameter's current
        /// value at once.
        /// </summary>
        public IEnumParameter<TraceProcessing> ProcessingParameter
        {
            set
            {
                if (processingParameter == value)
                {
                    return;
                }

                processingParameter = value;
                helper.Add(value, OnProcesssingChanged, false);
                OnProcesssingChanged(value, EventArgs.Empty);
            }
        }

        public INumericParameter NumberAveragesParameter
        {
            set
            {
                numberAveragesParameter = value;
                // Runs the handler at once, which rebuilds the algorithm from the current
                // processed-trace parameters.
                helper.Add(value, OnNumberAveragesProcessedTracesChanged, false);
                OnNumberAveragesProcessedTracesChanged(value, EventArgs.Empty);
            }
        }

        public IProcessedTraceParameters ProcessedParameters
        {
            set
            {
                // processedParameters is stored first because the handlers and CreateAlgorithm
                // read it. The handlers for trace count, enable, active and counting enable run at
                // once to take current values. The reset handler is only registered, so assigning
                // does not clear the running value.
                processedParameters = value;
                numberAveragesParameter = value.NumberOfProcessedTraces;

                helper.Add(value.NumberOfProcessedTraces, OnNumberAveragesProcessedTracesChanged, false);
                helper.Add(value.Enable, OnEnabledChanged, false);
                helper.Add(value.ResetProcessing, OnResetProcessingChanged, false);
                helper.Add(value.Active, OnActiveChanged, false);
                helper.Add(value.EnableCountedTraceProcessing, OnEnableCountChanged, false);
                OnNumberAveragesProcessedTracesChanged(value.NumberOfProcessedTraces, EventArgs.Empty);
                OnEnabledChanged(value.Enable, EventArgs.Empty);
                OnActiveChanged(value.Active, EventArgs.Empty);
                OnEnableCountChanged(value.EnableCountedTraceProcessing, EventArgs.Empty);
            }
        }

        public bool Enabled
        {
            get
            {
                return enabled;
            }
        }

        public int NumberAverages
        {
            get
            {
                return numberAverages;
            }
        }

        public bool FullResultsComplete
        {
            get
            {
                return fullResultsComplete;
            }
        }

        /// <summary>
        /// Shortcut that publishes after every reading and allows a full result.
        /// </summary>
        public void Add(double val, AcquisitionTimeSpan timeSpan, UnitsType units)
        {
            Add(val, timeSpan, units, true, true);
        }

        /// <summary>
        /// Readings are ignored while no algorithm exists, which is the case for a mode
        /// CreateAlgorithm does not handle. The result is marked full only when the caller asks for
        /// it and the algorithm's count is complete. For example, with counting on and a target of
        /// 10, the third reading is published as not full.
        /// </summary>
        public void Add(double val, AcquisitionTimeSpan timeSpan, UnitsType units, bool setValue, bool fullResult)
        {
            if (algorithm != null)
            {
                _units = units;

                algorithm.Add(val, ref _value, _units);
                fullResultsComplete = algorithm.FullResultsComplete;
                if (setValue == true)
                {
                    SetValue(timeSpan, (fullResult == true) && (fullResultsComplete == true));
                }
            }
        }

        /// <summary>
        /// After ResetProcessing has invalidated the result, the NaN running value is also written
        /// to it with an invalid time span.
        /// </summary>
        public void Reset()
        {
            Initialize();
            if (result != null)
            {
                result.SetValue(_value, AcquisitionTimeSpan.InvalidTimeSpan);
            }

        }

        private void Initialize()
        {
            ResetProcessing();
        }

        private void OnNumberAveragesProcessedTracesChanged(object sender, EventArgs e)
        {
            algorithm = CreateAlgorithm(processing, processedParameters);
        }

        private void OnProcesssingChanged(object sender, EventArgs e)
        {
            processing = processingParameter.Value;
            algorithm = CreateAlgorithm(processing, processedParameters);
        }

        private void OnEnabledChanged(object sender, EventArgs e)
        {
            enabled = processedParameters.Enable.Value;
        }

        private void OnResetProcessingChanged(object sender, EventArgs e)
        {
            ResetProcessing();
        }

        private void OnActiveChanged(object sender, EventArgs e)
        {
            active = processedParameters.Active.Value;
        }

        private void OnEnableCountChanged(object sender, EventArgs e)
        {
            algorithm = CreateAlgorithm(processing, processedParameters);
        }

        /// <summary>
        /// Each call returns a new instance, so its count starts at zero; any mode not listed gives
        /// null.
        /// </summary>
        private IScalarAlgorithm CreateAlgorithm(TraceProcessing processing, IProcessedTraceParameters parameters)
        {
            IScalarAlgorithm algorithm = null;
            switch (processing)
            {
                case TraceProcessing.None:
                    algorithm = new NormalScalar(parameters);
                    break;

                case TraceProcessing.Average:
                    algorithm = new AverageScalar(parameters);
                    break;

                case TraceProcessing.MaxHold:
                    algorithm = new MaxHoldScalar(parameters);
                    break;

                case TraceProcessing.MinHold:
                    algorithm = new MinHoldScalar(parameters);
                    break;

                default:
                    algorithm = null;
                    break;
            }

            return algorithm;
        }

        /// <summary>
        /// Algorithms receive the running value by reference and overwrite it; units only matter to
        /// averaging.
        /// </summary>
        private interface IScalarAlgorithm
        {
            void Reset();

            void Add(double input, ref double running, UnitsType units);

            bool FullResultsComplete
            {
                get;
            }
        }

        /// <summary>
        /// Passes each reading straight through, invalid ones included, with no counting, so the
        /// result is always full.
        /// </summary>
        private class NormalScalar : IScalarAlgorithm
        {
            public NormalScalar(IProcessedTraceParameters parameters)
            {
            }

            public void Reset()
            {
            }

            public void Add(double input, ref double running, UnitsType units)
            {
                running = input;
            }

            public bool FullResultsComplete
            {
                get
                {
                    return true;
                }
            }
        }

        /// <summary>
        /// Shared counting for the averaging and hold algorithms. Counting enable and the target
        /// are read from the parameters only when the algorithm is built, so later changes take
        /// effect only through a rebuild.
        /// </summary>
        private abstract class ProcessedTraceBase
        {
            private IProcessedTraceParameters parameters;
            private int countCurrent;
            private int countTarget;
            private bool countEnabled;

            protected ProcessedTraceBase(IProcessedTraceParameters parameters)
            {
                this.parameters = parameters;

                if (parameters != null)
                {
                    countEnabled = parameters.EnableCountedTraceProcessing.Value;
                    // The trace count is rounded to the nearest integer, and any result of 0 or
                    // less becomes 1; for example, 2.6 gives 3 and 0 gives 1.
                    countTarget = (int)Math.Round(parameters.NumberOfProcessedTraces.Value);
                }

                if (countTarget <= 0)
                {
                    countTarget = 1;
                }

                Reset();
            }

            public void Reset()
            {
                countCurrent = 0;
            }

            public bool FullResultsComplete
            {
                get
                {
                    // With counting off, the result is full from the first reading.
                    return (!countEnabled || (countCurrent >= countTarget));
                }
            }

            /// <summary>
            /// With counting off the cap is int.MaxValue, so the count keeps rising with each
            /// reading; with counting on and a target of 3, successive calls return 1, 2, 3, 3. The
            /// count is also written to CurrentProcessedTraceNumber.
            /// </summary>
            protected int AddBase()
            {
                // When counting is on and the target is reached, the count stops growing and the
                // current count is returned unchanged.
                int adds = countCurrent;
                if (countCurrent < (countEnabled ? countTarget : int.MaxValue))
                {
                    adds = ++countCurrent;
                }

                if (parameters != null)
                {
                    parameters.CurrentProcessedTraceNumber.Value = adds;
                }

                return adds;
            }
        }

        private class AverageScalar : ProcessedTraceBase, IScalarAlgorithm
        {
            public AverageScalar(IProcessedTraceParameters parameters)
                : base(parameters)
            {
            }

            /// <summary>
            /// Once counting stops at the target N, n stays N, so each new reading keeps weight
            /// 1/N. With N = 4, a running 8 and a reading of 12 give (12 + 3 * 8) / 4 = 9. Invalid
            /// readings still advance the count.
            /// </summary>
            public void Add(double input, ref double running, UnitsType units)
            {
                // n is the weight for this reading.
                int n = AddBase();
                running = AddToRunningAverage(input, running, n, units);
            }

            /// <summary>
            /// Weighted mean of the new reading and the previous average: (input + (n - 1) *
            /// average) / n. With n = 3, an average of 4 and a reading of 10, the result is (10 +
            /// 8) / 3 = 6. An invalid reading keeps the average, and an invalid average is replaced
            /// by the reading.
            /// </summary>
            private double AddToRunningAverage(double input, double average, int n, UnitsType units)
            {
                if ((input == ScalarResult.InvalidValue) || (double.IsNaN(input) == true))
                {
                    return average;
                }

                if ((average == ScalarResult.InvalidValue) || (double.IsNaN(average) == true))
                {
                    return input;
                }

                double newAve;
                // For units AmplitudeConverter supports, both values are converted to watts,
                // averaged there and converted back, so the mean is taken in linear power rather
                // than on the unit's own scale.
                if (AmplitudeConverter.SupportsUnits(units) == true)
                {
                    double inValue = (double)AmplitudeConverter.convert(RSAMath.SafeConvert(input), units, UnitsType.W);
                    double aveValue = (double)AmplitudeConverter.convert(RSAMath.SafeConvert(average), units, UnitsType.W);
                    decimal aveWatts = RSAMath.SafeConvert((inValue + (((double)n - 1) * aveValue)) / n);
                    newAve = (double)AmplitudeConverter.convert(aveWatts, UnitsType.W, units);
                }
                else
                {
                    newAve = ((input + (((double)n - 1) * average)) / n);
                }
                return newAve;
            }
        }

        private class MaxHoldScalar : ProcessedTraceBase, IScalarAlgorithm
        {
            public MaxHoldScalar(IProcessedTraceParameters parameters)
                : base(parameters)
            {
            }

            /// <summary>
            /// Keeps the larger of the running value and the reading. An invalid reading keeps the
            /// running value, and an invalid running value is replaced by the reading. Invalid
            /// readings still advance the count.
            /// </summary>
            public void Add(double input, ref double running, UnitsType units)
            {
                AddBase();

                double max = input;
                if ((input == ScalarResult.InvalidValue) || double.IsNaN(input))
                {
                    max = running;
                }
                else if ((running != ScalarResult.InvalidValue) && (double.IsNaN(running) == false))
                {
                    max = Math.Max(running, max);
                }

                running = max;
            }
        }

        private class MinHoldScalar : ProcessedTraceBase, IScalarAlgorithm
        {
            public MinHoldScalar(IProcessedTraceParameters parameters)
                : base(parameters)
            {
            }

            /// <summary>
            /// Mirror of MaxHoldScalar that keeps the smaller value, with the same handling of
            /// invalid readings and counting.
            /// </summary>
            public void Add(double input, ref double running, UnitsType units)
            {
                AddBase();

                double min = input;
                if ((input == ScalarResult.InvalidValue) || double.IsNaN(input))
                {
                    min = running;
                }
                else if ((running != ScalarResult.InvalidValue) && (double.IsNaN(running) == false))
                {
                    min = Math.Min(running, min);
                }

                running = min;
            }
        }

        /// <summary>
        /// Disposes the helper that holds the registrations made by the parameter setters.
        /// </summary>
        public virtual void Dispose()
        {
            helper.Dispose();
        }
    }
}
