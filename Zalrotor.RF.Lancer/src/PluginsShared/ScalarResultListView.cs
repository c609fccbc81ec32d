using System;
using System.Windows.Forms;
using Zalrotor.RF.RSA.RTL;
using Zalrotor.RF.RSA.Shared;
using Zalrotor.RF.RSA.HI;

namespace Zalrotor.RF.Lancer.PluginsShared
{
	/// <summary>
	/// Provides a list view that display Scalar results.
	/// </summary>
	public class ScalarResultListView : DoubleBufferedListView
	{
		/// <summary>
		/// Helper class to format the results.
		/// </summary>
		class ScalarResultItem
		{
			IScalarResult result;
			Redactor redactor;
			string elucidation;

			public ScalarResultItem(IScalarResult result, Redactor redactor, string elucidation)
			{
				this.result = result;
				this.redactor = redactor;
				this.elucidation = elucidation;
			}

			public override string ToString()
			{
				string[] resultStrings = result.ToStrings();
				string str = result.ResultInformation.Name + ": ";
				// Uses the first two strings from ToStrings, so it needs at least two. A null
				// elucidation adds nothing to the text. Everything after the name goes through the
				// redactor, so what is masked depends on its current security level.
				str += redactor.RedactString(resultStrings[0] + " " + resultStrings[1] + elucidation);

				return str;
			}
		}
		
		IsdbNotifyHelper helper = new IsdbNotifyHelper();
		bool m_resultsChanged;
		ResultsConsumerSynchronization synchronizer = new ResultsConsumerSynchronization();
		MethodInvoker m_setColumWidthDelegate;
		Redactor redactor = new Redactor();

		/// <summary>
		/// Initializes a new instance of the <see cref="ScalarResultListView"/> class.
		/// </summary>
		public ScalarResultListView()
		{
			this.View = View.Details;
			this.HeaderStyle = ColumnHeaderStyle.None;
			ColumnHeader columnHeader;
			columnHeader = new ColumnHeader();
			// A single headerless column holds the whole text; its width follows the client width
			// in SetColumnWidth.
			this.Columns.Add(columnHeader);
			m_setColumWidthDelegate = new MethodInvoker(SetColumnWidth);
			helper.Add(redactor, "SecurityLevelChanged", new EventHandler(redactor_SecurityLevelChanged), true);
			helper.Initialize();
		}

		/// <summary>
		/// Gets or sets the results from which to get results to display.
		/// </summary>
		public IResultsCollectionParameter ResultsToSynchronize
		{
			set
			{
				synchronizer.ResultsToSynchronize = value;
				helper.Add(value, "ResultsChanged", new EventHandler(OnResultsChanged), false);
			}
		}

		/// <summary>
		/// Adds a result to be displayed.
		/// </summary>
		/// <param name="result"></param>
		/// <param name="elucidation"></param>
		public void AddResult(IScalarResult result, string elucidation)
		{
			helper.Add(result, new EventHandler(OnResultChanged), false);
			helper.Add(result, "BaseUnitsChanged", new EventHandler(OnUnitsChanged), false);
			ListViewItem lvi = new ListViewItem();
			lvi.Tag = new ScalarResultItem(result, redactor, elucidation);
			lvi.Text = lvi.Tag.ToString();
			Items.Add(lvi);
		}

		/// <summary>
		/// Adds a result to be displayed.
		/// </summary>
		/// <param name="result"></param>
		public void AddResult(IScalarResult result)
		{
			AddResult(result, null);
		}

		/// <summary>
		/// Raises the ClientSizeChanged event.
		/// </summary>
		/// <param name="e"></param>
		protected override void OnClientSizeChanged(EventArgs e)
		{
			base.OnClientSizeChanged(e);
			// BeginInvoke needs a created handle; it queues SetColumnWidth to run after the
			// current message.
			if (IsHandleCreated)
				BeginInvoke(m_setColumWidthDelegate);
		}

		/// <summary>
		/// Helper method to set the column width.
		/// </summary>
		void SetColumnWidth()
		{
			if (Columns.Count > 0)
			{
				ColumnHeader ch = Columns[0];
				if (ch.Width != ClientSize.Width)
				{
					ch.Width = ClientSize.Width;
				}
			}
		}

		/// <summary>
		/// Clean up instance.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			// The base list view is disposed first, then the synchronizer, notification helper and
			// redactor.
			base.Dispose(disposing);
			if (disposing)
			{
				synchronizer.Dispose();
				helper.Dispose();
				redactor.Dispose();
			}
		}

		#region Event Handlers

		private void OnResultsChanged(object sender, EventArgs e)
		{
			// Arms a single refresh: OnResultChanged refreshes once, when a result reports a
			// status other than acquiring, and then clears the flag.
			m_resultsChanged = true;
			RefreshItems();
			// Consumption is reported only after the item texts have been rebuilt.
			synchronizer.ReportResulstConsumed();
		}

		private void OnResultChanged(object sender, EventArgs e)
		{
			IResult result = sender as IResult;
			if (result != null && result.Status != ResultStatus.ValidPartial && result.Status != ResultStatus.ValidPartial && m_resultsChanged)
			{
				m_resultsChanged = false;
				RefreshItems();
			}
		}

		private void OnUnitsChanged(object sender, EventArgs e)
		{
			RefreshItems();
		}

		private void RefreshItems()
		{
            for (int i = 0; i < Items.Count; i++)
            {
                Items[i].Text = Items[i].Tag.ToString();
            }
		}

		/// <summary>
		/// Rebuilds the texts so that values are masked or unmasked for the new security level.
		/// </summary>
		void redactor_SecurityLevelChanged(object sender, EventArgs e)
		{
			RefreshItems();
		}
		#endregion
	}
}
