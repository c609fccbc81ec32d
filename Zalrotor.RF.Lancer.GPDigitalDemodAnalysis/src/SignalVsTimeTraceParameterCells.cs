namespace Zalrotor.RF.Lancer.GPDigitalDemodAnalysis
{
	#region Using directives

    using Zalrotor.RF.RSA.Shared;
    using Zalrotor.RF.RSA.Server;
	using Zalrotor.RF.Lancer.PluginsShared;

	#endregion

	///<summary>
    /// Class for trace parameters
    ///</summary>
    public class SignalVsTimeTraceParameterCells : SavableTraceCells, ISignalVsTimeTraceParameters
    {
        #region Constructors

        /// <summary>
        /// Initializes a new instance of the SignalVsTimeTraceParameter class.
        /// </summary>
        /// <param name="db">InstrumentStateDatabase that this cell belongs to. </param>
        /// <param name="name">The name of this instance.</param>
        /// <param name="description">Descriptin of the trace parameters.</param>
        /// <param name="trace">Trace the parameters are for.</param>
        /// <param name="defaultActive">Default value for the active parameter.</param>
        /// <param name="defaultEnabled">Default value for the enabled parameter.</param>
        public SignalVsTimeTraceParameterCells(InstrumentStateDatabase db, string name, string description, TraceSelection trace, 
            bool defaultActive, bool defaultEnabled)
            : base(db, name, description, trace, null, null, defaultActive, defaultEnabled)
        {
            // nothing more to do here
        }

        #endregion Constructors
	}
}
