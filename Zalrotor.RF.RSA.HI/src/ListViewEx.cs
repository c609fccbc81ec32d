/*
 * Cell editing works through shared state. StartEditing records the editor, item and column and
 * hooks the editor's Leave and KeyPress; EndEditing is the single exit that unhooks them, raises
 * SubItemEndEditing and writes the result into the cell. Enter and focus loss accept the text,
 * while Escape and any scroll discard it. DoubleClickActivation decides what starts an edit:
 * mouse-up when false, double click when true.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Zalrotor.RF.RSA.HI
{
	/// <summary>
	/// Details list view whose cells are edited in place: a click (or double click) on a cell
	/// raises SubItemClicked, StartEditing lays an editor control over the cell, and the edit ends
	/// on Enter, Escape, focus loss or scrolling.
	/// </summary>
	public class ListViewEx : ListView
	{
		/// <summary>
		/// Scroll messages end an open edit without keeping its text, since the editor would no
		/// longer sit over its cell.
		/// </summary>
		private const int WM_HSCROLL = 0x0114;
		private const int WM_VSCROLL = 0x0115;

		/// <summary>
		/// Non-null only while an edit is open; EndEditing clears it first.
		/// </summary>
		private Control editor;
		private ListViewItem editItem;
		private int editSubItem;
		private bool doubleClickActivation;

		public event SubItemEventHandler SubItemClicked;
		public event SubItemEventHandler SubItemBeginEditing;
		public event SubItemEndEditingEventHandler SubItemEndEditing;

		public ListViewEx()
		{
			this.View = View.Details;
			this.FullRowSelect = true;
		}

		public bool DoubleClickActivation
		{
			get { return doubleClickActivation; }
			set { doubleClickActivation = value; }
		}

		/// <summary>
		/// Asked when the editor loses focus; false keeps the edit open.
		/// </summary>
		protected virtual bool OkToEndEditing
		{
			get { return true; }
		}

		protected virtual void OnSubItemClicked(SubItemEventArgs e)
		{
			if (SubItemClicked != null)
			{
				SubItemClicked(this, e);
			}
		}

		protected virtual void OnSubItemBeginEditing(SubItemEventArgs e)
		{
			if (SubItemBeginEditing != null)
			{
				SubItemBeginEditing(this, e);
			}
		}

		protected virtual void OnSubItemEndEditing(SubItemEndEditingEventArgs e)
		{
			if (SubItemEndEditing != null)
			{
				SubItemEndEditing(this, e);
			}
		}

		/// <summary>
		/// Called once an edit has ended and the cell holds its new text.
		/// </summary>
		protected virtual void InformEndEditingDone()
		{
		}

		public void StartEditing(Control c, ListViewItem item, int subItem)
		{
			OnSubItemBeginEditing(new SubItemEventArgs(item, subItem));
			// The item is scrolled into view before the cell is measured, and the rectangle is
			// clipped to the visible client area.
			item.EnsureVisible();
			Rectangle rc = GetSubItemBounds(item, subItem);
			rc.Intersect(this.ClientRectangle);
			Control parent = (c.Parent == null) ? this : c.Parent;
			if (parent != this)
			{
				// An editor hosted outside the list needs the cell position moved from list
				// coordinates to parent coordinates by way of screen coordinates.
				rc.Location = parent.PointToClient(this.PointToScreen(rc.Location));
			}
			c.Bounds = rc;
			c.Visible = true;
			c.BringToFront();
			c.Focus();
			editor = c;
			editItem = item;
			editSubItem = subItem;
			editor.Leave += new EventHandler(editor_Leave);
			editor.KeyPress += new KeyPressEventHandler(editor_KeyPress);
		}

		public void EndEditing(bool acceptChanges)
		{
			if (editor == null)
			{
				return;
			}
			// The field is cleared before anything else, so a Leave or key event raised while the
			// edit is closing finds no open edit and returns at once.
			Control c = editor;
			editor = null;
			c.Leave -= new EventHandler(editor_Leave);
			c.KeyPress -= new KeyPressEventHandler(editor_KeyPress);
			// A discarded edit reports the cell's current text with Cancel set; handlers may
			// change DisplayText, or set Cancel to leave the cell unchanged.
			string text = acceptChanges ? c.Text : editItem.SubItems[editSubItem].Text;
			SubItemEndEditingEventArgs e = new SubItemEndEditingEventArgs(editItem, editSubItem, text, !acceptChanges);
			OnSubItemEndEditing(e);
			if (!e.Cancel && editSubItem < editItem.SubItems.Count)
			{
				editItem.SubItems[editSubItem].Text = e.DisplayText;
			}
			c.Visible = false;
			editItem = null;
			InformEndEditingDone();
		}

		private void editor_Leave(object sender, EventArgs e)
		{
			if (OkToEndEditing)
			{
				EndEditing(true);
			}
		}

		private void editor_KeyPress(object sender, KeyPressEventArgs e)
		{
			if (e.KeyChar == (char)Keys.Return || e.KeyChar == (char)Keys.Escape)
			{
				e.Handled = true;
				EndEditing(e.KeyChar == (char)Keys.Return);
			}
		}

		protected override void OnMouseUp(MouseEventArgs e)
		{
			base.OnMouseUp(e);
			if (!doubleClickActivation)
			{
				RaiseSubItemClicked(e.X, e.Y);
			}
		}

		protected override void OnDoubleClick(EventArgs e)
		{
			base.OnDoubleClick(e);
			if (doubleClickActivation)
			{
				// The double-click arguments carry no position, so the cursor is mapped into
				// client coordinates.
				Point p = this.PointToClient(Cursor.Position);
				RaiseSubItemClicked(p.X, p.Y);
			}
		}

		private void RaiseSubItemClicked(int x, int y)
		{
			ListViewItem item = this.GetItemAt(x, y);
			if (item == null)
			{
				return;
			}
			// A point in no column, such as to the right of the last one, raises nothing.
			for (int i = 0; i < this.Columns.Count && i < item.SubItems.Count; i++)
			{
				Rectangle rc = GetSubItemBounds(item, i);
				if (x >= rc.Left && x < rc.Right)
				{
					OnSubItemClicked(new SubItemEventArgs(item, i));
					return;
				}
			}
		}

		/// <summary>
		/// Cell rectangle in client coordinates, with the columns in their display order.
		/// </summary>
		private Rectangle GetSubItemBounds(ListViewItem item, int subItem)
		{
			// Example: with columns of width 100, 80 and 60 shown in display order 1, 0, 2, column
			// 0 starts at row.Left + 80, the width of column 1, which is displayed before it.
			Rectangle row = item.Bounds;
			int left = row.Left;
			foreach (ColumnHeader column in this.Columns)
			{
				if (column.DisplayIndex < this.Columns[subItem].DisplayIndex)
				{
					left += column.Width;
				}
			}
			return new Rectangle(left, row.Top, this.Columns[subItem].Width, row.Height);
		}

		protected override void WndProc(ref Message m)
		{
			if (m.Msg == WM_VSCROLL || m.Msg == WM_HSCROLL)
			{
				EndEditing(false);
			}
			base.WndProc(ref m);
		}
	}
}
