/*
 * Keeps a label's text equal to a string parameter's value. Setting Parameter drops the old
 * subscriptions, then subscribes to the new parameter's changes and initializes the helper, while
 * null clears the text. Changes raised on another thread are passed to the label's thread before
 * the text is set.
 */
using System;
using System.Windows.Forms;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.RSA.HI
{
    /// <summary>
    /// A label that shows the current value of a string parameter.
    /// </summary>
    public class StringParameterLabel : Label
    {
        private IStringParameter parameter;
        private IsdbNotifyHelper helper = new IsdbNotifyHelper();

        public IStringParameter Parameter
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
            // A control may only be changed on the thread that created it; BeginInvoke queues this
            // same handler there without waiting for it.
            if (InvokeRequired)
            {
                BeginInvoke(new EventHandler(Parameter_ValueChanged), sender, e);
                return;
            }
            Text = parameter == null ? string.Empty : parameter.Value;
        }
    }
}
