namespace Zalrotor.RF.RSA.Shared
{
	/// <summary>
	/// Settable parameters for of actions that occur when search matches are found
	/// </summary>
	public interface ISearchActions
	{
		IBooleanParameter Beep {get;}

		IBooleanParameter Stop {get;}

		IBooleanParameter SaveData {get;}

		/// <summary>
		/// SelectedSaveDataFormat is an index into this list.
		/// </summary>
		IArrayParameter<string> AvailableSaveDataFormats {get;}

		INumericParameter SelectedSaveDataFormat {get;}

		IBooleanParameter SaveTrace {get;}

		IBooleanParameter SavePicture {get;}

		/// <summary>
		/// Used only when SavePicture is set.
		/// </summary>
		IEnumParameter<ImageFileFormat> SavePictureFormat {get;}
	}
}
