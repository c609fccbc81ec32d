using System;
using System.Drawing;
using System.Windows.Forms;

namespace Zalrotor.RF.RSA.Shared
{
    /// <summary>
    /// The parts the panels' designers use: the area that holds a panel's own controls, the close
    /// button and the (normally hidden) restore-defaults button, and the panel's name.
    /// </summary>
    public partial class ControlPanel
    {
        protected Panel panelControlArea = new Panel();
        protected Button buttonClose = new Button();
        protected Button buttonRestoreDefaults = new Button();
        private string m_panelName;

        public string PanelName
        {
            get { return m_panelName; }
            set { m_panelName = value; }
        }

        /// <summary>
        /// The parts are added together with the title label, so they are in place before a
        /// derived panel's designer code runs.
        /// </summary>
        protected override void OnControlAdded(ControlEventArgs e)
        {
            base.OnControlAdded(e);
            if (e.Control == labelControlPanelName && panelControlArea.Parent == null)
            {
                panelControlArea.Location = new Point(96, 0);
                panelControlArea.Size = new Size(Math.Max(0, Width - 128), Height);
                panelControlArea.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                buttonClose.Text = "X";
                buttonClose.Size = new Size(24, 24);
                buttonClose.Location = new Point(Width - 28, 2);
                buttonClose.Anchor = AnchorStyles.Top | AnchorStyles.Right;
                buttonClose.Click += delegate { ClosePanel(); };
                buttonRestoreDefaults.Location = new Point(0, 52);
                buttonRestoreDefaults.Size = new Size(88, 24);
                buttonRestoreDefaults.Visible = false;
                Controls.Add(panelControlArea);
                Controls.Add(buttonClose);
                Controls.Add(buttonRestoreDefaults);
            }
        }
    }
}
