/*
 * Two converters scale FSK values between unitless multiples of the unit deviation and hertz,
 * using the current value of the unit-deviation parameter or result stored by the constructor.
 * Going to hertz multiplies by the unit deviation, and going back divides by it. If the unit
 * deviation is invalid or not positive, or the unit pair is any other, the input comes back
 * unchanged. Handlers added to ConversionChanged are attached to the stored object's ValueChanged
 * event.
 */
using System;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.GPDigitalDemodAnalysis
{
	/// <summary>
	/// Units converter class to convert IParameter in GPDD to different format
	/// </summary>
	[Serializable]
	public class FSKParamConverter : IUnitsConverter
	{
		#region Constructors

		public FSKParamConverter(INumericParameter unitDev)
		{
			Initialize(unitDev);
		}

		#endregion Constructors

		#region Methods

		public Decimal Convert(Decimal x, UnitsType originalUnits, UnitsType targetUnits)
		{
			Decimal y = x;
			Decimal inputValue = x;
			Double unitDeviation = m_unitDev.Value;

			if (targetUnits == originalUnits)
			{
				return x;            // no change
			}

			if ((originalUnits == UnitsType.None)
				&& (targetUnits == UnitsType.Hz))
			{
				if (unitDeviation == Constants.InvalidValue)
				{
					y = inputValue;
				}
				else if (unitDeviation > 0)
				{
					// The double product is computed first and used if the decimal multiply
					// throws. For example, 2 × 1000 Hz gives 2000 Hz.
					Decimal y2 = RSAMath.SafeConvert((Double)inputValue * unitDeviation);

					try
					{
						y = inputValue * RSAMath.SafeConvert(unitDeviation);
						y = RSAMath.SafeConvert((Double)y);
					}
					catch
					{
						y = y2;
					}
				}
			}
			else if ((originalUnits == UnitsType.Hz)
					&& (targetUnits == UnitsType.None))
			{
				if (unitDeviation == Constants.InvalidValue)
				{
					y = inputValue;
				}
				else if (unitDeviation > 0)
				{
					// The double quotient serves as the fallback for the decimal division, so 3000
					// Hz with a 1000 Hz unit deviation gives 3.
					Decimal y2 = RSAMath.SafeConvert((Double)inputValue / unitDeviation);

					try
					{
						y = inputValue / RSAMath.SafeConvert(unitDeviation);
					}
					catch
					{
						y = y2;
					}
				}
			}
			return y;
		}

		#endregion Methods

		#region Events

		event EventHandler ConversionChanged
		{
			add
			{
				((IReadOnlyNumericSetting)m_unitDev).ValueChanged += value;
			}

			remove
			{
				((IReadOnlyNumericSetting)m_unitDev).ValueChanged -= value;
			}
		}

		#endregion Events

		#region Privates

		INumericParameter m_unitDev;

		private void Initialize(INumericParameter unitDev)
		{
			m_unitDev = unitDev;

		}
		#endregion Privates
	}
	[Serializable]
	public class FSKResultConverter : IUnitsConverter
	{
		#region Constructors

		public FSKResultConverter(IScalarResult unitDev)
		{
			Initialize(unitDev);
		}

		#endregion Constructors

		#region Methods

		public Decimal Convert(Decimal x, UnitsType originalUnits, UnitsType targetUnits)
		{
			// Unlike the parameter converter, this one does all its arithmetic in double and
			// converts back to decimal once, at the return.
			Double y = (Double)x;
			Double inputValue = y;
			Double unitDeviation = m_unitDev.Value;

			if (targetUnits == originalUnits)
			{

				return x;            // no change
			}

			if ((originalUnits == UnitsType.None)
				&& (targetUnits == UnitsType.Hz))
			{

				// An invalid result value means no unit deviation has been measured, so the value
				// passes through unscaled.
				if (unitDeviation == ScalarResult.InvalidValue)
				{
					y = inputValue;
				}
				else if (unitDeviation > 0)
				{
					y = inputValue * unitDeviation;
				}
			}
			else if ((originalUnits == UnitsType.Hz)
					&& (targetUnits == UnitsType.None))
			{
				if (unitDeviation == ScalarResult.InvalidValue)
				{
					y = inputValue;
				}
				else if (unitDeviation > 0)
				{
					y = inputValue / unitDeviation;
				}
			}
			

			return RSAMath.SafeConvert(y);
		}

		#endregion Methods

		#region Events

		event EventHandler ConversionChanged
		{
			add
			{
				m_unitDev.ValueChanged += value;
			}

			remove
			{
				m_unitDev.ValueChanged -= value;
			}
		}

		#endregion Events

		#region Privates

		IScalarResult m_unitDev;

		private void Initialize(IScalarResult unitDev)
		{
			m_unitDev = unitDev;

		}
		#endregion Privates
	}
}
