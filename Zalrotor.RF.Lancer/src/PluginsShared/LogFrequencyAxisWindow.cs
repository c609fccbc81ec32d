using System;
using Zalrotor.RF.RSA.Shared;
using Zalrotor.RF.RSA.Server;

namespace Zalrotor.RF.Lancer.PluginsShared
{
	/// <summary>
	/// Axis window for solution mode, logarithmic frequency scaling. 
	/// This scaling equation is as follows: F = F0 * 10^x
	/// where F = Frequency, F0 = Start frequency, and x = Axis scale variable.
	/// </summary>
	public class LogFrequencyAxisWindow : CompositeCell
	{
		private NumericCell m_dispStart;
		private NumericCell m_dispStop;
		private NumericCell m_dispOffsetLog;
		private NumericCell m_dispScaleLog;
		private BooleanCell m_zoomed;
		private BooleanCell m_resetScale;
		private AxisWindow	m_xAxisWindow;

		/// <summary>
		/// Constructs instance of log frequency axis window based upon Start and Stop cells, Zoomed
		/// cell, and ResetScale cell
		/// </summary>
		/// <param name="db">Instrument state database</param>
		/// <param name="cellStart">Start frequency cell</param>
		/// <param name="cellStop">Stop frequency cell</param>
		/// <param name="cellZoomed">Zoomed cell</param>
		/// <param name="cellResetScale">Reset scale cell</param>
		public LogFrequencyAxisWindow(InstrumentStateDatabase db, NumericCell cellStart, NumericCell cellStop, BooleanCell cellZoomed, BooleanCell cellResetScale) : base(db, "logFreqAxisWindow")
		{
			m_dispStart = cellStart;
			m_dispStop = cellStop;

			m_zoomed = cellZoomed;
			m_resetScale = cellResetScale;

			CreateChildren();
			CreateDependencies();
		}

		/// <summary>
		/// Returns axis window instance
		/// </summary>
		public IAxisWindow AxisWindow
		{
			get
			{
				return m_xAxisWindow;
			}
		}

		/// <summary>
		/// Tests the specified cell to determine if it is a zoom initiator cell. If it is, returns true;
		/// if it is not, returns false.
		/// </summary>
		/// <param name="cell">Cell instance</param>
		/// <returns>True if zoom initiator cell; false if not a zoom initiator cell</returns>
		public bool IsZoomInitiator(Cell cell)
		{
			// Only the log offset and scale cells count as zoom initiators; direct changes to
			// start or stop do not.
			return ((cell == m_dispOffsetLog) || (cell == m_dispScaleLog));
		}

		/// <summary>
		/// Releases resources used by instance
		/// </summary>
		public override void Dispose()
		{
			base.Dispose();

			if(m_xAxisWindow != null)
			{
				m_xAxisWindow.Dispose();
			}
		}
		public override void CreateChildren()
		{
			base.CreateChildren();

			// Offset Log
			decimal offsetDefault = 0;
			// The log cells are neither defaultable nor savable, so their values are always
			// rebuilt from start and stop.
			m_dispOffsetLog = new NumericCell(ISDB, "dispOffsetLog", offsetDefault, offsetDefault);
			m_dispOffsetLog.Defaultable	= false;
			m_dispOffsetLog.Savable = false;
			AddChild(m_dispOffsetLog);

			// Span Log
			decimal spanDefault = 11m;
			m_dispScaleLog = new NumericCell(ISDB, "dispScaleLog", spanDefault, spanDefault);
			// Scale is log10(stop/start), so this range keeps the stop/start ratio between just
			// above 1 and 10^10.
			m_dispScaleLog.SetRange(0.00000000001, 10);
			m_dispScaleLog.Defaultable	= false;
			m_dispScaleLog.Savable = false;
			AddChild(m_dispScaleLog);

			// Create the actual axis window that is used to track the start and stop offset/scale,
			// respecting reset scale.
			m_xAxisWindow = new AxisWindow(m_dispOffsetLog, m_dispScaleLog, OffsetMode.Mid, m_resetScale);
		}

		public override void CreateDependencies()
		{
			base.CreateDependencies();

			MakeDependentOn(m_dispOffsetLog);
			MakeDependentOn(m_dispScaleLog);
			MakeDependentOn(m_dispStart);
			MakeDependentOn(m_dispStop);

			// Add explicit dependencies if zoomed cell is included
			if(m_zoomed != null)
			{
				// The zoomed cell is made to depend on the log cells only, so it re-evaluates when
				// the log axis moves.
				m_zoomed.MakeDependentOn(m_dispOffsetLog);
				m_zoomed.MakeDependentOn(m_dispScaleLog);
			}
		}

		private int transactionLogValues = -1;
		public override void Update()
		{
			base.Update ();

			// Log; not when the log values are the ones the block below wrote in this transaction
			// (start and stop may have moved on since, or be at or below zero in linear mode)
			if	((
				ISDB.CellChangeReasonIncludes(m_dispOffsetLog, ChangeReason.ValueChanged)
				|| 
				ISDB.CellChangeReasonIncludes(m_dispScaleLog, ChangeReason.ValueChanged)
				) && ISDB.TransactionID != transactionLogValues)
			{
				// Compute log version
				double start = Math.Pow(10, (double)m_dispOffsetLog.Value);
				// Span is a ratio, not a difference: with offset 6 and scale 1, start is 10^6 and
				// stop is 10^6 * 10^1 = 10^7.
				double span = Math.Pow(10, (double)m_dispScaleLog.Value);
				double stop = start * span;

				// Writing start and stop here flags them changed, so the block below runs in the
				// same update; the transaction check there keeps it from writing the log cells
				// back.
				m_dispStart.Value = start;
				m_dispStop.Value = stop;
				transactionLogValues = ISDB.TransactionID;

			}

			// Regular
			if	(
				ISDB.CellChangeReasonIncludes(m_dispStart, ChangeReason.ValueChanged)
				|| 
				ISDB.CellChangeReasonIncludes(m_dispStop, ChangeReason.ValueChanged)
				)
			{
				// Prevent unnecessary operation upon change to a specific point after remote control					
				if (ISDB.TransactionID != transactionLogValues)
				{
					double start = m_dispStart.Value;
					double stop = m_dispStop.Value;
					// Start must be above zero, otherwise the ratio and its logarithm are not
					// finite.
					double span = stop / start;

					// Inverse of the first block: start 10^6 and stop 10^7 give offset 6 and scale
					// log10(10) = 1.
					m_dispOffsetLog.Value = Math.Log10(start);
					m_dispScaleLog.Value = Math.Log10(span);
					transactionLogValues = ISDB.TransactionID;
				}
			}
		}
	}
}
