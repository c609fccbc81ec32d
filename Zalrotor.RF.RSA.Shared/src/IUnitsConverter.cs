namespace Zalrotor.RF.RSA.Shared
{
    /// <summary>
    /// Converts values between units.
    /// </summary>
    public interface IUnitsConverter
    {
        /// <summary>
        /// Decimal input and output avoid binary floating-point error in the conversion.
        /// </summary>
        decimal Convert(decimal x, UnitsType originalUnits, UnitsType targetUnits);
    }
}
