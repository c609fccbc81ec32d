using System;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.PluginsShared
{
    /// <summary>
    /// Scale settings of a power display: the vertical position is the top of graph (the
    /// parameter carries the analysis power units) with its scale and auto scale.
    /// </summary>
    public class PowerVerticalScaleControl : ScaleControl
    {
        private IBooleanParameter m_vertReset;
        protected System.Windows.Forms.Button buttonResetScale = new System.Windows.Forms.Button();

        public PowerVerticalScaleControl()
        {
            labelVertOffset.Text = "Top";
            buttonResetScale.Text = "Reset Scale";
            buttonResetScale.Size = new System.Drawing.Size(100, 24);
            buttonResetScale.Click += delegate { if (m_vertReset != null) m_vertReset.Value = true; };
            Controls.Add(buttonResetScale);
        }

        public IBooleanParameter VerticalResetScaleParameter
        {
            get { return m_vertReset; }
            set { m_vertReset = value; }
        }

        public void SetPowerVerticalScaling(INumericParameter topOfGraph, INumericParameter bottomOfGraph, INumericParameter scale,
            IBooleanParameter autoScale, IEnumParameter<AnalysisPowerUnits> powerUnits)
        {
            SetVerticalParamters(topOfGraph, scale, autoScale);
        }
    }
}
