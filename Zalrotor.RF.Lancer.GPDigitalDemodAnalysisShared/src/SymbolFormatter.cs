using System;
using System.Globalization;

namespace Zalrotor.RF.Lancer.GPDigitalDemodAnalysis
{
    /// <summary>
	/// Contains utility functions for converting symbols to and from binary or hex strings.
	/// </summary>
    public static class SymbolFormatter
    {
        /// <summary>
        /// Converts a short to a binary string.
        /// </summary>
        /// <param name="val">The short to be converted.</param>
		/// <param name="digitsPerSymbol">The number of digits per symbol.</param>
        /// <returns>The binary string representation of val.</returns>
        public static string ConvertToBinary(short val, int digitsPerSymbol)
        {
            string retVal = "";
            // Walks from the most significant shown bit down, emitting exactly digitsPerSymbol
            // characters; zero or fewer digits gives an empty string.
            for (int k = digitsPerSymbol - 1; k >= 0; k--)
            {
                short power = (short)(1 << k);
                // Greedy subtraction: for val 5 and 4 digits, 8 is skipped, then 4, 2 is skipped,
                // then 1, giving "0101". Bits above digitsPerSymbol are dropped from the output.
                if (val >= power)
                {
                    val -= power;
                    retVal += '1';
                }
                else
                {
                    retVal += '0';
                }
            }
            return retVal;
        }

        /// <summary>
        /// Converts a binary string to a short.
        /// </summary>
        /// <param name="binaryString">The binary string.</param>
        /// <returns>A short representation of binaryString.</returns>
        public static short ConvertFromBinary(string binaryString)
        {
            short retVal = 0;


            // Any character other than '1' counts as a zero bit, so "1x1" reads as 5; an empty
            // string gives 0.
            foreach (char ch in binaryString)
            {
                // More than 16 characters shift earlier bits out of the short.
                retVal *= 2;
                if (ch == '1')
                    retVal += 1;
            }

            return retVal;
        }

        /// <summary>
        /// Converts a short to a hex string of a specific number of digits.
        /// </summary>
        /// <param name="val">The short to be converted.</param>
        /// <param name="digitsPerSymbol">The number of hex digits per symbol.</param>
        /// <param name="bitsPerSymbol">The number of bits per symbol</param>
        /// <returns>A string representation of val converted to a hex string of digitsPerSymbol digits.</returns>
        public static string ConvertToHex(short val, int digitsPerSymbol, int bitsPerSymbol)
        {
            uint mask = 0;
            // Builds a mask of the low bitsPerSymbol bits; for 3 bits the mask is 7, so a negative
            // short is reduced to its low bits before printing.
            for (int k = bitsPerSymbol - 1; k >= 0; k--)
            {
                mask = mask | (((uint)1) << k);
            }

            // Format "x" with a count pads with leading zeros: value 10 with 2 digits prints as
            // "0a", lower case.
            string format = "x" + digitsPerSymbol.ToString();
            return ((uint)(val & mask)).ToString(format);
        }

        /// <summary>
        /// Converts a hex string to a short.
        /// </summary>
        /// <param name="hexString">The hex string.</param>
        /// <returns>A short representation of hexString.</returns>
        public static short ConvertFromHex(string hexString)
        {
            // Accepts at most four hex digits and no "0x" prefix.
            return Int16.Parse(hexString, NumberStyles.HexNumber);
        }


    }
}
