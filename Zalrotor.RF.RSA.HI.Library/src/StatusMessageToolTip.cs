using System;
using System.Diagnostics.CodeAnalysis;
using System.Windows.Forms;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.RSA.HI
{
    /// <summary>
    /// Encapsulates a ToolTip control.
    /// </summary>
    public class StatusMessageToolTip : ToolTip
    {
        private string baseMessage;
        private string tip = String.Empty;
        private Control myControl;
        private IFilteredStatusConditions filter;
        private IsdbNotifyHelper helper = new IsdbNotifyHelper();

        private bool showTips = true;

        private Redactor redactor = new Redactor();

        /// <summary>
        /// Initializes a new instance of the <see cref="StatusMessageToolTip"/> class.
        /// </summary>
        /// <param name="ctrl">The tooltip parent control.</param>
        /// <param name="baseMessage">The message shown ahead of the status conditions.</param>
        public StatusMessageToolTip(Control ctrl, string baseMessage)
        {
            this.myControl = ctrl;
            this.baseMessage = baseMessage;
        }

        /// <summary>
        /// Sets whether or not the tips are displayed
        /// </summary>
        /// <value><c>true</c> if show tips; otherwise, <c>false</c>.</value>
        public bool ShowTips
        {
            set
            {
                if (this.showTips != value)
                {
                    this.showTips = value;
                    Display();
                }
            }
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">
        /// True if managed resources should be disposed; otherwise, false.
        /// </param>
        protected override void Dispose(bool disposing)
        {
            // Base disposal runs first, then the helper and redactor that this class owns.
            base.Dispose(disposing);

            if (disposing)
            {
                this.helper.Dispose();
                this.redactor.Dispose();
            }
        }

        /// <summary>
        /// Registers for the filtered status conditions from the provider.
        /// </summary>
        /// <value>The filter.</value>
        public IFilteredStatusConditions StatusConditionsFilter
        {
            set
            {
                this.filter = value;

                // Setting null adds no registrations. The tip then stays inactive, because Display
                // requires a filter.
                if (this.filter != null)
                {
                    this.helper.Add(this.filter, "CurrentConditionsChanged", new EventHandler(this.OnStatusConditionsChanged), true);

                    this.helper.Add(this.redactor, "SecurityLevelChanged", new EventHandler(this.redactor_SecurityLevelChanged), false);

                    if (this.myControl != null)
                    {
                        // Hovering re-applies the current tip text to the control.
                        this.helper.Add(this.myControl, "MouseHover", new EventHandler(this.OnControlMouseHover), false);
                    }

                    this.helper.Initialize();
                }
            }
        }

        private void OnStatusConditionsChanged(object sender, EventArgs e)
        {
            this.UpdateTipText();
        }

        private void redactor_SecurityLevelChanged(object sender, EventArgs e)
        {
            this.UpdateTipText();
        }

        private void UpdateTipText()
        {
            // The text is rebuilt from scratch each time: the base message and a colon, then one
            // indented line per condition, e.g. "Status:\n  A\n  B". This is reached only after a
            // non-null filter is set, because the handlers are registered only then.
            this.tip = this.baseMessage + ":";

            foreach (IStatusCondition condition in this.filter.CurrentConditions)
            {
                string conditionString = condition.Message;

                // Sensitive messages pass through the redactor. A security-level change rebuilds
                // the text, so redaction follows the current level.
                if(condition.ErrorInformation.Sensitive)
                {
                    conditionString = this.redactor.RedactString(conditionString);
                }

                this.tip = this.tip + "\n  " + conditionString;
            }

            this.Display();
        }

		/// <summary>
		/// Displays the Tooltip whenever the Tooltip parent is hovered over.
		/// </summary>
		/// <param name="sender">Tooltip parent</param>
		/// <param name="e">EventArgs</param>
		[SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0", Justification = "Reviewed.")]
        [SuppressMessage("Microsoft.Design", "CA1801:ReviewUnusedParameters", MessageId = "1", Justification = "Preserving setter parameter list.")]
        private void OnControlMouseHover(object sender, EventArgs e)
        {
            this.Display();
        }

        private void Display()
        {
            // The tip is active only with a control, a filter, tips enabled and at least one
            // condition. Otherwise SetToolTip is skipped and the previous text stays set but
            // hidden.
            this.Active = (this.myControl != null) && (this.filter != null) && this.showTips && (this.filter.CurrentConditions.Length > 0);

            if (this.Active)
            {
                this.SetToolTip(this.myControl, this.tip);
            }
        }
    }
}
