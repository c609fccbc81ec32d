using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.GPDigitalDemodAnalysis
    {
    /// <summary>
    /// Results from the diagram (eye diagram or constellation diagram)
    /// </summary>
    public interface IDiagramResults
        {
        /// <summary>
        /// Data and results for a specific trace
        /// </summary>
        IWaveformResult ResultTrace { get; }

        /// <summary>
        /// Points-per-symbol used for the measurement
        /// </summary>
        IScalarResult PointsPerSymbol { get; }

        /// <summary>
        /// Frequency error result
        /// </summary>
        IScalarResult FrequencyError { get; }

        /// <summary>
        /// Frequency Error type
        /// </summary>
        IEnumParameter<GPFrequencyErrorType> FrequencyErrorType { get; }

        /// <summary>
        /// Symbol offset of the symbol measured
        /// </summary>
        IScalarResult SymbolOffset { get; }
        }
    }
