using System;

namespace Zalrotor.RF.RSA.Shared
{
    /// <summary>
    /// A helper class used to convert power values from one unit of measure to alternate units.
    /// </summary>
	[Serializable]
	public class AmplitudeConverter : IUnitsConverter
	{
		#region Methods
		/// <summary>
		/// Convert a value from one unit of measurement to another
		/// </summary>
		/// <param name="x">The value, original units</param>
		/// <param name="originalUnits">The original measure of the value in <paramref name="x"/>, if UnitsType.None then the value is not converted
		/// and returned in its original form</param>
		/// <param name="targetUnits">The desired measure of the value in <paramref name="x"/>. If UnitsType.None then the value is not converted and returned
		/// in its original form.</param>
		/// <returns>the value with alternate units</returns>
		public decimal Convert(decimal x, UnitsType originalUnits, UnitsType targetUnits)
		{
			return convert(x, originalUnits, targetUnits);
		}

		// The lowercase "convert" names keep the capitalized "Convert" 
		// for the IUnitsConverter implementation.
        /// <summary>
        /// Convert a value from one unit of measurement to another
        /// </summary>
        /// <param name="dx">The value, original units</param>
        /// <param name="originalUnits">The original measure of the value in <paramref name="dx"/>, if UnitsType.None then the value is not converted
        /// and returned in its original form</param>
        /// <param name="targetUnits">The desired measure of the value in <paramref name="dx"/>. If UnitsType.None then the value is not converted and returned
        /// in its original form.</param>
        /// <returns>the value with alternate units</returns>
        static public double convert(double dx, UnitsType originalUnits, UnitsType targetUnits)
		{
            return (double)convert((decimal)dx, originalUnits, targetUnits);
		}

