/*
 * Binds the parameters of an ISearchSystem to controls that switch search on and off, choose what
 * happens on a hit, and edit the source, operation and limit of the current search. Only the first
 * node of the current search is edited. Three notification helpers form a chain: assigning
 * SearchSystem registers for source-list and node-list changes, a node-list change registers for
 * changes to that first node, and a node change rebuilds the operation list and registers for its
 * result availability. User choices in the two dropdowns are written back to the node, except
 * while the panel is refreshing them itself. The Edit limits button opens a modal table editor
 * over the segments of a limit mask.
 */
namespace Zalrotor.RF.RSA.HI
{
    using System;
    using System.ComponentModel;
    using System.Drawing;
    using System.Windows.Forms;
    using Zalrotor.RF.RSA.Shared;

    /// <summary>
    /// SearchControlPanel is a control panel that allows users to set one or more conditions on which to search.
    /// </summary>
    internal class SearchControlPanel : Zalrotor.RF.RSA.Shared.ControlPanel
    {
        /// <summary>
        /// Holds two pages: Define, with the source, operation and limit controls, and Actions,
        /// with the hit actions and save formats.
        /// </summary>
        private TabControl tabControl1;
        private TabPage tabPageActions;
        private TabPage tabPageDefine;
        /// <summary>
        /// Placed at almost the same spot as necScalarLimit; node_NodeChanged shows it only when
        /// the operation's limit value is an ILimitMask.
        /// </summary>
        private Button buttonEditLimits;
        private Label labelSearchFor;
        private ComboBox comboBoxOperation;
        private ComboBox comboBoxSource;
        private Label labelSearchIn;
        /// <summary>
        /// Placed on the panel itself, outside the tab control, so it stays visible whichever tab
        /// is selected.
        /// </summary>
        private ParameterCheckBox pcbSearchEnabled;
        /// <summary>
        /// Shown and bound only when the current operation's limit value is an INumericParameter;
        /// otherwise hidden and bound to null.
        /// </summary>
        private NumericEntryControl necScalarLimit;
        private Label label5;
        private Label label4;
        private ParameterCheckBox pcbSavePicture;
        private ParameterCheckBox pcbSaveTrace;
        private ParameterCheckBox pcbSaveData;
        private ParameterCheckBox pcbStop;
        private ParameterCheckBox pcbBeep;
        /// <summary>
        /// ResultAvailable_ValueChanged shows this when the current node reports no result, and
        /// hides it when there is no node.
        /// </summary>
        private Label labelResultNotAvailable;
        /// <summary>
        /// Bound to the picture format parameter of the search actions when SearchSystem is
        /// assigned.
        /// </summary>
        private PictureModeControl comboBoxPictureFormat;
        private ParameterComboBox comboBoxDataFormat;

        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.Container components = null;

        /// <summary>
        /// The search
        /// </summary>
        private ISearchSystem search = null;

        /// <summary>
        /// Whether initializing or not
        /// </summary>
        private bool initializing = false;

        /// <summary>
        /// The notification helper for sources
        /// </summary>
        private IsdbNotifyHelper helper = new IsdbNotifyHelper();

        /// <summary>
        /// The notification helper for search nodes
        /// </summary>
        private IsdbNotifyHelper nodesHelper = new IsdbNotifyHelper();

        /// <summary>
        /// The notification helper for a search node
        /// </summary>
        private IsdbNotifyHelper nodeHelper = new IsdbNotifyHelper();

