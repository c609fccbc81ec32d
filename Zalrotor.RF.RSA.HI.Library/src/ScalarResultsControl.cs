using System;
using System.ComponentModel;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.RSA.HI
{
    /// <summary>
    /// Label object for showing results that blanks itself when they become invalid.
    /// </summary>
    /// <seealso cref="IScalarResult"/>
	public class ScalarResultsControl : System.Windows.Forms.Label
	{
        private IsdbNotifyHelper helper = new IsdbNotifyHelper();
        private IScalarResult result;
        private Redactor redactor = new Redactor();

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose( bool disposing )
        {
            if (disposing)
            {
                helper.Dispose();
                redactor.Dispose();
            }
            base.Dispose(disposing);
        }
		
        /// <summary>
        /// Gets or sets the <see cref="IScalarResult"/> that this control should display 
        /// text for.  This field is required for the control to function.
        /// </summary>
        /// <value>The scalar result to listen to</value>
        [Browsable(false)]
		public IScalarResult Result
		{
			get { return result; }
			set 
            {
                // Only a non-null result subscribes to redaction changes; null clears everything
                // and shows the placeholder at once.
                if (value != null)
                {
                    result = value; 
                    helper.RemoveAll();
                    helper.Add(result, "ValueChanged", new EventHandler(result_ValueChanged), true);
                    helper.Add(redactor, "SecurityLevelChanged", new EventHandler(redactor_SecurityLevelChanged), true );
                    helper.Initialize();
                }
                else
                {
                    result = value;
                    helper.RemoveAll();
                    UpdateText();
                }
            }
		}
        
        private void result_ValueChanged(object sender, EventArgs e)
        {
            UpdateText();
        }
        
        private void redactor_SecurityLevelChanged(object sender, EventArgs e)
        {
            UpdateText();
        }
        /// <summary>
        /// Updates the component's innertext with the value (and appropriate redaction) of the listened to instance of <see cref="IScalarResult"/>
        /// </summary>
        private void UpdateText()
        {
            // Notifications can arrive after disposal; setting Text then would touch a disposed
            // control.
            if (IsDisposed) return;
            
			if (result != null)
			{
				if (result.Status != ResultStatus.Invalid)
				{
					// Every displayed string, including the invalid placeholder, goes through the
					// redactor so the security level applies.
					Text = redactor.RedactString(result.ToString());
				}
				else
				{
					Text = redactor.RedactString("-- " + AttributedEnum.ToString(result.BaseUnits));
				}
			}
			else
			{
				Text = "-- ";
			}
        }
    }
}
