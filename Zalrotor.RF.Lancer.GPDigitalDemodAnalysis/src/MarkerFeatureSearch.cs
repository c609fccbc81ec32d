namespace Zalrotor.RF.Lancer.GPDigitalDemodAnalysis
{
    using System;
    using System.Runtime.InteropServices;
    using Zalrotor.RF.RSA;
    using Zalrotor.RF.RSA.Server;
    using Zalrotor.RF.RSA.Shared;

    /// <summary>
    /// Moves markers onto symbol points; a trace index counts as a symbol when the symbol result
    /// returns true from GetSymbolNumber for it.
    /// </summary>
    public class MarkerFeatureSearch : IFeatureSearch
    {
        /// <summary>
        /// Symbol result being used by this instance
        /// </summary>
        private ISymbolResult m_results;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="results">Results being used by this instance</param>
        public MarkerFeatureSearch(ISymbolResult results)
        {
            m_results = results;
        }

        #region IDisposable Members

        /// <summary>
        /// Dispose of allocated resources
        /// </summary>
        public void Dispose()
        {
            // nothing to do here
        }

        #endregion

        #region IFeatureSearch Members

        /// <summary>
        /// Find the highest amplitude peak in a trace near a specified position
        /// </summary>
        /// <param name="wfm">Trace data to search</param>
        /// <param name="position">Search for peak near where the marker is</param>
        /// <param name="searchWidth">Search width. Searches within +-SearchWith</param>
        /// <param name="newXPosition">New position of the marker</param>
        /// <returns>True if the search was successful</returns>
        public bool LocalPeakSearch(IWaveform wfm, double position, double searchWidth, out double newXPosition)
        {
            // Local peak search is not supported here, so it always reports failure and a position
            // of zero.
            newXPosition = 0;
            return false;
        }

        /// <summary>
        /// Find the highest amplitude peak in a trace
        /// </summary>
        /// <param name="wfm">WaveformTrace data to search</param>
        /// <param name="newXPosition">New position of the marker</param>
        /// <returns>True if the search was successful</returns>
        public bool PeakSearch(IWaveform wfm, out double newXPosition)
        {
            newXPosition = 0;

            // validate inputs
            if (wfm == null)
            {
                return false;
            }

            // go get the waveform point
            int index;
            // The search starts from the trace midpoint, so PeakSearch lands on the symbol nearest
            // the middle rather than on the highest sample.
            Zalrotor.RF.RSA.Shared.WaveformPoint point = wfm.GetMidPoint(out index);

            // now go find the symbol point
            return GetSymbolPoint(wfm, point.x, ref newXPosition, GetSymbolPointType.Nearest);
        }

        /// <summary>
        /// Find the next/previous peak depending on OnNextPeak or OnPrevPeak
        /// </summary>
        /// <param name="mode">MarkerNextPeakMode to determine how this function works</param>
        /// <param name="wfm">WaveformTrace data to search</param>
        /// <param name="position">Position of the marker</param>
        /// <param name="newXPosition">New position of the marker</param>
        /// <returns>True if the search was successful</returns>
        public bool NextPeak(MarkerNextPeakMode mode, IWaveform wfm, double position, out double newXPosition)
        {
            newXPosition = 0;

            // validate inputs
            bool retVal = false;
            if (wfm == null)
            {
                return retVal;
            }

            // convert the feature search mode to our internal one
            GetSymbolPointType type = GetSymbolPointType.None;
            // The offset modes leave the type as None, which makes GetSymbolPoint return false
            // with the position still zero.
            switch (mode)
            {
                case MarkerNextPeakMode.Right:
                    type = GetSymbolPointType.Next;
                    break;
                case MarkerNextPeakMode.Left:
                    type = GetSymbolPointType.Previous;
                    break;
                case MarkerNextPeakMode.Larger:
                case MarkerNextPeakMode.Smaller:
                    break;
            }

            // now go find the symbol point
            return GetSymbolPoint(wfm, position, ref newXPosition, type);
        }

        #endregion

        #region GetSymbolPoint Friend Version

        /// <summary>
        /// In the passed in waveform, get the closest new position.  Mode refers to whether or not
        /// just the closest symbol point should be used (Nearest), just a higher value point should
        /// be used (Next) or a lower value point (Previous)
        /// </summary>
        /// <param name="wfm">WaveformTrace containing symbol polar data</param>
        /// <param name="position">Current position to start at</param>
        /// <param name="newXPosition">[ref] the resulting new x position</param>
        /// <param name="mode">Symbol locating mode to choose</param>
        /// <returns>True if a new symbol point was found</returns>
        private bool GetSymbolPoint(IWaveform wfm, double position, ref double newXPosition, GetSymbolPointType mode)
        {
            // find the closest point to the x position
            int closest = 0;
            // Any exception from the lookup leaves closest at 0, so the search then starts from
            // the first point.
            try
            {
                closest = wfm.GetIndexOfClosestPoint(position);
            }
            catch { }

            // if the closest point is less than zero, then treat as if it is on the left edge of the
            // waveform.
            if ((closest < 0) && (0 < wfm.Count))
            {
                if (position < wfm[0].x)
                {
                    closest = -1;
                }
                else
                {
                    closest = wfm.Count;
                }
            }

            // branch on the get mode.  on next and on prev will always change the trace if possible.  
            // on nearest will change it only if a valid symbol point cannot be found at the nearest index
            int startIndex = 0;
            bool searchUp = false;
            bool searchDown = false;
            switch (mode)
            {
                case GetSymbolPointType.Nearest:
                    searchUp = true;
                    searchDown = true;
                    startIndex = closest;
                    break;
                case GetSymbolPointType.Next:
                    searchUp = true;
                    // search up to end
                    startIndex = Math.Min(closest + 1, wfm.Count - 1);
                    break;
                case GetSymbolPointType.Previous:
                    searchDown = true;
                    // search down to start
                    startIndex = Math.Max(closest - 1, 0);
                    break;
                case GetSymbolPointType.None:
                    return false;
            }            

            // search the closest point up and down till we find a symbol
            return GetSymbolPoint(wfm, startIndex, ref newXPosition, searchUp, searchDown);
        }

        /// <summary>
        /// Get the symbol point nearest the passed in index.  This will search up and down in the symbol polar data. 
        /// when search up or search down are set to false, they prevent their respective search directions from continuing.
        /// when both are false, the given index is examined. Outgoing index is guaranteed to contain
        /// a symbol point, otherwise this function returns false indicating no new x position was found.
        /// </summary>
        /// <param name="wfm">WaveformTrace containing main waveform corresponding to the magnitude error data</param>
        /// <param name="startIndex">outgoing index of the WaveformTrace to be checked</param>
        /// <param name="newXPosition">[ref] new x position</param>
        /// <param name="searchUp">search up the array if no symbol is found at the original index</param>
        /// <param name="searchDown">search down the array if no symbol is found at the original index</param>
        /// <returns>True if a symbol point was found and a new x position assigned</returns>
        private bool GetSymbolPoint(IWaveform wfm, int startIndex, ref double newXPosition, bool searchUp, bool searchDown)
        {
            // go search up and down for the closest symbol
            int newIndex = -1;
            // The symbol number itself is not needed, only whether one exists at the index.
            int unused = -1;
            bool found = false;
            int searchIndex = 0;
            int lastIndex = wfm.Count;
            // Each pass widens the distance from startIndex by one and tries up before down, so
            // when two symbols are equally far away the higher index wins. For example, with start
            // 10 and symbols at 8 and 12, the result is 12.
            while (!found)
            {
                // adjust search directions depending on current index
                if (startIndex + searchIndex >= lastIndex)
                {
                    searchUp = false;
                }

                // search up if requested.  set the array index if we found a symbol
                if (searchUp && m_results.GetSymbolNumber(startIndex + searchIndex, out unused))
                {
                    newIndex = startIndex + searchIndex;
                    break;
                }

                // adjust search directions depending on current index
                if (startIndex - searchIndex < 0)
                {
                    searchDown = false;
                }

                // search down if requested.  set the array index if we found a symbol
                if (searchDown && m_results.GetSymbolNumber(startIndex - searchIndex, out unused))
                {
                    newIndex = startIndex - searchIndex;
                    break;
                }

                // we are done when both search directions are false
                found = ((!searchDown) && (!searchUp));
                searchIndex++;
            }

            // now assign the new x point if we've found an index
            bool retVal = false;
            // A negative index means no symbol was found in either permitted direction.
            if (newIndex >= 0)
            {
                try
                {
                    // Any failure to read the point is reported as not found rather than thrown.
                    newXPosition = wfm[newIndex].x;
                    retVal = true;
                }
                catch { }
            }

            return retVal;
        }

        /// <summary>
        /// Used to determine functionality of the GetSymbolPoint function
        /// </summary>
        private enum GetSymbolPointType
        {
            /// <summary>
            /// Do not change points, only select the closest possible point
            /// </summary>
            Nearest = 0,
            /// <summary>
            /// Obtain the next higher value point
            /// </summary>
            Next,
            /// <summary>
            /// Obtain the next lower value point
            /// </summary>
            Previous,
            /// <summary>
            /// Do nothing, disable
            /// </summary>
            None
        }

        #endregion
    }
}
