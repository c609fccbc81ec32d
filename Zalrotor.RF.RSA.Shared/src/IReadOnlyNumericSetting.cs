using System;

namespace Zalrotor.RF.RSA.Shared
{
	/// <summary>
	/// Read-only access to a numeric parameter with base units and a range
	/// </summary>
	public interface IReadOnlyNumericSetting : IParameter
	{
		double Value {get;}
		/// <summary>
		/// Value and the limits from GetRange are all in BaseUnits.
		/// </summary>
		UnitsType BaseUnits {get;}

		void GetRange(out double minimum, out double maximum);

		// Events
		event EventHandler ValueChanged;
		/// <summary>
		/// Raised when the limits change, separately from value changes.
		/// </summary>
		event EventHandler RangeChanged;
	};
}
