using System;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.RSA.Server
{
	/// <summary>
	/// Result cell tied to a set of trace parameters. With no parameters (null), the trace counts
	/// as enabled, never active, and its read-only state comes only from the base class.
	/// </summary>
	public abstract class SavableTraceCell : ResultCellBase
	{
		ISavableTraceParameters m_traceParameters;

		public SavableTraceCell(
			InstrumentStateDatabase db,			// the access to the ISDB
			string name,						// name of this parameter
			ISavableTraceParameters trace,		// parameters describing this trace/detector
			ResultLimitInformation resultInfo)	// result limit information
			: base (db, name, resultInfo)
		{
			Init(trace, NotifyPriority.StatePriority);
		}
		
		protected void UpdateRestoreParameters(
			CellArchive archive,
			SaveSubset restoreWhat)
		{
			// The source file is recorded only when trace data is part of the restore and the
			// archive is read from a file. Other readers leave the trace parameters untouched.
			if (m_traceParameters != null
				&& (restoreWhat & SaveSubset.SelectedTrace) != 0)
			{
				// check to see if we are recalling from a file
				RSAXmlTextReader fReader
					= archive.Reader as RSAXmlTextReader;
				if (fReader != null)
				{
					// reading from a file, set the file name and set trace source to View
					Uri uri = new Uri(fReader.FileName);
					// A file name that is not a local file URI leaves the trace source unchanged.
					if (uri.IsFile)
					{
						m_traceParameters.SourceFilename.Value	= uri.LocalPath;
						// Setting the source to View makes ReadOnly return true, so recalled data
						// cannot be overwritten by new results.
						m_traceParameters.TraceContent.Value    = TraceDataSource.RestoreFromFile;
					}
				}
			}
		}

		//=====================================================================

		#region ResultCellBase overrides

		public override bool ReadOnly
		{
			get
			{
				// if this trace is being used as a source or the view is frozen, it is read-only
				if ((m_traceParameters != null)
					&& (m_traceParameters.TraceContent != null))
				{
					// A trace shown from a file, or a frozen view, is read-only whatever the base
					// flag says. Clearing the base flag does not unlock it.
					if ((m_traceParameters.TraceContent.Value == TraceDataSource.RestoreFromFile)
						|| m_traceParameters.FreezeInView.Value)
					{
						return true;
					}
				}
				return base.ReadOnly;
			}
			set
			{
				// Only the base flag is stored. Reading the property back can still return true
				// because of the trace state.
				base.ReadOnly = value;
			}
		}

		#endregion
		
		#region public properties

		/// <summary>
		/// returns true if this trace is enabled and should be used for post-processing.
		/// </summary>
		public bool TraceEnabled
		{
			get
			{
				using (ISDB.BeginImplicitTransaction())
				{
					if (m_traceParameters != null)
					{
						// Enabled alone is not enough; the trace must also be marked valid.
						return m_traceParameters.Enable.Value && m_traceParameters.Valid.Value;
					}
					return true;
				}
			}
		}

		/// <summary>
		/// returns true if this trace is current
		/// </summary>
		public bool TraceActive
		{
			get
			{
				using (ISDB.BeginImplicitTransaction())
				{
					if ((m_traceParameters != null)
						&& (m_traceParameters.Active != null))
					{
						return m_traceParameters.Active.Value;
					}
					return false;
				}
			}
		}

		#endregion
		
		private void Init(ISavableTraceParameters trace, NotifyPriority priority)
		{
			m_traceParameters = trace;

			if (m_traceParameters != null)
			{
				// Display attributes are set only when parameters exist.
				SetDisplayAttributes(ShortName, m_traceParameters.ShortDescription);
			}
		}

	}
}
