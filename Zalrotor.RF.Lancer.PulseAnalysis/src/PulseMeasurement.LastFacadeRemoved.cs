/*
 * Raises LastFacadeRemoved when removing a facade leaves this measurement with none, so
 * subscribers learn that no display uses it anymore.
 */
using System;
using Zalrotor.RF.Lancer.PluginsShared;

namespace Zalrotor.RF.Lancer.PulseAnalysis
{
    public partial class PulseMeasurement
    {
        /// <summary>Raised when the last display sharing this measurement is removed.</summary>
        public event EventHandler LastFacadeRemoved;

        public override void RemoveFacade(MeasurementFacade facade)
        {
            base.RemoveFacade(facade);
            // Checked after the base removal, so Facades.Length already excludes the facade just
            // removed; a null event means nobody subscribed.
            if (Facades.Length == 0 && LastFacadeRemoved != null)
            {
                LastFacadeRemoved(this, EventArgs.Empty);
            }
        }
    }
}
