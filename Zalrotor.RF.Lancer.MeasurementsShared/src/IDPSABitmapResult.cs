/*
 * Stores a DPSA bitmap as either hit counts or densities, together with the frequency span and
 * amplitude scale it covers. It answers queries against that bitmap: quantizing frequencies and
 * amplitudes, measuring density in a region, and formatting density values.
 */
namespace Zalrotor.RF.Lancer.Measurements
{
    using Zalrotor.RF.Lancer.Sources;
    using Zalrotor.RF.RSA.Shared;

    /// <summary>
    /// Interface to the DPSA bitmap result: a matrix of hit counts (ushort) or densities (float)
    /// over frequency (columns) and amplitude (rows).
    /// </summary>
    public interface IDPSABitmapResult : ITwoDMatrixResult
    {
        void SetBitmapValue(ushort[] data, int rows, int cols, double start, double stop, double top, double dbPerDiv, AnalysisPowerUnits units);

        /// <summary>
        /// Unlike the ushort overload, this one also takes source column counts and offsets and the
        /// destination's first column.
        /// </summary>
        void SetBitmapValue(float[] data, int rows, int cols, int sourceColumnCount, int sourceValidColumnsCount, int sourceFirstValidColumn, int destinationFirstColumn, double start, double stop, double top, double dbPerDiv, AnalysisPowerUnits units);

        double QuantizeFrequency(double frequency);

        double QuantizeAmplitude(double amplitude);

        double GetDensityInRegion(double frequency, double frequencyTolerance, double amplitude, double amplitudeTolerance);

        string FormatDensity(double density);

        double StartFrequency { get; }

        double StopFrequency { get; }

        double TopOfGraph { get; }

        double BottomOfGraph { get; }

        AnalysisPowerUnits StoredBitmapPowerUnits { get; }

        bool DensityMode { get; }
    }
}
