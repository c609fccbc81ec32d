/*
 * Adds a "Log frequency scale" check box to the base display settings control. Setting Parameters
 * binds the box to the analyzer's LogFrequencyDisplay parameter.
 */
using Zalrotor.RF.Lancer.PluginsShared;

namespace Zalrotor.RF.Lancer.Measurements
{
    /// <summary>
    /// Display settings of the spectrum view: the graph settings and the log frequency scale.
    /// </summary>
    public class SpectrumDisplayControl : DisplayUserControl
    {
        private Zalrotor.RF.RSA.HI.ParameterCheckBox pcbLog = new Zalrotor.RF.RSA.HI.ParameterCheckBox();

        public SpectrumDisplayControl()
        {
            pcbLog.Text = "Log frequency scale";
            pcbLog.AutoSize = true;
            // The position is taken from the height at construction, 24 pixels above the bottom;
            // the bottom-left anchor keeps that offset when the control is resized.
            pcbLog.Location = new System.Drawing.Point(8, Height - 24);
            pcbLog.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left;
            Controls.Add(pcbLog);
        }

        public ISpectrumAnalyzerParameters Parameters
        {
            // This property is write-only, and value must not be null because LogFrequencyDisplay
            // is read from it.
            set { pcbLog.Parameter = value.LogFrequencyDisplay; }
        }
    }
}
