using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.RSA.Server
{
    /// <summary>
    /// Owner of the status conditions that are reported as PI errors.
    /// </summary>
    public partial class StatusConditionsManager
    {
        /// <summary>
        /// Gives the status conditions the PI errors of the application.
        /// </summary>
        public static void SetPIErrors(PIErrorCollection errors)
        {
            StatusCondition.SetPIErrorCollection(errors);
        }
    }
}
