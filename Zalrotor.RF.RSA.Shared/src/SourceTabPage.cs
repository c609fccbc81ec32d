namespace Zalrotor.RF.RSA.Shared
{
	/// <summary>
    /// Simple data carrier class that is used to encapsulate information for adding tabs to source TabControls
    /// </summary>
    public class SourceTabPage
    {
        /// <summary>Control that is based on a UserControl that appears on the tab</summary>
        public System.Windows.Forms.Control TabPageControl;
        /// <summary>The tab index to set the control on</summary>
        public int Index;
        /// <summary>Text to associate with the tab</summary>
        public string Text;

        /// <param name="tabPageControl">Control that appears on the tab.</param>
        /// <param name="text">Text to associate with the tab.</param>
        /// <param name="index">The tab index to set the control on.</param>
        public SourceTabPage(System.Windows.Forms.Control tabPageControl, string text, int index)
        {
            // Stored as given. Index is not checked against any TabControl here, and
            // tabPageControl may be null.
            TabPageControl = tabPageControl;
            Index = index;
            Text = text;
        }
    }
}
