/*
 * Spectrum trace processing that takes spectra through the implicit-frequency and
 * explicit-frequency trace interfaces and forwards each call to an inherited AddTrace overload.
 * Implicit calls carry only the spectrum, offset, time span and optional flags, while explicit
 * calls also carry start and stop frequencies. Shorter overloads fill the omitted flags with fixed
 * values before forwarding.
 */
using System;

using Zalrotor.RF.RSA.Shared;
using Zalrotor.RF.RSA.Server;

namespace Zalrotor.RF.Lancer.PluginsShared
{
    #region Spectrum Trace

    /// <summary>
    /// Waveform processing that accumulates spectra into a trace
    /// </summary>
    public class SpectrumTrace : WaveformProcessing,
        IImplicitFrequencySpectrumTrace, IExplicitFrequencySpectrumTrace, ISpectrumTrace
    {
        #region Private data

        private IProcessedTraceParameters parameters = null;
        /// <summary>
        /// Defaults to Average. This class only stores and returns the value.
        /// </summary>
        private TraceDetection detection = TraceDetection.Average;

        #endregion Private data

        #region Initialization

        public SpectrumTrace()
        {
        }

        #endregion Initialization

        #region Interface

        public IProcessedTraceParameters Parameters
        {
            // Keeps a local reference and also hands the same object to the base class's
            // ProcessedTraceParameters.
            set
            {
                this.parameters = value;
                ProcessedTraceParameters = value;
            }
        }

        public TraceDetection Detection
        {
            get
            {
                return detection;
            }
            set
            {
                detection = value;
            }
        }

        #endregion Interface

        #region IFrequencySpectrumTrace members
        void IImplicitFrequencySpectrumTrace.AddSpectrum(FloatArray spectrum, int offset, AcquisitionTimeSpan timeSpan)
        {
            this.AddTrace(spectrum, offset, timeSpan);
        }

        void IImplicitFrequencySpectrumTrace.AddSpectrum(FloatArray spectrum, int offset, AcquisitionTimeSpan timeSpan, bool enabled)
        {
            this.AddTrace(spectrum, offset, timeSpan, enabled);
        }

        void IImplicitFrequencySpectrumTrace.AddSpectrum(FloatArray spectrum, int offset, AcquisitionTimeSpan timeSpan, bool enabled, bool fullResult)
        {
            // enableCountIncrement is fixed to true when the caller does not supply it.
            this.AddTrace(spectrum, offset, timeSpan, enabled, fullResult, true);
        }

        void IImplicitFrequencySpectrumTrace.AddSpectrum(FloatArray spectrum, int offset, AcquisitionTimeSpan timeSpan, bool enabled, bool fullResult, bool enableCountIncrement)
        {
            this.AddTrace(spectrum, offset, timeSpan, enabled, fullResult, enableCountIncrement);
        }

        void IExplicitFrequencySpectrumTrace.AddSpectrum(FloatArray spectrum, int offset, AcquisitionTimeSpan timeSpan, Double start, Double stop)
        {
            this.AddTrace(spectrum, offset, timeSpan, start, stop);
        }

        void IExplicitFrequencySpectrumTrace.AddSpectrum(FloatArray spectrum, int offset, AcquisitionTimeSpan timeSpan, Double start, Double stop, bool fullResult)
        {
            // Inserts enabled as true ahead of fullResult in the argument order.
            this.AddTrace(spectrum, offset, timeSpan, start, stop, true, fullResult);
        }

        void IExplicitFrequencySpectrumTrace.AddSpectrum(FloatArray spectrum, int offset, AcquisitionTimeSpan timeSpan, Double start, Double stop, bool fullResults, bool notContiguous)
        {
            // The four boolean arguments passed are true, fullResults, notContiguous and true, in
            // that order.
            AddTrace(spectrum, offset, timeSpan, start, stop, true, fullResults, notContiguous, true);
        }
        #endregion IFrequencySpectrumTrace members
    }

    #endregion
}
