/*
 * Subtracts the right operand waveform from the left, point by point, into a reused waveform, then
 * publishes that waveform through the result supplied by Result. After publishing, it updates
 * whichever min, max, location and average readouts the Setup methods supplied. Callers set
 * Parameters, Result and both operands before calling ComputeMathResult, and each call reports its
 * outcome as a ComputeStatus.
 */
using System;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.Measurements
{
    /// <summary>
    /// Computes a math trace: left operand minus right operand, point by point, in the operands'
    /// (logarithmic) units, and updates its min, max and average readouts.
    /// </summary>
    public class SpectrumMathTrace : IDisposable
    {
        /// <summary>
        /// Outcome of ComputeMathResult. Every failure except ResultInvalid also invalidates the
        /// result before returning.
        /// </summary>
        public enum ComputeStatus
        {
            Success,
            NoOperands,
            InvalidOperands,
            PointsMismatch,
            ResultInvalid
        }

        private IWaveformResult m_result;
        private IMathTraceParameters m_parameters;
        private IScalarResult m_min, m_minLocation, m_max, m_maxLocation, m_average;
        /// <summary>
        /// Difference buffer reused across calls; it is resized to the left operand's point count
        /// on each compute that passes the operand checks.
        /// </summary>
        private ImplicitXWaveform m_waveform = new ImplicitXWaveform(0, false);

        public IWaveformResult LeftOperand { get; set; }

        public IWaveformResult RightOperand { get; set; }

        public IMathTraceParameters Parameters
        {
            set { m_parameters = value; }
        }

        public IWaveformResult Result
        {
            set { m_result = value; }
        }

        public bool Enabled
        {
            // False until Parameters is set; after that it follows the Enable parameter.
            get { return m_parameters != null && m_parameters.Enable.Value; }
        }

        public int Count
        {
            get { return m_waveform.Count; }
        }

        public void SetupMinLocation(IScalarResult min, IScalarResult minLocation)
        {
            m_min = min;
            m_minLocation = minLocation;
        }

        public void SetupMaxLocation(IScalarResult max, IScalarResult maxLocation)
        {
            m_max = max;
            m_maxLocation = maxLocation;
        }

        public void SetupAverage(IScalarResult average)
        {
            m_average = average;
        }

        /// <summary>
        /// Only resizes the buffer, which Count then reports until the next compute that passes the
        /// operand checks.
        /// </summary>
        public void Reset(int count)
        {
            m_waveform.SetCount(count);
        }

        public bool IsOperand(IWaveformResult waveform)
        {
            return waveform != null && (waveform == LeftOperand || waveform == RightOperand);
        }

        public ComputeStatus ComputeMathResult(AcquisitionTimeSpan timeSpan)
        {
            // Takes the enable state from the parameters; the overload below lets the caller force
            // it.
            return ComputeMathResult(timeSpan, Enabled);
        }

        public ComputeStatus ComputeMathResult(AcquisitionTimeSpan timeSpan, bool enabled)
        {
            // Skipping is reported as Success, so a disabled trace, or one without a result cell,
            // never raises a status.
            if (!enabled || m_result == null)
            {
                return ComputeStatus.Success;
            }
            if (LeftOperand == null || RightOperand == null)
            {
                m_result.Invalidate();
                return ComputeStatus.NoOperands;
            }
            IWaveform left = LeftOperand.GetValue();
            IWaveform right = RightOperand.GetValue();
            // An empty operand is treated the same as a missing value.
            if (left == null || right == null || left.Count == 0 || right.Count == 0)
            {
                m_result.Invalidate();
                return ComputeStatus.InvalidOperands;
            }
            if (left.Count != right.Count)
            {
                m_result.Invalidate();
                return ComputeStatus.PointsMismatch;
            }

            // Units and x scaling come from the left operand only. The right operand's x axis is
            // not checked beyond its point count.
            m_waveform.SetYUnits(left.YUnits);
            m_waveform.SetCount(left.Count);
            double xMin, xMax;
            left.GetXRange(out xMin, out xMax);
            m_waveform.SetXScaling(xMin, xMax, left.XUnits);
            // These start values make the first point set both extremes.
            float min = float.MaxValue, max = float.MinValue;
            double sum = 0, minX = 0, maxX = 0;
            for (int i = 0; i < left.Count; i++)
            {
                WaveformPoint l = left[i];
                WaveformPoint p = l;
                // The max and min envelopes are subtracted separately, and every other field, x
                // included, is copied from the left point. Example: a left yMaximum of -20 and a
                // right yMaximum of -35 give 15.
                p.yMaximum = l.yMaximum - right[i].yMaximum;
                p.yMinimum = l.yMinimum - right[i].yMinimum;
                m_waveform.SetPoint(i, p);
                // The readouts use yMaximum only, and the strict comparisons keep the first x when
                // values tie.
                if (p.yMaximum > max) { max = p.yMaximum; maxX = p.x; }
                if (p.yMaximum < min) { min = p.yMaximum; minX = p.x; }
                // Summed as a double and divided by the point count for the average; for example,
                // differences 2, 4 and 9 average to 5.
                sum += p.yMaximum;
            }
            SetVal set = m_result.SetValue(m_waveform, timeSpan);
            // NoChange counts as success. On any other outcome the scalar readouts keep their
            // previous values.
            if (set != SetVal.OK && set != SetVal.NoChange)
            {
                return ComputeStatus.ResultInvalid;
            }
            // Each readout is optional and is written only if its Setup method supplied it.
            if (m_max != null) { m_max.SetValue(max, timeSpan); }
            if (m_maxLocation != null) { m_maxLocation.SetValue(maxX, timeSpan); }
            if (m_min != null) { m_min.SetValue(min, timeSpan); }
            if (m_minLocation != null) { m_minLocation.SetValue(minX, timeSpan); }
            if (m_average != null) { m_average.SetValue(sum / left.Count, timeSpan); }
            return ComputeStatus.Success;
        }

        public void Dispose()
        {
        }
    }
}
