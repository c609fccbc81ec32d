/*
 * Binds this control's editors to an external-corrections object: a gain value with its enable
 * flag, three correction tables at indexes 0 to 2, and the choice between the data and trace
 * correction methods. Setting ExternalCorrections wires each editor to its parameter, registers
 * change handlers with one shared notify helper and then initializes that helper. Each table gets
 * its own nested CorrectionTable, which enables the table's label box from its enabled flag and
 * opens a modal table editor from its button. The radio buttons and the correction type parameter
 * update each other in both directions.
 */
using System;
using Zalrotor.RF.Lancer;
using Zalrotor.RF.RSA.Shared;
using System.Windows.Forms;

namespace Zalrotor.RF.RSA.HI
{
    public partial class ExternalCorrectionControl : UserControl
    {
        private IExternalCorrections externalCorrections;
        /// <summary>
        /// Shared with the three CorrectionTable instances and disposed in Dispose.
        /// </summary>
        private IsdbNotifyHelper helper = new IsdbNotifyHelper();

        public ExternalCorrectionControl()
        {
            InitializeComponent();
        }

        public IExternalCorrections ExternalCorrections
        {
            set
            {
                // Stored first, because both correction type handlers do nothing while this field
                // is null.
                this.externalCorrections = value;
                this.necExternalGain.Parameter = value.GainCorrection;
                this.pcbExternalGain.Parameter = value.GainCorrectionEnabled;

                // These objects are not kept in fields; they stay reachable through the handlers
                // they register with the helper and the button Click events.
                new CorrectionTable().Initialize(this.pcbTable1Enable, value, 0, this.tboxTable1Label, this.btnEditTable1, this.helper);
                new CorrectionTable().Initialize(this.pcbTable2Enable, value, 1, this.tboxTable2Label, this.btnEditTable2, this.helper);
                new CorrectionTable().Initialize(this.pcbTable3Enable, value, 2, this.tboxTable3Label, this.btnEditTable3, this.helper);

                this.helper.Add(value.CorrectionType,
                    new EventHandler(this.OnCorrectionTypeChanged), true);

                this.helper.Initialize();

                if (!value.DataCorrectionsAvailable)
                {
                    radioButtonData.Enabled = false;
                }
            }
        }

        private void OnCorrectionTypeChanged(object sender, EventArgs e)
        {
            if (this.externalCorrections != null)
            {
                // Checking one radio button unchecks the other, which raises
                // radioButtonData.CheckedChanged and writes the same type back.
                bool useDataMethod = this.externalCorrections.CorrectionType.Value == ExternalCorrectionType.Data;

                if (useDataMethod)
                {
                    this.radioButtonData.Checked = true;
                }
                else
                {
                    this.radioButtonTrace.Checked = true;
                }
            }
        }

        private void radioButtonData_CheckedChanged(object sender, EventArgs e)
        {
            if (this.externalCorrections != null)
            {
                // One handler covers both buttons: clicking Trace unchecks Data, this event fires
                // with Checked false, and Trace is written.
                this.externalCorrections.CorrectionType.Value = this.radioButtonData.Checked
                    ? ExternalCorrectionType.Data : ExternalCorrectionType.Trace;
            }
        }

        private class CorrectionTable
        {
            private IExternalCorrections corrections;
            private ICorrectionTable corrTable;
            private ParameterCheckBox Enabled;
            private StringParameterText TextBox;
            /// <summary>
            /// Read once in Initialize and handed to the editor each time it opens.
            /// </summary>
            private Table defaultTable;

            public void Initialize(ParameterCheckBox enabled, IExternalCorrections corr, int tableIndex, StringParameterText box,
                Button button, IsdbNotifyHelper helper)
            {
                this.corrections = corr;
                this.corrTable = corr.CorrectionTables[tableIndex];

                this.Enabled = enabled;
                enabled.Parameter = this.corrTable.Enabled;

                this.TextBox = box;
                box.Parameter = this.corrTable.Label;

                helper.Add(this.corrTable.Enabled,
                    new EventHandler(this.OnEnabledChanged), true);

                button.Click += new EventHandler(this.button_Click);

                defaultTable = corrTable.GetDefaultTable();
            }

            private void OnEnabledChanged(object sender, EventArgs e)
            {
                // The label can be edited only while the table is enabled.
                this.TextBox.Enabled = this.corrTable.Enabled.Value;
            }

            private void button_Click(object sender, EventArgs e)
            {
                using (TableEditor editor = new TableEditor())
                {
                    editor.Initialize("Table Editor", " "+corrTable.Label.Value, corrTable, corrTable.GetTable(), defaultTable, LoadTable, SaveTable, Apply);

                    editor.ShowDialog();
                }
            }

            /// <summary>
            /// tableInfo is not used; the file is read by the correction table itself.
            /// </summary>
            private void LoadTable(string fileName, ITableInformation tableInfo, out Table table)
            {
                table = this.corrTable.Load(fileName);
            }

            private void SaveTable(string fileName, ITableInformation tableInfo, Table table)
            {
                this.corrTable.Store(fileName, table);
            }

            private void Apply(Table table)
            {
                try
                {
                    this.corrTable.SetTable(table);
                }
                catch (Exception ex)
                {
                    // A rejected table is reported through Error with code 125 instead of the
                    // exception reaching the editor that called Apply.
                    new Error(ex, 125, "\nExternalCorrectionTable not valid").Fire(null);
                }
            }
        }
    }
}
