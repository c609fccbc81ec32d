using System;
using System.Runtime.InteropServices;

namespace Zalrotor.RF.RSA.Options
{
    /// <summary>
    /// Bit set of enabled options, one bit per option number, kept in unmanaged memory and used
    /// through pointers.  A new mask has every bit cleared.
    /// </summary>
    public unsafe struct OptionMask
    {
        public const int Size = 2048;

        private fixed byte m_bits[Size / 8];

        public static OptionMask* Create()
        {
            OptionMask* mask = (OptionMask*)Marshal.AllocHGlobal(sizeof(OptionMask));
            for (int i = 0; i < Size / 8; i++)
                mask->m_bits[i] = 0;
            return mask;
        }

        /// <summary>
        /// An option number outside the mask reads as not enabled.
        /// </summary>
        public static bool Get(OptionMask* mask, int position)
        {
            if (position < 0 || position >= Size)
                return false;
            return (mask->m_bits[position >> 3] & (1 << (position & 7))) != 0;
        }

        public static void Set(OptionMask* mask, int position, bool on)
        {
            if (position < 0 || position >= Size)
                return;
            if (on)
                mask->m_bits[position >> 3] |= (byte)(1 << (position & 7));
            else
                mask->m_bits[position >> 3] &= (byte)~(1 << (position & 7));
        }

        public static void destroy(OptionMask* mask)
        {
            Marshal.FreeHGlobal((IntPtr)mask);
        }
    }
}
