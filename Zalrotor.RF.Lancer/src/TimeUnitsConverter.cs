/*
 * Converts a value between seconds and symbols using the symbol-rate parameter, read on every call
 * so rate changes take effect at once. Seconds times the rate gives symbols, and symbols divided
 * by the rate gives seconds. With rounding on, the symbol count is rounded; other unit pairs pass
 * through unchanged.
 */
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer
{
    public class TimeUnitsConverter: IUnitsConverter
    {
        private INumericParameter m_symbolRate;
        private bool m_roundSymbols;
        
        public TimeUnitsConverter(INumericParameter symbolRate, bool roundSymbols)
        {
            Initialize(symbolRate, roundSymbols);
        }

        public decimal Convert(decimal x, UnitsType originalUnits, UnitsType targetUnits)
        {
            double value = (double)x;
            double originalValue = value;
            double symbolRate = m_symbolRate.Value;

            // Equal units return the input as is, skipping the decimal-to-double round trip.
            if (targetUnits == originalUnits)
            {
                return x;
            }
            
            if ((originalUnits == UnitsType.s) &&
                (targetUnits == UnitsType.Sym))
            {
                // A zero or negative rate leaves the value unconverted; for example, 0.001 s stays
                // 0.001.
                if ((symbolRate > 0.0))
                {
                    if (m_roundSymbols)
                    {
                        // Example: 0.001 s at 1,000,000 symbols per second gives 1000 symbols.
                        value = RSAMath.Round(originalValue * symbolRate);
                    }
                    else
                    {
                        value = originalValue * symbolRate;
                    }
                }
            }
            else if (
                (originalUnits == UnitsType.Sym) &&
                (targetUnits == UnitsType.s))
            {
                if (symbolRate > 0.0)
                {
                    if (m_roundSymbols)
                    {
                        // Rounding comes before the division, so the result is the duration of a
                        // whole number of symbols.
                        value = RSAMath.Round(originalValue) / symbolRate;        // Round the number of symbols
                    }
                    else
                    {
                        value = originalValue / symbolRate;
                    }
                }
            }
            return RSAMath.SafeConvert(value);
        }

        /// <summary>
        /// Subscribers attach directly to the symbol rate's ValueChanged, since the rate is the
        /// only input that can change after construction.
        /// </summary>
        private event System.EventHandler ConversionChanged
        {
            add
            {
                m_symbolRate.ValueChanged += value;
            }
            remove
            {
                m_symbolRate.ValueChanged -= value;
            }
        }


        private void Initialize(INumericParameter symbolRate, bool roundSymbols)
        {
            m_symbolRate = symbolRate;
            m_roundSymbols = roundSymbols;
        }
    }

}
