namespace Zalrotor.RF.Lancer.Sources
{
   using System;
   using Zalrotor.RF.RSA.Shared;

   /// <summary>
   /// Interface to the FrequencyDPSA data from the RSA.
   /// </summary>
   public interface IFrequencyDPSAData
   {
      /// <summary>
      /// Retrieve the bitmap data as ushort density values.
      /// </summary>
      /// <param name="bitmap">Bitmap data, width must equal trace point count and height must equal TraceCount</param>
      /// <returns>Whether the data is ready</returns>
      bool GetBitMap(ushort[] bitmap);

      /// <summary>
      /// Retrieve the bitmap data as float color map values.
      /// </summary>
      /// <param name="bitmap">Bitmap data, width must equal trace point count and height must equal TraceCount</param>
      /// <returns>Whether the data is ready</returns>
      bool GetBitMap(float[] bitmap);

      /// <summary>
      /// Retrieve the peak of the peak trace.
      /// </summary>
      /// <param name="trace">Trace data, width must equal TracePointCount</param>
      /// <returns>Whether the data is ready</returns>
      bool GetMaximumTrace(FloatArray trace);

      /// <summary>
      /// Retrieve the trough of the trough trace.
      /// </summary>
      /// <param name="trace">Trace data, width must equal TracePointCount</param>
      /// <returns>Whether the data is ready</returns>
      bool GetMinimumTrace(FloatArray trace);

      /// <summary>
      /// Retrieve the average trace data.
      /// </summary>
      /// <param name="average">Average data, width must equal TracePointCount</param>
      /// <returns>Whether the data is ready</returns>
      bool GetAverageTrace(FloatArray average);

      /// <summary>
      /// Retrieve the requested trace.
      /// </summary>
      /// <param name="traceIndex">1-based index of requested trace</param>
      /// <param name="trace">Trace data, width must equal TracePointCount</param>
      /// <param name="firstValidTracePoint">Index of the first valid trace point</param>
      /// <returns>Whether the data is ready</returns>
      bool GetTrace(int traceIndex, FloatArray trace, int firstValidTracePoint);

      /// <summary>
      /// Gets whether the last frame of data is available.
      /// </summary>
      bool LastFrame { get; }

      /// <summary>
      /// Returns the number of traces in the last frame.
      /// </summary>
      uint WaveformsPerFrame { get;}

      /// <summary>
      /// Returns total number frames from beginning of acquisition.
      /// </summary>
      ulong TotalFrames { get; }

      /// <summary>
      /// Factor by which bitmap density values may be scaled for display; its range is set by the
      /// implementation.
      /// </summary>
      double MaxBitmapDensityCompensationFactor { get;}
   }
}
