/*
 * Builds a constellation view from a ConstellationMeasurement and keeps its controls in step with
 * that measurement. The constructor first builds the controls, then reads the demod and system
 * parameters, and then feeds the measurement's parameters and results into the plot, the scalar
 * readouts and a new control panel. The Parameters and Results setters need the fields set before
 * them, so their order in the constructor matters. After construction, the layout is recomputed on
 * resize and whenever the marker readout is shown or hidden. A modulation-type subscription held
 * by notifyHelper switches the bottom panel until Dispose releases it.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using Zalrotor.RF.Lancer;
using Zalrotor.RF.Lancer.PluginsShared;
using Zalrotor.RF.RSA.Server;
using Zalrotor.RF.RSA.Shared;
using Zalrotor.RF.RSA.HI;
using RF = Zalrotor.RF.RSA.Shared;


namespace Zalrotor.RF.Lancer.GPDigitalDemodAnalysis
{
	/// <summary>
	/// Analysis view that draws the constellation plot with its axis labels, marker readout and
	/// either the EVM panel or the FSK deviation panel, chosen by modulation type.
	/// </summary>
	public class ConstellationView : RSAView
	{
		/// <summary>
		/// Created in InitializeComponent and disposed only on the disposing path of Dispose.
		/// </summary>
		private IContainer components = null;
		ConstellationMarkerReadoutControl constellationMarkerReadoutControl1;
        private Label labelYMax;
        private Label labelYMin;
        private Label labelXMax;
        private Label labelXMin;
        private Panel panelEVM;
        private ScalarResultsControl resultRMS;
        private Label labelRMS;
        private ScalarResultsControl resultMaxAt;
        private Label labelMaxAt;
        private ScalarResultsControl resultMax;
        private Label labelMax;
        private FrequencyOffsetReadoutControl freqErrorReadout;
        private Panel panelFSK;
        private ConstellationFSKDevControl fskDevControl;
        private QoffsetRemovedReadoutControl QoffsetRemovedReadout;
        private ConstellationPlot plot;
        /// <summary>
        /// Holds a single entry, ConstellationMeasurement.Information, and Information returns this
        /// same shared array on every call.
        /// </summary>
        private static MeasurementViewInformation[] s_infos = new MeasurementViewInformation[]
            {
                ConstellationMeasurement.Information
            };

		/// <summary>
		/// Created with the view, so it exists both for the Results setter that subscribes through
		/// it and for Dispose.
		/// </summary>
		private IsdbNotifyHelper notifyHelper = new IsdbNotifyHelper();
		private IMarkers markers = null;
		/// <summary>
		/// Set only by the Parameters setter. Traces dereferences it, so Traces needs the full
		/// constructor to have run.
		/// </summary>
		private IConstellationParameters parameters = null;
        /// <summary>
        /// Set only by the Results setter. ModulationType_ValueChanged reads it, so it must be
        /// assigned before the subscription is added.
        /// </summary>
        private IConstellationResults results = null;
		private ConstellationControlPanel constellationControlPanel = null;
		private ConstellationMeasurement constellationMeasurement = null;
		private IGPDigitalDemodParameters gpDemodAnalysis;
		private ILancerAnalysisParameters systemParameters;

	
        /// <summary>
        /// Leaves every field at its default and builds no controls, because InitializeComponent is
        /// not called here.
        /// </summary>
        public ConstellationView()
        { }

		public ConstellationView(IRSASystem system, IMeasurement measurement, int viewId) : base(system, measurement, viewId)
		{
		    // This call is required by the Windows.Forms Designer.
			InitializeComponent();

            // Assumes the measurement is a ConstellationMeasurement. Any other type leaves this
            // null, and the Parameters assignment below then throws.
            this.constellationMeasurement = measurement as ConstellationMeasurement;
            gpDemodAnalysis = MeasurementsFactory.GetGPDigitalDemodParameters(measurement.Analysis);
			// The cast must succeed, because systemParameters is dereferenced below for Markers
			// and StatusManager and is also handed to the control panel.
			systemParameters = measurement.Analysis.SystemParameters as ILancerAnalysisParameters;
			
            // Set miscellaneous properties
            this.Parameters = this.constellationMeasurement.Parameters;
			this.Results = this.constellationMeasurement.Results;

			// Setup our ResultSynchronizationTrigger.
			ILancerSystem lancerSystem = this.RSASystem as ILancerSystem;
			var globalHIParameters = lancerSystem.GlobalHIParameters;

            // The plot refreshes only when the results consumed by this measurement change.
            this.plot.ResultsToSynchronize = GetResultsConsumedParameter(measurement);

            // The plot gets the markers through this setter. The marker readout gets the same
            // object directly a few lines below.
            this.Markers = this.systemParameters.Markers;
			// The axis labels are fixed at ±1.5 and do not follow the graph scale.
			this.labelYMax.Text = System.Convert.ToString(ConstellationPlot.ScaleMax);
			this.labelYMin.Text = System.Convert.ToString(-ConstellationPlot.ScaleMax);
			this.labelXMax.Text = System.Convert.ToString(ConstellationPlot.ScaleMax);
			this.labelXMin.Text = System.Convert.ToString(-ConstellationPlot.ScaleMax);
			this.plot.SymbolPositionLocation = gpDemodAnalysis.SymbolPositionLocation;
			// The filter is set to this measurement's identifier before the conditions are handed
			// to the plot.
			IFilteredStatusConditions filteredStatusConditions = systemParameters.StatusManager.GetFilteredConditionsInterface();
			filteredStatusConditions.SetMeasurementFilter(measurement.Type.MeasurementIdentifier);
			this.plot.StatusConditions = filteredStatusConditions;
			// The readout gets the same measurement id, markers, parameters and results as the
			// plot, so its values refer to the same data the plot draws.
			this.constellationMarkerReadoutControl1.MeasurementId = measurement.Type.MeasurementIdentifier;
			this.constellationMarkerReadoutControl1.Markers = systemParameters.Markers;
			this.constellationMarkerReadoutControl1.ConstellationParameters = this.constellationMeasurement.Parameters;
			this.constellationMarkerReadoutControl1.ConstellationResults = this.constellationMeasurement.Results;
		}
		#region View Information
		public static IMeasurementViewInformation[] Information
		{
			get
			{
                return ConstellationView.s_infos;
			}
		}
		#endregion	// View Information
		#region Dispose
		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			// Managed members are released only when disposing is true. On the finalizer path only
			// the base class runs.
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
				// The helper holds the modulation-type subscription, so disposing it ends those
				// callbacks.
				this.notifyHelper.Dispose();
			}

			base.Dispose(disposing);
		}
		#endregion
		#region Windows Form Designer generated code
		/// <summary>
		/// The four axis labels are created hidden, with zero height, and the constructor only sets
		/// their text. Each SetChildIndex call moves a control to the front, so panelFSK ends
		/// frontmost. Because docking runs from the back, panelEVM takes the bottom edge and
		/// panelFSK sits just above it, matching their designer locations of 302 and 279.
		/// </summary>
		private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.labelYMax = new System.Windows.Forms.Label();
            this.labelYMin = new System.Windows.Forms.Label();
            this.labelXMax = new System.Windows.Forms.Label();
            this.labelXMin = new System.Windows.Forms.Label();
            this.panelEVM = new System.Windows.Forms.Panel();
            this.resultRMS = new Zalrotor.RF.RSA.HI.ScalarResultsControl();
            this.labelRMS = new System.Windows.Forms.Label();
            this.resultMaxAt = new Zalrotor.RF.RSA.HI.ScalarResultsControl();
            this.labelMaxAt = new System.Windows.Forms.Label();
            this.resultMax = new Zalrotor.RF.RSA.HI.ScalarResultsControl();
            this.labelMax = new System.Windows.Forms.Label();
            this.panelFSK = new System.Windows.Forms.Panel();
            this.fskDevControl = new ConstellationFSKDevControl();
            this.freqErrorReadout = new FrequencyOffsetReadoutControl();
            this.plot = new ConstellationPlot();
            this.QoffsetRemovedReadout = new QoffsetRemovedReadoutControl();
            this.constellationMarkerReadoutControl1 = new ConstellationMarkerReadoutControl();
            this.panelEVM.SuspendLayout();
            this.panelFSK.SuspendLayout();
            this.SuspendLayout();
            // 
            // labelYMax
            // 
            this.labelYMax.Location = new System.Drawing.Point(112, 8);
            this.labelYMax.Name = "labelYMax";
            this.labelYMax.Size = new System.Drawing.Size(10, 0);
            this.labelYMax.TabIndex = 3;
            this.labelYMax.TextAlign = System.Drawing.ContentAlignment.TopRight;
            this.labelYMax.Visible = false;
            // 
            // labelYMin
            // 
            this.labelYMin.Location = new System.Drawing.Point(112, 208);
            this.labelYMin.Name = "labelYMin";
            this.labelYMin.Size = new System.Drawing.Size(0, 0);
            this.labelYMin.TabIndex = 4;
            this.labelYMin.TextAlign = System.Drawing.ContentAlignment.TopRight;
            this.labelYMin.Visible = false;
            // 
            // labelXMax
            // 
            this.labelXMax.Location = new System.Drawing.Point(336, 240);
            this.labelXMax.Name = "labelXMax";
            this.labelXMax.Size = new System.Drawing.Size(0, 0);
            this.labelXMax.TabIndex = 6;
            this.labelXMax.TextAlign = System.Drawing.ContentAlignment.TopRight;
            this.labelXMax.Visible = false;
            // 
            // labelXMin
            // 
            this.labelXMin.Location = new System.Drawing.Point(160, 240);
            this.labelXMin.Name = "labelXMin";
            this.labelXMin.Size = new System.Drawing.Size(0, 0);
            this.labelXMin.TabIndex = 6;
            this.labelXMin.Visible = false;
            // 
            // panelEVM
            // 
            this.panelEVM.Controls.Add(this.resultRMS);
            this.panelEVM.Controls.Add(this.labelRMS);
            this.panelEVM.Controls.Add(this.resultMaxAt);
            this.panelEVM.Controls.Add(this.labelMaxAt);
            this.panelEVM.Controls.Add(this.resultMax);
            this.panelEVM.Controls.Add(this.labelMax);
            this.panelEVM.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.panelEVM.Location = new System.Drawing.Point(0, 302);
            this.panelEVM.Name = "panelEVM";
            this.panelEVM.Size = new System.Drawing.Size(386, 23);
            this.panelEVM.TabIndex = 14;
            // 
            // resultRMS
            // 
            this.resultRMS.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.resultRMS.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.resultRMS.Location = new System.Drawing.Point(40, 0);
            this.resultRMS.Name = "resultRMS";
            this.resultRMS.Result = null;
            this.resultRMS.Size = new System.Drawing.Size(72, 23);
            this.resultRMS.TabIndex = 15;
            this.resultRMS.Text = "-- ";
            this.resultRMS.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // labelRMS
            // 
            this.labelRMS.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.labelRMS.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.labelRMS.Location = new System.Drawing.Point(8, 0);
            this.labelRMS.Name = "labelRMS";
            this.labelRMS.Size = new System.Drawing.Size(32, 23);
            this.labelRMS.TabIndex = 14;
            this.labelRMS.Text = "RMS:";
            this.labelRMS.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // resultMaxAt
            // 
            this.resultMaxAt.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.resultMaxAt.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.resultMaxAt.Location = new System.Drawing.Point(272, 0);
            this.resultMaxAt.Name = "resultMaxAt";
            this.resultMaxAt.Result = null;
            this.resultMaxAt.Size = new System.Drawing.Size(86, 23);
            this.resultMaxAt.TabIndex = 19;
            this.resultMaxAt.Text = "-- ";
            this.resultMaxAt.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // labelMaxAt
            // 
            this.labelMaxAt.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.labelMaxAt.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.labelMaxAt.Location = new System.Drawing.Point(256, 0);
            this.labelMaxAt.Name = "labelMaxAt";
            this.labelMaxAt.Size = new System.Drawing.Size(16, 23);
            this.labelMaxAt.TabIndex = 18;
            this.labelMaxAt.Text = "@";
            this.labelMaxAt.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // resultMax
            // 
            this.resultMax.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.resultMax.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.resultMax.Location = new System.Drawing.Point(184, 0);
            this.resultMax.Name = "resultMax";
            this.resultMax.Result = null;
            this.resultMax.Size = new System.Drawing.Size(72, 23);
            this.resultMax.TabIndex = 17;
            this.resultMax.Text = "-- ";
            this.resultMax.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // labelMax
            // 
            this.labelMax.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.labelMax.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.labelMax.Location = new System.Drawing.Point(120, 0);
            this.labelMax.Name = "labelMax";
            this.labelMax.Size = new System.Drawing.Size(64, 23);
            this.labelMax.TabIndex = 16;
            this.labelMax.Text = "Peak EVM:";
            this.labelMax.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // panelFSK
            // 
            this.panelFSK.Controls.Add(this.fskDevControl);
            this.panelFSK.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.panelFSK.Location = new System.Drawing.Point(0, 279);
            this.panelFSK.Name = "panelFSK";
            this.panelFSK.Size = new System.Drawing.Size(386, 23);
            this.panelFSK.TabIndex = 18;
            // 
            // fskDevControl
            // 
            this.fskDevControl.Dock = System.Windows.Forms.DockStyle.Right;
            this.fskDevControl.Location = new System.Drawing.Point(102, 0);
            this.fskDevControl.Name = "fskDevControl";
            this.fskDevControl.Size = new System.Drawing.Size(284, 23);
            this.fskDevControl.TabIndex = 0;
            // 
            // freqErrorReadout
            // 
            this.freqErrorReadout.Location = new System.Drawing.Point(40, 0);
            this.freqErrorReadout.Name = "freqErrorReadout";
            this.freqErrorReadout.Size = new System.Drawing.Size(184, 26);
            this.freqErrorReadout.TabIndex = 16;
            this.freqErrorReadout.Text = "Freq Offset:";
            this.freqErrorReadout.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // plot
            // 
            this.plot.Anchor = System.Windows.Forms.AnchorStyles.None;
            this.plot.ForeColor = System.Drawing.Color.White;
            this.plot.Location = new System.Drawing.Point(154, 26);
            this.plot.Name = "plot";
            this.plot.Results = null;
            this.plot.Size = new System.Drawing.Size(224, 224);
            this.plot.TabIndex = 5;
            this.plot.TabStop = false;
            this.plot.Text = "plot";
            // 
            // QoffsetRemovedReadout
            // 
            this.QoffsetRemovedReadout.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.QoffsetRemovedReadout.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.QoffsetRemovedReadout.Location = new System.Drawing.Point(278, 1);
            this.QoffsetRemovedReadout.Name = "QoffsetRemovedReadout";
            this.QoffsetRemovedReadout.Size = new System.Drawing.Size(104, 23);
            this.QoffsetRemovedReadout.TabIndex = 17;
            this.QoffsetRemovedReadout.Text = "Q offset removed";
            this.QoffsetRemovedReadout.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // constellationMarkerReadoutControl1
            // 
            this.constellationMarkerReadoutControl1.Anchor = System.Windows.Forms.AnchorStyles.None;
            this.constellationMarkerReadoutControl1.Location = new System.Drawing.Point(8, 80);
            this.constellationMarkerReadoutControl1.Name = "constellationMarkerReadoutControl1";
            this.constellationMarkerReadoutControl1.Size = new System.Drawing.Size(136, 104);
            this.constellationMarkerReadoutControl1.TabIndex = 2;
            this.constellationMarkerReadoutControl1.TabStop = false;
            this.constellationMarkerReadoutControl1.VisibleChanged += new System.EventHandler(this.constellationMarkerReadoutControl1_VisibleChanged);
            // 
            // ConstellationView
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(6, 15);
            this.ClientSize = new System.Drawing.Size(386, 325);
            this.Controls.Add(this.panelFSK);
            this.Controls.Add(this.freqErrorReadout);
            this.Controls.Add(this.panelEVM);
            this.Controls.Add(this.plot);
            this.Controls.Add(this.QoffsetRemovedReadout);
            this.Controls.Add(this.constellationMarkerReadoutControl1);
            this.Controls.Add(this.labelXMin);
            this.Controls.Add(this.labelXMax);
            this.Controls.Add(this.labelYMin);
            this.Controls.Add(this.labelYMax);
            this.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.Name = "ConstellationView";
            this.Text = "Constellation";
            this.SizeChanged += new System.EventHandler(this.ConstellationView_SizeChanged);
            this.Controls.SetChildIndex(this.labelYMax, 0);
            this.Controls.SetChildIndex(this.labelYMin, 0);
            this.Controls.SetChildIndex(this.labelXMax, 0);
            this.Controls.SetChildIndex(this.labelXMin, 0);
            this.Controls.SetChildIndex(this.constellationMarkerReadoutControl1, 0);
            this.Controls.SetChildIndex(this.optimizedIndicator, 0);
            this.Controls.SetChildIndex(this.QoffsetRemovedReadout, 0);
            this.Controls.SetChildIndex(this.plot, 0);
            this.Controls.SetChildIndex(this.panelEVM, 0);
            this.Controls.SetChildIndex(this.freqErrorReadout, 0);
            this.Controls.SetChildIndex(this.panelFSK, 0);
            this.panelEVM.ResumeLayout(false);
            this.panelFSK.ResumeLayout(false);
            this.ResumeLayout(false);

        }
		#endregion
		/// <summary>
		/// Returns the generic traces of the parameters assigned by the Parameters setter.
		/// </summary>
		public override ITraceParametersCollection Traces
		{
			get
			{
                return this.parameters.GenericTraces;
			}
		}
		/// <summary>
		/// Write-only. The value is stored and forwarded to the plot, and nothing reads the stored
		/// copy back in this class.
		/// </summary>
		public IMarkers Markers
		{
			set
			{
				this.markers = value;
				this.plot.Markers = this.markers;
			}
		}
        /// <summary>
        /// Each assignment replaces the control panel with one built from the current analysis,
        /// parameter and system settings. gpDemodAnalysis and systemParameters must already be set
        /// when this runs.
        /// </summary>
        private IConstellationParameters Parameters
		{
			set
			{
				this.parameters = value;
				// The plot's graph scale, trace settings and phase multiplier all come from the
				// same parameter object.
				this.plot.GraphParameters = this.parameters.Graph;
				this.plot.TraceParameters = this.parameters.TraceSettings;
				this.plot.ConstellationPhaseMultiplier = this.parameters.ConstellationPhaseMultiplier;
			    constellationControlPanel = new ConstellationControlPanel(gpDemodAnalysis, parameters, systemParameters);
			}
		}
        private IConstellationResults Results
		{
			get
			{
                return this.results;
			}
			// Pushes every scalar result to its readout and subscribes to modulation-type changes.
			// Initialize runs right after Add so the EVM/FSK panel choice is applied to the
			// current value.
			set
			{
                this.results = value;
                this.plot.Results = value;
                this.resultMax.Result = this.results.Peak;
                this.resultMaxAt.Result = this.results.PeakLocation;
                this.resultRMS.Result = this.results.RMS;
                this.freqErrorReadout.FrequencyErrorType = this.results.FrequencyErrorType;
                this.freqErrorReadout.FrequencyError = this.results.FrequencyError;
                this.fskDevControl.Results = this.results;
                QoffsetRemovedReadout.IsRemovedQOffset = value.IsRemovedQOffset;
                this.ResultsTimeWindow.SetSelectedResults(this.results.Constellation);
                notifyHelper.Add(value.ModulationType, new EventHandler(ModulationType_ValueChanged), true);
                notifyHelper.Initialize();
			}
		} 
		/// <summary>
		/// Returns the panel built by the most recent Parameters assignment, or null if none has
		/// run.
		/// </summary>
		public override ControlPanel MeasurementControlPanel
		{
		    get { return constellationControlPanel; }
            
		}
		/// <summary>
		/// Layout rule: the plot stays square, sits 10 pixels from the right edge and just below
		/// the frequency-offset readout, and takes whichever side is the limiting one. Example: a
		/// 386x325 client with the readout hidden and zero-size labels gives plotWidth 386-30 = 356
		/// and plotHeight 325-10-23-26 = 266, so the wide branch runs and the side becomes min(356,
		/// 325-26-23) = 276.
		/// </summary>
		private void ConstellationView_SizeChanged(object sender, EventArgs e)
		{
		    // The plot's top edge sits at this height, directly under the frequency-offset
		    // readout, which is 26 pixels tall in the designer layout.
		    int resultsOffset = freqErrorReadout.Height;

            // data marker readout.
            int readoutWidth = 0;
            int readoutHeight = 0;

            // A hidden readout counts as zero by zero, so the plot grows into the space it would
            // have used.
            if (constellationMarkerReadoutControl1.Visible)
            {
                readoutWidth = this.constellationMarkerReadoutControl1.ClientSize.Width;
                readoutHeight = this.constellationMarkerReadoutControl1.ClientSize.Height;
            }

            // Recalculate the size of the actual constellation plot.
            int formWidth = this.ClientSize.Width;
            int formHeight = this.ClientSize.Height;
            int graphLabelsWidth = this.labelYMax.Size.Width;
            int labelsHeight = this.labelXMax.Size.Height;
            // The 3 * 10 reserves three 10-pixel gaps: right margin, plot to labels, and labels to
            // readout.
            int plotWidth = formWidth - readoutWidth - 3 * 10 - graphLabelsWidth;
            // When plotWidth equals plotHeight, the tall branch below is taken. Example: a 300x600
            // client with the readout hidden, zero-width labels and 23-pixel results gives
            // plotWidth 270 and plotHeight 541, which selects the tall branch.
            int plotHeight = formHeight - readoutHeight - 10 - labelsHeight - this.resultMax.Size.Height - resultsOffset;
            Size newPlotSize = new Size();

            // A wide window puts the readout to the left of the plot. A tall window puts it below
            // the plot.
            if (plotWidth > plotHeight)
            {
                // Fit the plot height to the form.
                newPlotSize.Width = System.Math.Min(plotWidth, formHeight - resultsOffset - labelsHeight - this.resultMax.Size.Height);
                // Height copies width, which keeps the plot square.
                newPlotSize.Height = newPlotSize.Width;

                // Produce constellation location
                int verticalOffset_ = resultsOffset + newPlotSize.Width / 2 - readoutHeight / 2;

                // Keeps a readout taller than the plot from rising above the frequency-offset
                // readout.
                if (verticalOffset_ < resultsOffset)
                    verticalOffset_ = resultsOffset;

                // The readout's right edge lands at the Y-axis label column, left of the plot.
                this.constellationMarkerReadoutControl1.Location = new Point(formWidth - 10 - newPlotSize.Width - 10 - graphLabelsWidth - readoutWidth, verticalOffset_);
            }
            else
            {
                // Fit the plot width to the form.
                newPlotSize.Width = System.Math.Min(plotHeight, formWidth - 20 - graphLabelsWidth);
                newPlotSize.Height = newPlotSize.Width;

                // Produce constellation readout location
                int horizontalOffset_ = formWidth - 10 - newPlotSize.Width / 2 - readoutWidth / 2;

                // Keeps the centred readout from spilling past the 10-pixel right margin when it
                // is wider than the plot.
                if ((formWidth - 10 < horizontalOffset_ + readoutWidth))
                    horizontalOffset_ = formWidth - 10 - readoutWidth;

                // Centres the readout vertically in the space between the X labels and the EVM
                // results row.
                this.constellationMarkerReadoutControl1.Location = new Point(horizontalOffset_, (resultsOffset + newPlotSize.Width + labelsHeight + 10 + formHeight - this.resultMax.Size.Height - readoutHeight) / 2);
            }
		    // Set the new size of the plot
            this.plot.ClientSize = newPlotSize;

            // Set the center to it's location
            Point plotLocation = new Point((formWidth - newPlotSize.Width - 10), resultsOffset);

            // Plot location
            this.plot.Location = plotLocation;

			// labelYMax
			this.labelYMax.Location = new Point(plotLocation.X - graphLabelsWidth - 5, plotLocation.Y);

			// labelYMin
			graphLabelsWidth = this.labelYMin.Size.Width;
			// graphLabelsWidth is re-read for each label because the labels may differ in width.
			// After this point it no longer holds the Y-max width used for the plot size.
			this.labelYMin.Location = new Point(plotLocation.X - graphLabelsWidth - 5, plotLocation.Y + newPlotSize.Height - labelsHeight);

			// labelXMin and labelXMax
			this.labelXMin.Location = new Point(plotLocation.X, plotLocation.Y + newPlotSize.Height + 5);
			// labelXMax is right-aligned to the plot's right edge and shares labelXMin's row 5
			// pixels below the plot.
			graphLabelsWidth = this.labelXMax.Size.Width;
			this.labelXMax.Location = new Point(plotLocation.X + newPlotSize.Width - graphLabelsWidth, this.labelXMin.Location.Y);
		}
		/// <summary>
		/// The layout handler ignores its sender and arguments, so calling it directly with null is
		/// the same as a real resize.
		/// </summary>
		private void constellationMarkerReadoutControl1_VisibleChanged(object sender, EventArgs e)
		{
			// Showing or hiding the readout changes how much room is left, so the whole layout is
			// recomputed.
			ConstellationView_SizeChanged(null, EventArgs.Empty);
		}

		/// <summary>
		/// Called through notifyHelper, first by Initialize in the Results setter and then on each
		/// change of the modulation type.
		/// </summary>
		private void ModulationType_ValueChanged(object sender, EventArgs e)
		{
            // Runs whenever the modulation type changes. Exactly one of the EVM and FSK panels is
            // visible at a time.
            bool isFSK = results.IsFSK(results.ModulationType.Value);
		    panelEVM.Visible = !isFSK;
		    panelFSK.Visible = isFSK;
		}
    }
}
