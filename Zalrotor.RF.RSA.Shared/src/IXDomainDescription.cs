/*
 * Declares an X domain's units, description, default value and numeric ID, and formats a value as
 * strings.
 */
namespace Zalrotor.RF.RSA.Shared
{
    /// <summary>
    /// Describes an X domain.
    /// </summary>
    public interface IXDomainDescription
    {
        UnitsType Units { get; }
        string Description { get; }
        double DefaultValue { get; }
        int DomainID { get; }
        string[] ToStrings(double val);
    }
}
