using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.GPDigitalDemodAnalysis
    {
    /// <summary>
    /// Signal vs time results.
    /// </summary>
    public interface ISignalVsTimeResults
        {
        /// <summary>
        /// Result trace.
        /// </summary>
        IWaveformResult ResultTrace { get;}

        /// <summary>
        /// The points per symbol used for the analysis.
        /// </summary>
        IScalarResult PointsPerSymbol { get;}

        /// <summary>
        /// (read-only) The symbols analyzed.
        /// </summary>
        /// <value>The symbols analyzed.</value>
        IScalarResult NumberSymbols { get; }

        /// <summary>
        /// The frequency error.
        /// </summary>
        IScalarResult FrequencyError { get;}

        /// <summary>
        /// Frequency Error type
        /// </summary>
        IEnumParameter<GPFrequencyErrorType> FrequencyErrorType { get; }

        /// <summary>
        /// (read-only) Gets the trigger position.
        /// </summary>
        /// <value>The trigger position.</value>
        IScalarResult TriggerPosition { get; }

        /// <summary>
        /// Symbol offset of the symbol measured
        /// </summary>
        IScalarResult SymbolOffset { get;}
        }
    }
