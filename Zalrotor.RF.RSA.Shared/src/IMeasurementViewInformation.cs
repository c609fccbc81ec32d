/*
 * Describes one measurement view: measurement string identifier, numeric view identifier, display
 * name, icon, category and a Default flag.
 */
namespace Zalrotor.RF.RSA.Shared
{
    using System.Drawing;

    public interface IMeasurementViewInformation
    {
        string MeasurementIdentifier { get; }
        int ViewIdentifier { get; }
        string DisplayName { get; }
        Icon DisplayIcon { get; }
        string Category { get; }
        bool Default { get; }
    }
}
