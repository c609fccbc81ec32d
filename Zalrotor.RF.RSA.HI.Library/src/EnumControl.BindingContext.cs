using System;

namespace Zalrotor.RF.RSA.HI
{
    public partial class EnumControl<T>
    {
        /// <summary>
        /// The list binds to its items only once the control has a binding context (on its form), which
        /// selects the first item; that selection is not written into the parameter, the parameter's
        /// value is shown instead.
        /// </summary>
        protected override void OnBindingContextChanged(EventArgs e)
        {
            bool wasBound = bound;
            bound = false;
            base.OnBindingContextChanged(e);
            bound = wasBound;
            if (bound)
            {
                SelectedValue = ParameterValue;
            }
        }
    }
}
