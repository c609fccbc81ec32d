using Zalrotor.RF.RSA.Server;

namespace Zalrotor.RF.Lancer.PluginsShared
{
    public partial class ParameterCellsBase
    {
        /// <summary>Reports the settings as changed (the measurement is set up again) when changed is true.</summary>
        public void FireSettingsChangedEvent(bool changed)
        {
            if (changed)
            {
                using (ISDB.BeginImplicitTransaction())
                {
                    m_changed = true;
                    Changed(ChangeReason.ValueChanged);
                }
            }
        }
    }
}
