namespace Zalrotor.RF.RSA.Shared
{
	/// <summary>
	/// A variation of the INumericParameter except IReadOnlyNumericSetting instead of IParameter
	/// </summary>
	public interface INumericSetting : IReadOnlyNumericSetting
	{
		new double Value {get; set;}

		/// <summary>
		/// Returns a SetVal result, whereas assigning the Value property returns nothing to
		/// inspect.
		/// </summary>
		SetVal SetValue(double val);
	};
}
