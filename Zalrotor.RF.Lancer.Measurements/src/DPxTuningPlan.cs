using System;
using System.Collections.Generic;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.Measurements
{
    /// <summary>
    /// Describes the behavior of an RSA6100B (Lancer) when performing a real-time spectrum acquisition (RTSA) or
    /// a stitched RTSA (SRTSA).
    /// </summary>
    /// <remarks>
    /// This class contains no state that changes after object creation. It is often used to determine the way
    /// the RSA behaves during an RTSA or an SRTSA.
    /// </remarks>
    public class DPxTuningPlan
    {
        /// <summary>
        /// The span of the acquired data.
        /// </summary>
        public readonly float Span;

        /// <summary>
        /// The number of columns in the bitmap contributed by each stitch in this tuning plan. If this tuning
        /// plan describes an RTSA, this value is the full width of the bitmap. Otherwise, it contributes to the
        /// center of the bitmap width.
        /// </summary>
        public readonly int ColumnsPerStitch;

        /// <summary>
        /// Always holds at least one stitch. A stitched plan has an odd count, and no stitch is
        /// wider than the middle one.
        /// </summary>
        private DPxStitch[] stitches;
        /// <summary>
        /// Starts at 0 and wraps back to 0 after the last stitch, so the plan repeats.
        /// </summary>
        private int currentIndex;

        /// <summary>
        /// Creates a tuning plan to describe how to perform a measurement or determine whether a measurement
        /// can be performed given the constraints of the RSA system and the requested settings.
        /// </summary>
        /// <param name="span">The span, in hertz, that the user has requested.</param>
        /// <param name="maxRTSpan">The maximum real-time span of the RSA.</param>
        /// <param name="maxStitchSpan">The maximum span that can be used by an individual stitch in an SRTSA.</param>
        /// <param name="bitmapColumns">The width of the DPX bitmap on the screen.</param>
        /// <param name="tracePoints">The number of trace points that the user has requested.</param>
        /// <returns>The created tuning plan, or null if the RSA cannot perform a measurement with the given
        /// settings.</returns>
        public static DPxTuningPlan Create(double span, double maxRTSpan, double maxStitchSpan, int bitmapColumns, int tracePoints)
        {
            // This divides the gaps between points by the gaps between columns, so bitmapColumns
            // must exceed 1 or DivRem throws DivideByZeroException. For example, 1601 trace points
            // over 801 columns gives 1600 / 800 = 2 points per column.
            long unused;
            // Desired number of trace points to be displayed in each column of the DPX bitmap.
            int pointsPerBitmapColumn = (int)Math.DivRem(tracePoints - 1, bitmapColumns - 1, out unused);

            // It may be that the bitmap height is less than the full width of the bitmap. If so
            // alter the full-width measurements to be the minimum height of the bitmap.
            int maxFullBitmapColumns = (int)Math.Floor((double)bitmapColumns / Math.Max(pointsPerBitmapColumn, 2));

            // Determine the number of points needed to fill all the columns, and the points on the
            // left and right that are discarded in order to center the trace.
            int dpxTraceFftSize = bitmapColumns * pointsPerBitmapColumn;
            // With 801 columns at 2 points each, the FFT holds 1602 points. 1601 requested points
            // leave 0 to discard on the left and 1 on the right; an odd leftover always goes to
            // the right.
            int leftDiscardPoints = (dpxTraceFftSize - tracePoints) / 2;
            int rightDiscardPoints = dpxTraceFftSize - tracePoints - leftDiscardPoints;

            // Perform a full-width real-time acquisition.
            if (span <= maxRTSpan)
            {
                // The single stitch copies every column and all tracePoints points, starting past
                // the left discard.
                var stitch = new DPxStitch(0, 0, 0, bitmapColumns, 0, leftDiscardPoints, tracePoints);
                return new DPxTuningPlan(new[] { stitch }, (float)span, bitmapColumns);
            }

            // Fail if the span cannot be spanned by the maximum stitch span.
            if (span / maxStitchSpan > bitmapColumns)
                return null;

            // Determine the number of bitmap columns represented per stitch.
            double spanPerColumn = span / bitmapColumns;

            // The center stitch should have the full number of trace points per column.
            int pointsPerCenterColumn = (int)Math.Floor(maxStitchSpan / spanPerColumn);
            // Despite the name, this counts the bitmap columns covered by the middle stitch,
            // capped at maxFullBitmapColumns. The span check above keeps it at least 1, so forcing
            // it odd below never takes it to 0.
            if (pointsPerCenterColumn > maxFullBitmapColumns)
                pointsPerCenterColumn = maxFullBitmapColumns;

            // Force an odd number of center columns for better centering.
            if (pointsPerCenterColumn % 2 == 0)
                pointsPerCenterColumn--;

            // To make for clean stitching, it is highly desirable to perform an RTSA for the first
            // and last stitches. Therefore we determine how many columns these can cover. It is necessary
            // for them to not be more than maximum width of the bitmap.

            int rtStitchColumns = (int)Math.Min(Math.Floor(maxRTSpan / spanPerColumn), maxFullBitmapColumns);
            // These are the columns each real-time acquisition spans beyond the middle stitch's
            // width. They are split evenly as padding on its left and right edges.
            int remainingColumns = rtStitchColumns - pointsPerCenterColumn;

            // The remaining columns must be an even number so that there are the same number of
            // columns represented by both RT stitches.
            if (remainingColumns % 2 != 0)
                remainingColumns--;

            int remainingSides = remainingColumns / 2;
            // Despite the name, this is a point count: the padding trace points each acquisition
            // skips on its left before its valid region.
            int leftMostBitmapColumns = remainingSides * pointsPerBitmapColumn;

            // Note: it is currently not possible to make a stitch plan which is not center-
            // and edge-weighted. This code will be modified to work when we allow users to
            // set a center frequency different than zero (such that the start frequency is not
            // the negative of the stop frequency).

            // Configure the first stitch, which is an RTSA on the left side.
            List<int> stitchPattern = new List<int>();
            stitchPattern.Add(pointsPerCenterColumn);

            // Determine the number of bitmap columns represented by the center stitch. Add those columns to the width of the bitmap.
            int leftOffset = pointsPerCenterColumn;
            // These are the columns to fill on each side of the middle stitch. The middle width is
            // odd, so the total can only equal bitmapColumns when bitmapColumns is odd; an even
            // width ends in the null return below.
            int bitmapOffset = (bitmapColumns - pointsPerCenterColumn) / 2;

            // Configure the subsequent stitches, which are SRTSAs.
            int columns = pointsPerCenterColumn;
            // Each pass uses as many stitches of the current width as fit, then narrows by one
            // column. Width 1 always uses up the remainder, so the loop ends before the width
            // reaches 0. Example: 11 columns with a 3-column middle gives [1, 3, 3, 3, 1].
            while (bitmapOffset > 0)
            {
                // Determine the number of columns that can be acquired using the points per column.
                int width = bitmapOffset / leftOffset;

                // Achieve symmetry in the tuning plan; as we insert to the front of the list add to
                // the back of the list.
                for (int i = 0; i < width; ++i)
                {
                    stitchPattern.Insert(0, leftOffset);
                    stitchPattern.Add(leftOffset);

                    columns += 2 * leftOffset;
                }

                bitmapOffset -= width * leftOffset;
                leftOffset--;
            }

            // This should be a safeguard against bugs.
            if (columns != bitmapColumns)
                return null;

            double leftMostSpan = spanPerColumn * pointsPerCenterColumn;
            double rtSpan = spanPerColumn * (pointsPerCenterColumn + remainingColumns);
            int stitchCount = stitchPattern.Count;
            DPxStitch[] stitches = new DPxStitch[stitchCount];
            int destinationColumnOffset = 0; 
            int destinationPointOffset = 0;

            // Populate the tuning plan with parameters to perform each stitch.
            for (int i = 0; i < stitchCount; ++i)
            {
                // The stitch count is odd, so the middle stitch counts as left. Every acquisition
                // is as wide as the middle stitch: left stitches use its first columns, right
                // stitches its last, shifted by columnsOffsetFromCenter.
                bool left = i <= (stitchCount - 1) / 2;
                int destinationColumnOffsetThisStitch = destinationColumnOffset;
                int preValidColumns = stitchPattern[i];
                int columnsOffsetFromCenter = left ? 0 : pointsPerCenterColumn - preValidColumns;
                // With the shift added below, this becomes the acquisition center relative to the
                // middle of the full span. Example: 11 MHz over 11 columns with a 3-column middle
                // puts the first stitch at 0 + 1.5 - 5.5 = -4 MHz and the last at (10 - 2) + 1.5 -
                // 5.5 = 4 MHz.
                double centerFrequencyOffset = (destinationColumnOffsetThisStitch - columnsOffsetFromCenter) * spanPerColumn;
                int destinationPointOffsetThisStitch = destinationPointOffset;
                int discardPoints = i == 0 ? leftDiscardPoints : columnsOffsetFromCenter * pointsPerBitmapColumn;
                int validPoints = preValidColumns * pointsPerBitmapColumn;

                // Only the outer stitches lose the FFT discard points, so the valid point counts
                // of all stitches sum to tracePoints.
                if (i == 0)
                    validPoints -= leftDiscardPoints;
                else if (i == stitchCount - 1)
                    validPoints -= rightDiscardPoints;

                // Center the start of the span on the SRTSA.
                centerFrequencyOffset += leftMostSpan / 2 - span / 2;

                // Build the current stitch.
                stitches[i] = new DPxStitch(
                    (float)centerFrequencyOffset,
                    destinationColumnOffsetThisStitch,
                    columnsOffsetFromCenter + remainingSides,
                    preValidColumns,
                    destinationPointOffsetThisStitch,
                    discardPoints + leftMostBitmapColumns,
                    validPoints);

                destinationColumnOffset += preValidColumns;
                destinationPointOffset += validPoints;
            }

            // Every acquisition in the plan is tuned to this wider real-time span, not to the
            // requested span.
            return new DPxTuningPlan(stitches, (float)rtSpan, pointsPerCenterColumn + remainingColumns);
        }

        /// <summary>
        /// Retrieves the stitch that should be used to acquire or process DPX data during this measurment period.
        /// </summary>
        public DPxStitch CurrentStitch
        {
            get { return stitches[currentIndex]; }
        }

        /// <summary>
        /// Retrieves the number of stitches in this tuning plan.
        /// </summary>
        public int StitchCount
        {
            get { return stitches.Length; }
        }

        /// <summary>
        /// Retrieves a value indicating whether multiple acquisitions are performed to accumulate the measurement data.
        /// </summary>
        public bool MultiAcq
        {
            get { return stitches.Length > 1; }
        }

        /// <summary>
        /// Describes the next stitch that will be used to acquire or process DPX data.
        /// </summary>
        public DPxStitch NextStitch
        {
            // With one stitch this is the current stitch; after the last stitch it wraps to the
            // first.
            get { return stitches[NextIndex]; }
        }

        /// <summary>
        /// Retrieves a value indicating whether the current stitch is the first one in the tuning plan.
        /// </summary>
        public bool IsFirstStitch
        {
            get { return currentIndex == 0; }
        }

        /// <summary>
        /// Retrieves a value indicating whether the current stitch is the last one in the tuning plan.
        /// </summary>
        public bool IsFinalStitch
        {
            get { return currentIndex == StitchCount - 1; }
        }

        /// <summary>
        /// Advances to the next stitch in the tuning plan.
        /// </summary>
        public void Advance()
        {
            currentIndex = NextIndex;
        }


        private DPxTuningPlan(DPxStitch[] stitches, float span, int columnsPerStitch)
        {
            this.stitches = stitches;
            Span = span;
            ColumnsPerStitch = columnsPerStitch;
        }

        private int NextIndex
        {
            get
            {
                if (currentIndex >= stitches.Length - 1)
                    return 0;

                return currentIndex + 1;
            }
        }
    }
}
