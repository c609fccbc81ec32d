/*
 * Draws horizontal overlay lines at trigger levels on an amplitude display. Notification handlers
 * registered through NotifyHelper keep cached state current: levels converted from dBm to the
 * vertical display units, flags saying whether a power or runt trigger applies, and a visibility
 * flag. Draw only reads the cache. It draws one line for a power trigger or two for a runt
 * trigger, using a pen rebuilt from the palette and released during graphics cleanup.
 */
using System;
using System.Drawing;
using Zalrotor.RF.Lancer.Sources;
using Zalrotor.RF.RSA.HI;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.PluginsShared
{
    /// <summary>
    /// Renders a horizontal line on the amplitude renderer that represents the
    /// trigger level when trigger parameters are set to a state that allows it.
    /// </summary>
    public class TriggerLevelRenderer : Zalrotor.RF.RSA.HI.Renderer
    {
        private Zalrotor.RF.Lancer.Sources.ITriggerSettings ts;
        /// <summary>
        /// The three cached levels are already in verticalDisplayUnits, which makes them ready for
        /// the world-to-client mapping.
        /// </summary>
        private double powerTriggerLevel;
        private double runtHighTriggerLevel;
        private double runtLowTriggerLevel;
        private bool powerTriggerActive;
        private bool runtTriggerActive;
        private System.Drawing.Pen pen;
        /// <summary>
        /// Stays false, so nothing is drawn, until the ShowTriggerLevel parameter reports true.
        /// </summary>
        private bool showTriggerLevel = false;
        /// <summary>
        /// Conversion target for the levels; stays dBm until a PowerUnits notification changes it.
        /// </summary>
        private UnitsType verticalDisplayUnits = UnitsType.dBm;

        #region Renderer methods

        /// <summary>
        /// Draws nothing when there are no trigger settings or display is switched off; otherwise
        /// it draws according to the active flags.
        /// </summary>
        public override void Draw(Graphics g, CoordinateTransform ct, Rectangle r)
        {
            if (this.ts == null || !showTriggerLevel)
                return;

            // Only one of these cases will be true
            if (powerTriggerActive)
            {
                DrawTriggerLevelLine(powerTriggerLevel, g, ct, r);
            }
            else if (runtTriggerActive)
            {
                //Draw the two trigger levels
                DrawTriggerLevelLine(runtHighTriggerLevel, g, ct, r);
                DrawTriggerLevelLine(runtLowTriggerLevel, g, ct, r);
            }
        }

        public override RenderingPlaneType RenderingPlane
        {
            get { return RenderingPlaneType.Overlay; }
        }

        protected override void UpdateColors()
        {
            base.UpdateColors();
            // A new pen is created from the palette's TriggerPen on every color update.
            pen = new Pen(this.CurrentPalette.TriggerPen);
        }

        protected override void CleanupGraphicsResources()
        {
            base.CleanupGraphicsResources();
            DisposeObject<Pen>(ref this.pen);
        }

        #endregion

        #region Public properties

        public Zalrotor.RF.Lancer.Sources.ITriggerSettings TriggerSettings
        {
            get { return this.ts; }
            // All three level settings share one handler, so any level change recomputes every
            // cached level. Selection, free-run and source changes all recompute the active flags.
            // NotifyHelper.Initialize runs after the additions.
            set
            {
                this.ts = value;

                if (this.ts != null)
                {
                    // Add what we want to monitor for trigger events
                    this.NotifyHelper.Add(this.ts.PowerLevelSetting, this.PowerLevelSetting_ValueChanged, true);
                    this.NotifyHelper.Add(this.ts.RuntHighLevelSetting, this.PowerLevelSetting_ValueChanged, false);
                    this.NotifyHelper.Add(this.ts.RuntLowLevelSetting, this.PowerLevelSetting_ValueChanged, false);
                    this.NotifyHelper.Add(this.ts.SelectionSetting, this.SelectionSetting_ValueChanged, true);
                    this.NotifyHelper.Add(this.ts.FreeRunModeSetting, this.FreeRunModeSetting_ValueChanged, false);
                    this.NotifyHelper.Add(this.ts.Source, this.Source_ValueChanged, false);
                    this.NotifyHelper.Initialize();
                }
            }
        }

        private void PowerLevelSetting_ValueChanged(object sender, EventArgs e)
        {
            UpdatePowerLevels();
            RequestRedraw();
        }

        private void SelectionSetting_ValueChanged(object sender, EventArgs e)
        {
            DeterminePowerTriggerState();
            RequestRedraw();
        }

        private void FreeRunModeSetting_ValueChanged(object sender, EventArgs e)
        {
            DeterminePowerTriggerState();
            RequestRedraw();
        }

        private void Source_ValueChanged(object sender, EventArgs e)
        {
            DeterminePowerTriggerState();
            RequestRedraw();
        }

        /// <summary>
        /// Sets a enumparameter to monitor for changes to the trigger level units.
        /// </summary>
        public IEnumParameter<AnalysisPowerUnits> PowerUnits
        {
            set
            {
                // Registers by the event name "ValueChanged" rather than through a typed setting,
                // then initializes the helper again.
                this.NotifyHelper.Add(value, "ValueChanged", this.PowerUnits_ValueChanged, true);
                this.NotifyHelper.Initialize();
            }
        }

        private void PowerUnits_ValueChanged(object sender, EventArgs e)
        {
            // A sender that is not this enum parameter type is ignored.
            IEnumParameter<AnalysisPowerUnits> powerUnits = sender as IEnumParameter<AnalysisPowerUnits>;

            if (powerUnits != null)
            {
                AnalysisPowerUnits powerUnitsValue = powerUnits.Value;
                // Levels are recomputed after the unit change because they are cached in display
                // units.
                this.verticalDisplayUnits = PowerUnitsFormatHelper.LookupDisplayUnits(powerUnitsValue);

                UpdatePowerLevels();
                RequestRedraw();
            }
        }

        /// <summary>
        /// Sets the BooleanParameter to monitor for changes to the ShowTriggerLevel cell.
        /// </summary>
        public Zalrotor.RF.RSA.Shared.IBooleanParameter ShowTriggerLevel
        {
            set
            {
                // Registers the boolean parameter by event name so that
                // ShowTriggerLevel_ValueChanged sets the visibility flag.
                this.NotifyHelper.Add(value, "ValueChanged", this.ShowTriggerLevel_ValueChanged, true);
                this.NotifyHelper.Initialize();
            }
        }

        private void ShowTriggerLevel_ValueChanged(object sender, EventArgs e)
        {
            IBooleanParameter param = sender as IBooleanParameter;

            if (param != null)
            {
                showTriggerLevel = param.Value;
                RequestRedraw();
            }
        }
        #endregion

        #region Private methods

        /// <summary>
        /// Maps the level from world Y to client Y and draws across the full width of the given
        /// rectangle.
        /// </summary>
        private void DrawTriggerLevelLine(double level, Graphics g, CoordinateTransform ct, Rectangle r)
        {
            int y = ct.MapWorldYToClientY(level);
            g.DrawLine(this.pen, r.Left, y, r.Right, y);
        }

        /// <summary>
        /// Does nothing without trigger settings. Each level is read as a dBm value through
        /// RSAMath.SafeConvert and converted to the display units; with display units of dBm, a
        /// level of -20 stays -20.
        /// </summary>
        private void UpdatePowerLevels()
        {
            if (this.ts == null)
                return;

            //Power trigger level
            this.powerTriggerLevel = (double)AmplitudeConverter.convert(RSAMath.SafeConvert(this.ts.PowerLevelSetting.Value), UnitsType.dBm, this.verticalDisplayUnits);
            //Runt high trigger level
            this.runtHighTriggerLevel = (double)AmplitudeConverter.convert(RSAMath.SafeConvert(this.ts.RuntHighLevelSetting.Value), UnitsType.dBm, this.verticalDisplayUnits);
            //Runt low trigger level
            this.runtLowTriggerLevel = (double)AmplitudeConverter.convert(RSAMath.SafeConvert(this.ts.RuntLowLevelSetting.Value), UnitsType.dBm, this.verticalDisplayUnits);
        }

        /// <summary>
        /// Both flags end up false when settings are absent, free run is on, or the source is not
        /// RF input; otherwise, at most one flag is true, depending on whether the selected type is
        /// Power or Runt.
        /// </summary>
        private void DeterminePowerTriggerState()
        {
            //Only show the trigger level line if free run mode is not turned on and when the trigger source is the RF input.
            bool trigStateOk = (this.ts != null && this.ts.FreeRunModeSetting.Value == false &&
                            this.ts.Source.Value == TriggerSource.RFInput);
            //Power trigger
            this.powerTriggerActive = trigStateOk && this.ts.SelectionSetting.Value == TriggerType.Power;
            //Runt trigger
            this.runtTriggerActive = trigStateOk && this.ts.SelectionSetting.Value == TriggerType.Runt;
        }

        #endregion
    }
}
