/*
 * Shows the results of a signal quality measurement in a Windows Forms view that stacks four
 * result panels (general, OQPSK, FSK and C4FM) at the same location and shows one of them based on
 * the modulation type. The constructor binds every result value to every panel through the Results
 * setter, then subscribes to the ResultsChanged event of the parameter that this view consumes. On
 * each change the view relabels the frequency error rows, shows or hides the FSK timing rows and
 * picks the visible panel, then reports the results as consumed to the synchronizer. The notify
 * helper and the synchronizer are owned by a disposable container and are released when the view
 * is disposed.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using Zalrotor.RF.RSA.Shared;
using Zalrotor.RF.Lancer;
using Zalrotor.RF.RSA.HI;


namespace Zalrotor.RF.Lancer.GPDigitalDemodAnalysis
{
    public class SignalQualityView : RSAView
    {
        /// <summary>
        /// Designer container; it can be null, so Dispose checks it before use.
        /// </summary>
        private System.ComponentModel.Container components;
        private IGPDigitalDemodParameters ddAnalysis;
        private ILancerAnalysisParameters systemParameters;
        private StatusMessageControl statusMessageControl1;
        private Measurements.SignalQuality.HI.SignalQualityControl signalQualityControl;
        private Measurements.SignalQuality.HI.OQPSKSignalQualityControl oqpskSignalQualityControl;
        private Measurements.SignalQuality.HI.FSKSignalQualityControl fskSignalQualityControl;
        private Measurements.SignalQuality.HI.C4FMSignalQualityControl c4FMSignalQualityControl;

        private SignalQualityMeasurement signalqualityMeasurement;

        /// <summary>
        /// Reports to its owner when this view has finished consuming a batch of results;
        /// ResultsToSynchronize sets which results it tracks.
        /// </summary>
        private ResultsConsumerSynchronization synchronizer = new ResultsConsumerSynchronization();

        /// <summary>
        /// Holds the ResultsChanged subscription; the ResultsToSynchronize setter replaces it.
        /// </summary>
        private IsdbNotifyHelper notifyHelper = new IsdbNotifyHelper();

        private DisposableContainer disposables = new DisposableContainer();

        #region Construction/Initialization
        /// <summary>
        /// Built once by the static constructor; Information returns this same array instance on
        /// every call.
        /// </summary>
        private static MeasurementViewInformation[] s_infos;

        public SignalQualityView(IRSASystem system, IMeasurement measurement, int viewId): base(system, measurement,viewId)
        {
            InitializeComponent();
            
            // setup the event helper
            disposables.Add(notifyHelper);
            // The container owns both helpers, so Dispose(true) releases them together with the
            // event subscription.
            disposables.Add(synchronizer);
            
            // save this measurement
            this.signalqualityMeasurement = measurement as SignalQualityMeasurement;
            
            // Both parameter objects must be assigned before Results is set below, because the
            // Results setter builds the control panel from them.
            ddAnalysis = MeasurementsFactory.GetGPDigitalDemodParameters(measurement.Analysis);
            systemParameters = measurement.Analysis.SystemParameters as ILancerAnalysisParameters;

            // Initializes the FSK deviation table before the Results setter assigns the results
            // object to it.
            fskSignalQualityControl.fskSymbolDeviationTable.Initialize();
            
            // Setup the lable and table controls with available results
            Results = this.signalqualityMeasurement.Results;

            ILancerSystem lancerSystem = RSASystem as ILancerSystem;

            IGlobalHIParameters hiParams = lancerSystem.GlobalHIParameters;

            // Limits the status conditions shown to those tagged with this measurement's
            // identifier.
            IFilteredStatusConditions filteredConditions = systemParameters.StatusManager.GetFilteredConditionsInterface();
            filteredConditions.SetMeasurementFilter(measurement.Type.MeasurementIdentifier);

            // The subscription is made after Results is assigned, because OnResultsChanged and the
            // update methods read the results field.
            ResultsToSynchronize = GetResultsConsumedParameter(measurement);

            statusMessageControl1.Measurement = measurement;

        }
        #endregion

        #region Measurement info registration
        static SignalQualityView()
        {
            s_infos = new MeasurementViewInformation[] { SignalQualityMeasurement.Information };
        }

        

        public static IMeasurementViewInformation[] Information
        {
            get
            {
                return s_infos;
            }
        }

        #endregion
        #region Dispose

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose( bool disposing )
        {
            // Managed members are released only when disposing is true; the base class is called
            // in both cases.
            if (disposing) 
            {
                // Dispose any disposable members
                disposables.Dispose();
                if(components != null) 
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        #endregion Dispose

        #region Layout Code
        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        /// 
        private void InitializeComponent()
        {
            this.statusMessageControl1 = new Zalrotor.RF.RSA.HI.StatusMessageControl();
            this.signalQualityControl = new Zalrotor.RF.Lancer.GPDigitalDemodAnalysis.Measurements.SignalQuality.HI.SignalQualityControl();
            this.oqpskSignalQualityControl = new Zalrotor.RF.Lancer.GPDigitalDemodAnalysis.Measurements.SignalQuality.HI.OQPSKSignalQualityControl();
            this.fskSignalQualityControl = new Zalrotor.RF.Lancer.GPDigitalDemodAnalysis.Measurements.SignalQuality.HI.FSKSignalQualityControl();
            this.c4FMSignalQualityControl = new Zalrotor.RF.Lancer.GPDigitalDemodAnalysis.Measurements.SignalQuality.HI.C4FMSignalQualityControl();
            this.SuspendLayout();
            // 
            // statusMessageControl1
            // 
            this.statusMessageControl1.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.statusMessageControl1.BackColor = Color.Yellow;
            this.statusMessageControl1.ForeColor = Color.Black;
            this.statusMessageControl1.Location = new System.Drawing.Point(32, 0);
            this.statusMessageControl1.Name = "statusMessageControl1";
            this.statusMessageControl1.Size = new System.Drawing.Size(354, 32);
            this.statusMessageControl1.TabIndex = 31;
            this.statusMessageControl1.Text = "statusMessageControl1";
            this.statusMessageControl1.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // signalQualityControl
            // 
            this.signalQualityControl.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.signalQualityControl.AutoScroll = true;
            this.signalQualityControl.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.signalQualityControl.Location = new Point(0, 32);
            this.signalQualityControl.Margin = new System.Windows.Forms.Padding(0);
            this.signalQualityControl.Name = "signalQualityControl";
            this.signalQualityControl.Size = new Size(386, 183);
            this.signalQualityControl.TabIndex = 32;
            // 
            // oqpskSignalQualityControl
            // 
            this.oqpskSignalQualityControl.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.oqpskSignalQualityControl.AutoScroll = true;
            this.oqpskSignalQualityControl.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.oqpskSignalQualityControl.Location = new Point(0, 32);
            this.oqpskSignalQualityControl.Margin = new System.Windows.Forms.Padding(0);
            this.oqpskSignalQualityControl.Name = "oqpskSignalQualityControl";
            this.oqpskSignalQualityControl.Size = new Size(386, 184);
            this.oqpskSignalQualityControl.TabIndex = 34;
            // 
            // fskSignalQualityControl
            // 
            this.fskSignalQualityControl.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.fskSignalQualityControl.AutoScroll = true;
            this.fskSignalQualityControl.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.fskSignalQualityControl.Location = new Point(0, 32);
            this.fskSignalQualityControl.Name = "fskSignalQualityControl";
            this.fskSignalQualityControl.Size = new Size(386, 184);
            this.fskSignalQualityControl.TabIndex = 33;
            // 
            // c4FMSignalQualityControl
            // 
            this.c4FMSignalQualityControl.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.c4FMSignalQualityControl.AutoScroll = true;
            this.c4FMSignalQualityControl.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.c4FMSignalQualityControl.Location = new Point(0, 32);
            this.c4FMSignalQualityControl.Name = "c4FMSignalQualityControl";
            this.c4FMSignalQualityControl.Size = new Size(386, 184);
            this.c4FMSignalQualityControl.TabIndex = 35;
            // 
            // SignalQualityView
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(6, 15);
            this.ClientSize = new System.Drawing.Size(386, 215);
            this.Controls.Add(this.signalQualityControl);
            this.Controls.Add(this.oqpskSignalQualityControl);
            this.Controls.Add(this.fskSignalQualityControl);
            this.Controls.Add(this.statusMessageControl1);
            this.Controls.Add(this.c4FMSignalQualityControl);
            this.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.Name = "SignalQualityView";
            this.Text = "Signal Quality";
            this.Load += new System.EventHandler(this.SignalQualityView_Load);
            this.Controls.SetChildIndex(this.c4FMSignalQualityControl, 0);
            this.Controls.SetChildIndex(statusMessageControl1, 0);
            this.Controls.SetChildIndex(this.fskSignalQualityControl, 0);
            this.Controls.SetChildIndex(this.oqpskSignalQualityControl, 0);
            this.Controls.SetChildIndex(this.signalQualityControl, 0);
            this.Controls.SetChildIndex(this.optimizedIndicator, 0);
            this.ResumeLayout(false);

        }
        #endregion
        #region Measurement Control Panel
        /// <summary>
        /// Remains null until Results is first set, and each set of Results replaces it with a new
        /// panel.
        /// </summary>
        private SignalQualityControlPanel signalQualityControlPanel;
        /// <summary>
        /// Returns the panel built by the most recent Results assignment.
        /// </summary>
        public override ControlPanel MeasurementControlPanel
        {
            get 
            {
                return signalQualityControlPanel; 
            }
        }
        #endregion

        #region Event Synchronization
        /// <summary>
        /// This is the available to set the results
        /// mask used for status indicator dirty tracking.
        /// </summary>
        private IResultsCollectionParameter ResultsToSynchronize 
        {
            // Write-only. RemoveAll drops any earlier subscription so the handler is never
            // attached twice, and Initialize runs after the new handler is added.
            set 
            {
                synchronizer.ResultsToSynchronize = value;


                notifyHelper.RemoveAll();
                notifyHelper.Add(value, "ResultsChanged", OnResultsChanged, true);
                notifyHelper.Initialize();
            }
        }

        /// <summary>
        /// The panels are updated first and only then reported as consumed, so the synchronizer
        /// sees consumption after the view reflects the new results.
        /// </summary>
        private void OnResultsChanged(object sender, EventArgs e)
        {
            UpdateResults();

            synchronizer.ReportResulstConsumed();
        }
        #endregion

        #region Results
        private ISignalQualityResults results;
        /// <summary>
        /// Binds each result object to the matching controls on all four panels, whether or not
        /// they are visible, so a later change of modulation only needs to toggle Visible. The
        /// setter also creates a new control panel.
        /// </summary>
        private ISignalQualityResults Results
        {
            get 
            {
                return results;
            }
            set
            {
                results = value;
                signalQualityControlPanel = new SignalQualityControlPanel(ddAnalysis, systemParameters);
                
                
                
                // The general panel shows EVM, magnitude and phase error with peak locations, IQ
                // impairments, rho and MER.
                signalQualityControl.scalarResultsControlEVMRMS.Result = results.RMSEVM;
                signalQualityControl.scalarResultsControlEVMRMSDB.Result = results.RMSEVMDB;
                signalQualityControl.scalarResultsControlEVMPeak.Result = results.PeakEVM;
                signalQualityControl.scalarResultsControlEVMPeakDB.Result = results.PeakEVMDB;
                signalQualityControl.scalarResultsControlEVMPeakLoc.Result = results.PeakEVMLocation;
                signalQualityControl.scalarResultsControlMagErrRMS.Result = results.RMSMagnitudeError;
                signalQualityControl.scalarResultsControlMagErrPeak.Result = results.PeakMagnitudeError;
                signalQualityControl.scalarResultsControlMagErrPeakLoc.Result = results.PeakMagnitudeErrorLocation;
                signalQualityControl.scalarResultsControlPhaseErrRMS.Result = results.RMSPhaseError;
                signalQualityControl.scalarResultsControlPhaseErrPeak.Result = results.PeakPhaseError;
                signalQualityControl.scalarResultsControlPhaseErrPeakLoc.Result = results.PeakPhaseErrorLocation;
                signalQualityControl.scalarResultsControlCarrierFeedThru.Result = results.CarrierFeedthrough;
                signalQualityControl.scalarResultsControlFreqError.Result = results.FrequencyError;
                signalQualityControl.scalarResultsControlGainImb.Result = results.GainImbalance;
                signalQualityControl.scalarResultsControlQuadError.Result = results.QuadratureError;
                signalQualityControl.scalarResultsControlRho.Result = results.RHO;
                signalQualityControl.scalarResultsControlMERRMSDB.Result = results.RMSMERDB;

                //GPOQPSK Measurement controls
                oqpskSignalQualityControl.scalarResultsControlEVMRMSOQPSK.Result = results.RMSEVM;
                oqpskSignalQualityControl.scalarResultsControlEVMRMSDBOQPSK.Result = results.RMSEVMDB;
                oqpskSignalQualityControl.scalarResultsControlEVMPeakOQPSK.Result = results.PeakEVM;
                oqpskSignalQualityControl.scalarResultsControlEVMPeakDBOQPSK.Result = results.PeakEVMDB;
                oqpskSignalQualityControl.scalarResultsControlEVMPeakLocOQPSK.Result = results.PeakEVMLocation;

                // The OQPSK panel adds offset EVM values alongside the same set as the general
                // panel.
                oqpskSignalQualityControl.scalarResultsControlOffsetEVMRMSOQPSK.Result = results.RMSOffsetEVM;
                oqpskSignalQualityControl.scalarResultsControlOffsetEVMRMSDBOQPSK.Result = results.RMSOffsetEVMDB;
                oqpskSignalQualityControl.scalarResultsControlOffsetEVMPeakOQPSK.Result = results.PeakOffsetEVM;
                oqpskSignalQualityControl.scalarResultsControlOffsetEVMPeakDBOQPSK.Result = results.PeakOffsetEVMDB;
                oqpskSignalQualityControl.scalarResultsControlOffsetEVMPeakLocOQPSK.Result = results.PeakOffsetEVMLocation;
                
                oqpskSignalQualityControl.scalarResultsControlMagErrRMSOQPSK.Result = results.RMSMagnitudeError;
                oqpskSignalQualityControl.scalarResultsControlMagErrPeakOQPSK.Result = results.PeakMagnitudeError;
                oqpskSignalQualityControl.scalarResultsControlMagErrPeakLocOQPSK.Result = results.PeakMagnitudeErrorLocation;
                oqpskSignalQualityControl.scalarResultsControlPhaseErrRMSOQPSK.Result = results.RMSPhaseError;
                oqpskSignalQualityControl.scalarResultsControlPhaseErrPeakOQPSK.Result = results.PeakPhaseError;
                oqpskSignalQualityControl.scalarResultsControlPhaseErrPeakLocOQPSK.Result = results.PeakPhaseErrorLocation;
                oqpskSignalQualityControl.scalarResultsControlCarrierFeedThruOQPSK.Result = results.CarrierFeedthrough;
                oqpskSignalQualityControl.scalarResultsControlFreqErrorOQPSK.Result = results.FrequencyError;
                oqpskSignalQualityControl.scalarResultsControlGainImbOQPSK.Result = results.GainImbalance;
                oqpskSignalQualityControl.scalarResultsControlQuadErrorOQPSK.Result = results.QuadratureError;
                oqpskSignalQualityControl.scalarResultsControlRhoOQPSK.Result = results.RHO;
                oqpskSignalQualityControl.scalarResultsControlMERRMSDBOQPSK.Result = results.RMSMERDB;

                //GPFSK Measurement Controls
                fskSignalQualityControl.scalarResultsControlPeakFSKErr.Result = results.PeakFSKError;
                fskSignalQualityControl.scalarResultsControlRMSFSKErr.Result = results.RMSFSKError;
                fskSignalQualityControl.scalarResultsControlRMSMagErr.Result = results.RMSMagnitudeError;
                fskSignalQualityControl.scalarResultsControlPeakMagErr.Result = results.PeakMagnitudeError;
                fskSignalQualityControl.scalarResultsControlFreqError.Result = results.FrequencyError;
                fskSignalQualityControl.scalarResultsControlFreqDev.Result = results.FSKFrequencyDeviation;
                fskSignalQualityControl.scalarResultsControlSymTimingErr.Result = results.FSKSymbolTimingError;
                fskSignalQualityControl.scalarResultsControlSymbolRate.Result = results.FSKCalculatedSymbolRate;
                // The deviation table receives the whole results object, not a single scalar.
                fskSignalQualityControl.fskSymbolDeviationTable.Results = results;

                //GPC4FM Measurement Controls
                c4FMSignalQualityControl.scalarResultsControlRMSMagErr.Result = results.RMSFSKError;
                // The C4FM panel shows only four scalar values.
                c4FMSignalQualityControl.scalarResultsControlFreqError.Result = results.FrequencyError;
                c4FMSignalQualityControl.scalarResultsControlFreqDev.Result = results.FSKFrequencyDeviation;
                c4FMSignalQualityControl.scalarResultsControlNumSymbols.Result = results.NumberSymbols;

                // The time window selection follows the RMS EVM result.
                ResultsTimeWindow.SetSelectedResults(results.RMSEVM);
            }
        }

        /// <summary>
        /// Runs on every ResultsChanged notification and refreshes labels and visibility from the
        /// current results.
        /// </summary>
        private void UpdateResults()
        {
            UpdateFrequencyErrorType();   
            UpdateFSKSymbolTimingSearch(); 
            UpdateModulationType();
        }

        #endregion

        private void SignalQualityView_Load(object sender, System.EventArgs e)
        {
        }



        #region GPDigital Demod Calls
        /// <summary>
        /// The Auto setting gives "Error" labels; any other setting gives "Offset" labels. Each
        /// panel uses its own wording, for example "Freq Error:" on the FSK panel and "Carrier
        /// Frequency Error:" on the C4FM panel.
        /// </summary>
        private void UpdateFrequencyErrorType()
        {
            if (results.FrequencyErrorType.Value == GPFrequencyErrorType.Auto)
            {
                //GPBasic
                signalQualityControl.labelFreqError.Text = "Frequency Error:";
                //GPOQPSK
                oqpskSignalQualityControl.labelFreqErrorOQPSK.Text = "Frequency Error:";
                //GPFSK
                fskSignalQualityControl.labelFreqError.Text = "Freq Error:";
                //GPC4FM
                c4FMSignalQualityControl.labelFreqError.Text = "Carrier Frequency Error:";
            }
            else
            {
                //GPBasic
                signalQualityControl.labelFreqError.Text = "Frequency Offset:";
                //GPOQPSK
                oqpskSignalQualityControl.labelFreqErrorOQPSK.Text = "Frequency Offset:";
                //GPFSK
                fskSignalQualityControl.labelFreqError.Text = "Freq Offset:";
                //GPC4FM
                c4FMSignalQualityControl.labelFreqError.Text = "Carrier Frequency Offset:";
            }
        }
        
        private void UpdateFSKSymbolTimingSearch()
        {
            // A single flag shows or hides both the symbol timing error row and the symbol rate
            // row, together with their labels.
            bool Visibility = results.FSKSymbolTimingSearch.Value;
            fskSignalQualityControl.labelSymTimingErr.Visible = Visibility;
            fskSignalQualityControl.scalarResultsControlSymTimingErr.Visible = Visibility;
            fskSignalQualityControl.labelSymbolRate.Visible = Visibility;
            fskSignalQualityControl.scalarResultsControlSymbolRate.Visible = Visibility;
        }

        private void UpdateModulationType()
        {
            // C4FM is checked first, and FSK is excluded when C4FM applies. For example, a C4FM
            // type makes C4FMifVisible true, which forces FSKifVisible to false even if IsFSK also
            // accepts C4FM.
            bool C4FMifVisible = (results.ModulationType.Value == GPModulationType.C4FM);

            bool FSKifVisible = results.IsFSK(results.ModulationType.Value) && !C4FMifVisible;
            bool OQPSKifVisisble = results.IsOQPSK(results.ModulationType.Value);
            // The general panel is the fallback. It is shown only when none of the three other
            // checks is true.
            bool BasicifVisisble = !C4FMifVisible && !FSKifVisible && !OQPSKifVisisble;


            c4FMSignalQualityControl.Visible = C4FMifVisible;
            fskSignalQualityControl.Visible = FSKifVisible;
            oqpskSignalQualityControl.Visible = OQPSKifVisisble;
            signalQualityControl.Visible = BasicifVisisble;
        }
        
        #endregion

    }
}
