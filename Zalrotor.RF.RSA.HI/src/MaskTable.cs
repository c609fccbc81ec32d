/*
 * Shows the points of a mask as list rows, with the X and Y text in two columns after passing
 * through a redactor, and lets the selected point be edited in place through two numeric entry
 * controls. Setting Mask subscribes through a helper to the mask's value and selection changes and
 * to the redactor's security level changes. Value and security changes refresh the rows, and
 * selection changes close any open edit and mirror the mask's selection. Subitem clicks and the
 * Increment/Decrement methods open the matching editor, and the mode field records which editor is
 * open across all these paths.
 */
namespace Zalrotor.RF.RSA.HI
{
    using System;
    using System.Drawing;
    using System.Windows.Forms;

    using Zalrotor.RF.RSA.Shared;

    public class MaskTable : ListViewEx
    {
        /// <summary>
        /// None means no in-place editor is open; X and Y name the open editor and select which
        /// entry control's text becomes the display text.
        /// </summary>
        private enum InPlaceEditingMode { X, Y, None };
        /// <summary>
        /// Stays null until Mask is set; UpdateTable returns early on null, but the selection and
        /// editing paths dereference it directly.
        /// </summary>
        private IMask mask;
        /// <summary>
        /// Owned by this control: recreated on each font change and disposed either there or in
        /// Dispose.
        /// </summary>
        private Font itemFont;
        private NumericEntryControl necX = new BasicNumericEntryControl();
        private NumericEntryControl necY = new BasicNumericEntryControl();
        private InPlaceEditingMode mode = InPlaceEditingMode.None;
        /// <summary>
        /// Controls whose focus keeps an in-place edit open; see OkToEndEditing.
        /// </summary>
        private System.Collections.ArrayList peers = new System.Collections.ArrayList();
        private IsdbNotifyHelper helper = new IsdbNotifyHelper();
        private Redactor redactor = new Redactor();
     
        /// <summary>
        /// Both editors start hidden, fixed-size and bordered; they are not placed anywhere until
        /// OnParentChanged.
        /// </summary>
        public MaskTable()
        {
            necX.AutoSize = false;
            necX.BorderStyle = BorderStyle.FixedSingle;
            necX.Visible = false;

            necY.AutoSize = false;
            necY.BorderStyle = BorderStyle.FixedSingle;
            necY.Visible = false;
        }

        /// <summary>
        /// Clean up any resources being used. 
        /// </summary>
        protected override void Dispose( bool disposing )
        {
            if ( disposing )
            {
                // Dispose these objects here since they are not going to be a part of 
                // the controls tree. 
                this.helper.Dispose(); 
                this.redactor.Dispose(); 
                if (this.itemFont != null)
                    this.itemFont.Dispose();
            } 
            base.Dispose( disposing );
        }

        protected override void OnParentChanged(EventArgs e)
        {
            base.OnParentChanged (e);
            // The editors become siblings of the list in the parent rather than children of it,
            // which is why Dispose handles the list's own helper objects separately.
            necX.Parent = this.Parent;
            necY.Parent = this.Parent;
        }

        protected override void OnSubItemClicked(SubItemEventArgs e)
        {
            base.OnSubItemClicked (e);

            // Any subitem index other than 0 opens the Y editor.
            if (e.SubItem == 0)  // Column 0 is the X column.
                EnableXEditor();    
            else
                EnableYEditor();
        }

        protected override void OnSelectedIndexChanged(EventArgs e)
        {
            base.OnSelectedIndexChanged (e);
            // Only the first selected row counts; with no row selected the mask's selection is
            // left as it was.
            int index = this.SelectedIndices.Count > 0 ? this.SelectedIndices[0] : -1;
            if (index == -1)
                return; 
            this.mask.SelectedIndex = index;
        }

