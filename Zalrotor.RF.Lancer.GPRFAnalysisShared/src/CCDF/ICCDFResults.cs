/*
 * Exposes CCDF results: three traces plus a percent trace, average and peak-to-average scalars,
 * six tabular points, a validity flag, and the readout.
 */
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.GPRFAnalysis.CCDF
{
    public interface ICCDFResults
    {
        IWaveformResult Trace1 { get; }
        IWaveformResult Trace2 { get; }
        IWaveformResult Trace3 { get; }
        IWaveformResult TracePercent { get; }

        IScalarResult AveragePower { get; }
        IScalarResult AveragePercent { get; }
        IScalarResult PeakToAverage { get; } 

        /// <summary>
        /// Six fixed percent levels, from ten percent down to one ten-thousandth of a percent, each
        /// a factor of ten below the last.
        /// </summary>
        IScalarResult Tabular10Percent { get; }
        IScalarResult Tabular1Percent { get; }
        IScalarResult Tabular0Point1Percent { get; }
        IScalarResult Tabular0Point01Percent { get; }
        IScalarResult Tabular0Point001Percent { get; }
        IScalarResult Tabular0Point0001Percent { get; }

        IBooleanParameter ResultsAreValid { get; }

        IScalarResult ReadoutY { get; }
        IScalarResult ReadoutYPosition { get; }
    }
}
