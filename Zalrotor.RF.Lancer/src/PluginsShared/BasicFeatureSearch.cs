/*
 * Finds marker positions on a waveform. PeakSearch and LocalPeakSearch take the highest valid
 * point in a range, while NextPeak steps from a position to the nearest peak that satisfies the
 * chosen mode. Find collects peaks from the upper edge and, for min/max traces, from the negated
 * lower edge. A local maximum counts as a peak only when Fall shows the trace dropping by at least
 * the excursion on both sides.
 */
using System;
using System.Collections.Generic;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.RSA.Server
{
    /// <summary>
    /// Marker peak search on a trace. A peak is a local maximum above the threshold that stands at
    /// least the excursion above the trace on both sides (down to where the trace rises above it
    /// again or ends); threshold and excursion are the markers' peak settings.
    /// </summary>
    public class BasicFeatureSearch : IFeatureSearch
    {
        IMarkers m_markers;

        public BasicFeatureSearch(IMarkers markers)
        {
            m_markers = markers;
        }

        /// <summary>Whether negative-going peaks (minima of a min/max trace's lower edge) are peaks too.</summary>
        protected virtual bool FindNegativePeaks { get { return true; } }
        protected virtual double Threshold { get { return m_markers.PeakThreshold.Value; } }
        protected virtual double Excursion { get { return m_markers.PeakExcursion.Value; } }

        public bool PeakSearch(IWaveform wfm, out double newXPosition)
        {
            return Best(wfm, double.MinValue, double.MaxValue, out newXPosition);
        }

        public bool LocalPeakSearch(IWaveform wfm, double position, double searchWidth, out double newXPosition)
        {
            // The window is centred on position: a width of 10 around 100 searches from 95 to 105
            // inclusive.
            return Best(wfm, position - searchWidth / 2, position + searchWidth / 2, out newXPosition);
        }

        public bool NextPeak(MarkerNextPeakMode mode, IWaveform wfm, double position, out double newXPosition)
        {
            newXPosition = position;
            if (wfm == null || wfm.Count == 0)
            {
                return false;
            }
            // Larger and Smaller compare peaks against the upper value of the point nearest to
            // position.
            double here = wfm.GetClosestPoint(position).yMaximum;
            bool found = false;
            double bestKey = double.MaxValue;
            foreach (KeyValuePair<double, double> p in Peaks(wfm))
            {
                double key;
                switch (mode)
                {
                    // Each mode turns a peak into a distance, or into MaxValue when the peak is on
                    // the wrong side, and the smallest distance wins. So Right picks the nearest
                    // peak to the right, and Larger picks the peak just above the current level,
                    // not the highest one. Lower-edge peaks carry their minimum value here.
                    case MarkerNextPeakMode.Right: key = p.Key > position ? p.Key - position : double.MaxValue; break;
                    case MarkerNextPeakMode.Left: key = p.Key < position ? position - p.Key : double.MaxValue; break;
                    case MarkerNextPeakMode.Larger: key = p.Value > here ? p.Value - here : double.MaxValue; break;
                    default: key = p.Value < here ? here - p.Value : double.MaxValue; break;
                }
                if (key < bestKey)
                {
                    bestKey = key;
                    newXPosition = p.Key;
                    found = true;
                }
            }
            return found;
        }

        /// <summary>Highest point between from and to.</summary>
        static bool Best(IWaveform wfm, double from, double to, out double x)
        {
            x = 0;
            bool found = false;
            // On ties the first point is kept, and x stays 0 when no valid point lies in the
            // range.
            float best = float.MinValue;
            for (int i = 0; wfm != null && i < wfm.Count; i++)
            {
                WaveformPoint p = wfm[i];
                if (p.IsValid && p.x >= from && p.x <= to && p.yMaximum > best)
                {
                    best = p.yMaximum;
                    x = p.x;
                    found = true;
                }
            }
            return found;
        }

        /// <summary>The peaks as (x, y).</summary>
        List<KeyValuePair<double, double>> Peaks(IWaveform wfm)
        {
            int n = wfm.Count;
            double[] y = new double[n], low = new double[n];
            for (int i = 0; i < n; i++)
            {
                WaveformPoint p = wfm[i];
                // Invalid points become negative infinity, so they are never peaks, and a fall
                // that reaches one counts as unbounded. Negating the lower edge turns its minima
                // into maxima.
                y[i] = p.IsValid ? p.yMaximum : double.NegativeInfinity;
                low[i] = p.IsValid ? -p.yMinimum : double.NegativeInfinity;
            }
            List<KeyValuePair<double, double>> peaks = new List<KeyValuePair<double, double>>();
            Find(wfm, y, Threshold, 1, peaks);
            if (FindNegativePeaks && wfm.MinMax)
            {
                // Lower-edge peaks use no threshold.
                Find(wfm, low, double.MinValue, -1, peaks);
            }
            return peaks;
        }

        void Find(IWaveform wfm, double[] y, double threshold, int sign, List<KeyValuePair<double, double>> peaks)
        {
            double excursion = Excursion;
            for (int i = 0; i < y.Length; i++)
            {
                // A candidate must be above the threshold, strictly above its left neighbour and
                // at least as high as its right one, so on a flat top only the leftmost point is
                // tried.
                if (y[i] <= threshold || (i > 0 && y[i - 1] >= y[i]) || (i + 1 < y.Length && y[i + 1] > y[i]))
                {
                    continue;
                }
                if (Fall(y, i, -1) >= excursion && Fall(y, i, 1) >= excursion)
                {
                    peaks.Add(new KeyValuePair<double, double>(wfm[i].x, sign * y[i]));
                }
            }
        }

        /// <summary>
        /// Example with y = 1, 4, 2, 3, 0 and excursion 3: at index 1 the left fall is 4 - 1 = 3,
        /// and the right walk covers 2, 3 and 0 for a fall of 4, so it is a peak. At index 3 the
        /// left walk stops at 4 after seeing 2, a fall of only 1, so it is not a peak.
        /// </summary>
        static double Fall(double[] y, int i, int step)
        {
            double min = y[i];
            for (int k = i + step; k >= 0 && k < y.Length && y[k] <= y[i]; k += step)
            {
                min = Math.Min(min, y[k]);
            }
            return y[i] - min;
        }
    }
}
