using System;
using System.Windows.Forms;

using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.RSA.HI
{
	/// <summary>
	/// Saves and recalls acquisition data files through the system, with a wait cursor while it
	/// works; a failure is reported to the user.
	/// </summary>
	public static class SaveDataForm
	{
		public static void Save(IWin32Window owner, string fileName, bool includeSetup, DataFormat format, Identifier analysisId, SourceRecordsetRange[] sources)
		{
			Run(owner, delegate { RSASystem.System.SaveData(fileName, includeSetup, format, analysisId, sources); });
		}

		public static void Restore(IWin32Window owner, string fileName, bool restoreSetup, DataFormat format, Identifier analysisId, SourceRecordsetRange[] sources)
		{
			Run(owner, delegate { RSASystem.System.RestoreData(fileName, restoreSetup, true, format, analysisId, sources); });
		}

		private static void Run(IWin32Window owner, MethodInvoker action)
		{
			Cursor cursor = Cursor.Current;
			Cursor.Current = Cursors.WaitCursor;
			try
			{
				action();
			}
			catch (Exception e)
			{
				ErrorDialog.Show(owner, Severity.Warning, e.Message);
			}
			finally
			{
				Cursor.Current = cursor;
			}
		}
	}
}
