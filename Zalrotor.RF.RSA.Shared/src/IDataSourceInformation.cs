/*
 * Read-only description of a data source type: type string, display name and icon, data sharing
 * support and a maximum instance count.
 */
namespace Zalrotor.RF.RSA.Shared
{
    using System.Drawing;

    public interface IDataSourceInformation
    {
        string SourceType { get; }
        
        string DisplayName { get; }

        Icon DisplayIcon { get; }

        bool SupportsDataSharing { get; }

        int MaxInstances { get; }
    }
}
