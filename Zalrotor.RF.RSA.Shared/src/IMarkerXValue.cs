/*
 * One x value tagged with its domain description and a settable Valid flag.
 */
namespace Zalrotor.RF.RSA.Shared
{
    using Zalrotor.RF.Lancer;

    // EnumX marker interfaces
    public interface IMarkerXValue
    {
        IXDomainDescription Info { get; }

        double XValue { get; set; }

        bool Valid { get; set; }
    }
}
