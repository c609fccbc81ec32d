using Zalrotor.RF.Lancer.PluginsShared;

namespace Zalrotor.RF.Lancer.GPAnalogDemod
{
    internal abstract partial class AnalogDemodVsTimeMeasBase
    {
        /// <summary>The measurement's settings: a change of one sets the measurement up again.</summary>
        protected override ParameterCellsBase ParameterCells
        {
            get { return m_paramCells; }
        }
    }
}