        /// <summary>
        /// Convert a value from one unit of measurement to another
        /// </summary>
        /// <param name="dx">The value, original units</param>
        /// <param name="originalUnits">The original measure of the value in <paramref name="dx"/>, if UnitsType.None then the value is not converted
        /// and returned in its original form</param>
        /// <param name="targetUnits">The desired measure of the value in <paramref name="dx"/>. If UnitsType.None then the value is not converted and returned
        /// in its original form.</param>
        /// <returns>the value with alternate units</returns>
        static public decimal convert(decimal dx, UnitsType originalUnits, UnitsType targetUnits)
		{
			// Equal units return the input without going through double, so no precision is lost.
			if (originalUnits == targetUnits)	
				return dx;

            // Unsupported units on either side leave the value unchanged instead of throwing.
            if (!SupportsUnits(originalUnits) ||
                !SupportsUnits(targetUnits))
            {
                return dx;
            }

			double newVal = double.NaN;
			try
			{
				// All conversions work in double and go through dBm in a 50 ohm system; decimal
				// precision is lost along the way.
				double val = (double)dx;

				// Convert to dBm.
				double dxval= val;
				switch( originalUnits )
				{
					case UnitsType.W:
						// A power of zero or less has no logarithm, so double.MinValue stands for
						// minus infinity dB.
						if( val <= 0 )
							dxval= double.MinValue;
						else
							dxval= Math.Log10( val * 1000.0f ) * 10;
						break;
					case UnitsType.dBW:
						dxval= val + 30;
						break;
					case UnitsType.dBuW:
						dxval= val - 30;
						break;
					case UnitsType.V:
						if( val <= 0 )
							dxval= double.MinValue;
						else
							dxval= 20.0f * Math.Log10( val ) + 30.0f - log50ohmsTimes10;
						break;
					case UnitsType.dBV:
						dxval= val + 30.0f - log50ohmsTimes10;
						break;
					case UnitsType.dBmV:
						dxval = val - 30.0f - log50ohmsTimes10;
						break;
					case UnitsType.dBuV:
						dxval = val - 90.0f - log50ohmsTimes10;
						break;
					case UnitsType.A:
						if( val <= 0 )
							dxval= double.MinValue;
						else
							dxval = 20.0f * Math.Log10( val ) + 30.0f + log50ohmsTimes10;
						break;
					case UnitsType.dBuA:
						dxval = val - 90.0f + log50ohmsTimes10;
						break;
					case UnitsType.dBuVPerMeter:
						dxval = val - 90.0f - log50ohmsTimes10;
						break;
					case UnitsType.dBuAPerMeter: 
						dxval = val - 90.0f - log50ohmsTimes10 + 20.0f* Math.Log10( 376.99111843077514 );
						break;
					default:
						break;
				}

				// If the target case does not change it, the result stays in dBm, which covers
				// UnitsType.dBm.
				newVal = dxval;
				// Now the dxval contains the value and the originalUnits based on a 50 ohm system.
				switch( targetUnits )
				{
					case UnitsType.W:
						// Example: 0 dBm gives 0.001·10^0 = 0.001 W.
						newVal = 0.001 * Math.Pow( 10, dxval / 10.0f );
						break;
					case UnitsType.dBW:
						newVal = dxval - 30.0f;
						break;
					case UnitsType.dBuW:
						newVal = dxval + 30.0f;
						break;
					case UnitsType.V:
						// V = sqrt(P·50) with P in watts; sqrt(0.001·50) = sqrt(0.05), so 0 dBm
						// gives about 0.2236 V.
						newVal = Math.Pow( 10.0f, dxval / 20.0f ) * sqrt50ohmsOver1000;
						break;
					case UnitsType.dBV:
						newVal = dxval - 30.0f + log50ohmsTimes10;
						break;
					case UnitsType.dBmV:
						newVal = dxval + 30.0f + log50ohmsTimes10;
						break;
					case UnitsType.dBuV:
						newVal = dxval + 90.0f + log50ohmsTimes10;
						break;
					case UnitsType.A:
						newVal = Math.Pow( 10.0f, ( dxval - 30.0f - log50ohmsTimes10 )/ 20.0f);
						break;
					case UnitsType.dBuA:
						newVal = dxval + 90.0f - log50ohmsTimes10;
						break;
					case UnitsType.dBuVPerMeter:
						newVal = dxval + 90.0f + log50ohmsTimes10;
						break;
					case UnitsType.dBuAPerMeter:
						newVal = dxval + 90.0f + log50ohmsTimes10 - 20*Math.Log10( 376.99111843077514 );
						break;
					default:
						break;
				}
			}
			catch
			{
				// Technically, this is a bad calculation.
				// It can only happen with bad input from the user.
			}
            // A very large value, such as one reached from double.MinValue, or NaN is left to
            // SafeConvert when it is cast back to decimal.
            return RSAMath.SafeConvert(newVal);
		}

		/// <summary>
		/// 10·log10(50) is about 16.99 dB, the ratio between power and voltage squared in a 50 ohm
		/// system.
		/// </summary>
		static private double log50ohmsTimes10 = Math.Log10( 50.0f ) * 10.0f;
		static private double sqrt50ohmsOver1000 = Math.Sqrt( 0.05 );

        /// <summary>
        /// identify whether a given units is supported by the converter without throwing an exception.
        /// For instance, we don't support color temperature.
        /// </summary>
        /// <param name="units"></param>
        /// <returns></returns>
        public static bool SupportsUnits(UnitsType units)
        {
            // Must list exactly the units that convert handles in both of its switches; dBm is
            // listed because it is the common middle form.
            bool retVal = true;
            switch (units)
            {
                case UnitsType.W:
                case UnitsType.dBuW:
                case UnitsType.dBm:
                case UnitsType.dBW:
                case UnitsType.dBuV:
                case UnitsType.dBmV:
                case UnitsType.dBV:
                case UnitsType.V:
                case UnitsType.A:
                case UnitsType.dBuA:
                case UnitsType.dBuVPerMeter:
                case UnitsType.dBuAPerMeter:
                    break;
                default:
                    retVal = false;
                    break;
            }
            return retVal;
        }
        #endregion
	}
}
