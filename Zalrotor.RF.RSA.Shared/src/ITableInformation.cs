namespace Zalrotor.RF.RSA.Shared
{
	/// <summary>
	/// Holds table type information, used by the TableEditor.Initialize(...) method
	/// </summary>
	public interface ITableInformation
	{
		/// <summary>
		/// When true, the number of segments is limited by MaxNumberSegments.
		/// </summary>
		bool LimitSegments{get;}
		bool SupportRelative{get;}
		bool SupportInterpolation{get;}
		/// <summary>
		/// Val3Information is used only when there are three columns.
		/// </summary>
		int NumberColumns{get;}
		/// <summary>
		/// Edits must keep the point count between MinNumberPoints and MaxNumberPoints.
		/// </summary>
		int MaxNumberPoints{get;}
		int MinNumberPoints{get;}
		int MaxNumberSegments{get;}
		IValueInformation Val1Information{get;}
		IValueInformation Val2Information{get;}
		IValueInformation Val3Information{get;} 
	}
}
