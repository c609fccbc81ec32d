using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.PluginsShared
{
    public partial class ParameterCellsBase
    {
        /// <summary>
        /// Makes a change of the parameter a settings change; abort false does not abort the acquisition in progress.
        /// </summary>
        protected void AddParameterForSettingsChange(IParameter parameter, bool abort)
        {
            if (abort)
            {
                AddParameterForSettingsChange(parameter);
            }
            else
            {
                AddParameterForSettingsChangeNoAbort(parameter);
            }
        }

        /// <summary>Setting its Value to true marks the parameters as changed.</summary>
        protected ChangedFlag ParameterChanged
        {
            get { return new ChangedFlag(this); }
        }

        protected class ChangedFlag
        {
            private ParameterCellsBase m_owner;

            public ChangedFlag(ParameterCellsBase owner)
            {
                m_owner = owner;
            }

            public bool Value
            {
                get { return m_owner.m_changed; }
                set { m_owner.m_changed |= value; }
            }
        }
    }
}
