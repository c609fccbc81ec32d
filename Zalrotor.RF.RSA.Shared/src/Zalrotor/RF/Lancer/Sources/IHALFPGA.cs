using System;
namespace Zalrotor.RF.Lancer.Sources
{
    /// <summary>
    /// Interface for accessing HALFPGA information
    /// </summary>
    public interface IHALFPGA
    {
        /// <summary>
        /// Gets the name.
        /// </summary>
        /// <value>The name.</value>
        string Name { get; }

        /// <summary>
        /// Gets the version.
        /// </summary>
        /// <value>The version.</value>
        uint Version { get; }

        /// <summary>
        /// Gets the generation ID.
        /// </summary>
        /// <value>The generation ID.</value>
        uint GenerationID { get; }

        /// <summary>
        /// Gets the image designator.
        /// </summary>
        /// <value>The image designator.</value>
        uint ImageDesignator { get; }
    }
}
