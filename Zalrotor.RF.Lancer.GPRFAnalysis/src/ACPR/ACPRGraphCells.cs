using Zalrotor.RF.Lancer.PluginsShared;
using Zalrotor.RF.RSA.Server;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.GPRFAnalysis.ACPR
{
    /// <summary>
    /// Parameters for the display of the Graph in View in a Channel Power and ACPR measurement.
    /// </summary>
    public class ACPRGraphCells : GraphCells, IACPRGraphParameters
    {
        /// <summary>
        /// Null until CreateChildren runs.
        /// </summary>
        private BooleanCell showPowerLevels;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="db">Instrument state database.</param>
        public ACPRGraphCells(InstrumentStateDatabase db)
            : base(db)
        {
        }

        public IBooleanParameter ShowPowerLevelsInGraph
        {
            get { return showPowerLevels; }
        }

        #region RF_PLUGIN_PARAMTER_WRAPPER_DONE

        /// <summary>
        /// Called by the framework after the instrument state database has been initialized,
        /// allowing the plugin's database cells to create children cells.
        /// </summary>
        public override void CreateChildren()
        {
            // Base cells are created before this one is added.
            base.CreateChildren();

            // Defaults to showing power levels.
            showPowerLevels = new BooleanCell(ISDB, "showPowerLevel",
                                            true, true);
            AddChild(showPowerLevels);
        }

        #endregion

    }
}
