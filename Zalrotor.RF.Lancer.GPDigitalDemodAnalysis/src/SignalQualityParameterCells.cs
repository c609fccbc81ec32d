using Zalrotor.RF.Lancer.PluginsShared;
using Zalrotor.RF.RSA.Server;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.GPDigitalDemodAnalysis
{
	/// <summary>
	///This class contains the parameters that drive the signal quality's displays.
	/// </summary>
	/// <remarks> 
	/// </remarks>
	///<TestStage Level="Implemented">Alpha</TestStage>
	public class SignalQualityParameterCells:ParameterCellsBase
	{
		#region Constructor/Destructor
        /// <summary>
        /// Adds nothing to the base class; the signal quality display parameters come entirely from
        /// ParameterCellsBase.
        /// </summary>
        internal SignalQualityParameterCells( InstrumentStateDatabase db, string name, IAnalysis analysis )
            : base( db, name, analysis )
        {
        }
		#endregion
	}
}
