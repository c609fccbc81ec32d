/*
 * Picks the save or export to perform; values run 0 to 6, with Save-prefixed names at 0 to 3 and
 * Export-prefixed names at 4 to 6.
 */
using System;
using System.Drawing.Design;
using System.Runtime.CompilerServices;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.RSA.Shared
{
    /// <summary>
    /// Specifies the data to be saved.
    /// </summary>
    [Serializable()]
    public enum SaveAction
    {
        SaveAcquisitionData = 0,
        SaveAcquisitionDataExport = 1,
        SaveSetup = 2,
        SaveTrace = 3,
        ExportResults = 4,
        ExportScreenDump = 5,
        ExportSetup = 6
    }
}
