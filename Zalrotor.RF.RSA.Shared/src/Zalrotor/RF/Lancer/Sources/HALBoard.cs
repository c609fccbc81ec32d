using System;

namespace Zalrotor.RF.Lancer.Sources
{
    /// <summary>
    /// Enumeration of different board types
    /// </summary>
    public enum BoardType
    {
        /// <summary>
        /// Digital board 
        /// </summary>
        Digital,

        /// <summary>
        /// RF board
        /// </summary>
        RF,

        /// <summary>
        /// Undefined board
        /// </summary>
        Unitialized
    }

    /// <summary>
    /// Interface for accessing HAL board information
    /// </summary>
    public interface IHALBoard
    {
        /// <summary>
        /// Gets an instance name of the board.
        /// </summary>
        /// <value>The name.</value>
        string Name { get; }

        /// <summary>
        /// Gets the version of the board.
        /// </summary>
        /// <value>The version.</value>
        uint Version { get; }

        /// <summary>
        /// Gets the type.
        /// </summary>
        /// <value>The type.</value>
        BoardType BoardType { get; }

        /// <summary>
        /// Gets the FPGAs.
        /// </summary>
        /// <value>The FPG as.</value>
        IHALFPGA[] FPGAs { get; }

        /// <summary>
        /// Adds the FPGA.
        /// </summary>
        /// <param name="fpga">The FPGA.</param>
        void AddFPGA(IHALFPGA fpga);
    }
}
