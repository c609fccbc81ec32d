/*
 * A list-view symbol table that shows demodulated symbol values, colors the cells where markers
 * sit, italicizes the sync-word range, and lets the user drag the active marker between cells.
 * When the synchronized results collection raises ResultsChanged, OnResultsChanged copies every
 * point of the symbol waveform into the shared ShortArray, rebuilds the table, re-evaluates the
 * markers and then reports the results consumed. Marker events update a MarkerInfo per marker
 * label, which records the cell it was last drawn on and its enabled and active state.
 * SubitemInitialized reads those records whenever cells are rebuilt. Results must be set, and the
 * waveform must be non-null, before anything is shown.
 */
using Zalrotor.RF.RSA.HI;
using Zalrotor.RF.RSA.Shared;
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace Zalrotor.RF.Lancer.GPDigitalDemodAnalysis
{
    [ToolboxBitmap(typeof(ListView))]
    public class SymbolReadoutTable : SymbolTable
    {
        #region Private Data

        /// <summary>
        /// Disposed only when Dispose is called with disposing true.
        /// </summary>
        Container components;
        IGPDigitalDemodParameters demodParameters;
        public IMarkers markers;
        /// <summary>
        /// Subscribes to named events on the results collection and on each marker; Initialize is
        /// called after every batch of Add calls.
        /// </summary>
        IsdbNotifyHelper m_notifyHelper = new IsdbNotifyHelper();

        ISymbolTableResults m_results;
        IWaveform m_waveform;
        /// <summary>
        /// Assigned to SymbolArray in the constructor, and after that only resized and rewritten by
        /// index, never replaced.
        /// </summary>
        ShortArray m_symbolArray = new ShortArray();
        /// <summary>
        /// Told through ReportResulstConsumed once each result set has been fully drawn.
        /// </summary>
        ResultsConsumerSynchronization m_synchronizer = new ResultsConsumerSynchronization();
        /// <summary>
        /// Compared with each new symbol count, so the column layout is recomputed only when the
        /// count changes.
        /// </summary>
        int m_count;  //Number of waveform points.

       
        /// <summary>
        /// Set when a marker becomes active and kept until another marker becomes active;
        /// OnMarkerActiveChanged does not clear it on deactivation.
        /// </summary>
        IMarkerParameter m_activeMarker;
        MarkerInfo m_activeMarkerInfo;

        /// <summary>
        /// Keyed by MarkerLabel; Dictionary.Add throws ArgumentException if the same label is added
        /// twice.
        /// </summary>
        Dictionary<string, MarkerInfo> m_markers = new Dictionary<string, MarkerInfo>();
        
        /// <summary>
        /// False until the first EvaluateMarkers call, which replays the enabled and active
        /// handlers; later calls only update positions.
        /// </summary>
        bool m_markersInitialized = false;
        /// <summary>
        /// -1 means no sync word. The end index is inclusive: a position of 10 and a length of 4
        /// give cells 10 through 13.
        /// </summary>
        int m_syncWordStart = -1;
        int m_syncWordEnd = -1;

        Color m_marker_color = Color.LightGray;
        Color m_active_marker_color = Color.LightGreen;
        /// <summary>
        /// Set by a left press on this control, so a left release acts only if the press also
        /// happened here.
        /// </summary>
        bool m_onMouseDown;
        #endregion

        #region Public API

        public SymbolReadoutTable()
        {
            SymbolArray = m_symbolArray;
        }

         protected override void Dispose (bool disposing)
         {
            if (disposing && components != null)
               components.Dispose();

            // Disposed whether or not disposing is true, unlike components.
            m_notifyHelper.Dispose();

            if (m_synchronizer != null)
                m_synchronizer.Dispose();
            
              base.Dispose(disposing);
         }

         protected override void OnMouseDown(MouseEventArgs e)
         {
             base.OnMouseDown(e);
             if (e.Button == MouseButtons.Left)
                 m_onMouseDown = true;
         }

         protected override void OnMouseMove(MouseEventArgs e)
         {
             base.OnMouseMove(e);

             // While the left button is held, moves the active marker's time X to the point under
             // the cursor. The cell highlight is moved by OnMarkerXValueChanged, not here.
             if (e.Button == MouseButtons.Left)
             {
                 if (m_activeMarker != null)
                 {
                     IMeasurementMarkerParameter mm = m_activeMarker.GetMeasurementMarker(SymbolTableMeasurement.MeasId);
                     if (mm != null)
                     {
                         int row;
                         int col;
                         GetRowColAt(e.X, e.Y, out row, out col);
                         int arrayIndex = ArrayIndex(row, col);
                         // A negative index means the cursor is not on a symbol cell, and the
                         // marker is left where it is.
                         if (arrayIndex >= 0)
                         {
                             double x = ComputeMarkerX(arrayIndex);
                             mm.X[MarkerX.Time].SetValue(x);
                         }
                     }
                 }
             }
         }

         protected override void OnMouseUp(MouseEventArgs e)
         {
             base.OnMouseUp(e);
             // The flag is cleared first, so one press produces at most one release action.
             if (e.Button == MouseButtons.Left && m_onMouseDown)
             {
                 m_onMouseDown = false;
                 if (m_activeMarker != null)
                 {
                     IMeasurementMarkerParameter mm = m_activeMarker.GetMeasurementMarker(SymbolTableMeasurement.MeasId);
                     if (mm != null)
                     {
                         int row;
                         int col;
                         GetRowColAt(e.X, e.Y, out row, out col);
                         int arrayIndex = ArrayIndex(row, col);
                         // No reason to activate our own marker
                         if (arrayIndex >= 0 && (m_activeMarkerInfo.CurrentArrayIndex != arrayIndex))
                         {
                             // Is there a marker on our new row, if so activate it
                             string otherMarkerLabel = OtherMarkerSameLocation(mm.MarkerLabel, arrayIndex);
                             // If another enabled marker already sits on the release cell, that
                             // marker is activated instead of the dragged one sharing its cell.
                             if (otherMarkerLabel != null)
                             {
                                 foreach (KeyValuePair<string, MarkerInfo> pair in m_markers)
                                 {
                                     if (otherMarkerLabel == pair.Key)
                                     {
                                         pair.Value.MeasurementMarker.Activate();
                                         break;
                                     }
                                 }
                             }
                         }
                     }
                 }
             }
         }

        /// <summary>
        /// Override to apply marker color to cells in table
        /// </summary>
         protected override void SubitemInitialized(int arrayIndex, ListViewItem.ListViewSubItem subItem)
        {
            // One cell can hold several markers. Each enabled match repaints the cell, so the last
            // match in enumeration order decides its color.
            foreach (KeyValuePair<string, MarkerInfo> pair in m_markers)
            {
                if (pair.Value.CurrentArrayIndex == arrayIndex)
                {
                    if (pair.Value.CurrentlyEnabled)
                    {
                        if (pair.Value.CurrentlyActive)
                        {
                            SetSubitemHighlight(subItem, m_active_marker_color, true);
                        }
                        else
                        {
                            SetSubitemHighlight(subItem, m_marker_color, true);
                        }
                    }
                }
            }

            // Present the Symbol Table Results w/ the Sync Word in Italic for all the Symbols in the table
            if ((m_syncWordStart >= 0) && ((arrayIndex >= m_syncWordStart) && (arrayIndex <= m_syncWordEnd)))
                SetSubitemAlternateFont(GetSubItem(arrayIndex), true);
        }

        #endregion

        #region Public Properties


        [Browsable(false)]
        public IGPDigitalDemodParameters DemodParameters
        {
            set
            {
                // The same object is also handed to the base table through Parameters.
                demodParameters = value;
                Parameters = demodParameters;
            }
        }

        public IResultsCollectionParameter ResultsToSynchronize
        {
            set
            {
                // Registers OnResultsChanged for this collection's ResultsChanged event and then
                // initializes the helper.
                m_synchronizer.ResultsToSynchronize = value;
                m_notifyHelper.Add(value, "ResultsChanged", OnResultsChanged, true);
                m_notifyHelper.Initialize();
            }
        }
        
        // set SymbolTableResults property equal to the SymbolTableResults object in the meas app's results collection
        public ISymbolTableResults Results
        {
            set
            {
                m_results = value;
            }
        }

        public IMarkers Markers
        {
            set
            {
                this.markers = value;

                // Only markers with a measurement marker for SymbolTableMeasurement.MeasId are
                // tracked. Setting this property again adds the same labels a second time, which
                // Dictionary.Add rejects.
                for (int index = 0; index < markers.Markers.Length; index++)
                {
                    IMarkerParameter marker = markers.Markers[index];
                    IMeasurementMarkerParameter mm = marker.GetMeasurementMarker(SymbolTableMeasurement.MeasId);
                    if (mm != null)
                    {
                        AddMarker(mm);
                    }
                }
            }
        }
        #endregion
        #region Private Helper Methods

        /// <summary>
        /// Called when the demod parameters are refreshed to update
        /// current states.  Otherwise when markers are first added
        /// the currenly enabled state will not be correct.
        /// </summary>
        private void EvaluateMarkers()
        {
            // On the first call, every MarkerInfo still holds false flags and index -1. Replaying
            // the enabled and active handlers brings those flags in line with the markers. Every
            // call then recomputes positions, because a new waveform can move a marker to a
            // different cell.
            foreach (KeyValuePair<string, MarkerInfo> pair in m_markers)
            {
                if (!m_markersInitialized)
                {
                    OnMarkerEnabledChanged(pair.Value.MeasurementMarker, EventArgs.Empty);
                    OnMarkerActiveChanged(pair.Value.Marker, EventArgs.Empty);
                }
                OnMarkerXValueChanged(pair.Value.MeasurementMarker, EventArgs.Empty);
            }
            m_markersInitialized = true;
        }

        private void AddMarker(IMeasurementMarkerParameter marker)
        {
            // The events are subscribed before the record is stored, and Initialize runs after
            // both steps.
            m_notifyHelper.Add(marker, "XValueChanged", OnMarkerXValueChanged, true);
            m_notifyHelper.Add(marker, "ActiveChanged", OnMarkerActiveChanged, true);
            m_notifyHelper.Add(marker, "EnabledChanged", OnMarkerEnabledChanged, true);
            m_markers.Add(marker.MarkerLabel, new MarkerInfo(marker));
            m_notifyHelper.Initialize();
        }

        private IWaveform GetWaveform()
        {
            // Refreshes the cached waveform from the results. When there are no results, the last
            // cached waveform, or null, is returned.
            if (m_results != null)
            {
                m_waveform = m_results.Symbols.GetValue();
            }
            return m_waveform;
        }

        private double ComputeMarkerX(int arrayIndex)
        {
            double x = 0;
            if (m_waveform != null)
            {
                // Starts from an InvalidValue point, so an index the waveform rejects yields that
                // point's x instead of throwing. With no waveform, the result is 0.
                WaveformPoint p = new WaveformPoint(WaveformPoint.InvalidValue);
                try
                {
                    p = m_waveform[arrayIndex];
                }
                catch { }
                x = p.x;
            }
            
            return x;
        }

        private void GetMarkerInfo(object sender, out IMarkerParameter marker, out MarkerInfo info)
        {
            marker = sender as IMarkerParameter;
            InternalGetMarkerInfo(marker.MarkerLabel, out info);
        }

        /// <summary>
        /// Position and enabled events come from the measurement marker, whereas active events come
        /// from the marker itself. This variant therefore looks up the label through MarkerParent.
        /// </summary>
        private void GetMeasurementMarkerInfo(object sender, out IMarkerParameter marker, out MarkerInfo info)
        {
            IMeasurementMarkerParameter mm = sender as IMeasurementMarkerParameter;
            marker = mm.MarkerParent;
            InternalGetMarkerInfo(marker.MarkerLabel, out info);
        }

        private void InternalGetMarkerInfo(string label, out MarkerInfo info)
        {
            // An untracked label gives a null record, and every handler ignores events that have
            // one.
            if (m_markers.ContainsKey(label))
            {
                info = m_markers[label];
            }
            else
            {
                info = null;
            }
        }

        private void RenderSyncWord(bool enable)
        {
            // Sets or clears italics over the inclusive sync-word range. OnResultsChanged calls it
            // with false before the range is replaced, so the old cells lose their italics.
            if (m_syncWordStart >= 0)
            {
                for (int i = m_syncWordStart; i <= m_syncWordEnd; i++)
                    SetSubitemAlternateFont(GetSubItem(i), enable);
            }
        }

        private string OtherMarkerSameLocation(string label, int arrayIndex)
        {
            string found = null;
            // The active marker is checked first so it takes precedence. For example, if the
            // active marker M1 and marker M2 both sit on cell 5, a query for M3 at 5 returns M1.
            // Otherwise the first other enabled marker found at that index is returned, or null.
            if (m_activeMarker != null)
            {
                if (m_activeMarker.MarkerLabel != label)
                {
                    if (m_activeMarkerInfo.CurrentArrayIndex == arrayIndex)
                    {
                        if (m_activeMarkerInfo.CurrentlyEnabled)
                        {
                            found = m_activeMarker.MarkerLabel;
                        }
                    }
                }
            }
            if (found == null)
            {
                foreach (KeyValuePair<string, MarkerInfo> pair in m_markers)
                {
                    if (label != pair.Key)
                    {
                        if (pair.Value.CurrentArrayIndex == arrayIndex)
                        {
                            if (pair.Value.CurrentlyEnabled)
                            {
                                found = pair.Key;
                                break;
                            }
                        }
                    }
                }
            }
            return found;
        }

        private int ComputeMarkerArrayIndex(IWaveform symbolWaveform, IMarkerParameter marker)
        {
            // Returns -1 when there is no waveform or when any step throws. The marker location is
            // snapped to result points, converted to trace units from seconds, and matched to the
            // closest waveform point.
            int index = -1;
            if (symbolWaveform != null)
            {
                try
                {
                    double xValue;
                    bool isOffLeft;
                    IMeasurementMarkerParameter measurementMarker = marker.GetMeasurementMarker(SymbolTableMeasurement.MeasId);
                    m_results.GetMarkerLocationQuantizedToResultPoints(measurementMarker, out xValue, out isOffLeft);
                    double xDomainValue = measurementMarker.X[MarkerX.Time].ConvertToTrace(xValue, UnitsType.s);
                    index = symbolWaveform.GetIndexOfClosestPoint(xDomainValue);
                }
                catch { }
            }
            return index;
        }

        #endregion

        #region Event Handlers

        private void OnResultsChanged(object sender, EventArgs e)
        {
            if (m_disposed || m_results == null)
                return;

            IWaveform symbolWaveform = GetWaveform();
            if (symbolWaveform == null)
                return;

            // One assignment resizes the shared array and yields the count.
            int symbolCount = m_symbolArray.Count = m_waveform.Count;
            if (m_count != symbolCount)
            {
                ComputeNumberOfColumns(symbolCount);
                m_count = symbolCount;
            }

            // Present the Symbol Table Results w/ the Sync Word in Italic for all the Symbols in the table
            RenderSyncWord(false);
            // With a position of 100 and a length of 16, the sync word covers cells 100 through
            // 115.
            m_syncWordStart = (int)m_results.SyncWordPosition.Value;
            m_syncWordEnd = (int)m_results.SyncWordLength.Value + m_syncWordStart - 1;

            // isdb t will pass us valid symbols with errors included
            for (int index = 0; index < symbolCount; index++)
            {
                // An invalid point is stored as -1, and any other point's yMaximum is truncated to
                // short.
                if (m_waveform[index].yMaximum == WaveformPoint.InvalidValue)
                {
                    m_symbolArray[index] = -1;  // this indicates a section filled with symbols for init failure
                }
                else
                {
                    m_symbolArray[index] = (short)m_waveform[index].yMaximum;
                }
            }

            // The table is rebuilt before the markers are evaluated, so the highlights land on the
            // new cells. Consumption is reported only after both steps.
            PopulateTable();
            EvaluateMarkers();

            m_synchronizer.ReportResulstConsumed();
        }

        private void OnMarkerXValueChanged(object sender, EventArgs e)
        {

            IMarkerParameter marker;
            MarkerInfo info;
            GetMeasurementMarkerInfo(sender, out marker, out info);
            if (marker != null && info != null)
            {
                // Uses the cached waveform as last read by GetWaveform, without refreshing it.
                int arrayIndex = ComputeMarkerArrayIndex(m_waveform, marker);
                if (info.CurrentArrayIndex != arrayIndex)
                {
                    ListViewItem.ListViewSubItem oldItem = GetSubItem(info.CurrentArrayIndex);
                    ListViewItem.ListViewSubItem newItem = GetSubItem(arrayIndex);

                    // The old cell loses its color unless another enabled marker still occupies
                    // it, in which case it shows the inactive marker color.
                    string label = OtherMarkerSameLocation(marker.MarkerLabel, info.CurrentArrayIndex);
                    if (label == null)
                    {
                        SetSubitemHighlight(oldItem, Color.Empty, false);
                    }
                    else
                    {
                        SetSubitemHighlight(oldItem, m_marker_color, true);
                    }

                    // The new cell is colored only if this marker is enabled. An inactive marker
                    // does not repaint a cell that another enabled marker already holds.
                    if (info.CurrentlyEnabled)
                    {
                        if (info.CurrentlyActive)
                        {
                            SetSubitemHighlight(newItem, m_active_marker_color, true);
                        }
                        else
                        {
                            label = OtherMarkerSameLocation(marker.MarkerLabel, arrayIndex);
                            if (label == null)
                            {
                                SetSubitemHighlight(newItem, m_marker_color, true);
                            }
                        }
                    }
                    // The index is stored even when it is -1, so later comparisons use the value
                    // actually drawn.
                    info.CurrentArrayIndex = arrayIndex;
                }
            }
        }

        private void OnMarkerActiveChanged(object sender, EventArgs e)
        {
            IMarkerParameter marker;
            MarkerInfo info;
            GetMarkerInfo(sender, out marker, out info);

            // Does nothing unless the active state really changed, which lets EvaluateMarkers
            // replay this handler without effect on later calls.
            if (marker != null && info != null && info.CurrentlyActive != marker.Active)
            {
                if (marker.Active)
                {
                    m_activeMarker = marker;
                    m_activeMarkerInfo = info;
                }

                // A disabled marker has no cell color to update; only its stored flag changes.
                if (info.CurrentlyEnabled)
                {
                    if (marker.Active)
                        SetSubitemHighlight(GetSubItem(info.CurrentArrayIndex), m_active_marker_color, true);
                    else
                        SetSubitemHighlight(GetSubItem(info.CurrentArrayIndex), m_marker_color, true);
                }
                info.CurrentlyActive = marker.Active;
            }
        }

        private void OnMarkerEnabledChanged(object sender, EventArgs e)
        {
            IMarkerParameter marker;
            MarkerInfo info;
            GetMeasurementMarkerInfo(sender, out marker, out info);

            if (marker != null && info != null)
            {
                ListViewItem.ListViewSubItem subItem = GetSubItem(info.CurrentArrayIndex);
                // Paints the cell in the active color when the marker is enabled and clears it
                // when disabled. A disabled marker's cell then returns to the inactive color if
                // another enabled marker shares it.
                SetSubitemHighlight(subItem, m_active_marker_color, marker.Enabled);
                if (!marker.Enabled)
                {
                    //Have to check for one sharing our space.
                    string label = OtherMarkerSameLocation(marker.MarkerLabel, info.CurrentArrayIndex);
                    if (label != null)
                    {
                        SetSubitemHighlight(subItem, m_marker_color, true);
                    }
                }
                info.CurrentlyEnabled = marker.Enabled;
            }
        }

        #endregion
    }

    #region MarkerInfo

    /// <summary>
    /// The last state drawn for one marker. The flags start false and the index starts at -1, so
    /// the first evaluation sees every real value as a change.
    /// </summary>
    class MarkerInfo
    {
        public IMarkerParameter Marker;
        public IMeasurementMarkerParameter MeasurementMarker;

        public bool CurrentlyActive = false;
        public bool CurrentlyEnabled= false;
        public int CurrentArrayIndex = -1;

        public MarkerInfo(IMeasurementMarkerParameter measMarker)
        {
            MeasurementMarker = measMarker;
            Marker = measMarker.MarkerParent;
        }
    }
    #endregion
}
