using System;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.GPDigitalDemodAnalysis
    {
    /// <summary>
    /// Public interface to the signal quality results for the measurement.  These
    /// include all quality metrics obtainable for the selected modulation type.  Some
    /// are applicable only for FSK/CPM, etc.
    /// </summary>
    public interface ISignalQualityResults
        {
        /// <summary>
        /// Gets the RMS EVM.
        /// </summary>
        IScalarResult RMSEVM { get; }
        /// <summary>
        /// Gets the RMS EVM in dB.
        /// </summary>
        IScalarResult RMSEVMDB { get; }

        /// <summary>
        /// Gets the peak EVM.
        /// </summary>
        IScalarResult PeakEVM { get; }
        /// <summary>
        /// Gets the peak EVM in dB.
        /// </summary>
        IScalarResult PeakEVMDB { get; }
        /// <summary>
        /// Gets the peak EVM location.
        /// </summary>
        IScalarResult PeakEVMLocation { get; }

        /// <summary>
        /// Gets the RMS Offset EVM.
        /// </summary>
        IScalarResult RMSOffsetEVM { get; }
        /// <summary>
        /// Gets the RMS Offset EVM in dB.
        /// </summary>
        IScalarResult RMSOffsetEVMDB { get; }

        /// <summary>
        /// Gets the peak Offset EVM.
        /// </summary>
        IScalarResult PeakOffsetEVM { get; }
        /// <summary>
        /// Gets the peak Offset EVM in dB.
        /// </summary>
        IScalarResult PeakOffsetEVMDB { get; }
        /// <summary>
        /// Gets the peak Offset EVM location.
        /// </summary>
        IScalarResult PeakOffsetEVMLocation { get; }

        /// <summary>
        /// Gets the RMS MER in dB.
        /// </summary>
        IScalarResult RMSMERDB { get; }

        /// <summary>
        /// Gets the RMS magnitude error.
        /// </summary>
        IScalarResult RMSMagnitudeError { get; }
        /// <summary>
        /// Gets the RMS magnitude error (dB).
        /// </summary>
        IScalarResult RMSMagnitudeErrorDB { get; }

        /// <summary>
        /// Gets the peak magnitude error.
        /// </summary>
        IScalarResult PeakMagnitudeError { get; }
        /// <summary>
        /// Gets the peak magnitude error (dB).
        /// </summary>
        IScalarResult PeakMagnitudeErrorDB { get; }
        /// <summary>
        /// Gets the peak magnitude error location.
        /// </summary>
        IScalarResult PeakMagnitudeErrorLocation { get; }

        /// <summary>
        /// Gets the RMS phase error.
        /// </summary>
        IScalarResult RMSPhaseError { get; }

        /// <summary>
        /// Gets the peak phase error.
        /// </summary>
        IScalarResult PeakPhaseError { get; }
        /// <summary>
        /// Gets the peak phase error location.
        /// </summary>
        IScalarResult PeakPhaseErrorLocation { get; }

        /// <summary>
        /// (read-only) Frequency error
        /// </summary>
        IScalarResult FrequencyError { get; }
        /// <summary>
        /// (read-only) Frequency error type
        /// </summary>
        IEnumParameter<GPFrequencyErrorType> FrequencyErrorType { get; }
        /// <summary>
        /// (read-only) Gain imbalance (dB)
        /// </summary>
        IScalarResult GainImbalance { get; }
        /// <summary>
        /// (read-only) Quadrature error
        /// </summary>
        IScalarResult QuadratureError { get; }
        /// <summary>
        /// (read-only) Current Average
        /// </summary>
        IScalarResult CurrentAverage { get; }
        /// <summary>
        /// (read-only) Rho calculation
        /// </summary>
        IScalarResult RHO { get; }
        /// <summary>
        /// (read-only) Carrier Feedthrough
        /// </summary>
        IScalarResult CarrierFeedthrough { get; }
        /// <summary>
        /// (read-only) Symbol deviation for FSK signals
        /// </summary>
        IScalarResult FSKFrequencyDeviation { get; }
        /// <summary>
        /// (read-only) FSK Symbol Timing Error
        /// </summary>
        IScalarResult FSKSymbolTimingError { get; }
        /// <summary>
        /// (read-only)FSK Calculated Symbol Rate
        /// No Frequency Error if the average of the FSK error vs time is calculated
        /// </summary>
        IScalarResult FSKCalculatedSymbolRate { get;}

        /// <summary>
        /// (read-only) Peak FSK Error 
        /// </summary>
        IScalarResult PeakFSKError { get; }
        /// <summary>
        /// (read-only) RMS FSK Error
        /// </summary>
        IScalarResult RMSFSKError { get; }
        /// <summary>
        /// (read-only) The FSK symbol deviation collection
        /// </summary>
        IFSKSymbolDeviations FSKSymbolDeviationCollection { get; }

        /// <summary>
        /// (read-only) The FSK symbol timing search
        /// </summary>
        IBooleanParameter FSKSymbolTimingSearch { get;}

        /// <summary>
        /// (read-only) The FSK Symbol Timing Error threshold
        /// </summary>
        double FSKSymbolTimingErrorThreshold { get;}

        /// <summary>
        /// (read-only) Determines whether the specified modulation type is FSK.
        /// </summary>
        /// <param name="modType">Type of the mod.</param>
        /// <returns>
        /// 	<c>true</c> if the specified mod type is FSK; otherwise, <c>false</c>.
        /// </returns>
        bool IsFSK(GPModulationType modType);

        /// <summary>
        /// (read-only) Determines whether the specified modulation type is OQPSK.
        /// </summary>
        /// <param name="modType">Type of the mod.</param>
        /// <returns>
        /// 	<c>true</c> if the specified mod type is OQPSK; otherwise, <c>false</c>.
        /// </returns>
        bool IsOQPSK(GPModulationType modType);

        /// <summary>
        /// (read-only) Gets the number symbols.
        /// </summary>
        /// <value>The number symbols.</value>
        IScalarResult NumberSymbols { get; }

        /// <summary>
        /// (read-only) Gets the type of the modulation.
        /// </summary>
        /// <value>The type of the modulation.</value>
        IEnumParameter<GPModulationType> ModulationType { get; }

        /// <summary>
        /// (read-only) Symbol offset primary
        /// </summary>
        IScalarResult SymbolOffsetPrimary { get;}
        }
    }
