using System;
using Zalrotor.RF.Lancer;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.RSA.HI
{
    /// <summary>
    /// Masks measured values while the global "hide sensitive information" setting is on.
    /// </summary>
    public class Redactor : IDisposable
    {
        private IsdbNotifyHelper helper = new IsdbNotifyHelper();
        private IBooleanParameter hide;

        /// <summary>Raised when the hide setting changes.</summary>
        public event EventHandler SecurityLevelChanged;

        public Redactor()
        {
            ILancerSystem system = RSASystem.System as ILancerSystem;
            if (system != null)
            {
                hide = system.GlobalHIParameters.HideSensitiveInformation;
                helper.Add(hide, "ValueChanged", new EventHandler(Hide_ValueChanged), false);
            }
        }

        /// <summary>True while values must not be shown.</summary>
        public bool HideSensitiveInformation
        {
            get { return hide != null && hide.Value; }
        }

        /// <summary>Returns the text, or a mask in its place while values are hidden.</summary>
        public string RedactString(string text)
        {
            return HideSensitiveInformation ? "******" : text;
        }

        public void Dispose()
        {
            helper.Dispose();
        }

        private void Hide_ValueChanged(object sender, EventArgs e)
        {
            EventHandler handler = SecurityLevelChanged;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }
    }
}