        /// <summary>
        /// Initializes a new instance of the <see cref="SearchControlPanel"/> class.
        /// </summary>
        public SearchControlPanel()
        {
            // Required by Win Forms designer.
            InitializeComponent();
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">Public dispose method</param>
        protected override void Dispose(bool disposing)
        {
            // The three notification helpers and the designer container belong to this panel, so
            // they are disposed only on the explicit disposing path.
            if (disposing)
            {
                helper.Dispose();
                nodesHelper.Dispose();
                nodeHelper.Dispose();

                if (components != null)
                {
                    components.Dispose();
                }
            }

            // Runs on both paths so the base panel always releases its own resources.
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.tabControl1 = new System.Windows.Forms.TabControl();
            this.tabPageDefine = new System.Windows.Forms.TabPage();
            this.labelResultNotAvailable = new System.Windows.Forms.Label();
            this.buttonEditLimits = new System.Windows.Forms.Button();
            this.necScalarLimit = new Zalrotor.RF.RSA.HI.NumericEntryControl();
            this.labelSearchFor = new System.Windows.Forms.Label();
            this.comboBoxOperation = new System.Windows.Forms.ComboBox();
            this.comboBoxSource = new System.Windows.Forms.ComboBox();
            this.labelSearchIn = new System.Windows.Forms.Label();
            this.tabPageActions = new System.Windows.Forms.TabPage();
            this.comboBoxPictureFormat = new Zalrotor.RF.RSA.HI.PictureModeControl();
            this.comboBoxDataFormat = new Zalrotor.RF.RSA.HI.ParameterComboBox();
            this.pcbSavePicture = new Zalrotor.RF.RSA.HI.ParameterCheckBox();
            this.pcbSaveTrace = new Zalrotor.RF.RSA.HI.ParameterCheckBox();
            this.pcbSaveData = new Zalrotor.RF.RSA.HI.ParameterCheckBox();
            this.pcbStop = new Zalrotor.RF.RSA.HI.ParameterCheckBox();
            this.pcbBeep = new Zalrotor.RF.RSA.HI.ParameterCheckBox();
            this.label5 = new System.Windows.Forms.Label();
            this.label4 = new System.Windows.Forms.Label();
            this.pcbSearchEnabled = new Zalrotor.RF.RSA.HI.ParameterCheckBox();
            this.panelControlArea.SuspendLayout();
            this.tabControl1.SuspendLayout();
            this.tabPageDefine.SuspendLayout();
            this.tabPageActions.SuspendLayout();
            this.SuspendLayout();
            //
            // panelControlArea
            //
            this.panelControlArea.Controls.Add(this.tabControl1);
            //
            // labelControlPanelName
            //
            this.labelControlPanelName.Text = "Search";
            //
            // tabControl1
            //
            this.tabControl1.Controls.Add(this.tabPageDefine);
            this.tabControl1.Controls.Add(this.tabPageActions);
            this.tabControl1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tabControl1.Location = new System.Drawing.Point(0, 0);
            this.tabControl1.Name = "tabControl1";
            this.tabControl1.SelectedIndex = 0;
            this.tabControl1.Size = new System.Drawing.Size(616, 168);
            this.tabControl1.TabIndex = 0;
            //
            // tabPageDefine
            //
            this.tabPageDefine.BackColor = System.Drawing.SystemColors.Control;
            this.tabPageDefine.Controls.Add(this.labelResultNotAvailable);
            this.tabPageDefine.Controls.Add(this.buttonEditLimits);
            this.tabPageDefine.Controls.Add(this.necScalarLimit);
            this.tabPageDefine.Controls.Add(this.labelSearchFor);
            this.tabPageDefine.Controls.Add(this.comboBoxOperation);
            this.tabPageDefine.Controls.Add(this.comboBoxSource);
            this.tabPageDefine.Controls.Add(this.labelSearchIn);
            this.tabPageDefine.Location = new System.Drawing.Point(4, 23);
            this.tabPageDefine.Name = "tabPageDefine";
            this.tabPageDefine.Padding = new System.Windows.Forms.Padding(3);
            this.tabPageDefine.Size = new System.Drawing.Size(608, 141);
            this.tabPageDefine.TabIndex = 0;
            this.tabPageDefine.Text = "Define";
            //
            // labelResultNotAvailable
            //
            this.labelResultNotAvailable.AutoSize = true;
            this.labelResultNotAvailable.BackColor = System.Drawing.Color.Yellow;
            this.labelResultNotAvailable.Location = new System.Drawing.Point(388, 41);
            this.labelResultNotAvailable.Name = "labelResultNotAvailable";
            this.labelResultNotAvailable.Size = new System.Drawing.Size(111, 14);
            this.labelResultNotAvailable.TabIndex = 5;
            this.labelResultNotAvailable.Text = "Result not available";
            //
            // buttonEditLimits
            //
            this.buttonEditLimits.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.buttonEditLimits.Location = new System.Drawing.Point(391, 72);
            this.buttonEditLimits.Name = "buttonEditLimits";
            this.buttonEditLimits.Size = new System.Drawing.Size(89, 23);
            this.buttonEditLimits.TabIndex = 3;
            this.buttonEditLimits.Text = "Edit limits...";
            this.buttonEditLimits.UseVisualStyleBackColor = true;
            this.buttonEditLimits.Visible = false;
            this.buttonEditLimits.Click += new System.EventHandler(this.buttonEditLimits_Click);
            //
            // necScalarLimit
            //
            this.necScalarLimit.Location = new System.Drawing.Point(391, 73);
            this.necScalarLimit.Name = "necScalarLimit";
            this.necScalarLimit.Size = new System.Drawing.Size(100, 22);
            this.necScalarLimit.TabIndex = 4;
            this.necScalarLimit.Visible = false;
            //
            // labelSearchFor
            //
            this.labelSearchFor.AutoSize = true;
            this.labelSearchFor.Location = new System.Drawing.Point(92, 80);
            this.labelSearchFor.Name = "labelSearchFor";
            this.labelSearchFor.Size = new System.Drawing.Size(67, 14);
            this.labelSearchFor.TabIndex = 2;
            this.labelSearchFor.Text = "Search for:";
            //
            // comboBoxOperation
            //
            this.comboBoxOperation.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxOperation.FormattingEnabled = true;
            this.comboBoxOperation.Location = new System.Drawing.Point(165, 75);
            this.comboBoxOperation.Name = "comboBoxOperation";
            this.comboBoxOperation.Size = new System.Drawing.Size(191, 22);
            this.comboBoxOperation.TabIndex = 1;
            this.comboBoxOperation.SelectedIndexChanged += new System.EventHandler(this.comboBoxOperation_SelectedIndexChanged);
            //
            // comboBoxSource
            //
            this.comboBoxSource.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxSource.FormattingEnabled = true;
            this.comboBoxSource.Location = new System.Drawing.Point(165, 38);
            this.comboBoxSource.Name = "comboBoxSource";
            this.comboBoxSource.Size = new System.Drawing.Size(191, 22);
            this.comboBoxSource.TabIndex = 1;
            this.comboBoxSource.SelectedIndexChanged += new System.EventHandler(this.comboBoxSource_SelectedIndexChanged);
            //
            // labelSearchIn
            //
            this.labelSearchIn.AutoSize = true;
            this.labelSearchIn.Location = new System.Drawing.Point(98, 43);
            this.labelSearchIn.Name = "labelSearchIn";
            this.labelSearchIn.Size = new System.Drawing.Size(61, 14);
            this.labelSearchIn.TabIndex = 0;
            this.labelSearchIn.Text = "Search in:";
            //
            // tabPageActions
            //
            this.tabPageActions.BackColor = System.Drawing.SystemColors.Control;
            this.tabPageActions.Controls.Add(this.comboBoxPictureFormat);
            this.tabPageActions.Controls.Add(this.comboBoxDataFormat);
            this.tabPageActions.Controls.Add(this.pcbSavePicture);
            this.tabPageActions.Controls.Add(this.pcbSaveTrace);
            this.tabPageActions.Controls.Add(this.pcbSaveData);
            this.tabPageActions.Controls.Add(this.pcbStop);
            this.tabPageActions.Controls.Add(this.pcbBeep);
            this.tabPageActions.Controls.Add(this.label5);
            this.tabPageActions.Controls.Add(this.label4);
            this.tabPageActions.Location = new System.Drawing.Point(4, 23);
            this.tabPageActions.Name = "tabPageActions";
            this.tabPageActions.Padding = new System.Windows.Forms.Padding(3);
            this.tabPageActions.Size = new System.Drawing.Size(608, 141);
            this.tabPageActions.TabIndex = 1;
            this.tabPageActions.Text = "Actions";
            //
            // comboBoxPictureFormat
            //
            this.comboBoxPictureFormat.AbbreviatedNames = false;
            this.comboBoxPictureFormat.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxPictureFormat.FormattingEnabled = true;
            this.comboBoxPictureFormat.Location = new System.Drawing.Point(445, 100);
            this.comboBoxPictureFormat.Name = "comboBoxPictureFormat";
            this.comboBoxPictureFormat.Size = new System.Drawing.Size(68, 22);
            this.comboBoxPictureFormat.TabIndex = 9;
            //
            // comboBoxDataFormat
            //
            this.comboBoxDataFormat.FormattingEnabled = true;
            this.comboBoxDataFormat.Location = new System.Drawing.Point(445, 50);
            this.comboBoxDataFormat.Name = "comboBoxDataFormat";
            this.comboBoxDataFormat.Size = new System.Drawing.Size(68, 22);
            this.comboBoxDataFormat.TabIndex = 8;
            //
            // pcbSavePicture
            //
            this.pcbSavePicture.AutoSize = true;
            this.pcbSavePicture.Location = new System.Drawing.Point(288, 102);
            this.pcbSavePicture.Name = "pcbSavePicture";
            this.pcbSavePicture.Size = new System.Drawing.Size(94, 18);
            this.pcbSavePicture.TabIndex = 7;
            this.pcbSavePicture.Text = "Save picture";
            this.pcbSavePicture.UseVisualStyleBackColor = true;
            //
            // pcbSaveTrace
            //
            this.pcbSaveTrace.AutoSize = true;
            this.pcbSaveTrace.Location = new System.Drawing.Point(288, 77);
            this.pcbSaveTrace.Name = "pcbSaveTrace";
            this.pcbSaveTrace.Size = new System.Drawing.Size(84, 18);
            this.pcbSaveTrace.TabIndex = 6;
            this.pcbSaveTrace.Text = "Save trace";
            this.pcbSaveTrace.UseVisualStyleBackColor = true;
            //
            // pcbSaveData
            //
            this.pcbSaveData.AutoSize = true;
            this.pcbSaveData.Location = new System.Drawing.Point(288, 52);
            this.pcbSaveData.Name = "pcbSaveData";
            this.pcbSaveData.Size = new System.Drawing.Size(140, 18);
            this.pcbSaveData.TabIndex = 5;
            this.pcbSaveData.Text = "Save acquisition data";
            this.pcbSaveData.UseVisualStyleBackColor = true;
            //
            // pcbStop
            //
            this.pcbStop.AutoSize = true;
            this.pcbStop.Location = new System.Drawing.Point(127, 73);
            this.pcbStop.Name = "pcbStop";
            this.pcbStop.Size = new System.Drawing.Size(52, 18);
            this.pcbStop.TabIndex = 4;
            this.pcbStop.Text = "Stop";
            this.pcbStop.UseVisualStyleBackColor = true;
            //
            // pcbBeep
            //
            this.pcbBeep.AutoSize = true;
            this.pcbBeep.Location = new System.Drawing.Point(127, 48);
            this.pcbBeep.Name = "pcbBeep";
            this.pcbBeep.Size = new System.Drawing.Size(54, 18);
            this.pcbBeep.TabIndex = 3;
            this.pcbBeep.Text = "Beep";
            this.pcbBeep.UseVisualStyleBackColor = true;
            //
            // label5
            //
            this.label5.AutoSize = true;
            this.label5.Location = new System.Drawing.Point(285, 24);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(93, 14);
            this.label5.TabIndex = 2;
            this.label5.Text = "During Run only";
            //
            // label4
            //
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point(124, 24);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(121, 14);
            this.label4.TabIndex = 1;
            this.label4.Text = "During Run or Replay";
            //
            // pcbSearchEnabled
            //
            this.pcbSearchEnabled.Location = new System.Drawing.Point(11, 55);
            this.pcbSearchEnabled.Name = "pcbSearchEnabled";
            this.pcbSearchEnabled.Size = new System.Drawing.Size(80, 42);
            this.pcbSearchEnabled.TabIndex = 10;
            this.pcbSearchEnabled.Text = "Enable Search";
            this.pcbSearchEnabled.UseVisualStyleBackColor = true;
            //
            // SearchControlPanel
            //
            this.Controls.Add(this.pcbSearchEnabled);
            this.Name = "SearchControlPanel";
            this.PanelName = "Search";
            this.Controls.SetChildIndex(this.pcbSearchEnabled, 0);
            this.Controls.SetChildIndex(this.labelControlPanelName, 0);
            this.Controls.SetChildIndex(this.panelControlArea, 0);
            this.Controls.SetChildIndex(this.buttonRestoreDefaults, 0);
            this.Controls.SetChildIndex(this.buttonClose, 0);
            this.panelControlArea.ResumeLayout(false);
            this.tabControl1.ResumeLayout(false);
            this.tabPageDefine.ResumeLayout(false);
            this.tabPageDefine.PerformLayout();
            this.tabPageActions.ResumeLayout(false);
            this.tabPageActions.PerformLayout();
            this.ResumeLayout(false);
        }

        #endregion

        /// <summary>
        /// Sets the ISearchSystem object to be accessed by this control panel.
        /// </summary>
        public ISearchSystem SearchSystem
        {
            // There is no getter. The value is dereferenced at once, so it must not be null.
            // Assigning the instance already held returns early, so bindings and registrations are
            // not redone.
            set
            {
                if (search == value)
                {
                    return;
                }

                search = value;

                // Each control gets a parameter object from the search system, and the control's
                // own code reads and writes that parameter from then on.
                pcbSearchEnabled.Parameter = search.SearchEnabled;

                pcbBeep.Parameter = search.SearchActions.Beep;
                pcbStop.Parameter = search.SearchActions.Stop;
                pcbSaveData.Parameter = search.SearchActions.SaveData;
                // The list of available save formats is bound before the parameter that holds the
                // selected format.
                comboBoxDataFormat.ArrayParameter = search.SearchActions.AvailableSaveDataFormats;
                comboBoxDataFormat.SelectionParameter = search.SearchActions.SelectedSaveDataFormat;
                pcbSaveTrace.Parameter = search.SearchActions.SaveTrace;
                pcbSavePicture.Parameter = search.SearchActions.SavePicture;
                comboBoxPictureFormat.Parameter = search.SearchActions.SavePictureFormat;

                // Clears any registrations made for a search system assigned earlier before
                // registering the new one's events.
                helper.RemoveAll();
                helper.Add(search, "SourcesChanged", new EventHandler(search_SourcesChanged), true);
                // Registers on the CurrentSearch object present at assignment time; its node-list
                // changes drive the rest of the chain.
                helper.Add(search.CurrentSearch, "NodesChanged", new EventHandler(CurrentSearch_NodesChanged), true);
                // Called after both registrations have been added.
                helper.Initialize();
            }
        }

        /// <summary>
        /// Searches the_ sources changed.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        private void search_SourcesChanged(object sender, EventArgs e)
        {
            // Rebuilds the list from scratch on each change. This also drops any temporary entry,
            // and displayCurrentSource may add it back.
            this.comboBoxSource.Items.Clear();

            // A null Sources leaves the list empty. Entries whose Name is null are skipped.
            if (search.Sources != null)
            {
                foreach (ResultLimitInformation limitInfo in search.Sources)
                {
                    if (limitInfo.Name != null)
                    {
                        this.comboBoxSource.Items.Add(new SourceItem(limitInfo));
                    }
                }
            }

            // Selects the first node's source again in the new list.
            displayCurrentSource(GetCurrentNode());
        }

        /// <summary>
        /// Currents the search_ nodes changed.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        private void CurrentSearch_NodesChanged(object sender, EventArgs e)
        {
            // Re-registers every time, so NodeChanged arrives only from the node that is first at
            // this moment; with no nodes, no registration remains.
            ISearchNode node = GetCurrentNode();

            nodesHelper.RemoveAll();

            if (node != null)
            {
                nodesHelper.Add(node, "NodeChanged", new EventHandler(node_NodeChanged), true);
                nodesHelper.Initialize();
            }
        }

        /// <summary>
        /// Nodes the_ node changed.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        private void node_NodeChanged(object sender, EventArgs e)
        {
            ISearchNode node = GetCurrentNode();

            // The operations on offer depend on the node's source, so the list is rebuilt on every
            // node change. A clear that resets the selection reaches the operation handler with a
            // null item, and the handler ignores it.
            comboBoxOperation.Items.Clear();

            if (node != null)
            {
                ISearchOperation[] operations = search.GetOperations(node.Source);
                foreach (ISearchOperation operation in operations)
                {
                    this.comboBoxOperation.Items.Add(operation);
                }
            }

            // Setting SelectedItem in the display methods raises SelectedIndexChanged. This flag
            // makes both selection handlers skip writing that selection back to the node.
            initializing = true;

            displayCurrentSource(node);
            displayCurrentOperation(node);

            initializing = false;

            // Moves the result-availability registration to the current node, or drops it when
            // there is none.
            nodeHelper.RemoveAll();

            if (node != null)
            {
                nodeHelper.Add((IDisposed2)node.ResultAvailable, "ValueChanged", new EventHandler(ResultAvailable_ValueChanged), true);
                nodeHelper.Initialize();
            }

            // The limit value's type picks the editor. A numeric parameter shows the scalar entry,
            // a limit mask shows the Edit limits button, and null or any other type hides both.
            object limit = null;
            if (node != null && node.SearchOperation != null)
            {
                limit = node.SearchOperation.LimitObject.LimitValue;
            }

            INumericParameter scalarLimit = limit as INumericParameter;
            necScalarLimit.Parameter = scalarLimit;
            necScalarLimit.Visible = scalarLimit != null;

            ILimitMask mask = limit as ILimitMask;
            buttonEditLimits.Visible = mask != null;
        }

        /// <summary>
        /// Results the available_ value changed.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        private void ResultAvailable_ValueChanged(object sender, EventArgs e)
        {
            ISearchNode node = GetCurrentNode();

            // With a node whose result is not available, the label shows and the button is
            // disabled. With a result available, the reverse. With no node, the label is hidden
            // and the button disabled.
            this.labelResultNotAvailable.Visible = (node != null) && !node.ResultAvailable.Value;
            this.buttonEditLimits.Enabled = (node != null) && node.ResultAvailable.Value;
        }

        /// <summary>
        /// Handles the SelectedIndexChanged event of the comboBoxSource control.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        private void comboBoxSource_SelectedIndexChanged(object sender, EventArgs e)
        {
            ISearchNode node = GetCurrentNode();
            if (node != null)
            {
                // A temporary entry has a null Source and is never written back, so picking it
                // changes nothing.
                SourceItem sourceItem = this.comboBoxSource.SelectedItem as SourceItem;
                if (!initializing && sourceItem != null && sourceItem.Source != null)
                {
                    node.Source = sourceItem.Source;
                }
            }
        }

        /// <summary>
        /// Handles the SelectedIndexChanged event of the comboBoxOperation control.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        private void comboBoxOperation_SelectedIndexChanged(object sender, EventArgs e)
        {
            ISearchNode node = GetCurrentNode();
            if (node != null)
            {
                // Only a real selection made by the user reaches the node, which receives the
                // operation's Output.
                ISearchOperation operation = this.comboBoxOperation.SelectedItem as ISearchOperation;
                if (!initializing && operation != null)
                {
                    node.SetSearchOperation(operation?.Output);
                }
            }
        }

        /// <summary>
        /// Handles the Click event of the buttonEditLimits control.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        private void buttonEditLimits_Click(object sender, EventArgs e)
        {
            // Does nothing when there is no node or the node has no operation.
            ISearchNode node = GetCurrentNode();
            if (node == null)
            {
                return;
            }

            if (node.SearchOperation != null)
            {
                object limit = node.SearchOperation.LimitObject.LimitValue;
                // The button is shown only when this cast succeeds, because node_NodeChanged
                // checks the same type.
                ILimitMask mask = limit as ILimitMask;

                TableHelper helper = new TableHelper(mask);
                TableEditor te = new TableEditor();

                MaskTableInformation tableInfo = new MaskTableInformation(mask);

                // Sized for upper plus lower segments. Upper segments come first and the numbering
                // runs on across both lists; for example, 2 upper and 1 lower give numbers 0, 1
                // and 2.
                ISegment[] currentSegs = new ISegment[mask.UpperSegmentsCount + mask.LowerSegmentsCount];

                int index = 0;
                int segIndexOverall = 0;
                LimitMaskSegment[] us = mask.GetUpperSegments(false);
                LimitMaskSegment[] ls = mask.GetLowerSegments(false);

                foreach (LimitMaskSegment segment in us)
                {
                    currentSegs[index++] = new MaskSegment(segment, segIndexOverall++);
                }

                foreach (LimitMaskSegment segment in ls)
                {
                    currentSegs[index++] = new MaskSegment(segment, segIndexOverall++);
                }

                // The mask's AbsoluteX flag goes to the table, and Apply later reads it back from
                // table.Absolute.
                Table currentTable = new Table(currentSegs, mask.AbsoluteX);

                // The template table holds one upper segment, numbered 0, with two points built
                // from the values below.
                Triplet[] templateSeg = new Triplet[2];
                templateSeg[0].Val1 = -15000000;
                templateSeg[0].Val2 = -20;
                templateSeg[1].Val1 = 15000000;
                templateSeg[1].Val2 = -20;
                ISegment[] segs = new ISegment[] { new MaskSegment(templateSeg, WhichLimit.Upper, 0) };
                // Takes false in the same position that receives mask.AbsoluteX for the current
                // table.
                Table templateTable = new Table(segs, false);

                // The editor loads, stores and applies tables through the TableHelper delegates,
                // so applying an edit writes the segments straight into this mask.
                te.Initialize("Mask Editor", null, tableInfo, currentTable, templateTable, new LoadTableDelegate(helper.Load), new SaveTableDelegate(helper.Store), new ApplyDelegate(helper.Apply));

                // Modal: the editor is disposed only after its dialog closes.
                te.ShowDialog();
                te.Dispose();
            }
        }

        /// <summary>
        /// Displays the current source.
        /// </summary>
        /// <param name="node">The node.</param>
        private void displayCurrentSource(ISearchNode node)
        {
            // remove temp
            foreach (SourceItem sourceItem in this.comboBoxSource.Items)
            {
                // An item with a null Source is the temporary entry added below. Only the first
                // one is removed, and the loop stops at once after changing the collection it is
                // iterating.
                if (sourceItem.Source == null)
                {
                    this.comboBoxSource.Items.Remove(sourceItem);
                    break;
                }
            }

            if (node != null)
            {
                // Nothing is selected when the node has neither a source nor both a measurement
                // name and a result name.
                if (node.Source != null || (node.MeasurementName.Length > 0 && node.ResultName.Length > 0))
                {
                    bool found = false;

                    if (node.Source != null)
                    {
                        // Items are matched by reference, and the loop does not stop, so if
                        // several items hold the same source, the last one stays selected.
                        foreach (SourceItem sourceItem2 in comboBoxSource.Items)
                        {
                            if (sourceItem2.Source == node.Source)
                            {
                                comboBoxSource.SelectedItem = sourceItem2;
                                found = true;
                            }
                        }
                    }

                    if (!found)
                    {
                        // A source missing from the list is shown through the source itself. A
                        // node with only names is shown as the measurement and result names, and
                        // this entry has a null Source.
                        SourceItem tempItem = node.Source != null ?
                            new SourceItem(node.Source) : new SourceItem(node.MeasurementName, node.ResultName);

                        comboBoxSource.Items.Add(tempItem);
                        comboBoxSource.SelectedItem = tempItem;
                    } 
                }
            }
        }

        /// <summary>
        /// Displays the current operation.
        /// </summary>
        /// <param name="node">The node.</param>
        private void displayCurrentOperation(ISearchNode node)
        {
            if (node == null)
            {
                return;
            }

            // Operations are matched by their Output using ==. A node operation with no match is
            // added to the list and selected, so the combo always shows the node's current
            // operation.
            bool exists = false;
            foreach (ISearchOperation searchOperation in comboBoxOperation.Items)
            {
                if (node.SearchOperation != null && searchOperation.Output == node.SearchOperation.Output)
                {
                    comboBoxOperation.SelectedItem = searchOperation;
                    exists = true;
                }
            }

            if (!exists && node.SearchOperation != null)
            {
                comboBoxOperation.Items.Add(node.SearchOperation);
                comboBoxOperation.SelectedItem = node.SearchOperation;
            }
        }

        /// <summary>
        /// Gets the current node.
        /// </summary>
        /// <returns>Gets the current node</returns>
        private ISearchNode GetCurrentNode()
        {
            ISearchNode node = null;

            // Reads CurrentSearch fresh on every call. With an empty node list the result is null,
            // and every caller checks for null.
            if (search.CurrentSearch.Nodes.Length >= 1)
            {
                node = search.CurrentSearch.Nodes[0];
            }

            return node;
        }

        /// <summary>
        /// Source item for comboBoxSource.
        /// </summary>
        private class SourceItem
        {
            /// <summary>
            /// The rsa limit information
            /// </summary>
            private ResultLimitInformation rli;

            /// <summary>
            /// The name of the source.
            /// </summary>
            private string name;

            /// <summary>
            /// Initializes a new instance of the <see cref="SourceItem"/> class.
            /// </summary>
            /// <param name="rli">The RLI.</param>
            public SourceItem(ResultLimitInformation rli)
            {
                // The display text is fixed when the item is made; the combo box shows it through
                // ToString.
                this.rli = rli;
                formatName(rli.MeasurementName, rli.Name);
            }

            /// <summary>
            /// Initializes a new instance of the <see cref="SourceItem" /> class.
            /// </summary>
            /// <param name="measurement">The measurement.</param>
            /// <param name="result">The result.</param>
            public SourceItem(string measurement, string result)
            {
                // A null source marks this as a temporary entry. displayCurrentSource removes it,
                // and the source handler ignores it.
                rli = null;
                formatName(measurement, result);
            }

            /// <summary>
            /// Gets the source.
            /// </summary>
            /// <value>The source.</value>
            public ResultLimitInformation Source
            {
                get
                {
                    return rli;
                }
            }

            /// <summary>
            /// Convert an object to a string content.
            /// </summary>
            /// <returns>Return object as string</returns>
            public override string ToString()
            {
                return name;
            }

            /// <summary>
            /// Formats the name to include measurement and result.
            /// </summary>
            /// <param name="measurement">The measurement.</param>
            /// <param name="result">The result.</param>
            private void formatName(string measurement, string result)
            {
                // For measurement M and result R the text is "M: R"; a null part concatenates as
                // an empty string.
                name = measurement + ": " + result;
            }
        }

        /// <summary>
        /// Table helper for LimitMask types
        /// </summary>
        private class TableHelper
        {
            /// <summary>
            /// The mask being edited; Apply writes to it and Load reads files through it.
            /// </summary>
            private ILimitMask mask;

            public TableHelper(ILimitMask mask)
            {
                this.mask = mask;
            }

            /// <summary>
            /// Converts each table segment using the mask's current units, then replaces all of the
            /// mask's segments. X absoluteness comes from the table and Y absoluteness keeps the
            /// mask's value.
            /// </summary>
            public void Apply(Table table)
            {
                LimitMaskSegment[] segments = new LimitMaskSegment[table.Segments.Length];

                for (int index = 0; index < table.Segments.Length; index++)
                {
                    segments[index] = new LimitMaskSegment(
                        mask.XUnits, mask.YUnits, table.Segments[index]);
                }

                mask.SetSegments(
                    table.Absolute, mask.AbsoluteY, mask.XUnits, mask.YUnits, segments);
            }

            public void Store(string fileName, ITableInformation tableInfo, Table table)
            {
                // Writes the table as CSV and leaves the mask unchanged.
                TableLoader.Store(fileName, tableInfo, table, TableLoader.Format.CSV);
            }

            public void Load(string fileName, ITableInformation tableInfo, out Table table)
            {
                // Reads CSV through LimitMaskLoader, passing the mask along with the table
                // information.
                LimitMaskLoader.Load(mask, fileName, tableInfo, TableLoader.Format.CSV,
                    out table);
            }
        }

        /// <summary>
        /// Table Information from mask
        /// </summary>
        private class MaskTableInformation : ITableInformation
        {
            /// <summary>
            /// Limit Mask
            /// </summary>
            private ILimitMask mask;

            /// <summary>
            /// Information for x value (frequency)
            /// </summary>
            private ValueInformation xValueInfo;

            /// <summary>
            /// Information for y value (amplitude)
            /// </summary>
            private ValueInformation yValueInfo;

            /// <summary>
            /// The x and y value information come from the mask's domain information, each with its
            /// own pair of flags.
            /// </summary>
            public MaskTableInformation(ILimitMask mask)
            {
                this.mask = mask;

                this.xValueInfo = new ValueInformation(
                    mask.XDomainInformation, false, true);
                this.yValueInfo = new ValueInformation(
                    mask.YDomainInformation, true, false);
            }

            /// <summary>
            /// The properties below are fixed: relative values are allowed, interpolation is not.
            /// </summary>
            public bool SupportRelative
            {
                get
                {
                    return true;
                }
            }

            public bool SupportInterpolation
            {
                get
                {
                    return false;
                }
            }

            bool ITableInformation.LimitSegments
            {
                get
                {
                    return false;
                }
            }

            /// <summary>
            /// Two columns, matching Val1 for x, Val2 for y and a null Val3.
            /// </summary>
            int ITableInformation.NumberColumns
            {
                get
                {
                    return 2;
                }
            }

            /// <summary>
            /// Together with the minimum below, a segment may hold from 2 to 100 points.
            /// </summary>
            int ITableInformation.MaxNumberPoints
            {
                get
                {
                    return 100;
                }
            }

            int ITableInformation.MinNumberPoints
            {
                get
                {
                    return 2;
                }
            }

            /// <summary>
            /// The editor is told to allow at most one segment.
            /// </summary>
            int ITableInformation.MaxNumberSegments
            {
                get
                {
                    return 1;
                }
            }

            IValueInformation ITableInformation.Val1Information
            {
                get
                {
                    return xValueInfo;
                }
            }

            IValueInformation ITableInformation.Val2Information
            {
                get
                {
                    return yValueInfo;
                }
            }

            IValueInformation ITableInformation.Val3Information
            {
                get
                {
                    return null;
                }
            }
        }

        /// <summary>
        /// ISegment mask segment
        /// </summary>
        private class MaskSegment : ISegment
        {
            /// <summary>
            /// Segment number
            /// </summary>
            private int number = -1;

            /// <summary>
            /// Limit type
            /// </summary>
            private WhichLimit type = WhichLimit.NA;

            /// <summary>
            /// Points in segment
            /// </summary>
            private Triplet[] points;

            /// <summary>
            /// Copies each point's x into Val1 and its yMaximum into Val2, taking the limit type
            /// from the source segment.
            /// </summary>
            public MaskSegment(LimitMaskSegment segment, int number)
            {
                this.number = number;
                this.type = segment.SegmentType;

                points = new Triplet[segment.Points.Count];
                for (int i = 0; i < points.Length; i++)
                {
                    points[i].Val1 = segment.Points[i].x;
                    points[i].Val2 = segment.Points[i].yMaximum;
                }
            }

            /// <summary>
            /// Stores the given array reference without copying it.
            /// </summary>
            public MaskSegment(Triplet[] points, WhichLimit type, int number)
            {
                this.number = number;
                this.type = type;
                this.points = points;
            }

            /// <summary>
            /// Implemented explicitly, so these members are reachable only through ISegment.
            /// </summary>
            int ISegment.Number
            {
                get
                {
                    return number;
                }
            }

            WhichLimit ISegment.LimitType
            {
                get
                {
                    return type;
                }
            }

            Triplet[] ISegment.Points
            {
                get
                {
                    return points;
                }
            }
        }
    }
}
