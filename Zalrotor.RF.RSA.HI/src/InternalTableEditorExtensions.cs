using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.RSA.HI
{
	/// <summary>
	/// The table editor's short form of SortPoint: no single column or line is picked out for the
	/// range check.
	/// </summary>
	internal static class InternalTableEditorExtensions
	{
		public static int SortPoint(this IInternalTableEditor editor, bool checkValueInrange, bool doClip, bool cancelClipDuplicateSortKey, double orgSortKeyVal, bool checkRangeAllEntries)
		{
			return editor.SortPoint(checkValueInrange, doClip, cancelClipDuplicateSortKey, orgSortKeyVal, checkRangeAllEntries, -1, -1);
		}
	}
}
