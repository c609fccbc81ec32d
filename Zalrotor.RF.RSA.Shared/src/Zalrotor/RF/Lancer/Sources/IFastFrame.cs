using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.Sources
{
    /// <summary>
    /// Interface for the Fast Frame configuration and acquisition.
    /// </summary>
    public interface IFastFrame
    {
        /// <summary>
        /// Gets the enable.
        /// </summary>
        /// <value>The enable.</value>
        IBooleanSetting Enable { get; }


        /// <summary>
        /// Gets the available state.
        /// </summary>
        /// <value>The available.</value>
        IReadOnlyBooleanSetting Available { get; }


        /// <summary>
        /// Gets the requested fast frames.
        /// </summary>
        /// <value>The number of frames.</value>
        INumericSetting RequestedFastFrames { get; }


        /// <summary>
        /// Gets the actual fast frames.
        /// </summary>
        /// <value>The number of frames.</value>
        IReadOnlyNumericSetting ActualFastFrames { get; }

        /// <summary>
        /// Gets the fast frame interval.
        /// </summary>
        /// <value>The IQ requested record length.</value>
        INumericSetting FastFrameInterval { get; }
    }
}
