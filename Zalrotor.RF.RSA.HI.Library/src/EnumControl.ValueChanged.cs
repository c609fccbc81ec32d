using System;

namespace Zalrotor.RF.RSA.HI
{
    public partial class EnumControl<T>
    {
        /// <summary>
        /// Shows the parameter's new value; changes raised on another thread are passed to the
        /// control's thread. The value shown is not written back: by then another client may have
        /// set the parameter again.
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
                bound = false;
                SelectedValue = ParameterValue;
                bound = true;
            }
        }
    }
}
