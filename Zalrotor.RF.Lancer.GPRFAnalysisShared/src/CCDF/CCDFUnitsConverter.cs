using System;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.GPRFAnalysis.CCDF
{
    [Serializable]
    public class CCDFUnitsConverter : IUnitsConverter
    {
        /// <summary>
        /// Instance entry point for the converter interface; delegates to the static conversion
        /// routine.
        /// </summary>
        public decimal Convert(decimal x, UnitsType originalUnits, UnitsType targetUnits)
        {
            return convert(x, originalUnits, targetUnits);
        }

        /// <summary>
        /// Converts between dB and percent for distribution traces; identical units return the
        /// input unchanged.
        /// </summary>
        public static decimal convert(decimal x, UnitsType originalUnits, UnitsType targetUnits)
        {
            if (originalUnits == targetUnits)
                return x;

            double a = (double)x;
            try
            {

                double b = (double)x;
                switch (originalUnits)
                {
                    case UnitsType.Percent:
                        // Percent input becomes ten times the log of its fraction; 10 gives -10.
                        // A zero or negative value has no logarithm, so the result falls back to
                        // the lowest double.
                        if(b > 0.0)
                            b = Math.Log10(b / 100.0) * 10.0;
                        else
                            b = double.MinValue;
                        break;
                }
                a = b;
                switch (targetUnits)
                {
                    case UnitsType.Percent:
                        // Ten to the power of the value over ten, times one hundred; -10 gives 10.
                        a = Math.Pow(10.0, b / 10.0) * 100.0;
                        break;
                }
            }
            catch
            {
            }
            // Any exception leaves the last assigned value, which is then passed through the
            // range-safe conversion.
            return RSAMath.SafeConvert(a);
        }
    }
}
