namespace Zalrotor.RF.RSA.Shared
{
    public partial class ControlPanel
    {
        /// <summary>
        /// Gets the settings a restore-defaults request resets; panels with settings return them.
        /// </summary>
        protected virtual IDefaultable Defaultable
        {
            get { return null; }
        }
    }
}
