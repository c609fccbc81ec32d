using System;

namespace Zalrotor.RF.RSA.HI
{
    public partial class EnumControl<T>
    {
        /// <summary>
        /// Shows the parameter's new value; changes raised on another thread are passed to the
        /// control's thread.
        /// </summary>
        private void OnValueChanged(object sender, EventArgs e)
        {
            if (InvokeRequired)
            {
                BeginInvoke(new EventHandler(OnValueChanged), sender, e);
                return;
            }
            if (bound)
            {
                SelectedValue = ParameterValue;
            }
        }
    }
}
