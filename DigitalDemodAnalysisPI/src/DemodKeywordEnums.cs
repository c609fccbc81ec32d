// The displays, traces and results the digital demodulation commands name.

public enum DiagramEnum { EyeDiagram, TrellisDiagram }

/// <summary>
/// Each member picks one error vs time display, which the helpers turn into a measurement id.
/// </summary>
public enum EvsTimeEnum { EVM, PhaseError, MagnitudeError }

public enum SignalVsTimeEnum { IQVsTime, FrequencyVsTime }

public enum TraceType { I, Q, FreqDev }

public enum DiagramResultEnum { Value }

public enum SignalVsTimeResultEnum { Value }

/// <summary>
/// Average and Rms both give the RMS result; PeakSymbol is written as a rounded integer.
/// </summary>
public enum EvsTimeResultEnum { Average, Peak, PeakSymbol, Rms }

public enum MeasResults
{
    EvmRms, EvmPeak, MagnitudeErrorRms, MagnitudeErrorPeak, PhaseErrorRms, PhaseErrorPeak, FrequencyError, OriginOffset,
    GainImbalance, QuadratureError, Rho, FrequencyDeviation, FskErrorRms, FskErrorPeak, SymbolRate, SymbolRateError,
    TimingError, AveragePower, BurstPower, CarrierFrequencyOffset, DeviationSymmetry, FrequencyDeviationError,
    MaxFrequencyDeviation, MinFrequencyDeviation, ModulationIndex, ModulationIndexError, NegativeFrequencyDeviation,
    PositiveFrequencyDeviation, SignalToNoiseRatio, PhaseImbalance, SymbolCount
}
