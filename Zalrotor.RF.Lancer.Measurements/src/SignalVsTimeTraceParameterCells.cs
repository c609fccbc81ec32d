/*
 * Trace parameter cells for one signal-versus-time trace. All constructor arguments pass straight
 * to the function-detection processed-trace base. The multi-trace processing and detection cells
 * created by that base are exposed through the ISignalVsTimeTraceParameters interface.
 */
#region

using Zalrotor.RF.Lancer.PluginsShared;
using Zalrotor.RF.RSA.Server;
using Zalrotor.RF.RSA.Shared;

#endregion

namespace Zalrotor.RF.Lancer.Measurements
{
    public class SignalVsTimeTraceParameterCells : FunctionDetectionProcessedTraceCells,
                                                   ISignalVsTimeTraceParameters
    {
        #region Public Constructors
        public SignalVsTimeTraceParameterCells(
            InstrumentStateDatabase db,
            string name,
            string description, //eg. "Trace 1" (Channel 1 or Channel 2 in real RSA)
            TraceSelection trace,
            string saveExtension,
            string recallExtension,
            bool defaultActive,
            bool defaultEnabled)
            : base(db, name, description, trace, saveExtension, recallExtension, defaultActive, defaultEnabled)
        {
        }
        #endregion
        #region Public Properties
        /// <summary>
        /// Returns the base class's own cell, so changes made through this interface act on the
        /// base trace settings.
        /// </summary>
        public IEnumParameter<TraceProcessing> MultiTraceProcessing
        {
            get { return m_multiTraceProcessing; }
        }

        public IEnumParameter<TraceDetection> Detection
        {
            get { return m_detection; }
        }
        #endregion
    }
}
