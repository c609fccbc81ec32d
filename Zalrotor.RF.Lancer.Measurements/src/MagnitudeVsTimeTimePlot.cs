/*
 * Draws the magnitude-versus-time plot on top of the shared signal-versus-time plot and adds a
 * trigger-level overlay. Assigning Parameters sets up the overlay and the reference level. The
 * overlay's trigger settings are filled in at render time, once the parameters carry source
 * settings.
 */
using Zalrotor.RF.Lancer.PluginsShared;
using Zalrotor.RF.RSA.HI;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.Measurements
{
    public class MagnitudeVsTimeTimePlot : SignalVsTimeTimePlot
    {
        private IMagnitudeVsTimeParameters parameters;
        private TriggerLevelRenderer triggerRenderer = new TriggerLevelRenderer();

        public MagnitudeVsTimeTimePlot()
            : base()
        {
            this.AddRenderer(this.triggerRenderer);
        }

        #region Overrides

        protected override void Render(System.Drawing.Graphics g, System.Drawing.Rectangle r)
        {
            // Trigger settings are copied only while the overlay has none, so the first render
            // after parameters with source settings arrive sets them and later renders skip this
            // branch.
            if (this.triggerRenderer.TriggerSettings == null && this.parameters != null && this.parameters.SourceSettings != null)
            {
                triggerRenderer.TriggerSettings = this.parameters.SourceSettings.TriggerSettings;
            }

            base.Render(g, r);
        }

        protected override bool TraceLegendSupported
        {
            get
            {
                return true;
            }
        }

        #endregion






        #region Parameters

        public IMagnitudeVsTimeParameters Parameters
        {
            set
            {
                this.parameters = value;

                // The value must be non-null, because its members are read straight away; the
                // overlay gets its trigger settings later, in Render.
                this.triggerRenderer.ShowTriggerLevel = this.parameters.ShowTriggerLevel;

                this.triggerRenderer.PowerUnits = this.parameters.PowerUnits;

                this.ReferenceLevel = this.parameters.ReferenceLevel;
            }
        }

        #endregion

    }
}