        protected override void OnFontChanged(EventArgs e)
        {
            base.OnFontChanged (e);
            Font oldFont = this.itemFont;
            // Items and editors use a font three points smaller, so a 12-point control font gives
            // 9-point items; the old font is disposed only after everything has been switched to
            // the new one.
            this.itemFont = new Font(Font.FontFamily, Font.Size - 3);
            this.necX.Font = this.itemFont;
            this.necY.Font = this.itemFont;
            foreach (ListViewItem item in Items)
                item.Font = this.itemFont;
            if (oldFont != null)
                oldFont.Dispose();
        }

        protected override void OnSubItemBeginEditing(SubItemEventArgs e)
        {
            base.OnSubItemBeginEditing (e);
            // The point edit is begun before the selected point is read, and both editors are
            // bound to that point's X and Y values whichever column was clicked.
            this.mask.BeginPointEdit();

            IMaskPoint point = this.mask.SelectedPoint;
            this.necX.Parameter = point.X;  
            this.necY.Parameter = point.Y; 
        }

        protected override void OnSubItemEndEditing(SubItemEndEditingEventArgs e)
        {
            // With no editor open, the display text passed in is kept unchanged.
            if (this.mode != InPlaceEditingMode.None) 
                e.DisplayText = mode == InPlaceEditingMode.X ? necX.Text : necY.Text;
            
            this.mode = InPlaceEditingMode.None;
            this.mask.EndPointEdit();
            base.OnSubItemEndEditing (e);
        }

        protected override bool OkToEndEditing
        {
            get
            {
                // While any peer has focus, such as a stepping button, the edit is kept open.
                foreach (Control control in this.peers)
                {
                    if (control.Focused)
                        return false;
                }

                return base.OkToEndEditing;
            }
        }

        protected override void WndProc(ref Message msg)
        {
            const int WM_MOUSIDLE = 0x20A; 
            // While an editor is open, messages with this code are swallowed and never reach the
            // list; all others go to the base handler.
            if (msg.Msg == WM_MOUSIDLE)
            {   
                if (mode != InPlaceEditingMode.None)
                    return; 
            }

            base.WndProc (ref msg);
        }
       
        #region Public methods 

        public void IncrementX()
        {
            EnableXEditor();
            // The editor is opened before the step so it shows the stepped value. Each call moves
            // by one step under Coarse and then gives the editor focus.
            mask.SelectedPoint.X.Increment(IncrementPolicySet.Coarse, 1); 
            necX.Focus(); 
        }

        public void DecrementX()
        {
            EnableXEditor();
            mask.SelectedPoint.X.Decrement(IncrementPolicySet.Coarse, 1); 
            necX.Focus(); 
        }

        public void IncrementY()
        {
            EnableYEditor();
            mask.SelectedPoint.Y.Increment(IncrementPolicySet.Coarse, 1); 
            necY.Focus(); 
        }

        public void DecrementY()
        {
            EnableYEditor();
            mask.SelectedPoint.Y.Decrement(IncrementPolicySet.Coarse, 1); 
            necY.Focus(); 
        }

        /// <summary>
        /// A control added twice is simply checked twice; peers are never removed.
        /// </summary>
        public void AddPeer(Control c) { this.peers.Add(c); }
        #endregion

        #region Public properties 

        public IMask Mask 
        {
            set 
            { 
                // Removing all earlier subscriptions first means a replaced mask no longer drives
                // this table.
                mask = value; 
                
                helper.RemoveAll(); 
                helper.Add( mask, "ValueChanged", new EventHandler( mask_ValueChanged ), true ); 
                helper.Add( mask, "SelectedIndexChanged", new EventHandler( mask_SelectedIndexChanged ), true ); 
                helper.Add( redactor, "SecurityLevelChanged", new EventHandler( redactor_SecurityLevelChanged ), true ); 
                helper.Initialize(); 
            } 
        }

        #endregion

        #region Private methods

        private void mask_ValueChanged(object sender, EventArgs e)
        {
            UpdateTable(); 
        }

