using System;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer
{
    /// <summary>
    /// Interface for analysis parameters.
    /// </summary>
    public interface ILancerAnalysisParameters : IAnalysisParameters
    {
        /// <summary>
        /// Gets the measurement frequency.
        /// </summary>
        /// <value>The measurement frequency.</value>
        INumericParameter MeasurementFrequency { get; }

        /// <summary>
        /// Gets or sets a value indicating whether [enable measurement frequencies stepsize].
        /// </summary>
        /// <value>
        /// 	<c>true</c> if [enable measurement frequencies stepsize]; otherwise, <c>false</c>.
        /// </value>
        bool EnableMeasurementFrequenciesStepsize { get; set; }

        /// <summary>
        /// Gets the measurement bandwidth.
        /// </summary>
        /// <value>The measurement bandwidth.</value>
        INumericParameterEx MeasurementBandwidth { get; }

        /// <summary>
        /// Gets the set maximum realtime bandwidth.
        /// </summary>
        /// <value>The set maximum realtime bandwidth.</value>
        IBooleanParameter SetMaximumRealtimeBandwidth { get; }

        /// <summary>
        /// Standard Mode IF Band Maximum value
        /// </summary>
        INumericParameter MaxNonSpectrumMeasurementBandwidth { get; }

        /// <summary>
        /// Gets the measurement start frequency.
        /// </summary>
        /// <value>The measurement start frequency.</value>
        INumericParameter MeasurementStartFrequency { get; }

        /// <summary>
        /// Gets the measurement stop frequency.
        /// </summary>
        /// <value>The measurement stop frequency.</value>
        INumericParameter MeasurementStopFrequency { get; }

        /// <summary>
        /// Gets the measurement stepsize frequency.
        /// </summary>
        /// <value>The measurement stepsize frequency.</value>
        INumericParameter MeasurementFrequencyStepSize { get; }

        /// <summary>
        /// Gets the center frequency of the spectrum.
        /// </summary>
        /// <value>The center frequency of the spectrum.</value>
        INumericParameter SpectrumCenterFrequency { get; }

        /// <summary>
        /// Gets the span of the spectrum.
        /// </summary>
        /// <value>The span.</value>
        INumericParameter SpectrumSpan { get; }

        /// <summary>
        /// Gets the Measurement and Spectrum Center Frequency Lock.
        /// </summary>
        /// <value>The measurement frequency.</value>
        IBooleanParameter LockCenterFrequencyToMeasurementFrequency { get; }

        /// <summary>
        /// Gets the Measurement and Spectrum Span Locked.
        /// </summary>
        /// <value>The measurement frequency.</value>
        IBooleanParameter LockSpanToMeasurementBandwidth { get; }

        /// <summary>
        /// Gets the RF reference level.
        /// </summary>
        /// <value>The RF reference level.</value>
        INumericParameter RFReferenceLevel { get; }

        /// <summary>
        /// Gets the time axis offset.
        /// </summary>
        /// <value>The time axis offset.</value>
        INumericParameter TimeAxisOffset { get; }

        /// <summary>
        /// Gets  the time axis scale.  This is the value to enter on the setting
        /// menu and what is shown in the instrument display.  It represents the
        /// 'full' scale value seen in the display
        /// </summary>
        /// <value>The time axis scale.</value>
        INumericParameter TimeAxisScale { get; }

        /// <summary>
        /// Gets the reset time scale.
        /// </summary>
        /// <value>The reset time scale.</value>
        IBooleanParameter ResetTimeScale { get; }

        /// <summary>
        /// Gets the Axis values for the Time Axis parameters
        /// </summary>
        /// <value>The time axis window.</value>
        IAxisWindow TimeAxisWindow { get; }

        /// <summary>
        /// Gets the power units.
        /// </summary>
        /// <value>The power units.</value>
        IEnumParameter<AnalysisPowerUnits> PowerUnits { get; }

        /// <summary>
        /// Gets the phase units.
        /// </summary>
        /// <value>The phase units.</value>
        IEnumParameter<AnalysisPhaseUnits> PhaseUnits { get; }

        /// <summary>
        /// Gets the time units.
        /// </summary>
        /// <value>The time units.</value>
        IAnalysisTimingParameters AnalysisTiming { get; }

        /// <summary>
        /// AnalysisHIParameters
        /// </summary>
        IAnalysisHIParameters AnalysisHIParameters { get; }

        /// <summary>
        /// Gets the IQ Auto Save parameter
        /// </summary>
        /// <value>The IQ save flag.</value>
        IBooleanParameter IQAutoSave { get; }

        /// <summary>
        /// Gets the Dump Paramters and Data parameter
        /// </summary>
        /// <value>The dump parameters and data flag.</value>
        IBooleanParameter DumpParametersAndData { get; }

        /// <summary>
        /// Gets the search system.
        /// </summary>
        /// <value>The search system.</value>
        ISearchSystem SearchSystem { get; }

        /// <summary>
        /// Provides access to generic correction scheme support.
        /// </summary>
        IExternalCorrections ExternalCorrections { get; }
    }
}
