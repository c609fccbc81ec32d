/*
 * Declares a spectrum trace built from explicit spans. Callers reset it, optionally to a point
 * count, then add spectra read from an offset in a float array, each with its time span and its
 * start and stop values.
 */
using Zalrotor.RF.RSA.Shared;

using Zalrotor.RF.RSA.Server;

namespace Zalrotor.RF.Lancer.PluginsShared
{
    public interface IExplicitFrequencySpectrumTrace : ISpectrumTrace
    {
        void Reset();
        void Reset(int points);
        void AddSpectrum(FloatArray spectrum, int offset, AcquisitionTimeSpan timeSpan, double start, double stop);
        void AddSpectrum(FloatArray spectrum, int offset, AcquisitionTimeSpan timeSpan, double start, double stop, bool fullResult);
        void AddSpectrum(FloatArray spectrum, int offset, AcquisitionTimeSpan timeSpan, double start, double stop, bool fullResult, bool notContiguous);
    }
}
