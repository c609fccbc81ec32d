using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.RSA.Server
{
    /// <summary>
    /// A boolean cell is also handed out as a plain boolean setting.
    /// </summary>
    public partial class BooleanCell : IBooleanSetting, IReadOnlyBooleanSetting
    {
    }
}
