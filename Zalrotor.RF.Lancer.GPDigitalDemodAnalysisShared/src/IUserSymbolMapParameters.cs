using System;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.GPDigitalDemodAnalysis
    {
    #region User definable symbol map (GP App Rev. 4.8)

    /// <summary>
    /// User Symbol Map Paramter for each modulation
    /// </summary>
    public interface IUserSymbolMapParameter
        {
        /// <summary>
        /// User defined symbol map file path
        /// </summary>
        IStringParameter UserSymbolMapFilename { get;}

        /// <summary>
        /// User defined symbol map use/not use setting
        /// </summary>
        IBooleanParameter UserSymbolMapUse { get;}
        }
    /// <summary>
    /// For user defined symbol map parameters
    /// </summary>
    public interface IUserSymbolMapParameters
        {
        /// <summary>
        /// User defined symbol map use/not use setting
        /// </summary>
        IBooleanParameter UserInputSymbolMapUse { get;}

        /// <summary>
        /// User defined symbol map file path
        /// </summary>
        IStringParameter UserInputSymbolMapFilename { get;}

        /// <summary>
        /// Wrapper object for readback the user map so the string can be placed in the SA file header.
        /// </summary>
        IStringParameter UserInputSymbolMapFilenameForPIMMEMory { get;}

        /// <summary>
        /// User defined symbol map use/not use setting for RUN
        /// </summary>
        IBooleanParameter UserInputSymbolMapUseToRUN { get; }

        /// <summary>
        /// User symbol map file parameter string parameter: This is String parameter for "Parameter" of UserSymbol tag
        /// </summary>
        IStringParameter UserSymbolMapParameterErrMessage { get;}

        /// <summary>
        /// User defined symbol map
        /// </summary>
        IntArray UserInputSymbolMap { get;}

        /// <summary>
        /// (read-write)
        /// Gets or sets the current modulation type.
        /// </summary>
        /// <value>The current modulation type.</value>
        GPModulationType CurrentModulationType { get; set; }


        /// <summary>
        /// Gets the user symbol map parameters.
        /// </summary>
        /// <value>The user symbol map parameters.</value>
        IUserSymbolMapParameter[]  UserSymbolMapParameters { get; }

        /// <summary>
        /// Gets the save file extension.
        /// </summary>
        /// <value>The save file extension.</value>
        string SaveFileExtension { get;}
        }
    #endregion
}
