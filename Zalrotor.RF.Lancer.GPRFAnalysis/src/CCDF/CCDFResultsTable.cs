/*
 * A list view that shows CCDF tabular results in its first row. Setting Results subscribes to the
 * results-valid notification. Setting ResultsToSynchronize subscribes to the collection's
 * ResultsChanged event and registers this control as a consumer. Each notification copies six
 * probability-level values into the row and then reports the results as consumed. The notify
 * helper and the synchronizer are released together with the control.
 */
using System;
using System.Windows.Forms;
using System.ComponentModel;

using Zalrotor.RF.RSA.Shared;
using Zalrotor.RF.RSA.HI;

namespace Zalrotor.RF.Lancer.GPRFAnalysis.CCDF
{
    public class CCDFResultsTable : DoubleBufferedListView
    {
        private System.ComponentModel.Container components = null;
        ICCDFResults m_results;
        /// <summary>
        /// Tells the analysis when this control has read the current results.
        /// </summary>
        ResultsConsumerSynchronization m_synchronizer = new ResultsConsumerSynchronization();
        IsdbNotifyHelper m_notifyHelper = new IsdbNotifyHelper();
        /// <summary>
        /// Holds the notify helper and the synchronizer so that Dispose releases both at once.
        /// </summary>
        DisposableContainer m_disposables = new DisposableContainer();
        public CCDFResultsTable()
        {
            InitializeComponent();
            m_disposables.Add(m_notifyHelper);
            m_disposables.Add(m_synchronizer);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                m_disposables.Dispose();
                if (components != null) {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// A null value throws on value.ResultsAreValid, and each assignment adds another
        /// subscription.
        /// </summary>
        public ICCDFResults Results {
            set {
                m_results = value;
                m_notifyHelper.Add(value.ResultsAreValid, OnResultsChanged, false);
                m_notifyHelper.Initialize();
            }
        }
        public IResultsCollectionParameter ResultsToSynchronize
        {
            set {
                // Listening before it registers as a consumer: a change between the two left it
                // pending unheard, and the analysis waited for it for good.
                m_notifyHelper.Add(value, "ResultsChanged", OnResultsChanged, false);
                m_synchronizer.ResultsToSynchronize = value;
                m_notifyHelper.Initialize();
            }
        }

        /// <summary>
        /// Needs at least one row with subitems 1 to 6; the levels run from 10% down to 0.0001%.
        /// </summary>
        private void OnResultsChanged(object sender, EventArgs e) {
            if (m_results == null) return;
            if (1 <= Items.Count) {
                Items[0].SubItems[1].Text = m_results.Tabular10Percent.ToStrings()[0];
                Items[0].SubItems[2].Text = m_results.Tabular1Percent.ToStrings()[0];
                Items[0].SubItems[3].Text = m_results.Tabular0Point1Percent.ToStrings()[0];
                Items[0].SubItems[4].Text = m_results.Tabular0Point01Percent.ToStrings()[0];
                Items[0].SubItems[5].Text = m_results.Tabular0Point001Percent.ToStrings()[0];
                Items[0].SubItems[6].Text = m_results.Tabular0Point0001Percent.ToStrings()[0];
            }
            // This is called whether or not a row was filled, but it is skipped while Results is
            // unset.
            m_synchronizer.ReportResulstConsumed();
        }
        private void InitializeComponent() {
            this.components = new System.ComponentModel.Container();
        }
    }
}
