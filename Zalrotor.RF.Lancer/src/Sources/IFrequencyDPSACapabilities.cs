namespace Zalrotor.RF.Lancer.Sources
{
   /// <summary>
   /// Interface to the FrequencyDPSACapabilities Settings
   /// </summary>
   public interface IFrequencyDPSACapabilities
   {
      /// <summary>
      /// Gets the max trace points per pixel supported.
      /// </summary>
      int[] AvailableTracePointsPerPixel { get; }
      
      /// <summary>
      /// Gets the maximum bitmap width.
      /// </summary>
      uint MaxBitmapWidth { get; }

      /// <summary>
      /// Gets the maximum bitmap with when stiching is active.
      /// </summary>
      uint MaxBitmapWidthWhenStitched { get; }

      /// <summary>
      /// Gets if stitching is supported.
      /// </summary>
      bool SupportsStitching { get; }

      /// <summary>
      /// Gets if independent max and min hold is supported.
      /// </summary>
      bool IndependentMaxMinHold { get; }

      /// <summary>
      /// Gets if DPx density is supported.
      /// </summary>
      bool SupportDPxDensity { get; }

      /// <summary>
      /// Gets the bitmap height.
      /// </summary>
      uint BitmapHeight { get; }
   }
}
