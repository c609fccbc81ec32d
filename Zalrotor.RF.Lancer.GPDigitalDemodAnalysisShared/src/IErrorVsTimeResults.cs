using System;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.GPDigitalDemodAnalysis
    {
    /// <summary>
    /// Results specific to the error vs time measurement.
    /// </summary>
    public interface IErrorVsTimeResults
        {
        /// <summary>
        /// Error vs time result trace.
        /// </summary>
        IWaveformResult Trace { get; }

        /// <summary>
        /// How many points per symbol were used for demodulation.
        /// </summary>
        IScalarResult PointsPerSymbol { get; }

        /// <summary>
        /// How many symbols were analyzed.
        /// </summary>
        IScalarResult NumberSymbols { get; }

        /// <summary>
        /// The peak EVM.
        /// </summary>
        IScalarResult Peak { get; }

        /// <summary>
        /// (read-only) Gets the Peak location.
        /// </summary>
        IScalarResult PeakLocation { get; }

        /// <summary>
        /// RMS EVM result
        /// </summary>
        IScalarResult RMS { get; }


        /// <summary>
        /// (read-only) Gets the Frequency Error as described by the FrequencyErrorType.
        /// </summary>
        IScalarResult FrequencyError { get; }

        /// <summary>
        /// (read-only) Gets the Frequency Error type.
        /// </summary>
        IEnumParameter<GPFrequencyErrorType> FrequencyErrorType { get; }

        /// <summary>
        /// (read-only) Gets the analysis start time, relative to the Measurement start time.
        /// </summary>
        /// <value>The analysis start.</value>
        INumericParameter AnalysisStart { get; }

        /// <summary>
        /// (read-only) Gets the trigger position.
        /// </summary>
        /// <value>The trigger position.</value>
        IScalarResult TriggerPosition { get; }

        /// <summary>
        /// (read-only) Gets a value indicating whether the specified modulation type is FSK.
        /// </summary>
        /// <param name="modType">Type of the mod.</param>
        /// <returns>
        /// 	<c>true</c> if the specified mod type is FSK; otherwise, <c>false</c>.
        /// </returns>
        bool IsFSK(GPModulationType modType);

        /// <summary>
        /// (read-only) Gets the type of the modulation.
        /// </summary>
        /// <value>The type of the modulation.</value>
        IEnumParameter<GPModulationType> ModulationType { get; }

        /// <summary>
        /// (read-only) Symbol offset of the symbol measured
        /// </summary>
        IScalarResult SymbolOffset { get; }
        /// <summary>
        /// (read-only) Symbol offset primary
        /// </summary>
        IScalarResult SymbolOffsetPrimary { get; }
        }
    }
