using System;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.GPDigitalDemodAnalysis
    {
    /// <summary>
    /// Results specific to the IQ constellation diagram measurement.
    /// </summary>
    public interface IIQDiagramResults : IDiagramResults
        {
        /// <summary>
        /// Result trace for the I component of the diagram.
        /// </summary>
        IWaveformResult ITrace { get; }

        /// <summary>
        /// Result trace for the Q component of the diagram.
        /// </summary>
        IWaveformResult QTrace { get; }

        /// <summary>
        /// Result trace for the frequency deviation (FSK modaltion only)
        /// This will not be done if a test discriminator or equalization filter is specified--
        /// in those cases, the trace will be calculated on demand.
        /// </summary>
        IWaveformResult FreqDevTrace { get; }

        /// <summary>
        /// Frequency deviation normalized to 1.  For example, if there are two tones,
        /// then a set of IQ results (ideal) will fall on the -1 and +1 points, indicating
        /// that the deviation is consistent with 100% of the expected value (ideal).  A result
        /// of .9 would indicate that the deviation is only 90% of the expected value.
        /// </summary>
        IScalarResult FSKUnitDeviation { get;}

        /// <summary>
        /// Determines whether the specified modulation type is FSK.
        /// </summary>
        /// <param name="modType">Type of the mod.</param>
        /// <returns>
        /// 	<c>true</c> if the specified mod type is FSK; otherwise, <c>false</c>.
        /// </returns>
        bool IsFSK(GPModulationType modType);

        /// <summary>
        /// Gets the FSK number.
        /// </summary>
        /// <param name="modType">Type of the mod.</param>
        /// <returns></returns>
        int GetFSKNumber(GPModulationType modType);

        /// <summary>
        /// (read-only) The removed Q offer of the specified modulation type.
        /// </summary>
        IBooleanParameter IsRemovedQOffset { get;}

        /// <summary>
        /// (read-only) The modulation type
        /// </summary>
        IEnumParameter<GPModulationType> ModulationType { get;}
        }
    }
