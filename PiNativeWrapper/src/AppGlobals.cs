using System;
using System.IO;

using Zalrotor.RF.RSA.PiNativeWrapperdll;

public partial class AppGlobals
{
	/// <summary>
	/// Enum mapping for the different Color Scheme options
	/// </summary>
    public static EnumMappings MapColorSchemes = new EnumMappings();

	/// <summary>
	/// Enum mapping for the different External Correction types
	/// </summary>
    public static EnumMappings MapExternalCorrectionType = new EnumMappings();

	/// <summary>
	/// Enum mapping for the different Interpolation Methods for External Correction
	/// </summary>
    public static EnumMappings MapExternalCorrectionInterpolation = new EnumMappings();

	/// <summary>
	/// Enum mapping for SCPI save data mnemonics
	/// </summary>
    public static EnumMappings MapSaveDataRecords = new EnumMappings();

	/// <summary>
	/// Enum mapping for SCPI save data time record mnemonics
	/// </summary>
    public static EnumMappings MapSaveDataTime = new EnumMappings();

	// Static Initializer for Global Variables
    static AppGlobals()
    {
        // The uppercase letters of each keyword are its short form. FinishedAdds ends the
        // additions to each map.
        MapColorSchemes.Add("THUNderstorm", "Dark");
        MapColorSchemes.Add("BLIZzard", "Light");
        MapColorSchemes.Add("CLASsic", "Classic");
        MapColorSchemes.FinishedAdds();

        MapExternalCorrectionType.Add("DATA", "Data");
        MapExternalCorrectionType.Add("TRACe", "Trace");
        MapExternalCorrectionType.FinishedAdds();

        MapExternalCorrectionInterpolation.Add("LINear", "Linear");
        MapExternalCorrectionInterpolation.Add("LOGarithmic", "Logarithmic");
        MapExternalCorrectionInterpolation.FinishedAdds();

        // Maps the keyword for which records to save to the name of its setting.
        MapSaveDataRecords.Add("ACQuisition", "CurrentAcquisition");
        MapSaveDataRecords.Add("HISTory", "CurrentInHistory");
        MapSaveDataRecords.Add("SELected", "SelectedFromHistory");
        MapSaveDataRecords.Add("ALL", "AllFromHistory");
        MapSaveDataRecords.FinishedAdds();

        // LENGth saves only the selected part of the record, and ENTire saves all of it.
        MapSaveDataTime.Add("ENTire", "EntireRecord");
        MapSaveDataTime.Add("LENGth", "Selection");
        MapSaveDataTime.FinishedAdds();
    }

    /// <summary>
    /// Returns true when the file has no extension or has the instrument's own data file extension,
    /// and false for any other extension.
    /// </summary>
    public static bool RecallDataFileExtensionIsTIQ(string fileName)
    {
        bool isTIQ = true;
        string fileExtension = null;
        // TrimStart removes the leading dot, so "a.tiq" gives "tiq" and "a" gives an empty string.
        fileExtension = Path.GetExtension(fileName).TrimStart('.');
        // A name without an extension is treated as the instrument's own data file.
        if (string.Compare(fileExtension, string.Empty) == 0)
        {
            //No file extention is indicated, therefore it acts as an extension less file.
            isTIQ = true;
        }
        else if (string.Compare(fileExtension, Zalrotor.Data.RSA6100DataFile.FileExtension, StringComparison.OrdinalIgnoreCase) != 0)
        {
            isTIQ = false;
        }

        return isTIQ;
    }
}
