/*
 * Builds the Windows Forms view for the digital demod symbol table: a readout table, a marker
 * readout strip and a yellow status message bar. The runtime constructor takes the measurement's
 * parameters, results and markers and hands them to the child controls. Setting Parameters builds
 * the control panel and links the ShowMarkerReadout parameter to the marker strip's visibility.
 * Each visibility change re-runs the same layout used on resize. InitializeComponent must run
 * first, and ddAnalysis and systemParameters must be set before Parameters, because later steps
 * use all of them.
 */
namespace Zalrotor.RF.Lancer.GPDigitalDemodAnalysis
{
	#region Using directives

	using System;
	using System.Drawing;
	using System.ComponentModel;
	using System.Windows.Forms;
	using Zalrotor.RF.RSA.Shared;
	using Zalrotor.RF.RSA.HI;

	#endregion Using directives

	/// <summary>
	/// User control the digital demod symbol table of the RSA instrument.
	/// </summary>
	public class SymbolTableView : RSAView
	{
		#region Private data

		/// <summary>
		/// Holds the ShowMarkerReadout subscription made in the Parameters setter; Dispose releases
		/// it.
		/// </summary>
		IsdbNotifyHelper notifyHelper = new IsdbNotifyHelper();

		private Container components = null;
		private SymbolReadoutTable symbolReadoutTable = null;
		private IGPDigitalDemodParameters ddAnalysis = null;
		private SymbolTableMeasurement m_Meas;

		private SymbolTableMarkerReadoutControl symbolTableMarkerReadoutControl1;
		private StatusMessageControl statusMessageControl1;
		private ILancerAnalysisParameters systemParameters;

		/// <summary>
		/// An array of <see cref="IMeasurementViewInformation"/>s, one for each 
		/// <see cref="IMeasurementActivator"/> form <see cref="IMeasurement"/> activator included in this view.
		/// </summary>
		/// <remarks>
		/// A measurement view may contain information for multiple different analysis classes that create different
		/// measurements.
		/// </remarks>
		/// <seealso cref="MeasurementViewInformation"/>
		static MeasurementViewInformation[] s_infos = new MeasurementViewInformation[] { SymbolTableMeasurement.Information };

		#endregion Private data

		#region Construction and cleanup

		/// <summary>
		/// Default constructor for design time support
		/// </summary>
		public SymbolTableView()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
		}

		/// <summary>
		/// Constructor for use at runtime.
		/// </summary>
		/// <param name="system">Instrument object that we have to talking with.</param>
		/// <param name="measurement">Measurement instance that we are talking to.</param>
		/// <param name="viewId">GUI view we are displaying.</param>
		public SymbolTableView(IRSASystem system, IMeasurement measurement, int viewId)
			: base(system, measurement, viewId)
		{
			// Must come first: every following line writes into child controls that only exist
			// once this has run.
			InitializeComponent();
			//
			// Make access to measurement class easier - store as SymbolTableMeasurement type
			// because we know that type
			//
			m_Meas = measurement as SymbolTableMeasurement;
			// Both values are assigned before the Parameters setter two lines down, which passes
			// them into the SymbolTableControlPanel constructor; moving that line up would give
			// the panel null references.
			ddAnalysis = MeasurementsFactory.GetGPDigitalDemodParameters(measurement.Analysis);
			systemParameters = measurement.Analysis.SystemParameters as ILancerAnalysisParameters;
			Parameters = ((SymbolTableMeasurement)m_Meas).Parameters;
			Results = ((SymbolTableMeasurement)m_Meas).Results;

			ILancerSystem lancerSystem = RSASystem as ILancerSystem;
			IGlobalHIParameters hardwareParams = lancerSystem.GlobalHIParameters;

			Markers = systemParameters.Markers;

			symbolReadoutTable.Results = ((SymbolTableMeasurement)m_Meas).Results;
			symbolReadoutTable.DemodParameters = ddAnalysis;
			
			symbolReadoutTable.Markers = systemParameters.Markers;
			symbolReadoutTable.ResultsToSynchronize = GetResultsConsumedParameter(measurement);
			symbolReadoutTable.Initialize();
			// Limits the status conditions reported through this interface to this measurement's
			// identifier.
			IFilteredStatusConditions measFilteredConds = systemParameters.StatusManager.GetFilteredConditionsInterface();
			measFilteredConds.SetMeasurementFilter(measurement.Type.MeasurementIdentifier);

			symbolTableMarkerReadoutControl1.MeasurementId = measurement.Type.MeasurementIdentifier;
			symbolTableMarkerReadoutControl1.Results = ((SymbolTableMeasurement)m_Meas).Results;
			symbolTableMarkerReadoutControl1.Markers = systemParameters.Markers;
			statusMessageControl1.Measurement = measurement;

		}

