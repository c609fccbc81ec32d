namespace Zalrotor.RF.Lancer.GPDigitalDemodAnalysis
    {
    /// <summary>
    /// Interface for the symbol table measurement.
    /// </summary>
    public interface ISymbolTableMeasurement : IGPDigitalDemodMeasurementBase
        {
        /// <summary>
        /// Symbol Table parameters.
        /// </summary>
        ISymbolTableParameters Parameters { get; }

        /// <summary>
        /// Symbol Table results.
        /// </summary>
        ISymbolTableResults Results { get; }
        }
    }
