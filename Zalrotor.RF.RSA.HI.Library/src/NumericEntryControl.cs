using System;
using System.Windows.Forms;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.RSA.HI
{
    /// <summary>
    /// Text entry bound to a numeric parameter. It shows the parameter's value with its units;
    /// text typed with or without a unit prefix ("1.5 GHz", "-20 dBm", "10 k") is parsed by a
    /// <see cref="ParameterParser"/> and written to the parameter on Enter or when the control
    /// loses focus. Text that does not parse leaves the parameter unchanged and the value is shown
    /// again; Escape discards the typed text.
    /// </summary>
    public class NumericEntryControl : TextBox
    {
        private INumericParameter parameter;
        private IsdbNotifyHelper helper = new IsdbNotifyHelper();
        private ParameterParser parser = new ParameterParser();

        /// <summary>
        /// The numeric parameter shown and set by this control.
        /// </summary>
        public INumericParameter Parameter
        {
            get { return parameter; }
            set
            {
                helper.RemoveAll();
                parameter = value;
                if (parameter != null)
                {
                    helper.Add(parameter, "BaseUnitsChanged", new EventHandler(Parameter_BaseUnitsChanged), true);
                    helper.Add(parameter, "ValueChanged", new EventHandler(Parameter_ValueChanged), true);
                    helper.Initialize();
                }
                else
                {
                    Text = string.Empty;
                }
            }
        }

        /// <summary>
        /// The parameter that holds the last value entered.
        /// </summary>
        public INumericParameter ValueHolder
        {
            get { return parameter; }
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Enter)
            {
                Commit();
                SelectAll();
                e.SuppressKeyPress = true;
            }
            else if (e.KeyCode == Keys.Escape)
            {
                ShowValue();
                e.SuppressKeyPress = true;
            }
            base.OnKeyDown(e);
        }

        protected override void OnLeave(EventArgs e)
        {
            Commit();
            base.OnLeave(e);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                helper.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Parses the text into the parameter; text that does not parse is dropped.
        /// </summary>
        private void Commit()
        {
            if (parameter == null || Text == DisplayText())
            {
                return;
            }
            try
            {
                parameter.Value = parser.ParseValue(Text);
            }
            catch (FormatException)
            {
            }
            ShowValue();
        }

        private string DisplayText()
        {
            string[] s = parameter.ToStrings();
            return s[0] + " " + s[1] + parameter.BaseUnitsString;
        }

        private void ShowValue()
        {
            if (parameter != null)
            {
                Text = DisplayText();
            }
        }

        private void Parameter_BaseUnitsChanged(object sender, EventArgs e)
        {
            if (InvokeRequired)
            {
                BeginInvoke(new EventHandler(Parameter_BaseUnitsChanged), sender, e);
                return;
            }
            parser.SetUnits(parameter.BaseUnits);
            // An entry typed without a prefix is taken in base units.
            parser.LastValidMultiplier = parser.UnitsItems[0].suffix;
            ShowValue();
        }

        private void Parameter_ValueChanged(object sender, EventArgs e)
        {
            if (InvokeRequired)
            {
                BeginInvoke(new EventHandler(Parameter_ValueChanged), sender, e);
                return;
            }
            ShowValue();
        }
    }
}
