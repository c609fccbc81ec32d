/*
 * Keeps a drop-down list in step with an enum-valued parameter. BindNames turns each value in the
 * parameter's Range into an EnumItem, binds the list with Name shown and Enumeration as the value,
 * and the parameter's current value is then selected. User selections are written back through
 * ParameterValue. Range changes, visibility changes and a new parameter rebuild the list or
 * reselect from the parameter. The shared bound flag is false while the data source is reassigned,
 * so selection events raised by rebinding are not taken as user choices.
 */
using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.Windows.Forms.Design;
using System.Collections;
using System.Windows.Forms;
using System.ComponentModel.Design;
using System.Runtime.Remoting.Lifetime;

using Zalrotor.RF.RSA.Shared;
using Zalrotor.RF.Lancer;

namespace Zalrotor.RF.RSA.HI
{
    /// <summary>
    /// Control designed to interact with <see cref="IEnumParameter{T}"/> parameters.
    /// </summary>
    public partial class EnumControl<T> : ComboBox
    {
        private IsdbNotifyHelper notifyHelper = new IsdbNotifyHelper();

        private bool abbreviatedNames = false;
        private IEnumParameter<T> parameter = null;
        private ArrayList items = null;
        /// <summary>
        /// False until the first BindNames finishes and again during each rebind;
        /// OnSelectedValueChanged, OnVisibleChanged and OnRangeChanged act only when it is true.
        /// </summary>
        private bool bound = false;

        /// <summary>
        /// Default Constructor - sets the dropdown style to DropDownList
        /// </summary>
        public EnumControl()
        {
            // The hidden DropDownStyle setter below ignores assignments, so the list stays
            // pick-only.
            base.DropDownStyle = ComboBoxStyle.DropDownList;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                notifyHelper.Dispose();
                parameter = null;
                base.DataSource = null;
                base.DisplayMember = null;
                base.ValueMember = null;
            }

            base.Dispose(disposing);
        }

        #region Public Properties

        /// <summary>
        /// Flag inidicating that the strings in the box should be abbreviated or not
        /// </summary>
        public bool AbbreviatedNames
        {
            get { return abbreviatedNames; }
            set {
                if (abbreviatedNames != value)
                {
                    abbreviatedNames = value;
                    // Rebuilds every item's Name in the new form; the Enumeration values stay the
                    // same, so the selection still maps to the parameter value.
                    BindNames();
                }
            }            
        }

        /// <summary>
        /// Associates a parameter with this control.
        /// </summary>
        public IEnumParameter<T> Parameter
        {
            set
            {
                parameter = value;

                // Subscriptions are replaced, not added to, so an earlier parameter no longer
                // drives this control.
                notifyHelper.RemoveAll();
                notifyHelper.Add(parameter, "RangeChanged", new EventHandler(OnRangeChanged), false);
                notifyHelper.Add(parameter, "ValueChanged", new EventHandler(OnValueChanged), false);

                BindNames();

                SelectedValue = ParameterValue;
            }
        }

        /// <summary>
        /// Updates the value of the parameter on a change
        /// </summary>
        /// <param name="e">standard EventArgs object</param>
        protected override void OnValueMemberChanged(EventArgs e)
        {
            // BindNames sets ValueMember last, so this reselects the parameter's value once values
            // are keyed by Enumeration; bound is still false, so the change is not written back.
            SelectedValue = ParameterValue;

            base.OnValueMemberChanged(e);
        }

        /// <summary>
        /// Updates the Parameter Value if the control is bound
        /// </summary>
        /// <param name="e">Standard EventArgs parameter</param>
        protected override void OnSelectedValueChanged(EventArgs e)
        {
            // Rebinding, a missing parameter or an empty selection leaves the parameter untouched.
            if (bound && ParameterValue != null && SelectedValue != null)
                ParameterValue = SelectedValue;

            base.OnSelectedValueChanged(e);
        }

        /// <summary>
        /// Calls the base route and then updates the SelectedValue if the control is bound
        /// </summary>
        /// <param name="e">Standard EventArgs parameter</param>
        protected override void OnVisibleChanged(EventArgs e)
        {
            base.OnVisibleChanged(e);

            if (bound)
                SelectedValue = ParameterValue;
        }

        private void OnRangeChanged(object sender, EventArgs e)
        {
            if (bound)
            {
                items = new ArrayList();
                BindNames();
                SelectedValue = ParameterValue;
            }
        }


        /// <summary>
        /// Associates Enums in the parameter's range with the string name
        /// </summary>
        private void AssociateNames()
        {
            // Appends in Range order, so the caller must supply a fresh list.
            foreach (T enumeration in parameter.Range)
            {
                items.Add(new EnumItem(parameter.ToString(enumeration, abbreviatedNames), enumeration));
            }
        }


        private void BindNames()
        {
            if (parameter != null)
            {
                items = new ArrayList();
                AssociateNames();

                // Assigning DataSource and its members can raise SelectedValueChanged; without
                // this guard the first item would overwrite the parameter.
                bound = false;

                base.DataSource = items;
                base.DisplayMember = "Name";
                base.ValueMember = "Enumeration";

                bound = true;
            }
        }

        /// <summary>
        /// DisplayMember and ValueMember name this type's Name and Enumeration properties by
        /// string, so renaming either one breaks the binding.
        /// </summary>
        private class EnumItem
        {
            private string name;
            private T enumeration;

            public EnumItem(string name, T enumeration)
            {
                this.name = name;
                this.enumeration = enumeration;
            }
            
            public string Name
            {
                get { return name; }
            }

            public T Enumeration
            {
                get { return enumeration; }
            }
        }

        #endregion

        #region Private Properties

        private object ParameterValue
        {
            get
            {
                if (parameter == null)
                {
                    return null;
                }

                return parameter.Value;
            }
            set
            {
                if (parameter == null)
                {
                    return;
                }

                // The cast holds for SelectedValue, because ValueMember reads the T-typed
                // Enumeration.
                parameter.Value = (T)value;
            }
        }

        #endregion

        /// <summary>
        /// These binding members are re-declared read-only; the hiding only works through an
        /// EnumControl-typed reference.
        /// </summary>
        [Browsable(false)]
        public new ComboBox.ObjectCollection Items
        {
            get { return base.Items; }
        }

        [Browsable(false)]
        public new object DataSource
        {
            get { return base.DataSource; }
        }

        [Browsable(false)]
        public new string DisplayMember
        {
            get { return base.DisplayMember; }
        }

        [Browsable(false)]
        public new string ValueMember
        {
            get { return base.ValueMember; }
        }

        [Browsable(false)]
        public new ComboBoxStyle DropDownStyle
        {
            get { return base.DropDownStyle; }
            set { }
        }
    }


    /// <summary>
    /// Each subclass fixes T to a single enum, which gives a non-generic control type.
    /// </summary>
    public class IntensityColorControl : EnumControl<IntensityColor> { }
    public class TimingReferenceControl : EnumControl<TimingReference> { }
    public class AnalysisTimeUnitsControl : EnumControl<AnalysisTimeUnits> { }

}
