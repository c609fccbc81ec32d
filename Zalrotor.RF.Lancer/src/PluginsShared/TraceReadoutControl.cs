/*
 * A strip control that shows one trace from a trace collection. It has a readout label with the
 * selected trace's settings description and, when the collection holds more than one trace, a
 * drop-down arrow, a selection label and a Show check box. Setting TraceCollection registers
 * Active_ValueChanged for every trace, and that handler selects the first active trace.
 * SelectTrace then re-registers the settings, enable and valid handlers for that one trace on a
 * separate helper, so only the selected trace drives the readout, check box and enabled states.
 * The drop-down menu lists every trace, and choosing one enables, activates and selects it, while
 * Clear asks every processed trace to reset its processing.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.PluginsShared
{
    /// <summary>
    /// This class implements the UI for viewing and assigning traces. 
    /// </summary>
    public class TraceReadoutControl : System.Windows.Forms.UserControl
    {
        #region Private data

        /// <summary>
        /// Label that displays the trace label
        /// </summary>
        private System.Windows.Forms.Label labelTraceReadout;

        /// <summary>
        /// Label that displays the name of the selected trace 
        /// </summary>
        private System.Windows.Forms.Label labelTraceSelection;

        /// <summary>
        /// Label that identifies the down arrow
        /// </summary>
        private System.Windows.Forms.Label labelDownArrow;

        /// <summary>
        /// Clears the selected trace
        /// </summary>
        private System.Windows.Forms.Button buttonReset;

        /// <summary>
        /// TRUE if the spectrum is displayed
        /// </summary>
        private System.Windows.Forms.CheckBox checkBoxShow;

        /// <summary>
        /// Container for the component
        /// </summary>
        private System.ComponentModel.Container components = null;

        /// <summary>
        /// The collection of traces are to be rendered by this object. 
        /// </summary>
        private ITraceParametersCollection traceCollection = null;

        /// <summary>
        /// Records only the last value assigned to RightJustified.
        /// </summary>
        private bool rightJustified = false;
        private ITraceParameters selectedTraceParameters = null;

        /// <summary>
        /// Two helpers keep the per-trace registrations apart from the collection-wide Active
        /// registrations, so reselecting a trace clears only the former.
        /// </summary>
        private IsdbNotifyHelper traceHelper = new IsdbNotifyHelper();
        private IsdbNotifyHelper collectionHelper = new IsdbNotifyHelper();

        /// <summary>
        /// The most recently built trace selection menu
        /// </summary>
        private ContextMenu lastContextMenu = null;

        #endregion Private data

        #region Initialization

        /// <summary>
        /// Constructor
        /// </summary>
        public TraceReadoutControl()
        {
            InitializeComponent();
        }

        protected override void
        Dispose( bool disposing )
        {
            if ( disposing )
            {
                traceHelper.Dispose();
                collectionHelper.Dispose();

                if ( components != null )
                {
                    components.Dispose();
                }

                // The menu is kept alive after ShowContextMenu returns because it stays on screen,
                // and it is released here or when the next menu is built.
                if ( lastContextMenu != null )
                {
                    lastContextMenu.Dispose();
                    lastContextMenu = null;
                }

                collectionHelper.Dispose();
            }
            base.Dispose( disposing );
        }


        #region Windows Form Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager( typeof( TraceReadoutControl ) );
            this.labelTraceReadout = new System.Windows.Forms.Label();
            this.labelTraceSelection = new System.Windows.Forms.Label();
            this.labelDownArrow = new System.Windows.Forms.Label();
            this.buttonReset = new System.Windows.Forms.Button();
            this.checkBoxShow = new System.Windows.Forms.CheckBox();
            this.SuspendLayout();
            // 
            // labelTraceReadout
            // 
            this.labelTraceReadout.Location = new System.Drawing.Point( 134, 5 );
            this.labelTraceReadout.Name = "labelTraceReadout";
            this.labelTraceReadout.Size = new System.Drawing.Size( 128, 16 );
            this.labelTraceReadout.TabIndex = 3;
            this.labelTraceReadout.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.labelTraceReadout.Click += new System.EventHandler( this.labelTraceReadout_Click );
            // 
            // labelTraceSelection
            // 
            this.labelTraceSelection.Location = new System.Drawing.Point( 16, 5 );
            this.labelTraceSelection.Name = "labelTraceSelection";
            this.labelTraceSelection.Size = new System.Drawing.Size( 56, 16 );
            this.labelTraceSelection.TabIndex = 1;
            this.labelTraceSelection.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.labelTraceSelection.Visible = false;
            this.labelTraceSelection.Click += new System.EventHandler( this.labelTraceSelection_Click );
            // 
            // labelDownArrow
            // 
            this.labelDownArrow.Image = (( System.Drawing.Image )( resources.GetObject( "labelDownArrow.Image" ) ));
            this.labelDownArrow.Location = new System.Drawing.Point( 0, 3 );
            this.labelDownArrow.Name = "labelDownArrow";
            this.labelDownArrow.Size = new System.Drawing.Size( 16, 16 );
            this.labelDownArrow.TabIndex = 0;
            this.labelDownArrow.Visible = false;
            this.labelDownArrow.Click += new System.EventHandler( this.labelDownArrow_Click );
            // 
            // buttonReset
            // 
            this.buttonReset.Anchor = ((System.Windows.Forms.AnchorStyles)(( System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right )));
            this.buttonReset.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.buttonReset.Location = new System.Drawing.Point( 264, 1 );
            this.buttonReset.Name = "buttonReset";
            this.buttonReset.Size = new System.Drawing.Size( 40, 24 );
            this.buttonReset.TabIndex = 4;
            this.buttonReset.Text = "Clear";
            this.buttonReset.Visible = false;
            this.buttonReset.Click += new System.EventHandler( this.buttonReset_Click );
            // 
            // checkBoxShow
            // 
            this.checkBoxShow.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.checkBoxShow.Location = new System.Drawing.Point( 80, 0 );
            this.checkBoxShow.Name = "checkBoxShow";
            this.checkBoxShow.Size = new System.Drawing.Size( 56, 24 );
            this.checkBoxShow.TabIndex = 2;
            this.checkBoxShow.Text = "Show";
            this.checkBoxShow.Visible = false;
            this.checkBoxShow.CheckedChanged += new System.EventHandler( this.checkBoxShow_CheckedChanged );
            // 
            // TraceReadoutControl
            // 
            this.Controls.Add( this.buttonReset );
            this.Controls.Add( this.checkBoxShow );
            this.Controls.Add( this.labelTraceSelection );
            this.Controls.Add( this.labelDownArrow );
            this.Controls.Add( this.labelTraceReadout );
            this.Font = new System.Drawing.Font( "Tahoma", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, (( Byte )( 0 )) );
            this.Name = "TraceReadoutControl";
            this.Size = new System.Drawing.Size( 304, 24 );
            this.ResumeLayout( false );

        }
        #endregion

        #endregion Initialization

        #region Public Interface

        public ITraceParametersCollection TraceCollection
        {
            set
            {
                traceCollection = value;
                // A null collection only shows "OFF" and leaves earlier registrations and control
                // visibility unchanged.
                if ( traceCollection == null )
                {
                    this.labelTraceReadout.Text = "OFF";
                }
                else
                {
                    // Earlier Active registrations are cleared so a previously assigned collection
                    // stops driving the selection.
                    collectionHelper.RemoveAll();
                    // show everything if any of the traces may be hidden
                    if ( traceCollection.Traces.Length > 1 )
                    {
                        this.labelDownArrow.Visible = true;
                        this.labelTraceSelection.Visible = true;
                        this.checkBoxShow.Visible = true;
                    }

                    foreach ( ITraceParameters traceParams in traceCollection.Traces )
                    {
                        if ( traceParams is IProcessedTraceParameters )
                        {
                            // Clear becomes visible if at least one trace is processed, since only
                            // those traces can be reset.
                            this.buttonReset.Visible = true;
                        }

                        collectionHelper.Add( traceParams.Active, this.Active_ValueChanged );
                    }
                    collectionHelper.Initialize();
                }
            }
        }

        [DefaultValueAttribute( false )]
        [BrowsableAttribute(true)]
        public bool RightJustified
        {
            set
            {
                // change anchoring
                if ( value )
                {
                    this.labelTraceReadout.Anchor = AnchorStyles.Top | AnchorStyles.Right;
                    this.labelDownArrow.Anchor = AnchorStyles.Top | AnchorStyles.Right;
                    this.labelTraceSelection.Anchor = AnchorStyles.Top | AnchorStyles.Right;
                    this.checkBoxShow.Anchor = AnchorStyles.Top | AnchorStyles.Right;
                }
                rightJustified = value;
            }
            get { return rightJustified; }
        }
        #endregion Public Interface

        #region Trace Selection

        /// <summary>
        /// trace must not be null. The previous trace's handlers are removed before the new ones
        /// are added, so a handler never reads stale selectedTraceParameters for another trace.
        /// </summary>
        private void SelectTrace( ITraceParameters trace )
        {
            selectedTraceParameters = trace;

            traceHelper.RemoveAll();
            traceHelper.Add( trace.SettingsDescription, SettingsDescriptionChanged );
            traceHelper.Add( trace.Enable, EnableChanged );
            traceHelper.Add( trace.Valid, ValidChanged );
            traceHelper.Initialize();

            this.labelTraceSelection.Text = trace.ShortDescription;
        }

        /// <summary>
        /// Property to control the selected trace
        /// </summary>
        [DefaultValue( TraceSelection.None )]
        [Browsable( false )]
        public TraceSelection
        SelectedTrace
        {
            get
            {
                if ( selectedTraceParameters == null )
                {
                    return TraceSelection.None;
                }
                return selectedTraceParameters.Trace;
            }
            set
            {
                // Requires TraceCollection to be set. A value that matches no trace leaves the
                // selection as it was.
                foreach ( ITraceParameters trace in traceCollection.Traces )
                {
                    if ( trace.Trace == value )
                    {
                        SelectTrace( trace );
                        break;
                    }
                }
            }
        }

        #endregion Trace Selection

        #region Text StatusBoxControl
        /// <summary>
        /// Convenience property for setting the text string displayed  
        /// on the trace readout label
        /// </summary>
        protected string TraceText
        {
            set
            {
                this.labelTraceReadout.Text = value;
            }
        }
        #endregion Text StatusBoxControl

        #region Reset clicked

        /// <summary>
        /// Method to show or hide the Reset button
        /// </summary>
        public void ResetButtonVisible( bool visible )
        {
            this.buttonReset.Visible = visible;
        }

        #endregion Reset clicked

        #region Text StatusBoxControl
        private void SettingsDescriptionChanged( object sender, EventArgs e )
        {
            // Mirrors the selected trace's settings description into the readout label.
            this.labelTraceReadout.Text = selectedTraceParameters.SettingsDescription.Value;
        }
        #endregion Text StatusBoxControl

        #region Enable Check Box Back Color

        private void EnableChanged( object sender, EventArgs e )
        {
            // Keeps the check box in step with the selected trace's Enable. The check box handler
            // writes the other way.
            this.checkBoxShow.Checked = selectedTraceParameters.Enable.Value;
        }

        #endregion Enable Check Box Back Color

        #region Labels Clicked

        private void
        labelIcon_Click( object sender, System.EventArgs e )
        {
            OnClick( e );
        }

        // the trace readout label forwards its clicks as clicks on this control
        private void
        labelTraceReadout_Click( object sender, System.EventArgs e )
        {
            OnClick( e );
        }

        private void
        labelDownArrow_Click( object sender, System.EventArgs e )
        {
            ShowContextMenu();
        }

        private void
        labelTraceSelection_Click( object sender, System.EventArgs e )
        {
            ShowContextMenu();
        }

        private void
        ShowContextMenu()
        {
            // The previous menu is disposed and a fresh one built each time, so the item order
            // always matches the current Traces array.
            if ( lastContextMenu != null )
            {
                lastContextMenu.Dispose();
            }
            ContextMenu contextMenu = new ContextMenu();
            lastContextMenu = contextMenu;

            contextMenu.MenuItems.Clear();
            foreach ( ITraceParameters trace in traceCollection.Traces )
            {
                MenuItem menuItem;
                // Disabled traces get an "Enable " prefix because choosing them switches them on.
                if ( trace.Enable.Value )
                {
                    menuItem = new MenuItem( trace.ShortDescription );
                }
                else
                {
                    menuItem = new MenuItem( "Enable " + trace.ShortDescription );
                }
                // Only valid traces can be chosen
                menuItem.Enabled = trace.Valid.Value;
                contextMenu.MenuItems.Add( menuItem );
                menuItem.Click += new System.EventHandler( this.menuItemTrace_Click );
            }

            // The menu opens just inside the arrow label, 10 px from its left edge and 3 px above
            // its bottom.
            contextMenu.Show( this.labelDownArrow, new Point( this.labelDownArrow.ClientRectangle.Left + 10, this.labelDownArrow.ClientRectangle.Bottom - 3 ) );
        }

        private void
        menuItemTrace_Click( object sender, System.EventArgs e )
        {
            MenuItem menuItem = sender as MenuItem;
            // A menu item's Index maps straight back into Traces because items were added in array
            // order. For example, the third item has index 2 and selects Traces[2].
            ITraceParameters trace = traceCollection.Traces[menuItem.Index];

            // Enable takes the trace's Valid value, and since only valid items can be clicked this
            // normally turns the trace on.
            trace.Enable.Value = trace.Valid.Value;
            trace.Active.Value = true;

            SelectTrace( trace );
        }

        /// <summary>
        /// Ignores which trace changed and selects the first active one in collection order. If
        /// none is active, the selection is left unchanged.
        /// </summary>
        private void Active_ValueChanged( object sender, System.EventArgs e )
        {
            foreach ( ITraceParameters trace in traceCollection.Traces )
            {
                if ( trace.Active.Value )
                {
                    SelectTrace( trace );
                    break;
                }
            }
        }

        private void ValidChanged( object sender, System.EventArgs e )
        {
            // An invalid selected trace greys out the Show box, the readout and Clear together.
            bool vis = selectedTraceParameters.Valid.Value;
            this.checkBoxShow.Enabled = vis;
            this.labelTraceReadout.Enabled = vis;
            this.buttonReset.Enabled = vis;
        }

        private void
        buttonReset_Click( object sender, System.EventArgs e )
        {
            ResetClicked();
        }

        /// <summary>
        /// Sets ResetProcessing on every processed trace in the collection, not just the selected
        /// one, and skips traces that are not processed.
        /// </summary>
        protected virtual void ResetClicked()
        {
            foreach ( ITraceParameters trace in traceCollection.Traces )
            {
                IProcessedTraceParameters processed = trace as IProcessedTraceParameters;
                if ( processed != null )
                {
                    processed.ResetProcessing.Value = true;
                }
            }
        }
        #endregion Labels Clicked

        #region Check box handling
        private void checkBoxShow_CheckedChanged( object sender, System.EventArgs e )
        {
            // Needs a selected trace, since the check box writes straight into that trace's Enable
            // parameter.
            this.selectedTraceParameters.Enable.Value = this.checkBoxShow.Checked;
        }
        #endregion Check box handling
    }
}
