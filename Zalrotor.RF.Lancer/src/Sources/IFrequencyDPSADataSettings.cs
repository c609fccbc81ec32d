namespace Zalrotor.RF.Lancer.Sources
{
   using System;
   using Zalrotor.RF.RSA.Shared;

   /// <summary>
   /// Interface to the FrequencyDPSA Data Settings
   /// </summary>
   public interface IFrequencyDPSADataSettings
   {
      /// <summary>
      /// Gets whether peak, trough and average traces should be auto-reset at the beginning of each frame
      /// </summary>
      bool AutoResetMinMaxTrace { get; }

      /// <summary>
      /// Gets power bitmap units.
      /// </summary>
      AnalysisPowerUnits BitMapPowerUnits { get; }

      /// <summary>
      /// Gets the allocated center frequency rounded to an integer value
      /// </summary>
      double CenterFrequency { get; }

      /// <summary>
      /// Gets decay time rounded to either 0 (no decay), or an integer value larger than or equal to 500ms.
      /// </summary>
      double DecayTime { get; }

      /// <summary>
      /// Gets decay factor.
      /// </summary>
      double DecayFactor { get; }

      /// <summary>
      /// Gets DP Scale.
      /// </summary>
      double DPScale { get; }

      /// <summary>
      /// Gets reference level.
      /// </summary>
      double ReferenceLevel { get; }

      /// <summary>
      /// Gets the actual allocated resolution bandwidth
      /// </summary>
      double ResolutionBandwidth { get; }

      /// <summary>
      /// Gets span in Hertz.
      /// </summary>
      double Span { get; }

      /// <summary>
      /// Gets vertical offset.
      /// </summary>
      double VerticalOffset { get; }

      /// <summary>
      /// Gets vertical scale.
      /// </summary>
      double VerticalScale { get; }

      /// <summary>
      /// Gets output frame data rate, allowed values are MinRealtime to a limited range of higher values.
      /// If this value is equal to 1.0, then Enable Stitching parameter must be <arg>True</arg>
      /// </summary>
      double UpdateRate { get; }

      /// <summary>
      /// Gets value indication whether stitching or blanking gaps should be displayed in the bitmaps.
      /// If this value is <arg>True</arg>, then UpdateRate must be equal to 1.0
      /// </summary>
      bool Stitching { get; }

      /// <summary>
      /// Gets bitmap width, value must be the same as TracePointCount.
      /// </summary>
      uint PixelCount { get; }

      /// <summary>
      /// Gets the number FPGA points acquired for each single DPX trace point
      /// </summary>
      uint TracePointsPerPixel { get; }

      /// <summary>
      /// Gets dwell time in seconds.
      /// </summary>
      double DwellTime { get; }

      /// <summary>
      /// Gets the number of frames to acquire.
      /// </summary>
      uint NumberFramesToAcq { get; }

      /// <summary>
      /// Gets trace Compression Ratio.
      /// </summary>
      uint TraceCompressionRatio { get; }

      /// <summary>
      /// Gets bitmap Generate Compression Ratio.
      /// </summary>
      uint BitmapGenerateCompressionRatio { get; }

      /// <summary>
      /// Gets FFT Length in K Points.
      /// </summary>
      uint FFTLengthKPoints { get; }

      /// <summary>
      /// Gets Dpx Hw System Gain in dB.
      /// </summary>
      double DpxHwSystemGainDB { get; }

      /// <summary>
      /// Gets all of the trace setup for Readback.
      /// </summary>
      /// <param name="trace">0 - 7</param>
      /// <param name="detection">Trace detection</param>
      /// <param name="hold">Hold after acquisition</param>
      void ConfigureTrace(int trace, out DPxTraceDetection detection, out bool hold);

      /// <summary>
      /// Gets and sets if the trace parameters have been changed and have not been applied to the device.
      /// </summary>
      MultipleAcquisitionStatus MultiAcqStatus { get; set; }

      /// <summary>
      /// Copy trace parameters except those associated with the trace buffer size (but those were already checked when the current setting was changed).
      /// </summary>
      /// <param name="setting">Setting to copy</param>
      void CopyTracesConfiguration(IFrequencyDPSADataSettings setting);

      /// <summary>
      /// Map a measured (highlighted) trace number to a FPGA trace number (which may be a hold trace)
      /// </summary>
      /// <param name="measTrace">1 - 8 measured traces, 9 - 12 hold traces.</param>
      /// <returns>1 - 8 FPGA traces.</returns>
      int MapMeasTraceNum2Fpga(int measTrace);
   }
}
