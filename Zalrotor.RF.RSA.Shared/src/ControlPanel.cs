using System;
using System.Drawing;
using System.Windows.Forms;

namespace Zalrotor.RF.RSA.Shared
{
    /// <summary>
    /// Base of the settings panels shown in the main window's control panel area: a titled
    /// UserControl that knows whether it is displayed and can be closed.
    /// </summary>
    public partial class ControlPanel : UserControl
    {
        protected Label labelControlPanelName;
        private bool m_isDisplayed;

        public event EventHandler IsDisplayedChanged;
        public event EventHandler ControlPanelClosed;

        public ControlPanel()
        {
            labelControlPanelName = new Label();
            labelControlPanelName.Location = new Point(0, 0);
            labelControlPanelName.Size = new Size(88, 48);
            labelControlPanelName.Name = "labelControlPanelName";
            Controls.Add(labelControlPanelName);
        }

        public bool IsDisplayed
        {
            get { return m_isDisplayed; }
            set
            {
                // The window docks all its panels in one area; only the displayed one is visible.
                Visible = value;
                if (m_isDisplayed != value)
                {
                    m_isDisplayed = value;
                    if (IsDisplayedChanged != null)
                    {
                        IsDisplayedChanged(this, EventArgs.Empty);
                    }
                }
            }
        }

        public virtual int PreferredHeight
        {
            get { return Height; }
        }

        /// <summary>
        /// Closes the panel: it is no longer displayed and its owner is told.
        /// </summary>
        protected void ClosePanel()
        {
            IsDisplayed = false;
            if (ControlPanelClosed != null)
            {
                ControlPanelClosed(this, EventArgs.Empty);
            }
        }
    }
}
