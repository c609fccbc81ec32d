namespace Zalrotor.RF.Lancer.PluginsShared
{
   using System;
   using Zalrotor.RF.RSA.Shared;

   /// <summary>
   /// Delegate that returns true if a value is valid.
   /// </summary>
   /// <param name="x">Value validation required</param>
   /// <returns>True if the value specified is valid, false if it is invalid</returns>
   public delegate bool ValueValidationDelegate(double x);

   /// <summary>
   /// Settings and result of one processed spectrum trace. Parameters, MultiTraceProcessing and
   /// MinMax are write-only, so a caller that needs their current values must keep its own copy.
   /// Result is replaced whole through its setter rather than edited in place through this
   /// interface.
   /// </summary>
   public interface ISpectrumTrace
   {
      /// <summary>
      /// The processed trace result parameters.
      /// </summary>
      IProcessedTraceParameters Parameters
      { 
         // Write-only; this interface gives no way to read the parameters back.
         set; 
      }

      /// <summary>
      /// Gets and sets the spectrum trace result.
      /// </summary>
      IWaveformResult Result
      { 
         // The result object that AddSpectrum calls fill on implementing traces.
         get; 
         set; 
      }

      /// <summary>
      /// Gets and sets the trace detection setting.
      /// </summary>
      TraceDetection Detection 
      { 
         // Detection decides how several spectrum values that fall into one trace point are
         // reduced to one value.
         get; 
         set; 
      }

      /// <summary>
      /// Sets multi trace processing  setting.
      /// </summary>
      TraceProcessing MultiTraceProcessing 
      { 
         // Write-only, like Parameters and MinMax.
         set; 
      }

      /// <summary>
      /// Sets min max tracking setting.
      /// </summary>
      bool MinMax
      { 
         // Write-only; turns tracking of minimum and maximum values on or off.
         set; 
      }

      /// <summary>
      /// Status of whether or not trace is Enabled.
      /// </summary>
      bool Enabled
      { 
         // Read-only here; AddSpectrum in the derived interface takes a separate per-call enabled
         // flag.
         get; 
      }

      /// <summary>
      /// Gets the status of whether or not trace has completed the full result.
      /// </summary>
      bool FullResultsComplete
      {
         // Tells whether spectra covering the full processing span have been added since the last
         // reset.
         get;
      }
   }

   /// <summary>
   /// Represents the max span supported by a specific Plugin
   /// </summary>
   public enum MaxSpanType
   {
      /// <summary>
      /// The maximum bandwidth at which an instrument or plugin can continuously gather and analyze data.
      /// </summary>
      MaxRealtimeSpan,

      /// <summary>
      /// The maximum span of frequencies an plugin can support. A swept span does not gather and analyze continuous
      /// realtime data. 
      /// </summary>
      MaxSweptSpan
   }

   /// <summary>
   /// Represents the time units for a span or length axis
   /// </summary>
   public enum TimeUnits
   {
      /// <summary>
      /// Span or length measured in time.
      /// </summary>
      Seconds, 
      /// <summary>
      /// Span or length measured in symbol periods rather than seconds.
      /// </summary>
      Symbols
   }
}
