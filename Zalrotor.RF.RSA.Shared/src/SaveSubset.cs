using System;
namespace Zalrotor.RF.RSA.Shared
{
    [Flags]
    [Serializable()]
    public enum SaveSubset
    {
        /// <summary>
        /// Bit flags listed out of numeric order. All is 0x13, which is ApplicationSetup,
        /// SavedSetup and SavedSetupActiveWindow, and AllPersistent is 3.
        /// </summary>
        ApplicationSetup = 1,
        SavedSetup = 2,
        SavedSetupActiveWindow = 16,
        InheritedAnyAnalysisType = 4,
        InheritedSameAnalysisType = 8,
        SelectedTrace = 0x20,
        SelectedResults = 0x40,
        SelectedSetup = 0x800,
        AcquisitionData = 0x80,
        AcquisitionDataAndSetup = 0x100,
        Screen = 0x200,
        Result = 0x400,
        Restoring = 0x1000,
        /// <summary>
        /// Search operations and their limits.
        /// </summary>
        Search = 0x2000,
        /// <summary>
        /// Numbers are saved in the units shown rather than the internal ones.
        /// </summary>
        Units = 0x4000,
        /// <summary>
        /// Member of a cell left out of exports.
        /// </summary>
        NotExport = 0x8000,
        /// <summary>
        /// Member of a cell saved with the enabled dependent variables.
        /// </summary>
        EnabledDepVar = 0x10000,
        /// <summary>
        /// All does not include trace, results, screen or acquisition bits.
        /// </summary>
        All = 0x13,
        AllPersistent = 3,
        None = 0
    }
}
