using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.GPDigitalDemodAnalysis
    {
    /// <summary>
    /// Results of the symbol table measurement.
    /// </summary>
    public interface ISymbolTableResults
        {
        /// <summary>
        /// Symbol results.
        /// </summary>
        IWaveformResult Symbols { get;}

        /// <summary>
        /// Gets the marker location quantized to result points.
        /// </summary>
        /// <param name="measMarker">The meas marker.</param>
        /// <param name="xValue">The x value.</param>
        /// <param name="onSymbol">if set to <c>true</c> [on symbol].</param>
        /// <returns></returns>
        bool GetMarkerLocationQuantizedToResultPoints(IMeasurementMarkerParameter  measMarker, out double xValue, out bool onSymbol);

        /// <summary>
        /// (read-only) Gets the sync word position.  (symbol offset starting from 0)
        /// </summary>
        /// <value>The sync word position.</value>
        IScalarResult SyncWordPosition { get; }

        /// <summary>
        /// (read-only) Gets the length of the sync word in symbols.
        /// </summary>
        /// <value>The length of the sync word.</value>
        IScalarResult SyncWordLength { get; }

        /// <summary>
        /// Symbol offset of the symbol measured
        /// </summary>
        IScalarResult SymbolOffset { get; }
        }
    }