        private void mask_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Any open edit is ended without committing before the selection is mirrored; both
            // branches do the same thing.
            if (mode == InPlaceEditingMode.X)
            {
                this.EndEditing(false);
                mode = InPlaceEditingMode.None;
            }
            else if (mode == InPlaceEditingMode.Y)
            {
                this.EndEditing(false);
                mode = InPlaceEditingMode.None;
            }

            // Assumes the list already has a row for every mask point.
            for (int i = 0; i < mask.Count; i++)
                Items[i].Selected = i == mask.SelectedIndex;

            if (mask.SelectedIndex != -1)
                this.EnsureVisible(mask.SelectedIndex);
        }

        private void redactor_SecurityLevelChanged(object sender, EventArgs e)
        {   
            UpdateTable();
        }

        private void UpdateTable()
        { 
            if ( mask == null ) 
                return;
            // Rows are rebuilt only when the count differs: growing from 4 to 5 points clears and
            // recreates all 5, while 4 staying 4 rewrites only the texts that changed, so the
            // existing rows keep their state.
            bool rebuild = ! ( Items.Count == mask.Count ); 
            if ( rebuild ) 
                this.Items.Clear();
            
            for ( int i = 0 ; i < mask.Count ; i++ ) 
            { 
                IMaskPoint point = mask[i]; 
                ListViewItem item = CreateLVItem( point ); 

                if ( rebuild ) 
                { 
                    // Before the first font change itemFont is null.
                    item.Font = itemFont;
                    Items.Add( item ); 
                }
                else 
                { 
                    // We want to preserve the selected state of the item across value change updates 
                    // we have to be careful here since the selection state is one of the LVIS_FLAGS
                    // So we don't want to change the entire item - we just want to change the text 
                    ListViewItem existingItem = Items[i]; 
                    if ( existingItem.Text != item.Text ) 
                        existingItem.Text = item.Text; 
                    
                    for ( int j = 0 ; j < item.SubItems.Count ; j++ ) 
                    { 
                        if ( existingItem.SubItems[j].Text != item.SubItems[j].Text ) 
                            existingItem.SubItems[j].Text = item.SubItems[j].Text; 
                    }
                }
                // The row's selection follows the point's own Selected flag, and a selected row is
                // scrolled into view.
                Items[i].Selected = point.Selected; 
                if ( point.Selected ) 
                    Items[i].EnsureVisible();
            }
        }

        private ListViewItem CreateLVItem(IMaskPoint point)
        { 
            // Each cell is the point value's string after redaction, so a security level change
            // alters the text and triggers UpdateTable.
            String strX = redactor.RedactString(point.X.ToString());
            String strY = redactor.RedactString(point.Y.ToString()); 

            string[] candidate = {
                             strX,
                             strY,
                         };

            return new ListViewItem (candidate);
        }

        /// <summary>
        /// Does nothing with no point selected. An open Y edit is committed before X opens, and an
        /// X edit that is already open is left as it is, so repeated IncrementX calls keep one
        /// editor.
        /// </summary>
        private void EnableXEditor()
        { 
            if ( mask.SelectedIndex == -1 ) 
                return; 
            if ( mode == InPlaceEditingMode.Y) 
                this.EndEditing(true); 
         
            if ( mode != InPlaceEditingMode.X ) 
            { 
                this.StartEditing( necX, Items[mask.SelectedIndex], 0 ); 
                mode = InPlaceEditingMode.X;
            }
        }

        /// <summary>
        /// Mirrors EnableXEditor: an open X edit is committed before the Y editor opens in column
        /// 1.
        /// </summary>
        private void EnableYEditor()
        { 
            if ( mask.SelectedIndex == -1 ) 
                return; 
            if ( mode == InPlaceEditingMode.X) 
                this.EndEditing(true); 
            
            if ( mode != InPlaceEditingMode.Y ) 
            { 
                this.StartEditing( necY, Items[mask.SelectedIndex], 1 );
                mode = InPlaceEditingMode.Y; 
            }
        }
        #endregion
    }
}
