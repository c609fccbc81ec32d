/*
 * Tracks the time window of one selected result and pushes it into the analysis timing's
 * primary-measurement results time window. It does so only while the chain's requested primary
 * measurement view matches the given identifier. The constructor subscribes to the chain's
 * view-changed notification, and SetSelectedResults subscribes to the chosen result's time-span
 * changes. Either event, or a direct SetSelectedResultsTimeWindow call, updates the stored window
 * and then calls SetResultsTimeWindow. Dispose releases both notification helpers.
 */
using System;

using Zalrotor.RF.Lancer;

namespace Zalrotor.RF.RSA.Shared
{    
    public class SelectedResultsTimeWindow : IDisposable
    {
        IsdbNotifyHelper m_notifyHelper = new IsdbNotifyHelper();
        IsdbNotifyHelper m_notifyHelper2 = new IsdbNotifyHelper();
        IMeasurement m_measurement;
        ILancerAnalysisParameters m_systemParameters;
        IResult m_result;
        IAnalysisChainParameter m_chain;
        string m_measViewId = String.Empty;

        TimeWindow m_timeWindow = TimeWindow.Invalid;
        bool m_selected;
        bool m_disposed;

        public SelectedResultsTimeWindow(IRSASystem system, IMeasurement meas, string measViewIdentifier)
        {
            m_measurement = meas;
            // If no analysis chain is found for this measurement, no view notification is
            // registered, so m_selected stays false and this object never writes the window.
            if (meas != null && meas.Analysis != null && meas.Analysis.SystemParameters != null)
            {
                m_systemParameters = meas.Analysis.SystemParameters as ILancerAnalysisParameters;

                if (system != null)
                {
                    m_chain = system.AnalysisChains.GetAnalysisChain(meas.Analysis.ID);
                    if (m_chain != null)
                    {
                        m_measViewId = measViewIdentifier;
                        m_notifyHelper2.Add(m_chain, "RequestedPrimaryMeasurementViewChanged", OnRequestedPrimaryMeasurementChanged, true);
                        m_notifyHelper2.Initialize();
                    }
                }
            }
        }

        public void Dispose()
        {
            m_notifyHelper.Dispose();
            m_notifyHelper2.Dispose();
            m_disposed = true;
        }

        public void SetSelectedResults(IResult selectedResult)
        {
            // Drops the subscription to the previously selected result before subscribing to the
            // new one, so only one result drives the window.
            m_notifyHelper.RemoveAll();
            m_result = selectedResult;
            m_notifyHelper.Add(selectedResult, "TimeSpanChanged", OnResultsChanged, true);
            m_notifyHelper.Initialize();
        }

        public void SetSelectedResultsTimeWindow(double start, double length)
        {
            // A zero or negative length marks the window Invalid instead of storing it; for
            // example, start 2 with length 0 gives TimeWindow.Invalid.
            if (length <= 0)
            {
                m_timeWindow = TimeWindow.Invalid;
            }
            else
            {
                m_timeWindow.Start = start;
                m_timeWindow.Length = length;
            }
            SetResultsTimeWindow();
        }

        private void OnResultsChanged(object sender, EventArgs e)
        {
            if (m_result.TimeSpan.Length <= 0)
            {
                m_timeWindow = TimeWindow.Invalid;
            }
            else
            {
                m_timeWindow.Start = m_result.TimeSpan.Start;
                m_timeWindow.Length = m_result.TimeSpan.Length;
            }
            SetResultsTimeWindow();
        }

        private void OnRequestedPrimaryMeasurementChanged(object sender, EventArgs e)
        {
            // Ignores view notifications that arrive after Dispose has run.
            if (m_chain != null && !m_disposed)
            {
                m_selected = m_chain.RequestedPrimaryMeasurementView == m_measViewId;
                SetResultsTimeWindow();
            }
        }

        private void SetResultsTimeWindow()
        {
            if (m_selected)
            {
                m_systemParameters.AnalysisTiming.PrimaryMeasurementResultsTimeWindow.Value = m_timeWindow;
            }
        }
    }
}
