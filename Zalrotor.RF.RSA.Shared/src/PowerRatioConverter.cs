/*
 * Converts power values between decibel units and plain power ratios. A dB or dBc input first
 * becomes a ratio, 10^(x/10), and a dB or dBc target turns that ratio back with 10·log10. Other
 * units pass through unchanged, so 20 dB to dBc goes 20 → 100 → 20 and keeps its number, up to
 * rounding.
 */
using System;

namespace Zalrotor.RF.RSA.Shared
{
    public class PowerRatioConverter : IUnitsConverter
    {
		public decimal Convert(decimal x, UnitsType originalUnits, UnitsType targetUnits)
        {
            if(originalUnits == targetUnits)
                return x;

            double temp = (double)x;
            double result;

            // do source conversion
            switch(originalUnits)
            {
                case UnitsType.dBc:
                case UnitsType.dB:
                    temp = Math.Pow(10, (double)x / 10.0); // db to ratio
                    break;

                default:
                    break;
            }


            result = temp;


            // do destination conversion
            switch(targetUnits)
            {
                case UnitsType.dBc:
                case UnitsType.dB:
                    // Ratios at or below zero have no logarithm, so they give double.MinValue.
                    if(temp > 0)
                        result = Math.Log10(temp) * 10.0;
                    else
                        result = double.MinValue;
                    break;

                default:
                    break;
            }

            return RSAMath.SafeConvert(result);
        }
    }
}
