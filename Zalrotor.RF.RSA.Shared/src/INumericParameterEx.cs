using System;

namespace Zalrotor.RF.RSA.Shared
{
	/// <summary>
	/// Provides a class with extra functionality over that properties offered by INumericParameter.
	/// </summary>
	/// <remarks>The INumericParameter is implemented as an extended interface because the 
	/// IncrementPolicy can be set from both a frontpanel/remote interface as well as being backwards
	/// supported with the RSA2 software. If the given INumericParameter doesn't provide this extended 
	/// interface, it is RSA2 software backwards compatible only.
	/// </remarks>
	public interface INumericParameterEx : INumericParameter
	{ 
		/// <summary>
		/// Only implementations of this extended interface let the increment policy be changed;
		/// plain INumericParameter implementations keep a fixed policy.
		/// </summary>
		SetVal SetIncrementPolicy(IncrementPolicySet policySet, IncrPolicy policy);
		IncrPolicy GetIncrementPolicy(IncrementPolicySet policySet);

		// Set range and size proportion
		SetVal SetIncrementProportion(IncrementPolicySet policySet, double proportion);
		SetVal SetIncrementProportionDecimal(IncrementPolicySet policySet, decimal proportion);

		// Get range and size proportion
		double GetIncrementProportion(IncrementPolicySet policySet);
		decimal GetIncrementProportionDecimal(IncrementPolicySet policySet);
		
		/// <summary>
		/// The new keyword hides an event of the same name in a base interface, so a handler
		/// attached through one interface may not be reached through the other.
		/// </summary>
		new event EventHandler IncrementPolicyChanged;
	};
}
