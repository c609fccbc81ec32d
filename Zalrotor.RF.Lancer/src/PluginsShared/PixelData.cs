/*
 * Lays out one four-byte pixel in blue, green, red, alpha byte order, fixed by explicit offsets.
 */
namespace Zalrotor.RF.Lancer.PluginsShared
{
   using System.Runtime.InteropServices;

   [StructLayout(LayoutKind.Explicit)]
   public struct PixelData
   {
      [FieldOffset(0)]
      public byte blue;
      [FieldOffset(1)]
      public byte green;
      [FieldOffset(2)]
      public byte red;
      [FieldOffset(3)]
      public byte alpha;
   }   
}
