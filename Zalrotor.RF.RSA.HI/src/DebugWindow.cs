/*
 * Provides a diagnostics form that measures how often each of a set of results parameters raises
 * ResultsChanged and shows that rate per second in a text box made for it. It also offers buttons
 * that toggle IQ auto-save, request a dump, open, close and enable the debug file, show managed
 * heap size and dump thread stacks. The constructor builds the fixed controls, then Initialize
 * reads the IQ auto-save and dump parameters and syncs the check button. SetResultsCells later
 * builds per-result arrays that share one index, so m_results[i], m_count[i], m_start[i] and
 * UpdateRate[i] all belong to the same result.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Diagnostics;
using Zalrotor.RF.RSA.Shared;
using Zalrotor.RF.Lancer;

namespace Zalrotor.RF.RSA.HI
{
	public class DebugWindow : System.Windows.Forms.Form
	{
        private System.ComponentModel.Container components;
		private System.Windows.Forms.TextBox[] UpdateRate;				//Textbox that displays the result of calculating the number of updates recieved per second	
		/// <summary>
		/// Two-decimal fixed-point format for the rate text, so a rate of 40 shows as 40.00.
		/// </summary>
		private static string s_updateRateFormat = "F2";

		/// <summary>
		/// Count of ResultsChanged events for each result since its rate was last shown, indexed
		/// like m_results.
		/// </summary>
		private int[] m_count;
		/// <summary>
		/// Time each result's current counting window began; reset every time its rate is shown.
		/// </summary>
		private DateTime[] m_start;
		/// <summary>
		/// Results held as plain objects so the handler can find the sender's index by reference
		/// identity.
		/// </summary>
		private object[] m_results;
		IAnalysis m_analysis;

		IBooleanParameter m_iqAutoSave;
		IBooleanParameter m_dump;
		/// <summary>
		/// Owns the change subscriptions; SetResultsCells disposes and replaces it before
		/// subscribing new results, and Dispose disposes it with the form.
		/// </summary>
		IsdbNotifyHelper m_notifyHelper = new IsdbNotifyHelper();
		private System.Windows.Forms.CheckBox buttonIQSave;

		/// <summary>
		/// Creates a Debug Tool window object 
		/// </summary>
		public DebugWindow(IAnalysis analysis)
		{
			InitializeComponent();
			m_analysis = analysis;
			// Initialize needs m_analysis and writes to buttons created by InitializeComponent, so
			// both must run before it.
			Initialize();
		}

		public void SetResultsCells( IResultsCollectionParameter[] results )
		{
			if( results != null )
			{
				// All four arrays are sized from results so one index ties a result to its
				// counter, start time and text box; a null array leaves the previous state as it
				// was.
				m_count = new int[results.Length];
				m_start = new DateTime[results.Length];
				m_results = new object[results.Length];
				UpdateRate = new TextBox[results.Length];

				m_notifyHelper.Dispose();
				m_notifyHelper = new IsdbNotifyHelper();
				for(int i = 0; i < results.Length; i++)
				{
					m_notifyHelper.Add(results[i], "ResultsChanged", new EventHandler(Results_ResultsChanged), false);

					m_count[i] = 0;
					// Each counting window starts here, so the first rate covers the time from
					// this call to the twentieth update.
					m_start[i] = HighResClock.Now;
					m_results[i] = results[i];

					//Set up and arrange the text boxes dynamically
					UpdateRate[i] = new System.Windows.Forms.TextBox();
					UpdateRate[i].Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
					// Boxes sit in one row 100 pixels apart, e.g. index 0 at x=24 and index 2 at
					// x=224.
					UpdateRate[i].Location = new System.Drawing.Point(24 + i*100, 24);
					UpdateRate[i].Name = "UpdateRate" + i.ToString();
					UpdateRate[i].TabIndex = 0;
					UpdateRate[i].Text = "";
					Controls.Add(UpdateRate[i]);
				}
			}
		}

		#region Disposing
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
                m_notifyHelper.Dispose();
			}
			base.Dispose( disposing );
		}
		#endregion

		#region Component Designer generated code
		private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Button buttonDump;
        private System.Windows.Forms.Button buttonDebugFileClose;
        private System.Windows.Forms.Button buttonGetGCSize;
        private System.Windows.Forms.Label labelGCSize;
        private System.Windows.Forms.Button buttonEnableDfile;
        private Button buttonDumpStacks;
		/// <summary>
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            this.label1 = new System.Windows.Forms.Label();
            this.buttonIQSave = new System.Windows.Forms.CheckBox();
            this.buttonDump = new System.Windows.Forms.Button();
            this.buttonDebugFileClose = new System.Windows.Forms.Button();
            this.buttonGetGCSize = new System.Windows.Forms.Button();
            this.labelGCSize = new System.Windows.Forms.Label();
            this.buttonEnableDfile = new System.Windows.Forms.Button();
            this.buttonDumpStacks = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.label1.Location = new System.Drawing.Point(232, 27);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(109, 16);
            this.label1.TabIndex = 1;
            this.label1.Text = "Updates/second";
            // 
            // buttonIQSave
            // 
            this.buttonIQSave.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.buttonIQSave.Appearance = System.Windows.Forms.Appearance.Button;
            this.buttonIQSave.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.buttonIQSave.Location = new System.Drawing.Point(100, 79);
            this.buttonIQSave.Name = "buttonIQSave";
            this.buttonIQSave.Size = new System.Drawing.Size(80, 24);
            this.buttonIQSave.TabIndex = 2;
            this.buttonIQSave.Text = "IQ Save";
            this.buttonIQSave.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.buttonIQSave.CheckedChanged += new System.EventHandler(this.buttonIQSave_CheckedChanged);
            // 
            // buttonDump
            // 
            this.buttonDump.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.buttonDump.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.buttonDump.Location = new System.Drawing.Point(100, 108);
            this.buttonDump.Name = "buttonDump";
            this.buttonDump.Size = new System.Drawing.Size(80, 24);
            this.buttonDump.TabIndex = 3;
            this.buttonDump.Text = "Manual Dump";
            this.buttonDump.Click += new System.EventHandler(this.buttonDump_Click);
            // 
            // buttonDebugFileClose
            // 
            this.buttonDebugFileClose.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.buttonDebugFileClose.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.buttonDebugFileClose.Location = new System.Drawing.Point(100, 137);
            this.buttonDebugFileClose.Name = "buttonDebugFileClose";
            this.buttonDebugFileClose.Size = new System.Drawing.Size(80, 24);
            this.buttonDebugFileClose.TabIndex = 4;
            this.buttonDebugFileClose.Text = "CloseDfile";
            this.buttonDebugFileClose.Click += new System.EventHandler(this.buttonDebugFileClose_Click);
            // 
            // buttonGetGCSize
            // 
            this.buttonGetGCSize.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.buttonGetGCSize.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.buttonGetGCSize.Font = new System.Drawing.Font("Tahoma", 9F);
            this.buttonGetGCSize.Location = new System.Drawing.Point(20, 79);
            this.buttonGetGCSize.Name = "buttonGetGCSize";
            this.buttonGetGCSize.Size = new System.Drawing.Size(75, 23);
            this.buttonGetGCSize.TabIndex = 5;
            this.buttonGetGCSize.Text = "GC Size";
            this.buttonGetGCSize.Click += new System.EventHandler(this.buttonGetGCSize_Click);
            // 
            // labelGCSize
            // 
            this.labelGCSize.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.labelGCSize.Location = new System.Drawing.Point(200, 80);
            this.labelGCSize.Name = "labelGCSize";
            this.labelGCSize.Size = new System.Drawing.Size(72, 23);
            this.labelGCSize.TabIndex = 6;
            // 
            // buttonEnableDfile
            // 
            this.buttonEnableDfile.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.buttonEnableDfile.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.buttonEnableDfile.Location = new System.Drawing.Point(20, 138);
            this.buttonEnableDfile.Name = "buttonEnableDfile";
            this.buttonEnableDfile.Size = new System.Drawing.Size(75, 23);
            this.buttonEnableDfile.TabIndex = 7;
            this.buttonEnableDfile.Text = "EnableDfile";
            this.buttonEnableDfile.Click += new System.EventHandler(this.buttonEnableDfile_Click);
            // 
            // buttonDumpStacks
            // 
            this.buttonDumpStacks.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.buttonDumpStacks.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.buttonDumpStacks.Location = new System.Drawing.Point(20, 109);
            this.buttonDumpStacks.Name = "buttonDumpStacks";
            this.buttonDumpStacks.Size = new System.Drawing.Size(75, 23);
            this.buttonDumpStacks.TabIndex = 8;
            this.buttonDumpStacks.Text = "Dump Stacks";
            this.buttonDumpStacks.Click += new System.EventHandler(this.buttonDumpStacks_Click);
            // 
            // DebugWindow
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.ClientSize = new System.Drawing.Size(394, 182);
            this.Controls.Add(this.buttonDumpStacks);
            this.Controls.Add(this.buttonEnableDfile);
            this.Controls.Add(this.labelGCSize);
            this.Controls.Add(this.buttonGetGCSize);
            this.Controls.Add(this.buttonDebugFileClose);
            this.Controls.Add(this.buttonDump);
            this.Controls.Add(this.buttonIQSave);
            this.Controls.Add(this.label1);
            this.Name = "DebugWindow";
            this.Text = "DebugWindow";
            this.ResumeLayout(false);
            this.PerformLayout();

		}
		#endregion

		private void Initialize()
		{
			// Both parameters come from the analysis system parameters viewed as
			// ILancerAnalysisParameters.
			ILancerAnalysisParameters analysisParams = m_analysis.SystemParameters as ILancerAnalysisParameters;
			m_iqAutoSave = analysisParams.IQAutoSave;
			m_dump = analysisParams.DumpParametersAndData;

			m_notifyHelper.Add(m_iqAutoSave, new EventHandler(OnIQAutoSaveValueChanged), false);

			// Called once by hand so the check button shows the current IQ auto-save value before
			// any change is notified.
			OnIQAutoSaveValueChanged(null, EventArgs.Empty);

			SetDfileButtonText();

		}

		#region ISDBNotify Event Handlers

		private void OnIQAutoSaveValueChanged(object sender, EventArgs e)
		{
			this.buttonIQSave.Checked = m_iqAutoSave.Value;
		}

		private void buttonIQSave_CheckedChanged(object sender, System.EventArgs e)
		{
			// Copies the button state into the parameter; setting Checked from
			// OnIQAutoSaveValueChanged also lands here and writes back the same value.
			if (this.buttonIQSave.Checked)
			{
				m_iqAutoSave.Value = true;
			}
			else 
			{
				m_iqAutoSave.Value = false;
			}
		}

		private void Results_ResultsChanged(object sender, EventArgs e)
		{
			// This function will get called for each result.  We are going to find which one 
			// and then inrement the counter for that one.
			int index = -1;
			// Linear search by reference; a sender not in m_results leaves index at -1 and the
			// event is ignored.
			for(int i = 0; i < m_results.Length; i++)
			{
				if( object.ReferenceEquals(m_results[i], sender) )
				{
					index = i;
					break;
				}
			}

			if(index >= 0)
			{
				// We only want to calculate the rate once every 20 updates.
				if(++m_count[index] >= 20)
				{
					TimeSpan interval = HighResClock.Now - m_start[index];

					// Example: 20 updates over 0.5 seconds give 20 / 0.5 = 40, shown as 40.00.
					double updateRate = m_count[index] / interval.TotalSeconds;

					//Assign the textbox the text, respective to each cell
					UpdateRate[index].Text = updateRate.ToString(s_updateRateFormat);
					// Resetting both the count and the start time begins a fresh 20-update window.
					m_count[index] = 0;
					m_start[index] = HighResClock.Now;
				}
			}
		}
		#endregion

		private void buttonDump_Click(object sender, System.EventArgs e)
		{
			// Only sets the dump parameter to true; nothing in this window sets it back to false.
			this.m_dump.Value = true;
		}

		private void buttonForceCollect_Click(object sender, EventArgs e)
		{
            GC.Collect();
		}

		private void buttonDebugFileClose_Click(object sender, EventArgs e)
		{
			// The same button opens the debug file when it is closed and closes it when open; both
			// button labels are then refreshed from the new state.
			if (DebugFile.dfile.Opened == false)
			{
				DebugFile.Open();
			}
			else 
			{
				DebugFile.dfile.Close();
			}

			this.SetDfileOpenButtonText();
			this.SetDfileButtonText();
		}

        private void buttonGetGCSize_Click(object sender, EventArgs e)
        {
            // Don't force it to do a garbage collect first because that would be silly.
            this.labelGCSize.Text = GC.GetTotalMemory(false).ToString();
        }

        private void buttonEnableDfile_Click(object sender, EventArgs e)
        {
            // Flips the enabled flag, then relabels the button to offer the opposite action.
            DebugFile.dfile.Enable(!DebugFile.dfile.Enabled);
            SetDfileButtonText();
        }

        private void SetDfileButtonText()
        {
            buttonEnableDfile.Text = DebugFile.dfile.Enabled ? "DisableDfile" : "EnableDfile";
        }

        private void SetDfileOpenButtonText()
        {
            buttonDebugFileClose.Text = DebugFile.dfile.Opened ? "CloseDfile" : "OpenDfile";
        }

        private void buttonDumpStacks_Click(object sender, EventArgs e)
        {
            ManagedThreads.DumpStacks();
        }
    }
}
