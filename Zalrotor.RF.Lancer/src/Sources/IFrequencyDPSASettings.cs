namespace Zalrotor.RF.Lancer.Sources
{
   using System;
   using Zalrotor.RF.RSA.Shared;

   /// <summary>
   /// Enum of PSA-RT trace detection values. 
   /// </summary>
   public enum DPxTraceDetection
   {
      /// <summary>
      /// Accumulates the values that fall into a trace point.
      /// </summary>
      Sum,
      /// <summary>
      /// Keeps the largest value per trace point.
      /// </summary>
      Max,
      /// <summary>
      /// Keeps the smallest value per trace point.
      /// </summary>
      Min
   }

   /// <summary>
   /// Interface to Freqeunency DPSA Settings.
   /// </summary> 
   public interface IFrequencyDPSASettings
   {
      /// <summary>
      /// Gets the center frequency setting in Hertz.
      /// </summary>
      INumericSetting CenterFrequency { get; }

      /// <summary>
      /// Gets the decay time setting.
      /// </summary>
      INumericSetting DecayTime { get; }

      /// <summary>
      /// Gets the DP Scale setting.
      /// </summary>
      INumericSetting DPScale { get; }

      /// <summary>
      /// Gets output reference level setting.
      /// </summary>
      INumericSetting ReferenceLevel { get; }

      /// <summary>
      /// Gets the resolution bandwidth setting in hertz.
      /// </summary>
      INumericParameter ResolutionBandwidth { get; }

      /// <summary>
      /// Gets the actual (hardware) resolution bandwidth setting in hertz.
      /// </summary>
      IReadOnlyNumericSetting ActualResolutionBandwidth { get; }

      /// <summary>
      /// Gets the span setting in Hertz.
      /// </summary>
      INumericSetting Span { get; }

      /// <summary>
      /// Gets output vertical offset setting.
      /// </summary>
      INumericSetting VerticalOffset { get; }

      /// <summary>
      /// Gets output vertical scale setting.
      /// </summary>
      INumericSetting VerticalScale { get; }

      /// <summary>
      /// Gets vertical measurement units setting.
      /// </summary>
      IEnumSetting<AnalysisPowerUnits> BitMapPowerUnits { get; }

      /// <summary>
      /// Gets and sets whether to Auto Reset Min/Max traces.
      /// </summary>
      IBooleanSetting AutoResetMinMaxTrace { get; }

      /// <summary>
      /// Reset all traces.
      /// </summary>
      void ResetAllTraces();

      /// <summary>
      /// Sets detection and hold for one trace. The overload with out parameters reads the same
      /// pair back.
      /// </summary>
      void ConfigureTrace(int trace, DPxTraceDetection detection, bool hold);

      /// <summary>
      /// Gets the current configuration of a trace.
      /// </summary>
      /// <param name="trace">Trace number</param>
      /// <param name="detection">Trace detection</param>
      /// <param name="hold">Hold after acquisition</param>
      void ConfigureTrace(int trace, out DPxTraceDetection detection, out bool hold);

      /// <summary>
      /// Return the current configuration for update rate per second.
      /// </summary>
      INumericSetting UpdateRate { get; }

      /// <summary>
      /// Gets generation of single bitmap per trigger.
      /// </summary>
      IBooleanSetting Stitching { get; }

      /// <summary>
      /// Gets the pixel count setting.
      /// </summary>
      INumericSetting PixelCount { get; }

      /// <summary>
      /// Gets the setting that controls the number DPX trace points per displayed output pixel.
      /// </summary>
      INumericSetting TracePointsPerPixel { get; }

      /// <summary>
      /// Gets the setting that returns the DPX waveform measurement time.
      /// </summary>
      INumericSetting DwellTime { get; }

      /// <summary>
      /// Gets free run parameter.
      /// </summary>
      IBooleanParameter FreeRun { get; }

      /// <summary>
      /// Gets the number of traces.
      /// </summary>
      int NumTraces { get; }
   }
}
