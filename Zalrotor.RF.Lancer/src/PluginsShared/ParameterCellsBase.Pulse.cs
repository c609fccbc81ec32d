using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.PluginsShared
{
    public partial class ParameterCellsBase
    {
        /// <summary>A change of this parameter counts as a settings change that does not abort the running analysis.</summary>
        protected void AddParameterForSettingsChangeNoAbort(IParameter parameter)
        {
            MakeDependentOn(parameter);
        }

        /// <summary>A change of this parameter no longer counts as a settings change.</summary>
        protected void RemoveParameterForSettingsChange(IParameter parameter)
        {
            RemoveDependencyOn(parameter);
        }
    }
}
