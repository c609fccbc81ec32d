using System;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.GPDigitalDemodAnalysis
    {
    /// <summary>
    /// Results specific to the trellis diagram measurement.
    /// </summary>
    public interface ITrellisDiagramResults : IDiagramResults
        {
        /// <summary>
        /// The result trace used for trellis wrap.
        /// </summary>
        IWaveformResult TraceForWrap { get; }

        /// <summary>
        /// (read-only) The type of the modulation.
        /// </summary>
        /// <value>The type of the modulation.</value>
        IEnumParameter<GPModulationType> ModulationType { get; }

        /// <summary>
        /// Gets the vertical grid step.
        /// </summary>
        /// <param name="modType">Type of the mod.</param>
        /// <returns></returns>
        double GetVerticalGridStep(GPModulationType modType);
        }
    }
