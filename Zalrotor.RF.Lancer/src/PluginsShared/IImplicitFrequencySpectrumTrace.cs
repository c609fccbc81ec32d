namespace Zalrotor.RF.Lancer.PluginsShared
{
   using System;
   using Zalrotor.RF.RSA.Shared;

   /// <summary>
   /// Trace whose frequency axis is implied by a point count and a start and stop frequency rather
   /// than stored per point. Call Reset before adding spectra so the result matches the incoming
   /// point count; the AddSpectrum overloads then fold each spectrum into that result, reading from
   /// the given offset into the array. The shorter overloads leave enabled, fullResult and
   /// enableCountIncrement to the implementation.
   /// </summary>
   public interface IImplicitFrequencySpectrumTrace : ISpectrumTrace
   {
      /// <summary>
      /// Reset processing of this trace.
      /// </summary>
      void ResetProcessing();

      /// <summary>
      /// Re-dimensions the trace result.
      /// </summary>
      /// <param name="points">Number of points</param>
      /// <param name="start">The start frequency in Hertz</param>
      /// <param name="stop">The stop frequency in Hertz</param>
      void Reset(int points, double start, double stop);

      /// <summary>
      /// Re-dimensions the trace result.
      /// </summary>
      /// <param name="points">Number of points</param>
      /// <param name="start">The start frequency in Hertz</param>
      /// <param name="stop">The stop frequency in Hertz</param>
      /// <param name="units">Units for the trace result</param>
      void Reset(int points, double start, double stop, UnitsType units);

      /// <summary>
      /// Add a spectrum output to this trace.
      /// </summary>
      /// <param name="spectrum">Array of spectrum values</param>
      /// <param name="offset">Offset into the array at which this trace begins</param>
      /// <param name="timeSpan">Time of acquisition</param>         
      void AddSpectrum(FloatArray spectrum, int offset, AcquisitionTimeSpan timeSpan);

      /// <summary>
      /// Add a spectrum output to this trace.
      /// </summary>
      /// <param name="spectrum">Array of spectrum values</param>
      /// <param name="offset">Offset into the array at which this trace begins</param>
      /// <param name="timeSpan">Time of acquisition</param>         
      /// <param name="enabled">Indicates if this trace result is enabled to process data from this spectrum</param>     
      void AddSpectrum(FloatArray spectrum, int offset, AcquisitionTimeSpan timeSpan, bool enabled);

      /// <summary>
      /// Add a spectrum output to this trace.
      /// </summary>
      /// <param name="spectrum">Array of spectrum values</param>
      /// <param name="offset">Offset into the array at which this trace begins</param>
      /// <param name="timeSpan">Time of acquisition</param>         
      /// <param name="enabled">Indicates if this trace result is enabled to process data from this spectrum</param>     
      /// <param name="fullResult">Indicates if this spectrum includes the full processing span result</param>
      void AddSpectrum(FloatArray spectrum, int offset, AcquisitionTimeSpan timeSpan, bool enabled, bool fullResult);

      /// <summary>
      /// Add a spectrum output to this trace.
      /// </summary>
      /// <param name="spectrum">Array of spectrum values</param>
      /// <param name="offset">Offset into the array at which this trace begins</param>
      /// <param name="timeSpan">Time of acquisition</param>         
      /// <param name="enabled">Indicates if this trace result is enabled to process data from this spectrum</param>     
      /// <param name="fullResult">Indicates if this spectrum includes the full processing span result</param>
      /// <param name="enableCountIncrement">Indicates that the trace count should be incremented for averaging, etc. calculations</param>
      void AddSpectrum(FloatArray spectrum, int offset, AcquisitionTimeSpan timeSpan, bool enabled, bool fullResult,
         bool enableCountIncrement);
   }
}
