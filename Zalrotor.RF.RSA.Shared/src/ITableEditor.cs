namespace Zalrotor.RF.RSA.Shared
{
	/// <summary>
	/// UI for editting a tabular data structure done in a popup dialog. 
	/// </summary>
	/// <remarks>This class embodies both the Mask editor and pair filter editor. The pair filter editor
	/// provides less info and the mask editor is provides more.
	/// 
	/// HOW TO USE: Create a control derived from TableEditor and use it as if it were just a typical
	/// windows.form.control. Use floating windows to put it into a dialog
	/// 
	/// NOTE: This editor doesn't provide a Mask object. It provide a table object. The way saving ranges is 
	/// implemented for Triplets is via buying off on Pairs. This is done by having the info interfaces
	/// implement more properties.
	/// </remarks>
	public interface ITableEditor
	{
		// Initialize the editor. This method contains optimizations for an "equal segments --- equal points"
		// meta data with distinct retrieval methods for the Val3 option.
		void Initialize( 
			string editorName, // name of the editor - e.g. "Mask Editor" 
			string tableName, // then name of the mask 
			ITableInformation metaData, // the information needed about the points/segments
			Table initialTable,
			Table defaultTable,
			LoadTableDelegate loadDelegate, // Required methods for loading and saving tables.
			SaveTableDelegate saveDelegate,
			ApplyDelegate applyDelegate
			);

		/// <summary>
		/// The table as it is now in the editor.
		/// </summary>
		Table Table{get;}
	}
}
