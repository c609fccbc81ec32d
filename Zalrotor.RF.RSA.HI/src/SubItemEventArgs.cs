using System;
using System.Windows.Forms;

namespace Zalrotor.RF.RSA.HI
{
	public delegate void SubItemEventHandler(object sender, SubItemEventArgs e);

	public delegate void SubItemEndEditingEventHandler(object sender, SubItemEndEditingEventArgs e);

	/// <summary>
	/// A cell of a ListViewEx: the row item and the column index.
	/// </summary>
	public class SubItemEventArgs : EventArgs
	{
		private ListViewItem item;
		private int subItem;

		public SubItemEventArgs(ListViewItem item, int subItem)
		{
			this.item = item;
			this.subItem = subItem;
		}

		public ListViewItem Item
		{
			get { return item; }
		}

		public int SubItem
		{
			get { return subItem; }
		}
	}

	/// <summary>
	/// End of an in-place edit: DisplayText is the text the cell takes unless Cancel is set.
	/// </summary>
	public class SubItemEndEditingEventArgs : SubItemEventArgs
	{
		private string displayText;
		private bool cancel;

		public SubItemEndEditingEventArgs(ListViewItem item, int subItem, string displayText, bool cancel)
			: base(item, subItem)
		{
			this.displayText = displayText;
			this.cancel = cancel;
		}

		public string DisplayText
		{
			get { return displayText; }
			set { displayText = value; }
		}

		public bool Cancel
		{
			get { return cancel; }
			set { cancel = value; }
		}
	}
}
