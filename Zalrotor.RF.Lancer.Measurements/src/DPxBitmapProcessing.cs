using System;
using System.Runtime.InteropServices;

namespace Zalrotor.RF.Lancer.Measurements
{
    /// <summary>
    /// Summary description for DPxBitmapProcessing.
    /// </summary>
    internal class DPxBitmapProcessing
    {
        /// <summary>
        /// Normalizes a CCDF. Takes an array of density values and multiplies by a normalization factor.
        /// </summary>
        /// <param name="normFactor"></param>
        /// <param name="density"></param>
        /// <param name="length"></param>
        [DllImport("MathDSP.dll")]
        public static extern void NormalizeDensity(float normFactor, [In, Out] float[] density, int length);

        /// <summary>
        /// Transforms the power density data into a bitmap value that is mapped to a given range and is capped at that range.
        /// </summary>
        /// <param name="densityData"></param>
        /// <param name="colorMin"></param>
        /// <param name="colorMax"></param>
        /// <param name="displayData"></param>
        /// <param name="length"></param>
        [DllImport("MathDSP.dll")]
        public static extern void MapDensityDataToColorRange([In] float[] densityData, float colorMin, float colorMax, [Out] ushort[] displayData, int length);

        /// <summary>
        /// Transforms the hit data into a bitmap value that is mapped to a given range and is capped at that range.
        /// </summary>
        /// <param name="hitData"></param>
        /// <param name="colorMin"></param>
        /// <param name="colorMax"></param>
        /// <param name="displayData"></param>
        /// <param name="length"></param>
        [DllImport("MathDSP.dll")]
        public static extern void MapHitDataToColorRange([In] ushort[] hitData, float colorMin, float colorMax, [Out] ushort[] displayData, int length);

        /// <summary>
        /// Stretch a 16bpp bitmap.
        /// </summary>
        /// <param name="src">Pointer to the 16bpp source data to be stretched.</param>
        /// <param name="srcWidth">Width of the source bitmap</param>
        /// <param name="srcHeight">Height of the source bitmap</param>
        /// <param name="srcStep">Stride of the source bitmap</param>
        /// <param name="srcRoiX">ROI x-starting coordinate - only this portion of the bitmap is stretched</param>
        /// <param name="srcRoiY">ROI y-starting coordinate - only this portion of the bitmap is stretched</param>
        /// <param name="srcRoiWidth">ROI width - only this portion of the bitmap is stretched</param>
        /// <param name="srcRoiHeight">ROI height - only this portion of the bitmap is stretched</param>
        /// <param name="dst">Destination for the stretched bitmap</param>
        /// <param name="dstStep">Destination stride.  Must be at least dstRoiWidth</param>
        /// <param name="dstRoiWidth">Width of the stretched bitmap</param>
        /// <param name="dstRoiHeight">Height of the stretched bitmap</param>
        /// <param name="xFactor">Added to the width</param>
        /// <param name="yFactor">Added to the height</param>
        /// <param name="xCenter">Center the stretch on this x-coordinate</param>
        /// <param name="yCenter">Center the stretch on this y-coordinate</param>
        /// <param name="interpolation">Antialiased interpolation to non-integral positions</param>
        [DllImport("MathDSP.dll")]
        public static extern void StretchBitmap([In] IntPtr src, int srcWidth, int srcHeight, int srcStep, int srcRoiX, int srcRoiY, int srcRoiWidth, int srcRoiHeight,
            [Out] IntPtr dst, int dstStep, int dstRoiWidth, int dstRoiHeight, double xFactor, double yFactor, double xCenter, double yCenter, int interpolation);
    }	
}
