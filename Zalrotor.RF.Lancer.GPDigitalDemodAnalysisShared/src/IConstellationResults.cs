namespace Zalrotor.RF.Lancer.GPDigitalDemodAnalysis
{
    using Zalrotor.RF.RSA.Shared;

    /// <summary>
    /// Describes the object that provides results for Constellation.
    /// </summary>
    public interface IConstellationResults
    {
        /// <summary>
        /// Gets the constellation waveform.
        /// </summary>
        IWaveformResult Constellation { get; }

        /// <summary>
        /// Gets the points per symbol.
        /// </summary>
        IScalarResult PointsPerSymbol { get; }

        /// <summary>
        /// Gets the number of symbols detected in the data.
        /// </summary>
        IScalarResult NumberSymbols { get; }

        /// <summary>
        /// Gets the magnitude of the highest IQ vector in the data.
        /// </summary>
        IScalarResult Peak { get; }

        /// <summary>
        /// Gets the symbol number where the IQ vector is highest in the data.
        /// </summary>
        IScalarResult PeakLocation { get; }

        /// <summary>
        /// Gets the root-mean-square (RMS) IQ vector magnitude.
        /// </summary>
        IScalarResult RMS { get; }

        /// <summary>
        /// Gets frequency error.
        /// </summary>
        IScalarResult FrequencyError { get; }

        /// <summary>
        /// Gets the enumparameter that sets the method by which frequency error is computed.
        /// </summary>
        IEnumParameter<GPFrequencyErrorType> FrequencyErrorType { get; }

        /// <summary>
        /// Gets the symbol offset.
        /// </summary>
        IScalarResult SymbolOffset { get; }

        /// <summary>
        /// Gets the number of points per symbol in constellation data.
        /// </summary>
        IScalarResult PointsPerSymbolMark { get; }

        /// <summary>
        /// Gets the number of marked symbols in the measurement.
        /// </summary>
        IScalarResult NumberSymbolMarks { get; }

        /// <summary>
        /// Gets the symbol number for a corresponding trace point index in constellation results.
        /// </summary>
        /// <param name="constellationTraceIndex">The point index of the desired symbol within the constellation trace.</param>
        /// <param name="symbolNumber">The symbol number</param>
        /// <returns>True if the data was available</returns>
        bool GetSymbolNumber(int constellationTraceIndex, out int symbolNumber);

        /// <summary>
        /// Gets a symbol value for a corresponding symbol number.
        /// </summary>
        /// <param name="symbolNumber">The symbol number to query.</param>
        /// <param name="symbol">The value of the symbol.</param>
        /// <returns>True if the symbol value was found.</returns>
        bool GetSymbol(int symbolNumber, out short symbol);

        /// <summary>
        /// Gets the one-deviation measurement result
        /// </summary>
        IScalarResult FSKUnitDeviation { get; }

        /// <summary>
        /// Gets the list of individual symbol deviations.
        /// </summary>
        IFSKSymbolDeviations FSKSymbolDeviationCollection { get; }

        /// <summary>
        /// Gets a switching parameter to adjust the AutoScale for FSK trace view
        /// </summary>
        IBooleanParameter FSKFrequencyDeviationAuto { get; }

        /// <summary>
        /// Query If This is FSK modulation
        /// </summary>
        /// <returns>true, if this is FSK modulation</returns>
        bool IsFSK(GPModulationType modType);

        /// <summary>
        /// Gets the number for the FSK deviation known results
        /// </summary>
        /// <param name="modType">modulation type</param>
        /// <returns>symbol number</returns>
        int GetFSKNumber(GPModulationType modType);

        /// <summary>
        /// Gets a control indicating whether the IQ offset was removed from the constellation
        /// </summary>
        IBooleanParameter IsRemovedQOffset { get; }

        /// <summary>
        /// Gets an enumParameter to set evaluation modulation type
        /// </summary>
        IEnumParameter<GPModulationType> ModulationType { get; }
    }

}//end namespace
