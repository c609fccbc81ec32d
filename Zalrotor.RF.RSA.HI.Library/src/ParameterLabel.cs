using System;
using System.Windows.Forms;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.RSA.HI
{
    /// <summary>
    /// Label that shows the current value of a numeric setting or result with its units.
    /// </summary>
    public class ParameterLabel : Label
    {
        private IReadOnlyNumericSetting parameter;
        private IsdbNotifyHelper helper = new IsdbNotifyHelper();

        public IReadOnlyNumericSetting Parameter
        {
            get { return parameter; }
            set
            {
                helper.RemoveAll();
                parameter = value;
                if (parameter != null)
                {
                    helper.Add(parameter, "ValueChanged", new EventHandler(Parameter_ValueChanged), true);
                    helper.Initialize();
                }
                else
                {
                    Text = string.Empty;
                }
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                helper.Dispose();
            }
            base.Dispose(disposing);
        }

        private void Parameter_ValueChanged(object sender, EventArgs e)
        {
            if (InvokeRequired)
            {
                BeginInvoke(new EventHandler(Parameter_ValueChanged), sender, e);
                return;
            }
            if (parameter == null)
            {
                return;
            }
            string[] s = parameter.ToStrings();
            // A numeric parameter gives the number and the prefix, a result the number and its units.
            INumericParameter numeric = parameter as INumericParameter;
            Text = s[0] + " " + s[1] + ((numeric != null) ? numeric.BaseUnitsString : string.Empty);
        }
    }
}
