using System;

namespace Zalrotor.RF.RSA.Shared
{
	/// <summary>
	/// Representation of a value that has a magnitude (i.e. numeric value with a min, max, and units )
	/// </summary>
	public interface INumericParameter : INumericSetting
	{
		// Operations

		// Note: Each method of this interface that modifies the actual value 
		// or the ranges must return a SetVal value. 

		SetVal SetValueDecimal(decimal val); // sets the Value in terms of BaseUnits
		/// <summary>
		/// Overloads taking a UnitsType convert the given value from those units into BaseUnits
		/// before storing it, so passing the wrong units changes the stored magnitude.
		/// </summary>
		SetVal SetValue(double val, UnitsType units); 
		SetVal SetValueDecimal(decimal val, UnitsType units); 

		/// <summary>
		/// Reads the stored value converted out of BaseUnits into the requested units; the stored
		/// value itself is unchanged.
		/// </summary>
		double GetValue(UnitsType units);
		decimal GetValueDecimal(UnitsType units);

		// Min and max
		new SetVal SetMinimum(double minimum);
		/// <summary>
		/// The Decimal variants carry the same limit in decimal form so exact values such as
		/// frequencies are not rounded through double.
		/// </summary>
		SetVal SetMinimumDecimal(decimal minimum);
		new SetVal SetMaximum(double maximum);
		SetVal SetMaximumDecimal(decimal maximum);
		/// <summary>
		/// Limits given with units are converted to BaseUnits before they are compared with the
		/// current value.
		/// </summary>
		SetVal SetMinimum(double minimum, UnitsType units);
		SetVal SetMinimumDecimal(decimal minimum, UnitsType units);
		SetVal SetMaximum(double maximum, UnitsType units);
		SetVal SetMaximumDecimal(decimal maximum, UnitsType units);

		// Increment methods
		SetVal SetIncrementSize(IncrementPolicySet policySet, double fixedIncrementSize);
		/// <summary>
		/// The increment size applies only to the given policy set, so each set keeps its own step.
		/// </summary>
		SetVal SetIncrementSizeDecimal(IncrementPolicySet policySet, decimal fixedIncrementSize);
		SetVal SetIncrementSize(IncrementPolicySet policySet, double fixedIncrementSize, UnitsType units);
		SetVal SetIncrementSizeDecimal(IncrementPolicySet policySet, decimal fixedIncrementSize, UnitsType units);
		
		double GetIncrementSize(IncrementPolicySet policySet);
		decimal GetIncrementSizeDecimal(IncrementPolicySet policySet);

		/// <summary>
		/// The amount is a count of increment steps, not a magnitude; the step size comes from the
		/// given policy set.
		/// </summary>
		SetVal Decrement(IncrementPolicySet policySet, long decrementAmount);
		SetVal Increment(IncrementPolicySet policySet, long incrementAmount);

		// Get/Set Range 

		SetVal SetRange(double minimum, double maximum);
		/// <summary>
		/// Sets both limits in one call, so a new range that lies wholly outside the old one is
		/// never checked against a stale opposite limit.
		/// </summary>
		SetVal SetRangeDecimal(decimal minimum, decimal maximum);
		SetVal SetRange(double minimum, double maximum, UnitsType units);
		SetVal SetRangeDecimal(decimal minimum, decimal maximum, UnitsType units);
		/// <summary>
		/// Both limits are returned in BaseUnits.
		/// </summary>
		void GetRangeDecimal(out decimal minimum, out decimal maximum);

		// Get/Set Range and Size
		SetVal SetRangeAndSize(double minimum, double maximum, IncrementPolicySet policySet,
			double fixedIncrementSize);
		/// <summary>
		/// Range and step are applied together and report a single SetVal for the whole change.
		/// </summary>
		SetVal SetRangeAndSizeDecimal(decimal minimum, decimal maximum, IncrementPolicySet policySet,
			decimal fixedIncrementSize);
		SetVal SetRangeAndSize(double minimum, double maximum, IncrementPolicySet policySet,
			double fixedIncrementSize, UnitsType units);
		SetVal SetRangeAndSizeDecimal(decimal minimum, decimal maximum, IncrementPolicySet policySet,
			decimal fixedIncrementSize, UnitsType units);
		/// <summary>
		/// Auto is a flag kept apart from the value; AutoChanged reports changes to it.
		/// </summary>
		SetVal SetAuto(bool auto);

		// Operations that support different string representations of the value
		string[] ToStrings(NumericAttribute whichAttribute);
		/// <summary>
		/// The prefix, rounding mode and digit count control formatting only; the stored value is
		/// not changed.
		/// </summary>
		string[] ToStrings(NumericAttribute whichAttribute, MetricPrefix prefix, RoundMode mode,
			int numDigits);
		string[] ToStrings(MetricPrefix prefix, RoundMode mode, int numDigits);
		string[] ToStrings(RoundMode mode, int numDigits);
		/// <summary>
		/// Formats the given number using this parameter's units instead of the stored value.
		/// </summary>
		string[] ToStrings(double val);


		// Properties 
		new double Value {get; set;}
		new decimal ValueDecimal {get;set;}
		new double DefaultValue {get;}
		new decimal DefaultValueDecimal {get;}
		new double Minimum {get;set;}
		new decimal MinimumDecimal {get;set;}
		new double Maximum {get;set;}
		new decimal MaximumDecimal {get;set;}  
		new string BaseUnitsString {get;}
		bool Auto {get; set;}
		bool Sensitive {get;}

		// Events
		new event EventHandler MinimumChanged;
		new event EventHandler MaximumChanged;
		new event EventHandler IncrementSizeChanged;
		new event EventHandler BaseUnitsChanged;
		/// <summary>
		/// AutoChanged is the only event declared here without new, so it has no counterpart in a
		/// base interface.
		/// </summary>
		event EventHandler AutoChanged;
	};
}