		/// <summary>
		/// Clean up resources as this class is going away.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			// Only the managed path releases the child table, the designer container and the
			// notify helper; the base is always called afterwards.
			if (disposing)
			{
				symbolReadoutTable.Dispose();

				if (components != null)
				{
					components.Dispose();
				}

				notifyHelper.Dispose();
			}
			base.Dispose(disposing);
		}
		#endregion Construction and cleanup

		#region Windows Form Designer generated code

		private void InitializeComponent()
		{
			this.symbolReadoutTable = new Zalrotor.RF.Lancer.GPDigitalDemodAnalysis.SymbolReadoutTable();
			this.symbolTableMarkerReadoutControl1 = new Zalrotor.RF.Lancer.GPDigitalDemodAnalysis.SymbolTableMarkerReadoutControl();
			this.statusMessageControl1 = new Zalrotor.RF.RSA.HI.StatusMessageControl();
			this.SuspendLayout();
			// 
			// optimizedIndicator
			// 
			this.optimizedIndicator.Name = "optimizedIndicator";

			// 
			// symbolReadoutTable
			// 
			this.symbolReadoutTable.Anchor = System.Windows.Forms.AnchorStyles.None;
			this.symbolReadoutTable.GridLines = true;
			this.symbolReadoutTable.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.None;
			this.symbolReadoutTable.Location = new System.Drawing.Point(8, 32);
			this.symbolReadoutTable.MultiSelect = false;
			this.symbolReadoutTable.Name = "symbolReadoutTable";
			this.symbolReadoutTable.Size = new System.Drawing.Size(400, 192);
			this.symbolReadoutTable.TabIndex = 2;
			this.symbolReadoutTable.View = System.Windows.Forms.View.Details;
			// 
			// symbolTableMarkerReadoutControl1
			// 
			this.symbolTableMarkerReadoutControl1.Anchor = System.Windows.Forms.AnchorStyles.None;
			this.symbolTableMarkerReadoutControl1.Location = new System.Drawing.Point(48, 230);
			this.symbolTableMarkerReadoutControl1.Name = "symbolTableMarkerReadoutControl1";
			this.symbolTableMarkerReadoutControl1.Size = new System.Drawing.Size(312, 40);
			this.symbolTableMarkerReadoutControl1.TabIndex = 3;
			this.symbolTableMarkerReadoutControl1.TabStop = false;
			this.symbolTableMarkerReadoutControl1.VisibleChanged += new System.EventHandler(this.symbolTableMarkerReadoutControl1_VisibleChanged);
			// 
			// statusMessageControl1
			// 
			this.statusMessageControl1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
						| System.Windows.Forms.AnchorStyles.Right)));
			this.statusMessageControl1.BackColor = System.Drawing.Color.Yellow;
			this.statusMessageControl1.ForeColor = System.Drawing.Color.Black;
			this.statusMessageControl1.Location = new System.Drawing.Point(32, 0);
			this.statusMessageControl1.Name = "statusMessageControl1";
			this.statusMessageControl1.Size = new System.Drawing.Size(384, 32);
			this.statusMessageControl1.TabIndex = 1;
			this.statusMessageControl1.Text = "statusMessageControl1";
			this.statusMessageControl1.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			// 
			// SymbolTableView
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(6, 15);
			this.ClientSize = new System.Drawing.Size(416, 275);
			this.Controls.Add(this.statusMessageControl1);			
			this.Controls.Add(this.symbolTableMarkerReadoutControl1);
			this.Controls.Add(this.symbolReadoutTable);
            this.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Regular, 
                System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.Name = "SymbolTableView";
			this.Text = "Symbol Table";
			this.SizeChanged += new System.EventHandler(this.SymbolTableView_SizeChanged);
			this.Controls.SetChildIndex(this.symbolReadoutTable, 0);
			this.Controls.SetChildIndex(this.symbolTableMarkerReadoutControl1, 0);
			this.Controls.SetChildIndex(this.optimizedIndicator, 0);
			this.Controls.SetChildIndex(this.statusMessageControl1, 0);
			this.ResumeLayout(false);
		}

		#endregion Windows Form Designer generated code

		#region Public methods

		/// <summary>
		/// An array of <see cref="MeasurementViewInformation"/>s, one for each 
		/// <see cref="IMeasurementActivator"/> form <see cref="IMeasurement"/> activator included in this view.
		/// </summary>
		/// <remarks>
		/// A measurement view may contain information for multiple different analysis classes that create different
		/// measurements.
		/// </remarks>
		/// <seealso cref="IMeasurementViewInformation"/>
		public static IMeasurementViewInformation[] Information
		{
			// Returns the same static array to every caller and instance, so callers must not
			// modify it.
			get { return s_infos; }
		}

		#endregion Public methods

		#region Internal  Data

		private ISymbolTableParameters Parameters
		{
			set
			{
				parameters = value;
				// A new control panel is built each time Parameters is set; with the design-time
				// constructor this never runs, so MeasurementControlPanel stays null.
				m_SymbolTableControlPanel = new SymbolTableControlPanel(ddAnalysis, parameters, systemParameters);
                // Registers ShowMarkerReadout_ValueChanged, which keeps the marker readout strip's
                // visibility in step with the graph's ShowMarkerReadout value.
                notifyHelper.Add(parameters.Graph.ShowMarkerReadout, new EventHandler(ShowMarkerReadout_ValueChanged), true);
				notifyHelper.Initialize();
			}
		}

		private ISymbolTableResults Results
		{
			get
			{
				return results;
			}

			set
			{
				results = value;
				// Passes the symbol results to the results time window as soon as they are
				// assigned, so value must not be null.
				ResultsTimeWindow.SetSelectedResults(results.Symbols);
			}
		}

		#endregion Internal Data


		#region Private data

		private ISymbolTableParameters parameters;
		private ISymbolTableResults results;
		#endregion Private data

		#region Public properties
		/// <summary>
		/// Gets the control panel for this view.
		/// </summary>
		public override ControlPanel MeasurementControlPanel
		{
			get
			{
				return m_SymbolTableControlPanel;
			}
		}

		/// <summary>
		/// Property to set the markers used by this view.
		/// </summary>
		public IMarkers Markers
		{
			set
			{
				m_Markers = value;
			}
		}
		#endregion

		#region Private data

		SymbolTableControlPanel m_SymbolTableControlPanel = null;
		IMarkers m_Markers;
		#endregion Private data
		private void ShowMarkerReadout_ValueChanged(object sender, EventArgs e)
		{
			// Changing Visible raises VisibleChanged, which re-runs the layout so the table grows
			// or shrinks to fill the space.
			symbolTableMarkerReadoutControl1.Visible = parameters.Graph.ShowMarkerReadout.Value;
		}

		private void SymbolTableView_SizeChanged(object sender, System.EventArgs e)
		{

			// Layout uses a 15 px margin and keeps the top 32 px for the status bar. Example: a
			// 416x275 client with a visible 312x40 readout gives readoutLeft 15+(386-312)/2=52,
			// readout top 275-15-40=220, and a table 386x173 at (15,32).
			int tableHeight, readoutWidth = 0, readoutHeight = 0,
				width = ClientSize.Width,
				height = ClientSize.Height;
			if (symbolTableMarkerReadoutControl1.Visible)
			{
				readoutWidth = symbolTableMarkerReadoutControl1.ClientSize.Width;
				readoutHeight = symbolTableMarkerReadoutControl1.ClientSize.Height;
			}
			int readoutLeft = 15 + (width - 30 - readoutWidth) / 2;
			// Pins the readout to the left margin when the client is narrower than the readout.
			// For example, width 300 gives 15+(270-312)/2=-6, which is raised to 15.
			if (readoutLeft < 15)
			{
				readoutLeft = 15;
			}
			// A hidden readout is still moved; its height counts as 0, so it sits 15 px above the
			// bottom edge.
			symbolTableMarkerReadoutControl1.Location = new Point(readoutLeft, height - 15 - readoutHeight);
			if (symbolTableMarkerReadoutControl1.Visible)
			{
				tableHeight = height - 15 - readoutHeight - 15 - 32;
			}
			else
			{
				tableHeight = height - 15 - 32;
			}
			//
			// Resize the table control
			//
			symbolReadoutTable.ClientSize = new System.Drawing.Size(width - 30, tableHeight);
			symbolReadoutTable.Location = new Point(15, 32);
		}
		private void symbolTableMarkerReadoutControl1_VisibleChanged(object sender, EventArgs e)
		{
			// Reuses the resize handler so the table is recomputed whenever the readout appears or
			// disappears.
			SymbolTableView_SizeChanged(null, EventArgs.Empty);
		}
	}
}
