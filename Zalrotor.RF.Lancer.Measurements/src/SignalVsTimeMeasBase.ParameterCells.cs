using Zalrotor.RF.Lancer.PluginsShared;

namespace Zalrotor.RF.Lancer.Measurements
{
    internal abstract partial class SignalVsTimeMeasBase
    {
        /// <summary>The measurement's settings: a change of one sets the measurement up again and re-analyses.</summary>
        protected override ParameterCellsBase ParameterCells
        {
            get { return m_paramCells; }
        }
    }
}
