/*
 * Runs the main window for one analysis chain. Measurement views are MDI children; around them sit
 * a menu bar, an application toolbar, marker and replay toolbars, and a docked area that shows one
 * control panel at a time. Menu items, toolbar checkboxes and keyboard shortcuts all lead into a
 * few shared paths: SelectControlPanel for the panel area, MarkerBarVisible for the marker
 * toolbar, and Save, SaveAs and Recall for files. The constructor installs the fixed panels.
 * InitializeAnalysis later binds them to the chain's parameters, builds the status bar, trigger
 * panel and replay wiring, and then hands control to the base class. Each panel's
 * IsDisplayedChanged handler copies its state back to menu check marks, toolbar checkboxes and
 * front-panel LEDs, and one screen capture feeds printing, preview and image export.
 */
using System;
using System.IO;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Printing;
using System.Collections;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;

using Zalrotor.RF.RSA.Shared;
using Zalrotor.RF.Lancer;
using Zalrotor.RF.RSA.HI.Controls;
using Zalrotor.Data;


namespace Zalrotor.RF.RSA.HI
{
	public partial class AnalysisWindow : RSAWindow, IAnalysisWindow
	{
		private System.ComponentModel.IContainer components;
		private MenuStrip menu;
		private ToolStripMenuItem menuFile;
		private ToolStripMenuItem menuFileRecall;
		private ToolStripMenuItem menuFileSave;
		private ToolStripMenuItem menuFileSaveAs;
		private ToolStripSeparator toolStripSeparator1;
		private ToolStripMenuItem menuFilePrint;
		private ToolStripMenuItem menuFilePrintPreview;
		private ToolStripSeparator toolStripSeparator2;
		private ToolStripMenuItem menuFilePreset;
		private ToolStripMenuItem menuFileAppPresets;
		private ToolStripSeparator toolStripSeparator3;
		private ToolStripMenuItem menuFileExit;
		private ToolStripMenuItem menuView;
		private ToolStripMenuItem menuViewFullScreen;
		private ToolStripMenuItem menuViewMarkerToolbar;
		private ToolStripMenuItem menuViewStatusBar;
		private ToolStripMenuItem menuRun;
		private ToolStripMenuItem menuRunRun;
		private ToolStripMenuItem menuRunResume;
		private ToolStripMenuItem menuRunAbort;
		private ToolStripSeparator toolStripSeparator4;
		private ToolStripMenuItem menuRunSingleSequence;
		private ToolStripMenuItem menuRunContinuous;
		private ToolStripMenuItem menuMarkers;
		private ToolStripMenuItem menuMarkersPeak;
		private ToolStripMenuItem menuMarkersNextPeak;
		private ToolStripMenuItem menuMarkersNextLeft;
		private ToolStripMenuItem menuMarkersNextRight;
		private ToolStripMenuItem menuMarkersNextLower;
		private ToolStripMenuItem menuMarkersNextHigher;
		private ToolStripMenuItem menuMarkersToCenter;
		private ToolStripMenuItem menuMarkersDefine;
		private ToolStripMenuItem menuSetup;
		private ToolStripMenuItem menuSetupDisplays;
		private ToolStripSeparator toolStripSeparator6;
		private ToolStripMenuItem menuSetupSettings;
		private ToolStripMenuItem menuSetupTrigger;
		private ToolStripMenuItem menuSetupAcquire;
		private ToolStripMenuItem menuSetupAnalysis;
		private ToolStripSeparator toolStripSeparatorBeforeAmplitude;
		private ToolStripMenuItem menuSetupAmplitude;
		private ToolStripMenuItem menuSetupConfigInOut;
		private ToolStripSeparator toolStripSeparatorAfterConfigInOut;
		private ToolStripMenuItem menuSetupPreset;
		private ToolStripMenuItem menuSetupAppPresets;

		private ToolStripMenuItem menuTools;
		private ToolStripMenuItem menuToolsSearch;
		private ToolStripSeparator toolStripSeparator9;
		private ToolStripMenuItem menuToolsAlignments;
		private ToolStripSeparator toolStripSeparatorAfterAlignments;
		private ToolStripMenuItem menuToolsDiagnostics;
        private ToolStripSeparator toolStripSeparatorAfterCalibration;
        private ToolStripMenuItem menuToolsInstallUpgrades;
		private ToolStripMenuItem menuToolsOptions;

		private ToolStripMenuItem menuWindow;
		private ToolStripMenuItem menuWindowCloseView;
		private ToolStripSeparator toolStripSeparator12;
		private ToolStripMenuItem menuWindowTileHorizontally;
		private ToolStripMenuItem menuWindowTileVertically;
		private ToolStripMenuItem menuWindowLockWindows;

		private ToolStripMenuItem menuHelp;
		private ToolStripMenuItem menuHelpUserManual;
		private ToolStripMenuItem menuHelpAbout;

		private Panel panelMarkerToolbar;
		private MarkerBar markerBar;
		private System.Drawing.Printing.PrintDocument printDocument;
		private System.Windows.Forms.SaveFileDialog saveFileDialog;
		private OpenFileDialog openFileDialog;
		private IProvideDiagnostics m_diagnosticsProvider;
        private IProvideCalibration m_calibrationProvider;
        private ToolStripMenuItem menuToolsCalibration;
		private ToolStripMenuItem menuWindowCascade;
		private Panel panelApplicationToolbar;
		private Button buttonDisplays;
		private CheckBox checkBoxMarkerToolbar;
		private RunButton buttonRun;
		private Panel panelControlPanelArea;
		private CheckBox buttonReplay;
		private CheckBox checkBoxSettings;
		private CheckBox checkBoxTrigger;
		private CheckBox checkBoxAcquire;
		private CheckBox checkBoxAnalyze;
		private CheckBox checkBoxAmplitude;
		private UnstackedTEC tecFrequency;
		private UnstackedTEC tecRefLev;
		private ToolStripMenuItem menuFileMeasurementDataInfo;
		private ToolStripMenuItem menuHelpPrintableOnlineHelp;
		private ToolStripMenuItem menuHelpReference;
		private ToolStripSeparator toolStripSeparator7;
		private ToolStripMenuItem menuHelpQuickStart;
		private ToolStripSeparator toolStripSeparator8;
		private ToolStripMenuItem menuReplay;
		private ToolStripMenuItem menuReplayCurrent;
		private ToolStripMenuItem menuReplayAll;
		private ToolStripMenuItem menuReplayFromSelected;
		private ToolStripMenuItem menuReplayFirst;
		private ToolStripMenuItem menuReplayPrevious;
		private ToolStripMenuItem menuReplayNext;
		private ToolStripMenuItem menuReplayLast;
		private ToolStripMenuItem menuReplayPause;
		private ToolStripMenuItem menuReplayStop;
		private ToolStripMenuItem menuReplaySelect;
		private ToolStripMenuItem menuReplayShowToolbar;
		private ToolStripSeparator toolStripSeparator10;
		private ToolStripSeparator toolStripSeparator5;
		private ReplayBar replayBar1;
		private Panel panelReplayToolbar;
		private ToolStripMenuItem menuViewReplayToolbar;
		private ToolStripMenuItem selectAllToolStripMenuItem;
		/// <summary>
		/// Set by OnKeyDown from the Ctrl state of the last key pressed and cleared by OnKeyUp.
		/// While it is true, OnKeyPress marks each character as handled.
		/// </summary>
		private bool controlKey = false;
		/// <summary>
		/// Backing delegate for AcqHistoryControlPanelDisplayChanged. The event accessors combine
		/// and remove handlers on it, and acquisitionHistoryControlPanel_IsDisplayedChanged invokes
		/// it.
		/// </summary>
		private EventHandler h;
		/// <summary>
		/// The Measurement panel that is currently installed: either the active view's own panel or
		/// blankControlPanel. ShowActiveMeasurementSettings swaps it, and ViewClosed clears it when
		/// the view that owns it closes.
		/// </summary>
		private ControlPanel measurementControlPanel = null;
		/// <summary>
		/// Stays null until InitializeAnalysis finds a source that creates a trigger setup UI. A
		/// null value hides the Setup &gt; Trigger item and makes Save on trigger do nothing.
		/// </summary>
		private ControlPanel triggerControlPanel = null;
		private AcquisitionControlPanel acquisitionControlPanel;
		private AmplitudeControlPanel amplitudeControlPanel;
		private AnalysisControlPanel analysisControlPanel;
		private SearchControlPanel searchControlPanel;
		private OptionsControlPanel optionsControlPanel;
		private HWSetupControlPanel hwSetupControlPanel;
		private MarkerSetupControlPanel markerSetupControlPanel;
		private MarkerTableControlPanel markerTableControlPanel;
		private AcqHistoryControlPanel acquisitionHistoryControlPanel;
		/// <summary>
		/// Extension of the last recalled file, including its dot, for example ".Setup". Recall
		/// uses it to preselect the matching filter next time.
		/// </summary>
		private string lastRecallExtension = null;
        private ToolStripMenuItem menuFileSaveOnTrigger;
        private ToolStripSeparator toolStripSeparator11;
        private ToolStripMenuItem menuFileAcquisitionDataInfo;
        private ToolStripMenuItem menuFileAcqSaveOptions;
		/// <summary>
		/// Backing field for WindowsLocked. The constructor sets it again through the property so
		/// the menu check and the Cascade item match it.
		/// </summary>
		private bool locked = true;

		// Note: Due to a build order dependency, this object must be created before 
		// it is referenced within this class.
		private ControlPanel blankControlPanel = new BlankControlPanel();
		/// <summary>
		/// Maps each ControlPanelType to its ControlPanelInfo. ListDictionary enumerates in
		/// insertion order, so SelectControlPanel visits panels in the order they were installed;
		/// the Trigger and Measurement panels come after the fixed ones.
		/// </summary>
		private ListDictionary controlPanelDictionary = new ListDictionary();

		/// <summary>
		/// Replaced by every CaptureScreen call. PrintPage and ScreenDump read it, so a capture
		/// must come before either of them.
		/// </summary>
		private Bitmap capturedScreenBitmap;
		/// <summary>
		/// Default for the "recall setup with data" choice. GetRestoreDataChoice passes it into the
		/// recall dialog and stores the user's answer back.
		/// </summary>
		private bool recallSetupWithData = true;
		/// <summary>
		/// Guard flag that ShowCalDiagsDialog sets while a calibration or diagnostics dialog is
		/// open.
		/// </summary>
		private bool showingCalDiags = false;
		/// <summary>
		/// Holds the event subscriptions made through helper.Add in the constructor and
		/// InitializeAnalysis. InitializeAnalysis initializes it and Dispose disposes it.
		/// </summary>
		IsdbNotifyHelper helper = new IsdbNotifyHelper ();
		StatusBar statusBar;
		/// <summary>
		/// Set only when the analysis parameters have an acquisition history provider. While it is
		/// null the Replay menu is hidden and Select all does nothing.
		/// </summary>
		IReAnalyze reanalysis;
		/// <summary>
		/// Last Run value seen by Run_ValueChanged.
		/// </summary>
		bool run = false;

		/// <summary>
		/// Filter descriptions for the Save As dialog. GetFilterDescription returns these same
		/// strings and ConvertFilterToAction compares against them ignoring case, so changing a
		/// text here changes all three places together.
		/// </summary>
		private static string s_setup = "Setup";
		private static string s_png = "Picture (PNG)";
		private static string s_jpg = "Picture (JPG)";
		private static string s_bmp = "Picture (BMP)";
		private static string s_results = "Results export (CSV)";
		private static string s_setupExport = "Measurement settings export (TXT)";


		/// <summary>
		/// Creates only the designer controls. No system is attached, and none of the panels,
		/// subscriptions or save filters from the other constructor exist.
		/// </summary>
		public AnalysisWindow()
		{
            this.InitializeComponent();
		}

		/// <summary>
		/// InitializeComponent must run first, because the helper subscriptions below use markerBar
		/// and replayBar1 and InstallControlPanel adds panels to panelControlPanelArea. The Trigger
		/// and Measurement panels are not installed here; InitializeAnalysis and
		/// ShowActiveMeasurementSettings add them later.
		/// </summary>
		public AnalysisWindow(ILancerSystem system, IFrontPanelDriver fp, CloseWindowDelegate closer)
			: base(system, fp, closer)
		{
			// Required for Windows Form Designer support
            this.InitializeComponent();

			// A preset received by the system closes the marker toolbar and every control panel
			// (see system_PresetReceived).
			helper.Add ((object)system, "PresetReceived", new EventHandler(system_PresetReceived), false);

			InitializeDebugMenu();

			// Initialize all of our control panels and install them
			WindowsLocked = true;
			// Each fixed panel is installed under its own type with its own IsDisplayedChanged
			// handler. That handler keeps the matching menu item, checkbox and LED in step with
			// the panel.
			acquisitionControlPanel = new AcquisitionControlPanel (system);
			InstallControlPanel (ControlPanelType.Acquisition, acquisitionControlPanel, new EventHandler (acquisitionControlPanel_IsDisplayedChanged));

			amplitudeControlPanel = new AmplitudeControlPanel (system);
			InstallControlPanel (ControlPanelType.Amplitude, amplitudeControlPanel, new EventHandler (amplitudeControlPanel_IsDisplayedChanged));

			analysisControlPanel = new AnalysisControlPanel ();
			InstallControlPanel (ControlPanelType.Analysis, analysisControlPanel, new EventHandler (analysisControlPanel_IsDisplayedChanged));				

			searchControlPanel = new SearchControlPanel();
			InstallControlPanel (ControlPanelType.Search, searchControlPanel, new EventHandler (searchControlPanel_IsDisplayedChanged));

			markerSetupControlPanel = new MarkerSetupControlPanel();
			InstallControlPanel (ControlPanelType.MarkerSetup, markerSetupControlPanel, new EventHandler (markerSetupControlPanel_IsDisplayedChanged));

			markerTableControlPanel = new MarkerTableControlPanel();
			InstallControlPanel (ControlPanelType.MarkerTable, markerTableControlPanel, new EventHandler (markerTableControlPanel_IsDisplayedChanged));

			optionsControlPanel = new OptionsControlPanel(system, this);
			InstallControlPanel (ControlPanelType.Options, optionsControlPanel, new EventHandler(optionsControlPanel_IsDisplayedChanged));

			hwSetupControlPanel = new HWSetupControlPanel(system);
			InstallControlPanel (ControlPanelType.HWSetup, hwSetupControlPanel, new EventHandler (hwSetupControlPanel_IsDisplayedChanged));

			acquisitionHistoryControlPanel = new AcqHistoryControlPanel ();
			InstallControlPanel (ControlPanelType.AcquisitionHistory, acquisitionHistoryControlPanel, new EventHandler (acquisitionHistoryControlPanel_IsDisplayedChanged));

			// The marker bar and replay bar report their own toggles and close buttons through
			// these named events, which feed SelectControlPanel, MarkerBarVisible and the global
			// replay-toolbar parameter.
			helper.Add ((object)markerBar, "ShowMarkerSetupChanged", new EventHandler(markerBar_ShowMarkerSetupChanged), false);
			helper.Add ((object)markerBar, "ShowMarkerTableChanged", new EventHandler(markerBar_ShowMarkerTableChanged), false);
			helper.Add ((object)markerBar, "MarkerBarClosed", new EventHandler(markerBar_MarkerBarClosed), false);
			helper.Add ((object)replayBar1, "ReplayBarClosed", new EventHandler (OnReplayBarClosed), false);

			// Each Tools item is shown only when some source offers that provider. The diagnostics
			// lookup caches its result and may open the diagnostics control at once if diagnostics
			// are already running.
			menuToolsAlignments.Visible = (GetSourceAlignmentProvider() != null);
			menuToolsCalibration.Visible = (GetSourceCalibrationProvider() != null);
			menuToolsDiagnostics.Visible = (GetSourceDiagnosticsProvider() != null);
			menuSetupConfigInOut.Visible = hwSetupControlPanel.Valid;
			// The ampersand makes "A" the menu mnemonic, followed by the product type reported by
			// ApplicationInformation.
			menuHelpAbout.Text = "&About " + ApplicationInformation.Info.ProductType;

			// Save as filters.
			saveFileDialog.Filter = s_setup + "|*.Setup|" + s_png + "|*.PNG|" + s_jpg + "|*.JPG|" + s_bmp + "|*.BMP|" + s_results + "|*.csv|" + s_setupExport + "|*.txt";
        }

		/// <summary>
		/// Disposes the notify helper first, then the designer container, then the menu. The menu
		/// is set to null so a second disposing call skips it.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				helper.Dispose ();

				if(components != null)
					components.Dispose();

				if(menu != null)
				{
					menu.Dispose();
					menu = null;
				}
			}

			// The handler is removed even when disposing is false, so the system never calls
			// ScreenDump on a disposed window.
			RemoveScreenDumpHandler(this.idChain);

			base.Dispose(disposing);
		}

		#region File menu handlers
		/// <summary>
		/// Recomputes whether Save is enabled. It is disabled only when the default save action is
		/// a trace save and FileExtensions gives no extension for it.
		/// </summary>
		private void menuFile_Popup(object sender, EventArgs e)
		{
			bool enableSaveButton = true;
			SaveAction action = FileNames.DefaultSaveAction;
			// Check to see if the default save is a trace file
			if (action == SaveAction.SaveTrace)
			{
				// An empty or null extension means there is no trace format to save, so Save is
				// disabled for a trace default.
				string ext = FileExtensions.ConvertActionToExtension(system, this.idChain, action, FileNames.DefaultImageFormat);
				if ((ext == string.Empty) || (ext == null))
				{
					enableSaveButton = false;
				}
			}

			this.menuFileSave.Enabled = enableSaveButton;
		}
		private void menuFileRecall_Click(object sender, EventArgs e)
		{
			Recall();
		}
		private void menuFileSave_Click(object sender, EventArgs e)
		{
			Save();
		}
		private void menuFileSaveAs_Click(object sender, EventArgs e)
		{
			SaveAs();
		}

		private void menuFileMeasurementDataInfo_Click(object sender, EventArgs e)
		{
			ShowMeasurementDataInfo();
		}

        /// <summary>
        /// Opens the acquisition history panel on its Info tab.
        /// </summary>
        private void menuFileAcquisitionDataInfo_Click(object sender, EventArgs e)
        {
            OpenAcquisitionHistoryControlPanelSelect(AcqHistoryControlPanelTab.Info, true);
        }

        /// <summary>
        /// Runs only when the trigger panel implements IProvideSaveOnTrigger; InitializeAnalysis
        /// shows this menu item only in that case. The trigger panel is shown first and then asked
        /// to open its save-on-trigger settings.
        /// </summary>
        private void menuFileSaveOnTrigger_Click(object sender, EventArgs e)
        {
            IProvideSaveOnTrigger sot = triggerControlPanel as IProvideSaveOnTrigger;
            if (sot != null)
            {
                SelectControlPanel(ControlPanelType.Trigger, true);
                sot.OpenSaveOnTrigger();
            }
        }

        /// <summary>
        /// Shows the Options panel and then switches it to its save page.
        /// </summary>
        private void menuFileAcqSaveOptions_Click(object sender, EventArgs e)
        {
            SelectControlPanel(ControlPanelType.Options, true);
            this.optionsControlPanel.ShowSavePage();
        }

    /// <summary>
    /// The window is captured before the preview opens so PrintPage has a bitmap. The catch block
    /// reports any failure in a dialog, so the controller is always restored afterwards.
    /// </summary>
    private void menuFilePrintPreview_Click(object sender, EventArgs e)
    {
      CaptureScreen();

      PrintPreviewDialog ppd = new PrintPreviewDialog();
      ppd.Document = printDocument;
      ppd.WindowState = FormWindowState.Maximized;
      // Mono's preview leaves its own controller on the document, so later prints would only preview.
      PrintController controller = printDocument.PrintController;

      try
      {
        ppd.ShowDialog();
      }
      catch (Exception ex)
      {
        ErrorDialog.Show(null, Severity.High, "Print Failure: " + ex.Message);
      }
      printDocument.PrintController = controller;
    }
    /// <summary>
    /// Captures the screen and then runs the print dialog path in Print.
    /// </summary>
    private void menuFilePrint_Click(object sender, EventArgs e)
    {
      CaptureScreen();
      Print();
    }
		private void menuFilePreset_Click(object sender, EventArgs e)
		{
			Preset();
		}
		private void menuFileAppPresets_Click(object sender, EventArgs e)
		{
			LoadAppPreset();
		}
		/// <summary>
		/// Exit shuts down the whole system, not just this window.
		/// </summary>
		private void menuFileExit_Click(object sender, EventArgs e)
		{
			system.Shutdown.ShutdownTheSystem();
		}
		#endregion

		#region View menu handlers
		/// <summary>
		/// Passes the opposite of the current check state; the SetFullScreenMode override then
		/// keeps the check mark in step.
		/// </summary>
		private void menuViewFullScreen_Click(object sender, EventArgs e)
		{
			this.SetFullScreenMode(!this.menuViewFullScreen.Checked);
		}

		protected override void SetFullScreenMode(bool enable)
		{
			base.SetFullScreenMode(enable);
			this.menuViewFullScreen.Checked = enable;
		}

		/// <summary>
		/// This item has CheckOnClick, so Checked already holds the new state when Click fires.
		/// Only the global parameter is written here. OnShowReplayToolbarChanged then updates both
		/// replay menu items and the toolbar panel.
		/// </summary>
		private void menuViewReplayToolbar_Click(object sender, EventArgs e)
		{
			ILancerSystem lancerSystem = Shared.RSASystem.System as ILancerSystem;
			lancerSystem.GlobalHIParameters.ShowReplayToolbar.Value = menuViewReplayToolbar.Checked;
		}

		/// <summary>
		/// The status bar exists only when InitializeAnalysis found a status bar provider.
		/// Otherwise this item is disabled, so the click cannot reach a null statusBar.
		/// </summary>
		private void menuViewStatusBar_Click(object sender, EventArgs e)
		{
			this.menuViewStatusBar.Checked = !this.menuViewStatusBar.Checked;
			this.statusBar.Visible = this.menuViewStatusBar.Checked;
			ResizeViews ();
		}
		#endregion

		#region Run menu handlers
		/// <summary>
		/// Flips the Run parameter. Run_ValueChanged then updates the check mark, the Replay menu
		/// and the run LED.
		/// </summary>
		private void menuRunRun_Click(object sender, EventArgs e)
		{
			ToggleRun ();
		}
		/// <summary>
		/// Setting Resume to true asks the analysis to continue; menuRun_Popup enables this item
		/// only while Run is false.
		/// </summary>
		private void menuRunResume_Click(object sender, EventArgs e)
		{
			IAnalysisParameters ap = this.GetAnalysisParameters();
			ap.Resume.Value = true;
		}
		/// <summary>
		/// Resume is offered only while the analysis is not running.
		/// </summary>
		private void menuRun_Popup(object sender, EventArgs e)
		{
			IAnalysisParameters ap = this.GetAnalysisParameters();
			this.menuRunResume.Enabled = !ap.Run.Value;
		}
		/// <summary>
		/// Setting Abort to true asks the analysis to stop the current run.
		/// </summary>
		private void menuRunAbort_Click(object sender, EventArgs e)
		{
			IAnalysisParameters ap = this.GetAnalysisParameters();
			ap.Abort.Value = true;
		}
		/// <summary>
		/// The check marks are set here straight away. FreeRun_ValueChanged sets them again from
		/// the parameter once the value changes, so both paths agree.
		/// </summary>
		private void menuRunSingleSequence_Click(object sender, EventArgs e)
		{
			this.menuRunSingleSequence.Checked = true;
			this.menuRunContinuous.Checked = false;

			IAnalysisParameters ap = this.GetAnalysisParameters();
			ap.FreeRun.Value = false;
		}
		private void menuRunContinuous_Click(object sender, EventArgs e)
		{
			this.menuRunSingleSequence.Checked = false;
			this.menuRunContinuous.Checked = true;

			IAnalysisParameters ap = this.GetAnalysisParameters();
			ap.FreeRun.Value = true;
		}
		#endregion

		#region Replay menu handlers
		/// <summary>
		/// CheckOnClick has already toggled the item. Checked opens the history panel on its Select
		/// tab, and unchecked hides the panel.
		/// </summary>
		private void menuReplaySelect_Click(object sender, EventArgs e)
		{
			this.OpenAcquisitionHistoryControlPanelSelect(AcqHistoryControlPanelTab.Select, this.menuReplaySelect.Checked);
		}
		/// <summary>
		/// Same path as the View menu's replay toolbar item: both write the one global parameter.
		/// </summary>
		private void menuReplayShowToolbar_Click(object sender, EventArgs e)
		{
			ILancerSystem lancerSystem = Shared.RSASystem.System as ILancerSystem;
			lancerSystem.GlobalHIParameters.ShowReplayToolbar.Value = menuReplayShowToolbar.Checked;
		}
		/// <summary>
		/// Does nothing when there is no acquisition history provider, because reanalysis is set
		/// only in that case.
		/// </summary>
		private void selectAllToolStripMenuItem_Click(object sender, EventArgs e)
		{
			if (null != this.reanalysis)
			{
				reanalysis.SelectAll ();
			}
		}
		#endregion

		#region Marker menu handlers
		/// <summary>
		/// Runs a peak search and then makes sure the marker toolbar showing the result is visible.
		/// </summary>
		private void menuMarkersPeak_Click(object sender, EventArgs e)
		{
			markerBar.PeakSearch();

			MarkerBarVisible = true;
		}
		private void menuViewMarkerToolbar_Click(object sender, EventArgs e)
		{
			this.MarkerBarVisible = !this.MarkerBarVisible;
		}
		private void menuMarkersNextLeft_Click(object sender, EventArgs e)
		{
			 markerBar.NextPeakLeft();
		}
		private void menuMarkersNextRight_Click(object sender, EventArgs e)
		{
			markerBar.NextPeakRight();
		}
		private void menuMarkersNextLower_Click(object sender, EventArgs e)
		{
			 markerBar.NextPeakLower();
		}
		private void menuMarkersNextHigher_Click(object sender, EventArgs e)
		{
			markerBar.NextPeakHigher();
		}
		private void menuMarkersToCenter_Click(object sender, EventArgs e)
		{
			 markerBar.MarkerToCenter();
		}
		/// <summary>
		/// Define Markers has no CheckOnClick, so the handler toggles it here.
		/// markerSetupControlPanel_IsDisplayedChanged then writes back the panel's real state.
		/// </summary>
		private void menuMarkersDefine_Click(object sender, EventArgs e)
		{
			menuMarkersDefine.Checked = !menuMarkersDefine.Checked;

			SelectControlPanel (ControlPanelType.MarkerSetup, menuMarkersDefine.Checked);
		}
		#endregion

		#region Setup menu handlers
		/// <summary>
		/// Visibility is re-evaluated each time the menu opens, because panel validity and the
		/// trigger panel can change after construction.
		/// </summary>
		private void menuSetup_DropDownOpening(object sender, EventArgs e)
		{
			bool enableAmplitude = (amplitudeControlPanel != null && amplitudeControlPanel.Valid);
			bool enableAcquire = (acquisitionControlPanel != null && acquisitionControlPanel.Valid);
			bool enableTrigger = (triggerControlPanel != null);

			this.menuSetupAmplitude.Visible = enableAmplitude;
			this.menuSetupAcquire.Visible = enableAcquire;
			this.menuSetupTrigger.Visible = enableTrigger;
		}
		private void menuSetupDisplays_Click(object sender, EventArgs e)
		{
			SelectMeasurements (); 
		}
		/// <summary>
		/// The Setup and Tools toggles all follow one pattern. The item's new check state asks
		/// SelectControlPanel to show or hide that panel type, and the panel's IsDisplayedChanged
		/// handler later corrects the check to the panel's actual state.
		/// </summary>
		private void menuSetupSettings_Click(object sender, EventArgs e)
		{
			menuSetupSettings.Checked = !menuSetupSettings.Checked;

			SelectControlPanel (ControlPanelType.Measurement, menuSetupSettings.Checked);
		}
		private void menuSetupTrigger_Click(object sender, EventArgs e)
		{
			menuSetupTrigger.Checked = !menuSetupTrigger.Checked;

			SelectControlPanel (ControlPanelType.Trigger, menuSetupTrigger.Checked);
		}
		private void menuSetupAcquire_Click(object sender, EventArgs e)
		{
			menuSetupAcquire.Checked = !menuSetupAcquire.Checked;

			SelectControlPanel (ControlPanelType.Acquisition, menuSetupAcquire.Checked);
		}
		private void menuSetupAnalysis_Click(object sender, EventArgs e)
		{
            this.menuSetupAnalysis.Checked = !this.menuSetupAnalysis.Checked;

			SelectControlPanel (ControlPanelType.Analysis, menuSetupAnalysis.Checked);
		}
		private void menuSetupAmplitude_Click(object sender, EventArgs e)
		{
			menuSetupAmplitude.Checked = !menuSetupAmplitude.Checked;

			SelectControlPanel (ControlPanelType.Amplitude, menuSetupAmplitude.Checked);
		}
		private void menuToolsSearch_Click(object sender, EventArgs e)
		{
            this.menuToolsSearch.Checked = !this.menuToolsSearch.Checked;

            SelectControlPanel (ControlPanelType.Search, menuToolsSearch.Checked);
		}
		private void menuSetupConfigInOut_Click(object sender, EventArgs e)
		{
			menuSetupConfigInOut.Checked = !menuSetupConfigInOut.Checked;

			SelectControlPanel (ControlPanelType.HWSetup, menuSetupConfigInOut.Checked);
		}
		private void menuSetupPreset_Click(object sender, EventArgs e)
		{
			Preset ();
		}
		private void menuSetupAppPresets_Click(object sender, EventArgs e)
		{
			LoadAppPreset ();
		}
		#endregion

		#region Tools menu handlers
		/// <summary>
		/// Not cached: every call asks the sources again for an alignment provider.
		/// </summary>
		private IProvideNormalizationSetupUI GetSourceAlignmentProvider ()
		{
			// Find an active source that can provide "alignments"
			return system.Sources.GetClassSetupUIObject (typeof (IProvideNormalizationSetupUI), null) as IProvideNormalizationSetupUI;
		}

		private IProvideDiagnostics GetSourceDiagnosticsProvider ()
		{
			// The provider is looked up once and cached. If diagnostics are already running at
			// that moment, the control is shown straight away; later show requests come through
			// ShowControl.
			if (this.m_diagnosticsProvider == null)
			{
                this.m_diagnosticsProvider = system.Sources.GetClassSetupUIObject (typeof (IProvideDiagnostics), null) as IProvideDiagnostics;
				if (this.m_diagnosticsProvider != null)
				{
					if (this.m_diagnosticsProvider.Running)
					{
						this.OnShowDiagnostics (null, EventArgs.Empty);
					}
					this.m_diagnosticsProvider.ShowControl += 
						new EventHandler (this.OnShowDiagnostics);
				}
			}
			return this.m_diagnosticsProvider;
		}

        private IProvideCalibration GetSourceCalibrationProvider()
        {
            if (this.m_calibrationProvider == null)
            {
                this.m_calibrationProvider = system.Sources.GetClassSetupUIObject(typeof(IProvideCalibration), null) as IProvideCalibration;
                if (this.m_calibrationProvider != null)
                {
                    // A calibration provider that is not enabled is discarded, so the menu stays
                    // hidden. Because the field stays null, the lookup is repeated on every call.
                    if (!this.m_calibrationProvider.Enabled)
                    {
                        this.m_calibrationProvider = null;
                    }
                    else
                    {
                        this.m_calibrationProvider.ShowControl +=
                            new EventHandler(this.OnShowCalibration);
                    }
                }
            }
            return this.m_calibrationProvider;
        }

		/// <summary>
		/// The alignment form is shown modally over this window; a null form from the provider
		/// shows nothing.
		/// </summary>
		private void menuToolsAlignments_Click(object sender, EventArgs e)
		{
			IProvideNormalizationSetupUI provider = this.GetSourceAlignmentProvider();
			if (provider != null)
			{
				Form normForm = provider.CreateUI ();
				if (normForm != null)
					normForm.ShowDialog(this);
			}
		}
		private void menuToolsOptions_Click(object sender, EventArgs e)
		{
			menuToolsOptions.Checked = !menuToolsOptions.Checked;

			SelectControlPanel (ControlPanelType.Options, menuToolsOptions.Checked);
		}
		/// <summary>
		/// Asks the provider to start extended diagnostics. The provider's ShowControl event,
		/// subscribed on first lookup, brings up the diagnostics UI.
		/// </summary>
		private void menuToolsDiagnostics_Click(object sender, EventArgs e)
		{
			IProvideDiagnostics iip = this.GetSourceDiagnosticsProvider();
			if (iip != null)
			{
                iip.RequestStart(DiagnosticsType.Extended);
			}
		}

        /// <summary>
        /// Calibration is requested only from an enabled provider, because
        /// GetSourceCalibrationProvider discards disabled ones.
        /// </summary>
        private void menuToolsCalibration_Click(object sender, EventArgs e)
        {
            IProvideCalibration icp = this.GetSourceCalibrationProvider();
            if (icp != null)
            {
                icp.RequestStart();
            }
        }

		/// <summary>
		/// Starts the upgrade wizard with this window's system and icon. The menu item is visible
		/// only when SetOptionKeyEnabled is set (see InitializeAnalysis).
		/// </summary>
		private void menuToolsInstallUpgrades_Click(object sender, EventArgs e)
		{
			InstallUpdgradeWizard wizard = new InstallUpdgradeWizard (this.system, this.Icon);
			wizard.Start ();
		}
		#endregion

		#region Window menu handlers
		/// <summary>
		/// This also stores the active child in the base activeView field. A child that is not an
		/// RSAView gives null and nothing is closed.
		/// </summary>
		private void menuWindowCloseView_Click(object sender, EventArgs e)
		{
			activeView = this.ActiveMdiChild as RSAView;
			if (activeView == null)
				return;

			activeView.RequestClose ();
			// The view's LocationChanged handler will callback to this.ViewClosed ().
		}

		/// <summary>
		/// The layout is stored in the base layout field before TileWindows runs; the vertical
		/// handler does the same.
		/// </summary>
		private void menuWindowTileHorizontally_Click(object sender, EventArgs e)
		{
			this.layout = MdiLayout.TileHorizontal;
			this.TileWindows (true, true);
		}
		private void menuWindowTileVertically_Click(object sender, EventArgs e)
		{
			this.layout = MdiLayout.TileVertical;
			this.TileWindows (true, true);
		}
		/// <summary>
		/// Cascade goes straight to LayoutMdi and is not stored in layout. WindowsLocked disables
		/// this item while views are locked.
		/// </summary>
		private void menuWindowCascade_Click(object sender, EventArgs e)
		{
			this.LayoutMdi (MdiLayout.Cascade);
		}
		private void menuWindowLockWindows_Click(object sender, EventArgs e)
		{
			this.WindowsLocked = !this.WindowsLocked;
		}

		/// <summary>
		/// Setting this updates the lock menu check, enables Cascade only when unlocked, and pushes
		/// the state to every RSAView child. Views added later get it in ViewAdded.
		/// </summary>
		protected bool WindowsLocked
		{
			get
			{
				return locked;
			}
			set
			{
				locked = value;
				this.menuWindowLockWindows.Checked = locked;
				this.menuWindowCascade.Enabled = !locked;

				RSAView VSAView;

				foreach (Form form in this.MdiChildren)
				{
					VSAView = form as RSAView;
					if (VSAView != null)
					{
						// The size is saved before the view's lock state changes and written back
						// afterwards, so toggling the lock does not change the view's size.
						Size size = VSAView.Size;
						VSAView.Locked = locked;
						VSAView.Size = size;
					}
				}
			}
		}
		#endregion

		#region Help menu handlers
		/// <summary>
		/// The help file is named after the running executable. For example, a process started from
		/// "Analyzer.exe" opens RSADirectory + "Analyzer.chm" through its associated viewer; if the
		/// file is missing, a message box is shown.
		/// </summary>
		private void menuHelpUserManual_Click(object sender, EventArgs e)
		{
			string ProgramName = Process.GetCurrentProcess().MainModule.FileName;
			string ProgramModuleName = Path.GetFileNameWithoutExtension(ProgramName);

			string RSA6100HelpFile;
			RSA6100HelpFile = RSASystem.RSADirectory +  ProgramModuleName+".chm";

			FileInfo fi = new FileInfo(RSA6100HelpFile);
			if(fi.Exists == true)
			{
				Process.Start(RSA6100HelpFile);
				return;
			}
			MessageBox.Show("Help File Not Found");
		}

		/// <summary>
		/// The PDF help files are opened by file association from RSADirectory; the Reference and
		/// Quick Start handlers follow the same pattern.
		/// </summary>
		private void menuHelpPrintableOnlineHelp_Click(object sender, EventArgs e)
		{
			string filename = RSASystem.RSADirectory + "Printable Online Help.pdf";
			if (File.Exists(filename))
			{
				Process.Start(filename);
				return;
			}
			MessageBox.Show("Help File Not Found");
		}

		private void menuHelpReference_Click(object sender, EventArgs e)
		{
			string filename = RSASystem.RSADirectory + "Reference.pdf";
			if (File.Exists(filename))
			{
				Process.Start(filename);
				return;
			}
			MessageBox.Show("Reference File Not Found");
		}

		private void menuHelpQuickStart_Click(object sender, EventArgs e)
		{
			string filename = RSASystem.RSADirectory + "Quick Start.pdf";
			if (File.Exists(filename))
			{
				Process.Start(filename);
				return;
			}
			MessageBox.Show("Reference File Not Found");
		}

		private void menuHelpAbout_Click(object sender, EventArgs e)
		{
			AboutRSA about = new AboutRSA(this.system);
			about.ShowDialog(this);
		}
		#endregion

		/// <summary>
		/// The Debug Window item is created in code and appended to the end of the Help menu, and
		/// only when debugging is enabled in the system options.
		/// </summary>
		private void InitializeDebugMenu()
		{
			if (system.Options.DebuggingEnabled)
			{
				ToolStripMenuItem debugWindow = new ToolStripMenuItem ();
				debugWindow.Enabled = true;
				debugWindow.Text = "Debug Window";
				debugWindow.Visible = true;
				debugWindow.Click += new EventHandler (menuDebugWindow_Click);
				this.menuHelp.DropDownItems.Add (debugWindow);
			}
		}

		/// <summary>
		/// The debug window is shown only when analysis parameters exist; it receives their
		/// results-consumed cells.
		/// </summary>
		private void menuDebugWindow_Click(object sender, EventArgs e)
		{
			IAnalysis analysis = system.Analyses.GetAnalysisInstance (this.idChain);
			DebugWindow debugWindow = new DebugWindow (analysis);
			IAnalysisParameters analysisParameters = GetAnalysisParameters ();
			if (analysisParameters != null)
			{
				debugWindow.SetResultsCells (analysisParameters.ResultsConsumedParameters);
				debugWindow.Show ();
			}
		}

		#region Keydown handler
		/// <summary>
		/// Handles the window's own Ctrl and Alt shortcuts before passing the key to the base. Most
		/// branches set Handled so the key goes no further.
		/// </summary>
		protected override void OnKeyDown(KeyEventArgs e)
		{
			// Ctrl+Q focuses the toolbar frequency control. Ctrl+Shift+Q instead opens the
			// Analysis panel on its frequency tab and selects the frequency control there.
			if ((e.KeyCode == Keys.Q) && e.Control)
			{
				e.Handled = true;
				if (e.Shift)
				{
					SelectControlPanel (ControlPanelType.Analysis, true);
					analysisControlPanel.ShowFrequencyTab ();
					analysisControlPanel.SelectFrequencyControl ();
				}
				else
				{
					tecFrequency.Focus ();
				}
			}
			else if ((e.KeyCode == Keys.N) && e.Control)
			{
				e.Handled = true;

				if (activeView == null)
					return;

				// The span keys act only on a view that implements ISupportFrontPanelSAButtons.
				// With Shift, the measurement settings panel is opened before the hold action.
				ISupportFrontPanelSAButtons sfpsab = activeView as ISupportFrontPanelSAButtons;
				if (sfpsab != null)
				{
					if (e.Shift)
					{
						SelectControlPanel (ControlPanelType.Measurement, true);
						sfpsab.SpanHold();
					}
					else
					{
						sfpsab.SpanPress();
					}
				}
				else
				{
					// With no front-panel button support on the view, focus returns to the window.
					this.Focus();
				}
			}
			else if ((e.KeyCode == Keys.L) && e.Control)
			{
				e.Handled = true;

				// Ctrl+L focuses the toolbar reference-level control; with Shift it opens the
				// Amplitude panel and selects its reference-level control.
				if (e.Shift)
				{
					SelectControlPanel (ControlPanelType.Amplitude, true);
					amplitudeControlPanel.SelectRefLevelControl ();
				}
				else
				{
					tecRefLev.Focus ();
				}
			}
			else if ((e.KeyCode == Keys.W) && e.Control)
			{
				if (activeView == null)
					return;

				// Ctrl+W follows the span pattern above with the bandwidth press and hold actions.
				ISupportFrontPanelSAButtons sfpsab = activeView as ISupportFrontPanelSAButtons;
				if (sfpsab != null)
				{
					if (e.Shift)
					{
						SelectControlPanel (ControlPanelType.Measurement, true);
						sfpsab.BWHold();
					}
					else
					{
						sfpsab.BWPress();
					}
				}
				else
				{
					this.Focus();
				}
			}
			else if ((e.KeyCode == Keys.OemPeriod) && e.Control)
			{
				e.Handled = true;

				// Ctrl+Period does the same as Markers > Peak: a peak search, then the marker
				// toolbar is shown.
				markerBar.PeakSearch();
				MarkerBarVisible = true;
			}
			else if ((e.KeyCode == Keys.Oemcomma) && e.Control)
			{
				e.Handled = true;

				// Ctrl+Comma moves to the next marker and makes sure the marker toolbar is
				// visible.
				this.markerBar.SelectNextMarker();
				this.MarkerBarVisible = true;
			}
			else if ((e.KeyCode == Keys.OemQuestion) && e.Control)
			{
				e.Handled = true;
				this.MarkerBarVisible = true;

				// The opposite of the Define Markers check is passed.
				// markerSetupControlPanel_IsDisplayedChanged keeps that check equal to the panel's
				// state, so this key toggles marker setup.
				SelectControlPanel (ControlPanelType.MarkerSetup, !menuMarkersDefine.Checked);
			}
			else if (e.KeyCode == Keys.Left && e.Alt)
			{
				e.Handled = true;
				// Alt+Left and Alt+Right move the marker to the next peak on that side, like the
				// Next Peak menu items.
				markerBar.NextPeakLeft();
			}
			else if (e.KeyCode == Keys.Right && e.Alt)
			{
				e.Handled = true;
				markerBar.NextPeakRight();
			}
      else if ((e.KeyCode == Keys.P) && e.Alt && e.Control)
      {
        // Ctrl+Alt+P prints with printDocument's current printer settings and no print dialog.
        // Failures are shown in an error dialog instead of being thrown.
        CaptureScreen();

        try
        {
          printDocument.Print();
        }
        catch (Exception ex)
        {
          ErrorDialog.Show(null, Severity.High, "Print Failure: " + ex.Message);
        }
      }

			base.OnKeyDown(e);
			// The Ctrl state is remembered so that OnKeyPress can swallow the character produced
			// by a Ctrl shortcut. It is cleared in OnKeyUp.
			this.controlKey = e.Control;
		}

		/// <summary>
		/// Assumes the analysis parameters exist; the Run value is flipped directly.
		/// </summary>
		private void ToggleRun ()
		{
			IAnalysisParameters analysisParameters = GetAnalysisParameters ();
			analysisParameters.Run.Value = !analysisParameters.Run.Value;
		}

		protected override void OnKeyPress (KeyPressEventArgs e)
		{
			if (this.controlKey)
			{
				e.Handled = true;
			}

			base.OnKeyPress (e);
		}

		/// <summary>
		/// The base handler runs first and the Ctrl flag is cleared afterwards, so the key-up path
		/// still sees the flag.
		/// </summary>
		protected override void OnKeyUp (KeyEventArgs e)
		{
			base.OnKeyUp (e);
			this.controlKey = false;
		}
		#endregion

		#region Checkbox event handlers

		/// <summary>
		/// The checkbox drives MarkerBarVisible. That setter writes the checkbox back only when
		/// visibility changes, so this handler does not re-enter.
		/// </summary>
		private void checkBoxMarkerToolbar_CheckedChanged(object sender, EventArgs e)
		{
			this.MarkerBarVisible = this.checkBoxMarkerToolbar.Checked;
		}

		#endregion
		private void buttonMeasure_Click(object sender, EventArgs e)
		{
			this.SelectMeasurements ();
		}

		private void SelectMeasurements ()
		{
			// The using block disposes the dialog. OK applies the selection, Ignore loads an
			// application preset, and any other result changes nothing.
			using (SelectDisplaysForm selectDisplays = new SelectDisplaysForm (this.system, this.idChain))
			{
                selectDisplays.Icon = this.Icon;
				DialogResult result = selectDisplays.ShowDialog ();
				if (result == DialogResult.OK)
				{
					// Get the new list of selected measurements
					// Get the original list of selected measurements
					// remove measurements that occur in the original that are not in the new
					// add measurements that don't occur in the original that do occur in the new
                    IAnalysis analysis = system.Analyses.GetAnalysisInstance (this.idChain);
					string analysisType = analysis.Info.AnalysisType;
					IAnalysisChainParameter analysisChain = system.AnalysisChains.GetAnalysisChain (this.idChain);
					StringCollection removeCollection = new StringCollection ();
					StringCollection addCollection = new StringCollection ();
					StringCollection originalCollection = new StringCollection ();
					originalCollection.AddRange (analysisChain.MeasurementViews);
					StringCollection newCollection = new StringCollection ();
					newCollection.AddRange (selectDisplays.SelectedMeasurementViews);
					// Each loop's collection name is the reverse of what it holds.
					// removeCollection gets views that are new, and addCollection gets views that
					// are gone. The transaction below then calls RequestAddMeasurementView on
					// removeCollection and RequestRemoveMeasurementView on addCollection, so the
					// net effect matches the user's selection.
					foreach (string measurementView in newCollection)
					{
						if (!originalCollection.Contains (measurementView))
						{
							removeCollection.Add (measurementView);
						}
					}
					foreach (string measurementView in originalCollection)
					{
						if (!newCollection.Contains (measurementView))
						{
							addCollection.Add (measurementView);
						}
					}

					// All the add and remove requests are made inside one ISDB transaction.
					using (ITransaction transaction = system.ISDB.BeginTransaction())
					{
						// Example: original views {A, B} and selection {B, C} give
						// removeCollection {C} and addCollection {A}, so C is added, A is removed
						// and B is left alone.
						foreach (string measurementView in removeCollection)
						{
							analysisChain.RequestAddMeasurementView (measurementView, false);
						}
						foreach (string measurementView in addCollection)
						{
							analysisChain.RequestRemoveMeasurementView (measurementView, false);
						}
					}
				}
				else if(result == DialogResult.Ignore) 
				{
					LoadAppPreset ();
				}
			}
		}

        /// <summary>
        /// The sender is the Run parameter. While running, the Replay menu is disabled; the Run
        /// menu check and, when a front panel exists, its run LED follow the value.
        /// </summary>
        private void Run_ValueChanged(object sender, EventArgs e)
        {
			this.run = ((IBooleanParameter)sender).Value;
			this.menuReplay.Enabled = !this.run;
			this.menuRunRun.Checked = this.run;
            if (fp != null)
            {
                this.fp.RunLED = this.run;
            }
        }

        /// <summary>
        /// Keeps Single Sequence and Continuous checked as opposites, following FreeRun.
        /// </summary>
        private void FreeRun_ValueChanged(object sender, EventArgs e)
        {
            IBooleanParameter freeRun = sender as IBooleanParameter;
            this.UpdateFreerunMenuItems(freeRun.Value);
        }

        private void UpdateFreerunMenuItems(bool freerun)
        {
            this.menuRunSingleSequence.Checked = !freerun;
            this.menuRunContinuous.Checked = freerun;
        }

        /// <summary>
        /// When an IsDisplayedChanged handler writes this checkbox, this handler runs again with
        /// the panel's current state. SelectControlPanel returns early for a hide of a panel that
        /// is already hidden. The other toolbar checkboxes below work the same way.
        /// </summary>
        private void checkBoxSettings_CheckedChanged(object sender, EventArgs e)
        {
            SelectControlPanel(ControlPanelType.Measurement, this.checkBoxSettings.Checked);
        }

        private void checkBoxTrigger_CheckedChanged(object sender, EventArgs e)
        {
            SelectControlPanel(ControlPanelType.Trigger, this.checkBoxTrigger.Checked);
        }

        private void checkBoxAcquire_CheckedChanged(object sender, EventArgs e)
        {
            SelectControlPanel(ControlPanelType.Acquisition, this.checkBoxAcquire.Checked);
        }

        private void checkBoxAmplitude_CheckedChanged(object sender, EventArgs e)
        {
            SelectControlPanel(ControlPanelType.Amplitude, this.checkBoxAmplitude.Checked);
        }

        private void checkBoxAnalyze_CheckedChanged(object sender, EventArgs e)
        {
            SelectControlPanel(ControlPanelType.Analysis, this.checkBoxAnalyze.Checked);
        }

		public override Shared.Identifier AnalysisChainID
		{
			get
			{
				return base.AnalysisChainID;
			}
			set
			{
				// The screen-dump handler is moved from the old chain ID to the new one, so only
				// the current chain calls back into ScreenDump.
				RemoveScreenDumpHandler(this.idChain);
				base.AnalysisChainID = value;
				AddScreenDumpHandler(value);
			}
		}

		/// <summary>
		/// Does nothing while no chain ID is assigned, such as during Dispose before any chain was
		/// set.
		/// </summary>
		private void RemoveScreenDumpHandler(Shared.Identifier analysisId)
		{
			if (analysisId != null)
			{
				IRSASystemInternal system = this.system as IRSASystemInternal;
				system.RemoveScreenDumpHandler(analysisId, new ScreenDumpDelegate(ScreenDump));
			}
		}
        
		private void AddScreenDumpHandler(Shared.Identifier analysisId)
		{
			if (analysisId != null)
			{
				IRSASystemInternal system = this.system as IRSASystemInternal;
				system.SetScreenDumpHandler(analysisId, new ScreenDumpDelegate(ScreenDump));
			}
		}
		
        #region Initialize analysis parameters
		/// <summary>
		/// Returns without calling the base when the chain cannot be found. Otherwise it binds the
		/// controls and panels to this chain's parameters, subscribes the parameter handlers,
		/// builds the status bar, trigger panel and replay wiring, initializes the helper, and
		/// finally calls the base.
		/// </summary>
		protected override void InitializeAnalysis()
		{
			IAnalysisChainParameter analysisChain = this.system.AnalysisChains.GetAnalysisChain (this.idChain);
			if (analysisChain == null)
				return;

			ILancerAnalysisParameters analysisParameters = this.GetAnalysisParameters ();

			// The toolbar frequency and reference-level controls and the Run button edit these
			// parameters directly.
			tecFrequency.Parameter = analysisParameters.MeasurementFrequency;
			tecRefLev.Parameter = analysisParameters.RFReferenceLevel;
			this.buttonRun.Parameter = analysisParameters.Run;
			// The final true argument differs from the false used for the named-event
			// subscriptions in the constructor. The parameter subscriptions use the IDisposed2
			// form.
			this.helper.Add((IDisposed2)analysisParameters.Run, new System.EventHandler(this.Run_ValueChanged), true);
			this.helper.Add((IDisposed2)analysisParameters.FreeRun, new EventHandler(this.FreeRun_ValueChanged), true);
			markerTableControlPanel.Markers = analysisParameters.Markers;
			markerSetupControlPanel.AnalysisParameters = analysisParameters;

			markerBar.Parameters = analysisParameters;

			// Status bar support is optional. Without a provider, the View > Status Bar item is
			// disabled and unchecked.
			IProvideStatusBar provider = this.system.Sources.GetClassSetupUIObject (typeof (IProvideStatusBar), null) as IProvideStatusBar;
			if (provider != null)
			{
				this.statusBar = provider.CreateStatusBar (this.idChain);
				// The status bar is added to this window's controls, and the views are resized so
				// they do not sit under it.
				this.Controls.Add (this.statusBar);
				this.menuViewStatusBar.Checked = true;
				this.ResizeViews ();
			}
			else
			{
				this.menuViewStatusBar.Enabled = false;
				this.menuViewStatusBar.Checked = false;
			}

			analysisControlPanel.AnalysisParameters = analysisParameters;
			searchControlPanel.SearchSystem = analysisParameters.SearchSystem;

			acquisitionControlPanel.AnalysisChain = analysisChain;
			amplitudeControlPanel.AnalysisChain = analysisChain;

			// Set up checkboxAmplitude to only be visible when the amplitudeControlPanel->Valid
			helper.Add ((object)amplitudeControlPanel, "ValidChanged", this.OnAmplitudeControlPanelValidChanged, false);
			// The handler is called once now to set the starting visibility, because ValidChanged
			// reports only later changes; the same is done for the acquisition panel.
			this.OnAmplitudeControlPanelValidChanged (null, EventArgs.Empty);

			// Set up checkboxAcquire to only be visible when the acquisitionControlPanel->Valid
			helper.Add ((object)acquisitionControlPanel, "ValidChanged", this.OnAcquisitionControlPanelValidChanged, false);
			this.OnAcquisitionControlPanelValidChanged (null, EventArgs.Empty);

			this.menuToolsInstallUpgrades.Visible = ((IRSASystemInternal)this.system).SetOptionKeyEnabled;

			// Each separator is shown only when an item beside it can be shown, which avoids empty
			// separator groups in the Setup and Tools menus.
			this.toolStripSeparatorAfterConfigInOut.Visible = this.amplitudeControlPanel.Valid || this.hwSetupControlPanel.Valid;
			this.toolStripSeparatorAfterAlignments.Visible = this.GetSourceAlignmentProvider () != null;
            this.toolStripSeparatorAfterCalibration.Visible = this.GetSourceCalibrationProvider() != null || this.GetSourceDiagnosticsProvider() != null;

            #region Trigger control panel
                        
			// Remove the old control panel if it exists.
			if (triggerControlPanel != null)
			{
				// When a trigger panel exists from an earlier call, it is uninstalled and disposed
				// first, so the Trigger type can be installed again.
				UninstallControlPanel (ControlPanelType.Trigger);
                triggerControlPanel.Dispose();
				triggerControlPanel = null;
			}

			// Only the first source that offers a trigger setup UI is used. Once one is found the
			// loop stops, even if that source returned a null panel.
			int count = analysisChain.Sources.Length;
			bool triggerControlPanelFound = false;
			for (int i = 0; i < count; i ++)
			{
				// We should get trigger parameters for only the primary source.
				if(triggerControlPanelFound) 
				{
					break;
				}

				Identifier id = analysisChain.Sources[i].Identifier;

				// Ask the source for a trigger setup UI...
				object o = this.system.Sources.GetInstanceSetupUIObject (typeof (IProvideTriggerSetupUI), id);
				if (o != null)
				{

					IProvideTriggerSetupUI providerUI = o as IProvideTriggerSetupUI;
					if (providerUI != null)
					{
						// Get the control panel from the unknown source...
						triggerControlPanel = providerUI.CreateTriggerSetupUI (this.idChain, this);
						if (triggerControlPanel != null)
						{
							// Add it to the control panel list
							InstallControlPanel (ControlPanelType.Trigger, triggerControlPanel, new EventHandler (triggerControlPanel_IsDisplayedChanged));
							// Save on trigger appears only when the created trigger panel supports
							// it.
							menuFileSaveOnTrigger.Visible = (triggerControlPanel is IProvideSaveOnTrigger);
						}

						triggerControlPanelFound = true;
					}
				}
			}

			// The Trig checkbox follows whether a provider was found, not whether it produced a
			// panel.
			checkBoxTrigger.Visible = triggerControlPanelFound;

			if (analysisParameters.AcquisitionHistoryProvider != null)
			{
				replayBar1.AnalysisParameters = analysisParameters;
				replayBar1.Window = this;
				// The replay bar receives the replay menu items and the toolbar Replay checkbox,
				// so it drives their state; this window wires Click handlers only for Select,
				// Select all and Show toolbar.
				replayBar1.SetMenuItems (this.menuReplayStop, this.menuReplayPause, this.menuReplayAll, this.menuReplayCurrent, this.menuReplayFirst, this.menuReplayLast, this.menuReplayNext, this.menuReplayPrevious, this.buttonReplay);
				this.reanalysis = analysisParameters as IReAnalyze;
				acquisitionHistoryControlPanel.Parameters = analysisParameters;
				// Replay toolbar visibility comes from a global parameter shared by every window;
				// OnShowReplayToolbarChanged applies it here.
				this.helper.Add ((IDisposed2)(Shared.RSASystem.System as ILancerSystem).GlobalHIParameters.ShowReplayToolbar, new EventHandler(OnShowReplayToolbarChanged), true);

				menuFileAcquisitionDataInfo.Visible = true;
				menuFileAcqSaveOptions.Visible = true;
			}

			// The Replay menu exists only when the parameters support reanalysis.
			this.menuReplay.Visible = this.reanalysis != null;

			#endregion

			// helper.Initialize runs after every subscription has been added, just before the base
			// initialisation.
			helper.Initialize ();

			base.InitializeAnalysis ();
		}
		#endregion

		protected override void ReflectActiveStateOfAnalysis ()
		{
			// Only the chain that is currently active can be run or aborted from this window's
			// menu.
			bool isActive = (this.system.AnalysisChains.ActiveAnalysis == this.idChain);

			try
			{
				// Any exception while setting these items is swallowed, and the base method still
				// runs.
				this.menuRunRun.Enabled = isActive;
				this.menuRunAbort.Enabled = isActive;
			}
			catch
			{
			}

			base.ReflectActiveStateOfAnalysis ();
		}

		protected override void OnLoad(EventArgs e)
		{
			// The window is maximized before the base load logic runs.
			this.WindowState = FormWindowState.Maximized;
			base.OnLoad (e);
		}

		private void system_PresetReceived (object sender, EventArgs e)
		{
			// Presets can arrive on another thread, so the handler re-runs itself on the UI thread
			// before it touches any controls.
			if (this.InvokeRequired)
			{
				this.Invoke (new EventHandler (this.system_PresetReceived), sender, e);
				return;
			}
			// A preset hides the marker toolbar and every control panel, leaving the window in its
			// plain state.
			this.MarkerBarVisible = false;
			this.TurnOffAllControlPanels ();
		}

		/// <summary>
		/// The override has an empty body, so this window shows no closing notification.
		/// </summary>
		protected override void ShowClosingNotification ()
		{
		}

        private void OnAmplitudeControlPanelValidChanged( object sender, EventArgs e)
        {
            // The Ampl checkbox is shown only while the amplitude panel reports itself valid; the
            // acquisition handler below does the same for Acq.
            this.checkBoxAmplitude.Visible = this.amplitudeControlPanel.Valid;
        }
        private void OnAcquisitionControlPanelValidChanged( object sender, EventArgs e)
        {
            this.checkBoxAcquire.Visible = this.acquisitionControlPanel.Valid;
        }

		/// <summary>
		/// This is the only place that applies the global replay-toolbar value to the UI. Both menu
		/// items and the replay bar's close event only write the parameter.
		/// </summary>
		private void OnShowReplayToolbarChanged (object o, EventArgs e)
		{
			ILancerSystem lancerSystem = Shared.RSASystem.System as ILancerSystem;
			bool value = lancerSystem.GlobalHIParameters.ShowReplayToolbar.Value;
			this.menuReplayShowToolbar.Checked = value;
			this.menuViewReplayToolbar.Checked = value;
			this.panelReplayToolbar.Visible = value;
			ResizeViews ();
		}

		protected override void ViewAdded(RSAView view)
		{
			base.ViewAdded (view);

			// A new view takes the window's current lock state.
			view.Locked = this.locked;

			// Adds the measurement to the Marker bar list of measurements that support markers at fullscreen span
			this.markerTableControlPanel.AddMeasurement (MeasurementViewParser.MeasurementIdentifier (view.MeasurementView));

			Plot plot = this.FindPlotControl (view);
			if (plot != null)
			{
				// Selecting a marker on the view's plot shows the marker toolbar; ViewClosed
				// removes this handler again.
				plot.MarkerSelected += new EventHandler(plot_MarkerSelected);
			}

			// Adding a view closes every control panel and the marker toolbar.
			TurnOffAllControlPanels ();
			this.MarkerBarVisible = false;
		}
		protected override void ViewClosed (RSAView view)
		{
			// The view's measurement leaves the marker table before anything else is torn down.
			markerTableControlPanel.RemoveMeasurement (MeasurementViewParser.MeasurementIdentifier (view.MeasurementView));

			TurnOffAllControlPanels ();
			this.MarkerBarVisible = false;

			Plot plot = this.FindPlotControl (view);
			if (plot != null)
			{
				plot.MarkerSelected -= new EventHandler(plot_MarkerSelected);
			}

			// The measurement panel is uninstalled only when it belongs to the view that is
			// closing. Another view's panel stays in place.
			if (this.measurementControlPanel == view.MeasurementControlPanel)
			{
				UninstallControlPanel (ControlPanelType.Measurement);
				this.measurementControlPanel = null;
			}

			// The base runs last, after this window has released everything tied to the view.
			base.ViewClosed (view);
		}

		protected override void ShowActiveMeasurementSettings ()
		{
			base.ShowActiveMeasurementSettings ();

			ControlPanel thisMeasurementControlPanel = null;
			if (activeView != null)
			{
				thisMeasurementControlPanel = activeView.MeasurementControlPanel;
			}

			if (thisMeasurementControlPanel == null)
				thisMeasurementControlPanel = this.blankControlPanel;

			// The measurement panel is swapped only when the active view's panel changes. The new
			// panel inherits the old one's visibility, so an open settings panel stays open across
			// a view change. With no active view, the blank panel stands in.
			if (thisMeasurementControlPanel != measurementControlPanel)
			{
				if (measurementControlPanel != null)
				{
					// Remove the old one.
					UninstallControlPanel (ControlPanelType.Measurement);

					// Copy the visibility from the old to the new.
					thisMeasurementControlPanel.Visible = measurementControlPanel.Visible;
				}

				measurementControlPanel = thisMeasurementControlPanel;
				InstallControlPanel (ControlPanelType.Measurement, measurementControlPanel, new EventHandler (measurementControlPanel_IsDisplayedChanged));
			}

			// The marker bar, marker setup and marker table follow the active view. With no active
			// view, the marker table gets a null measurement identifier.
			markerBar.ActiveView = this.activeView;
			markerSetupControlPanel.ActiveView = this.activeView;

			string measurementIdentifier = null;
			if (activeView != null)
			{
				measurementIdentifier = activeView.MeasurementInformation.MeasurementIdentifier;
			}
			markerTableControlPanel.SetActiveMeasurement (measurementIdentifier);
		}

		/// <summary>
		/// Returns null for a null control or when no Plot lies anywhere in the tree.
		/// </summary>
		private Plot FindPlotControl (Control c)
		{
			if (c == null)
			{
				return null;
			}
			// The first Plot found depth-first is returned. Subplot instances are skipped, and the
			// search continues into their children.
			foreach (Control child in c.Controls)
			{
				if ((child is Plot) && !(child is Subplot))
				{
					return child as Plot;
				}
				else
				{
					if (child.Controls != null)
					{
						Plot plot = FindPlotControl (child);
						if (plot != null)
						{
							return plot;
						}
					}
				}
			}
			return null;
		}

		private void plot_MarkerSelected (object sender, EventArgs e)
		{
			this.MarkerBarVisible = true;
		}

		/// <summary>
		/// The getter reads the menu check, while the setter compares against the panel's Visible.
		/// The setter writes both, so the two stay equal.
		/// </summary>
		public bool MarkerBarVisible
		{
			get
			{
				return this.menuViewMarkerToolbar.Checked;
			}

			set
			{
				// The setter returns early when visibility is unchanged, so the menu item and
				// checkbox are never set twice and their CheckedChanged handlers do not loop back
				// into this setter.
				if (this.panelMarkerToolbar.Visible == value)
					return;
				
				this.panelMarkerToolbar.Visible = value;
				this.checkBoxMarkerToolbar.Checked = value;
				this.menuViewMarkerToolbar.Checked = value;
				this.ResizeViews ();
			}
		}

		/// <summary>
		/// The marker bar's own toggles open or close the marker setup and marker table panels.
		/// </summary>
		private void markerBar_ShowMarkerSetupChanged (object sender, EventArgs e)
		{
			this.SelectControlPanel (ControlPanelType.MarkerSetup, this.markerBar.ShowMarkerSetup);
		}

		private void markerBar_ShowMarkerTableChanged (object sender, EventArgs e)
		{
			this.SelectControlPanel (ControlPanelType.MarkerTable, this.markerBar.ShowMarkerTable);
		}

		private void markers_ActiveMarkerChanged (object sender, EventArgs e)
		{
			this.MarkerBarVisible = true;
		}

		private void markerBar_MarkerBarClosed (object sender, EventArgs e)
		{
			this.MarkerBarVisible = false;
		}

		/// <summary>
		/// Returns null without an active view. Otherwise it returns the active marker's marker for
		/// the active view's measurement.
		/// </summary>
		private IMeasurementMarkerParameter GetActiveMarker()
		{

			if (activeView == null)
				return null;

			IAnalysisParameters ap = GetAnalysisParameters ();
			string measurementIdentifier = MeasurementViewParser.MeasurementIdentifier (activeView.MeasurementView);
			IMarkers markers = ap.Markers;
			// If no marker is active, the reference marker is enabled and activated first, so
			// ActiveMarker is not null when it is used below.
			if (markers.ActiveMarker == null)
			{
				markers.ReferenceMarker.Enabled = true;
				markers.ReferenceMarker.Activate ();
			}

			return markers.ActiveMarker.GetMeasurementMarker (measurementIdentifier);
		}

		private void OnReplayBarClosed (object sender, EventArgs e)
		{
			// Closing the replay bar clears the global parameter, which hides the toolbar in
			// OnShowReplayToolbarChanged.
			ILancerSystem lancerSystem = Shared.RSASystem.System as ILancerSystem;
			lancerSystem.GlobalHIParameters.ShowReplayToolbar.Value = false;
		}

		/// <summary>
		/// The accessors take the lock on this object because subscribers may add or remove
		/// handlers from other threads. Raising the event reads h without the lock.
		/// </summary>
		public event EventHandler AcqHistoryControlPanelDisplayChanged
		{
			add
			{
				Monitor.Enter(this);
				try
				{
					h = (EventHandler)Delegate.Combine(h, value);
				}
				finally
				{
					Monitor.Exit(this);
				}
			}
			remove
			{
				Monitor.Enter(this);
				try
				{
					h = (EventHandler)Delegate.Remove(h, value);
				}
				finally
				{
					Monitor.Exit(this);
				}
			}
		}

		/// <summary>
		/// Reports the history panel's IsDisplayed value.
		/// </summary>
		public bool AcqHistoryControlPanelDisplayed
		{
			get
			{
				return this.acquisitionHistoryControlPanel.IsDisplayed;
			}
		}

		/// <summary>
		/// Opens the measurement settings panel, which closes any other open panel.
		/// </summary>
		public void OpenMeasurementControlPanel()
		{
			SelectControlPanel (ControlPanelType.Measurement, true);
		}

		public void OpenAcquisitionHistoryControlPanelSelect (AcqHistoryControlPanelTab tab, bool display)
		{
			// The tab is switched before the panel is shown or hidden; with display false, the tab
			// still changes.
			switch (tab)
			{
				case AcqHistoryControlPanelTab.Select :
					this.acquisitionHistoryControlPanel.ShowSelectTab ();
					break;
				case AcqHistoryControlPanelTab.Info :
					this.acquisitionHistoryControlPanel.ShowInfoTab ();
					break;
			}
			SelectControlPanel (ControlPanelType.AcquisitionHistory, display);
		}

		public enum AcqHistoryControlPanelTab
		{
			Select,
			Info
		}

		/// <summary>
		/// Every value except None names one installed slot. None matches no key, so
		/// TurnOffAllControlPanels uses it to turn every panel off.
		/// </summary>
		enum ControlPanelType
		{
			Measurement,
			Trigger,
			Search,
			Acquisition,
			Analysis,
			Amplitude,
			Options,
			HWSetup,
			MarkerSetup,
			MarkerTable,
			AcquisitionHistory,
			None
		}

		/// <summary>
		/// Keeps the exact handler passed at install time next to its panel, so
		/// UninstallControlPanel can unsubscribe that same instance.
		/// </summary>
		private class ControlPanelInfo
		{
			private ControlPanel panel;
			private EventHandler isDisplayedChanged;

			public ControlPanelInfo (ControlPanel panel, EventHandler isDisplayedChanged)
			{
				this.panel = panel;
				this.isDisplayedChanged = isDisplayedChanged;
			}
			public ControlPanel Panel
			{
				get
				{
					return this.panel;
				}
			}
			public EventHandler IsDisplayedChanged
			{
				get
				{
					return this.isDisplayedChanged;
				}
			}
		}

		private void InstallControlPanel (ControlPanelType type, ControlPanel cp, EventHandler isDisplayedChanged)
		{
			// A panel type may be installed only once. ListDictionary.Add throws on a duplicate
			// key, so the old panel must be uninstalled before a new one of the same type is
			// installed.
			cp.Dock = DockStyle.Fill;
			// Every installed panel sits in panelControlPanelArea, docked to fill it;
			// SelectControlPanel sets IsDisplayed to decide which one shows.
			this.panelControlPanelArea.Controls.Add (cp);
			cp.ControlPanelClosed += new EventHandler(ControlPanelClosed);
			cp.IsDisplayedChanged += isDisplayedChanged;
			ControlPanelInfo cpi = new ControlPanelInfo (cp, isDisplayedChanged);
			controlPanelDictionary.Add (type, cpi);
		}

		/// <summary>
		/// The ListDictionary indexer returns null for a type that is not installed, so
		/// uninstalling a missing type does nothing.
		/// </summary>
		private void UninstallControlPanel (ControlPanelType type)
		{
			ControlPanelInfo cpi = controlPanelDictionary [type] as ControlPanelInfo;
			if (cpi != null)
			{    
				panelControlPanelArea.Controls.Remove (cpi.Panel); 
                // The area is laid out again right after the panel leaves it.
                panelControlPanelArea.PerformLayout();
				cpi.Panel.ControlPanelClosed -= new EventHandler(ControlPanelClosed);
				// The handler instance stored at install time is removed here. A fresh delegate to
				// the same method would also match, but keeping the original covers lambdas and
				// other handlers.
				cpi.Panel.IsDisplayedChanged -= cpi.IsDisplayedChanged;
				controlPanelDictionary.Remove (type);
			}
		}

		/// <summary>
		/// Example: with Measurement showing, (Trigger, true) sets Measurement off and Trigger on,
		/// sizes the area to the trigger panel, and leaves the already visible area shown.
		/// (Trigger, false) while Trigger shows turns all panels off and hides the area. The guard
		/// checks the panel's Visible property, not IsDisplayed.
		/// </summary>
		private void SelectControlPanel (ControlPanelType type, bool display)
		{
			// A request to hide a panel that is not installed or already hidden returns early.
			// Without this, hiding one panel would also close whichever other panel is showing.
			if (type != ControlPanelType.None)
			{
				if (!display)
				{
					ControlPanelInfo cp = controlPanelDictionary [type] as ControlPanelInfo;
					if ((cp == null) || (!cp.Panel.Visible))
					{
						return;
					}
				}
			}

			ControlPanel panelToShow = null;

			// Iterate throught the loop to set or clear the visibility of the control panels
			ControlPanelInfo cpi;
			foreach (DictionaryEntry de in controlPanelDictionary)
			{
				cpi = de.Value as ControlPanelInfo;
				// Only the requested type can end up displayed; every other installed panel is
				// turned off. With type None, every panel is turned off.
				cpi.Panel.IsDisplayed = ((ControlPanelType)(de.Key) == type) ? display : false;
				if (cpi.Panel.IsDisplayed)
				{
					panelToShow = cpi.Panel;
				}
			}

			if (panelToShow != null)
			{
				// The area takes the shown panel's preferred height. When hiding, it keeps its
				// last height.
				this.panelControlPanelArea.Height = panelToShow.PreferredHeight;
			}
			// The panel area is shown or hidden to follow the request, and brought to the front
			// when shown so it docks above the views.
			if (this.panelControlPanelArea.Visible != display)
			{
				this.panelControlPanelArea.Visible = display;
				if (display)
				{
					this.panelControlPanelArea.BringToFront ();
				}
			}
			// Views are resized on every call, because the docked area takes space from them.
			ResizeViews ();
		}

		private void ControlPanelClosed(object sender, EventArgs e)
		{
			// When any panel reports that it was closed, every panel is turned off.
			TurnOffAllControlPanels();
		}

		private void TurnOffAllControlPanels()
		{
			SelectControlPanel (ControlPanelType.None, false);
		}

		#region ControlPanelDisplayChanged event handlers
		/// <summary>
		/// The display handlers copy each panel's state to its checkbox and menu check. Only the
		/// settings, trigger, acquire and analysis panels also drive a front-panel LED, and only
		/// when a front panel exists.
		/// </summary>
		private void measurementControlPanel_IsDisplayedChanged (object sender, EventArgs e)
		{
			this.checkBoxSettings.Checked = this.measurementControlPanel.IsDisplayed;
			this.menuSetupSettings.Checked = this.measurementControlPanel.IsDisplayed;

			if (this.fp != null)
			{
				this.fp.SettingsLED = this.measurementControlPanel.IsDisplayed;
			}
		}

		private void triggerControlPanel_IsDisplayedChanged (object sender, EventArgs e)
		{
			this.checkBoxTrigger.Checked = this.triggerControlPanel.IsDisplayed;
			this.menuSetupTrigger.Checked = this.triggerControlPanel.IsDisplayed;

			if (this.fp != null)
			{
				this.fp.TriggerLED = this.triggerControlPanel.IsDisplayed;
			}
		}

		private void acquisitionControlPanel_IsDisplayedChanged(object sender, EventArgs e)
		{
			this.checkBoxAcquire.Checked = this.acquisitionControlPanel.IsDisplayed;
			this.menuSetupAcquire.Checked = this.acquisitionControlPanel.IsDisplayed;

			if (this.fp != null)
			{
				this.fp.AcquireLED = this.acquisitionControlPanel.IsDisplayed;
			}
		}

		private void amplitudeControlPanel_IsDisplayedChanged(object sender, EventArgs e)
		{
			this.checkBoxAmplitude.Checked = this.amplitudeControlPanel.IsDisplayed;
			this.menuSetupAmplitude.Checked = this.amplitudeControlPanel.IsDisplayed;
		}

		private void analysisControlPanel_IsDisplayedChanged(object sender, EventArgs e)
		{
			this.checkBoxAnalyze.Checked = this.analysisControlPanel.IsDisplayed;
			this.menuSetupAnalysis.Checked = this.analysisControlPanel.IsDisplayed;

			if (this.fp != null)
			{
				this.fp.AnalysisLED = this.analysisControlPanel.IsDisplayed;
			}
		}

		private void searchControlPanel_IsDisplayedChanged(object sender, EventArgs e)
		{
			this.menuToolsSearch.Checked = this.searchControlPanel.IsDisplayed;
		}

		private void optionsControlPanel_IsDisplayedChanged(object sender, EventArgs e)
		{
			this.menuToolsOptions.Checked = this.optionsControlPanel.IsDisplayed;
		}

		private void hwSetupControlPanel_IsDisplayedChanged(object sender, EventArgs e)
		{
			this.menuSetupConfigInOut.Checked = this.hwSetupControlPanel.IsDisplayed;
		}

		private void markerSetupControlPanel_IsDisplayedChanged (object sender, EventArgs e)
		{
			// The marker bar's setup toggle and the Define Markers check both follow the panel.
			this.markerBar.ShowMarkerSetup = this.markerSetupControlPanel.IsDisplayed;
			this.menuMarkersDefine.Checked = this.markerSetupControlPanel.IsDisplayed;
		}

		private void markerTableControlPanel_IsDisplayedChanged (object sender, EventArgs e)
		{
			this.markerBar.ShowMarkerTable = this.markerTableControlPanel.IsDisplayed;
		}

		private void acquisitionHistoryControlPanel_IsDisplayedChanged (object sender, EventArgs e)
		{
			this.menuReplaySelect.Checked = this.acquisitionHistoryControlPanel.IsDisplayed;
			// Raises AcqHistoryControlPanelDisplayChanged with this window as sender, after the
			// Select check has been updated.
			if (this.h != null)
			{
				this.h (this, EventArgs.Empty);
			}

		}
		#endregion

		/// <summary>
		/// Sets the global default action and extension, then opens Save As. GetFilterDescription
		/// has no case for SaveAcquisitionData and returns null, so SaveAs takes the preselected
		/// filter description from FileExtensions.
		/// </summary>
		public void OpenSaveAsTIQ()
		{
			this.system.GlobalHIParameters.DefaultSaveAction.Value = SaveAction.SaveAcquisitionData;
			this.system.GlobalHIParameters.DefaultSaveFileExtension.Value = "tiq";
			this.SaveAs ();
		}

		#region Save/Recall private methods
		private void Save()
		{
			// With generated file names enabled, Save writes straight to a generated path using
			// the default action and shows no dialog; otherwise it falls back to SaveAs.
			if (FileNames.GeneratedSaveFilenameEnable)
			{
				string filepath = FileNames.GenerateSaveFilename (this.idChain);
				SaveAction action = FileNames.DefaultSaveAction;
				this.Save (filepath, action);
			}
			else
			{
				this.SaveAs ();
			}
		}

		private void SaveAs()
		{
			// The trace and source filters are appended to the fixed filter string on every call.
			// The original string is restored in the finally block so the additions do not pile up
			// across calls.
			string originalFilter = saveFileDialog.Filter;

			// Filter order is the window's six fixed pairs, then the trace filters, then the
			// primary source filters. FilterIndex 1 to 6 therefore always selects one of the
			// window's own types.
			saveFileDialog.Filter += FileExtensions.GetSaveTraceFilter(this.system, this.idChain);
            saveFileDialog.Filter += FileExtensions.GetPrimarySourceFilter(this.system, this.idChain, false);

			// The window's own descriptions are tried first; FileExtensions supplies one for other
			// actions.
			string filterDescr = GetFilterDescription (FileNames.DefaultSaveAction, FileNames.DefaultSaveExtension);
			if (filterDescr == null)
			{
				filterDescr = FileExtensions.GetFilterDescription(this.system, this.idChain, FileNames.DefaultSaveAction, FileNames.DefaultSaveExtension);
			}
			
			SetFilterIndexFromDescr (saveFileDialog, filterDescr);

			if (FileNames.GeneratedSaveFilenameEnable)
			{
				string filepath = FileNames.GenerateSaveFilename (this.idChain);
				FileInfo fileInfo = new FileInfo(filepath);
				// LastIndexOf returns -1 when the generated name has no dot, and Substring then
				// throws. The generated name is therefore expected to carry an extension.
				string filename = fileInfo.Name.Substring (0, fileInfo.Name.LastIndexOf ("."));
				this.saveFileDialog.FileName = filename;
			}
			else
			{
				// Without generated names, the dialog keeps its last file name. A known extension
				// is stripped, for example "C:\data\run1.Setup" becomes "C:\data\run1", so the
				// extension from the chosen filter can be added.
				string fullpath = this.saveFileDialog.FileName;
				SaveAction action;
				bool found = FileExtensions.ConvertExtensionToAction(this.system, this.idChain, fullpath, false, out action);
				if (found)
				{
					string filename = fullpath.Substring(0, fullpath.LastIndexOf("."));
					this.saveFileDialog.FileName = filename;
				}
			}
			
			// The dialog always opens in the generated-file folder.
			saveFileDialog.InitialDirectory = FileNames.GeneratedSaveFilenameFolder;

			IAnalysis analysis = RSASystem.System.Analyses.GetAnalysisInstance (this.AnalysisChainID);
			// Analysis is suspended while the dialog is open and resumed in finally, so a cancel
			// or an exception never leaves it suspended.
			analysis.SystemParameters.Suspend.Value = true;

			try
			{
				if (this.saveFileDialog.ShowDialog(this) == DialogResult.OK)
				{
					string filepath = this.saveFileDialog.FileName;
					string filterString = saveFileDialog.Filter;
					
					// Parse the name of the filter so we know what type of
					// file to save.
					string ext = (filterString.Split('|')[(this.saveFileDialog.FilterIndex - 1) * 2 + 1]).Substring(1);
					string filterName = (filterString.Split('|')[(this.saveFileDialog.FilterIndex - 1) * 2]);
					
					FileInfo fileInfo = new FileInfo (filepath);
					// The comparison ignores case, so "scan.jpg" saved under the JPG filter keeps
					// its name, while "scan" or "scan.txt" gets ".JPG" appended.
					if (fileInfo.Extension.ToUpper() != ext.ToUpper())
					{
						// add the extension to the filename
						filepath += ext;
					}
				
					// Get the action from the type of extension
					SaveAction action = FileNames.DefaultSaveAction;

					// The window's own six filter names are tried first. Only names it does not
					// know, such as the trace and source filters appended above, are handed to
					// FileExtensions.
					if (!ConvertFilterToAction(filterName, ref action))
					{
						FileExtensions.ConvertFilterToAction(this.system, this.idChain, filterName, ref action);
					}

					// The path passed on already ends in the filter's extension, which ScreenDump
					// relies on when choosing the image format.
					this.Save(filepath, action);
				}
			}
			finally
			{
				analysis.SystemParameters.Suspend.Value = false;
				saveFileDialog.Filter = originalFilter;
			}

		}

        /// <summary>
        /// return false if filter name not recognized
        /// </summary>
        /// <param name="filterName"></param>
        /// <param name="action"></param>
        /// <returns></returns>
		private bool ConvertFilterToAction(string filterName, ref SaveAction action)
		{
            // All three picture filters map to one action. ScreenDump later chooses PNG, BMP or
            // JPEG from the file extension that SaveAs has made match the filter.
            bool found = true;

			if (filterName.ToUpper() == s_setup.ToUpper())
			{
				action = SaveAction.SaveSetup;
			}
			else if (filterName.ToUpper() == s_png.ToUpper())
			{
				action = SaveAction.ExportScreenDump;
			}
			else if (filterName.ToUpper() == s_jpg.ToUpper())
			{
				action = SaveAction.ExportScreenDump;
			}
			else if (filterName.ToUpper() == s_bmp.ToUpper())
			{
				action = SaveAction.ExportScreenDump;
			}
            else if (filterName.ToUpper() == s_results.ToUpper())
            {
                action = SaveAction.ExportResults;
            }
            else if (filterName.ToUpper() == s_setupExport.ToUpper())
            {
                action = SaveAction.ExportSetup;
            }
            else
            {
                found = false;
            }
            return found;
		}

		/// <summary>
		/// Returns null for actions the window has no fixed filter for, such as trace and
		/// acquisition data saves, and for a screen dump whose extension is not JPG, PNG or BMP.
		/// The caller then asks FileExtensions.
		/// </summary>
		private string GetFilterDescription (SaveAction action, string extension)
		{
			string filterDescr = null;


			switch (action)
			{
                case SaveAction.ExportResults:
					filterDescr = s_results;
					break;
				case SaveAction.ExportScreenDump:
					if (extension.ToUpper() == "JPG")
					{
						filterDescr = s_jpg;
					}
					else if (extension.ToUpper() == "PNG")
					{
						filterDescr = s_png;
					}
					else if (extension.ToUpper() == "BMP")
					{
						filterDescr = s_bmp;
					}
					break;
				case SaveAction.SaveSetup :
					filterDescr = s_setup;
					break;
                case SaveAction.ExportSetup:
                    filterDescr = s_setupExport;
                    break;
			}
			return filterDescr;
		}

		private void Save(string filename, SaveAction action)
		{
			// Each action goes to the system's Save or Export or to SaveDataForm. An action with
			// no case here writes nothing.
			switch (action)
			{
				case SaveAction.SaveSetup:
					this.system.Save(filename, SaveSubset.SavedSetup, this.AnalysisChainID);
					break;
				case SaveAction.ExportScreenDump:
					// pass the filename to the IRSASystem.Export callback. It will call us back on our ScreenDump() delegate.
					this.system.Export(filename, SaveSubset.Screen, ExportFormat.TXT, this.AnalysisChainID);
					break;
				case SaveAction.SaveTrace:
					this.system.Save(filename, SaveSubset.SelectedTrace, this.idChain);
					break;
                case SaveAction.ExportResults:
                    this.system.Export (filename, SaveSubset.Result, ExportFormat.CSV, this.AnalysisChainID);
                    break;
                case SaveAction.ExportSetup:
                    this.system.Export(filename, SaveSubset.SelectedSetup, ExportFormat.TXT, this.AnalysisChainID);
                    break;
				case SaveAction.SaveAcquisitionData:
					// IQ data is saved as float and IF data as Int16, each with an empty record
					// range.
					SaveDataForm.Save (this, filename, true, DataFormat.Internal, this.idChain, new SourceRecordsetRange[0]);
					break;
				case SaveAction.SaveAcquisitionDataExport:
					// The export variant passes false and the Export data format, where the
					// internal save passes true and Internal.
					SaveDataForm.Save (this, filename, false, DataFormat.Export, this.idChain, new SourceRecordsetRange[0]);
					break;
			}
		}

		private void Recall()
		{
			// This sort of clumsy looking kludge is necessary because of a limitation
			// of HiRes when it is in 640x480 resolution.
			string originalFilter = openFileDialog.Filter;
			// Recall appends the recall trace filters and then the primary source filters, the
			// latter asked for with true.
			openFileDialog.Filter += FileExtensions.GetRecallTraceFilter(this.system, this.idChain);
            openFileDialog.Filter += FileExtensions.GetPrimarySourceFilter(this.system, this.idChain, true);

			openFileDialog.InitialDirectory = FileNames.GeneratedSaveFilenameFolder;

			// On the first recall lastRecallExtension is null, and the dialog keeps its current
			// filter index.
			SetFilterIndexFromExtension (openFileDialog, this.lastRecallExtension);
			// The filter is restored right after the dialog closes, before the result is used, so
			// the appended trace and source filters never stay on the shared dialog.
			DialogResult result = openFileDialog.ShowDialog();
			openFileDialog.Filter = originalFilter;
			if (result == DialogResult.OK)
			{
				string fullpath = openFileDialog.FileName;
				FileInfo fileInfo = new FileInfo (fullpath);
				// The extension is remembered even if the file later proves invalid.
				this.lastRecallExtension = fileInfo.Extension;
				SaveAction action;
				// The action comes from the chosen file's extension, not from the selected filter.
				// Only Setup, Trace and IQ are restored; any other valid action falls through the
				// switch and nothing happens.
				bool validFilename = FileExtensions.ConvertExtensionToAction(this.system, this.idChain, fullpath, true, out action);

				if (!validFilename)
				{
					// An unrecognized file name shows a warning and nothing is restored.
					ErrorDialog.Show (null, Severity.Warning, "Invalid Filename");
					return;
				}

				switch (action)
				{
					case SaveAction.SaveSetup:
						this.system.Restore(fullpath, SaveSubset.SavedSetup, this.AnalysisChainID);
						break;

					case SaveAction.SaveTrace:
						this.system.Restore(fullpath, SaveSubset.SelectedTrace, this.AnalysisChainID);
						break;

					case SaveAction.SaveAcquisitionData:
						SaveSubset restoreChoice = GetRestoreDataChoice (fullpath);
						if (restoreChoice != SaveSubset.None)
						{
							// The setup is restored with the data only when the user chose
							// AcquisitionDataAndSetup.
							SaveDataForm.Restore (this, fullpath, restoreChoice == SaveSubset.AcquisitionDataAndSetup, DataFormat.Internal, this.AnalysisChainID, new SourceRecordsetRange[0]);
						}
						break;
				}
			}
		}

		private SaveSubset GetRestoreDataChoice (string fileName)
		{
			SaveSubset restoreChoice = SaveSubset.AcquisitionData;
			// Only files with the RSA6100DataFile extension ask whether to recall the setup along
			// with the data. Other IQ files are restored as data only. Cancel returns None, and
			// the caller then skips the restore.
			if (string.Compare (Path.GetExtension (fileName), "." + RSA6100DataFile.FileExtension, true) == 0)
			{
				RecallAcquisitionDataForm form = new RecallAcquisitionDataForm (this.recallSetupWithData);
				DialogResult ds = form.ShowDialog (this);
				restoreChoice = SaveSubset.None;
				if (ds != DialogResult.Cancel)
				{
					// The user's choice is kept in recallSetupWithData and used as the default the
					// next time the dialog opens.
					this.recallSetupWithData = form.RecallSetup;
					restoreChoice = form.RecallSetup ? SaveSubset.AcquisitionDataAndSetup : SaveSubset.AcquisitionData;
				}
			}
			return restoreChoice;
		}

		/// <summary>
		/// A chosen application preset is restored as a saved setup into this chain; Cancel changes
		/// nothing.
		/// </summary>
		private void LoadAppPreset ()
		{
			AppPresets appPreset = new AppPresets ();
			appPreset.Icon = this.Icon;
			DialogResult result = appPreset.ShowDialog ();
			if (result == DialogResult.OK)
			{
				system.Restore(appPreset.FileName, SaveSubset.SavedSetup, this.AnalysisChainID);
			}
		}

		#region File dialog helpers
		private void SetFilterIndexFromDescr (FileDialog dialog, string filterDescr)
		{
			SetFilterIndex (dialog, filterDescr, null);
		}

		private void SetFilterIndexFromExtension (FileDialog dialog, string filterExtension)
		{
			SetFilterIndex (dialog, null, filterExtension);
		}

		/// <summary>
		/// A description takes priority over an extension. When both are null nothing changes,
		/// which is the case for the first Recall, when lastRecallExtension is still null.
		/// </summary>
		private void SetFilterIndex (FileDialog dialog, string filterDescr, string fileExtension)
		{
			int filterOffset = 0;
			string seekValue = null;

			// Example: with "Setup|*.Setup|Picture (PNG)|*.PNG" and the description "Picture
			// (PNG)", the scan of items 0 and 2 matches at item 2, so FilterIndex becomes 2 and
			// DefaultExt becomes ".PNG" from "*.PNG". A slot holding several patterns never equals
			// a single extension and is never chosen.
			if (filterDescr != null)
			{
				seekValue = filterDescr.ToUpper ();
				filterOffset = 0;
			}
			else if (fileExtension != null)
			{
				// An extension from FileInfo.Extension already starts with a dot, so ".iq" becomes
				// "*.IQ" and can match a pattern slot exactly.
				seekValue = "*" + fileExtension.ToUpper ();
				filterOffset = 1;
			}

			if (seekValue != null)
			{
				string[] items = dialog.Filter.Split ('|');
				// The scan starts at the description slots (offset 0) or the pattern slots (offset
				// 1) and steps by two. A later match overwrites an earlier one, so the last
				// matching filter wins. Example: if "*.PNG" is at item 3, FilterIndex becomes 3 /
				// 2 + 1 = 2 and DefaultExt comes from item 3, "PNG".
				for (int i = filterOffset; i < items.Length; i += 2)
				{
					string item = items [i];
					if (item.ToUpper () == seekValue)
					{
						dialog.FilterIndex = i / 2 + 1;
						// i + 1 - filterOffset always points at the pattern of the same pair: i +
						// 1 for a description match, or i itself for a pattern match.
						dialog.DefaultExt = items [i + 1 - filterOffset].Substring (1);
					}
				}
			}
		}

		#endregion

		#endregion

		/// <summary>
		/// info stays null when there is no analysis, active view, measurement or data properties;
		/// the properties form is still shown with that null.
		/// </summary>
		private void ShowMeasurementDataInfo()
		{
			IAnalysisInternal analysis = this.system.Analyses.GetAnalysisInstance (this.idChain) as IAnalysisInternal;

			string info = null;

			if (analysis != null && activeView != null)
			{
				IMeasurement measurement = analysis.GetMeasurement (MeasurementViewParser.MeasurementIdentifier (activeView.MeasurementView));
				if (measurement != null)
				{
					IAcquisitionDataProperties acqDataProperties = measurement.AcquisitionDataProperties;
					if (acqDataProperties != null)
					{
						info = acqDataProperties.ToString ();
					}
				}
			}

			AcquisitionDataPropertiesForm propertiesForm = new AcquisitionDataPropertiesForm (info);
			propertiesForm.Icon = this.Icon;
			propertiesForm.ShowDialog ();
		}

    private void Print()
    {
      PrintDialog pd = new PrintDialog();
      pd.Document = printDocument;
      pd.AllowSelection = true;
      // Mono's dialog wraps the document's controller in its status controller on OK, which a later
      // preview would take for its own and print through.
      PrintController controller = printDocument.PrintController;

      // Nothing is printed unless the dialog returns OK. The saved controller is put back in both
      // cases.
      if (pd.ShowDialog() == DialogResult.OK)
      {
        try
        { 
          printDocument.Print();
        }
        catch (Exception ex)
        {
          ErrorDialog.Show(null, Severity.High, "Print Failure: " + ex.Message);
        }
      }
      printDocument.PrintController = controller;
    }

    /// <summary>
    /// Scales the last capture into the page margins without changing its aspect ratio. Example: a
    /// 1600 x 1200 bitmap at 96 dpi measures 1666.7 x 1250 in hundredths of an inch; with margins
    /// of 650 x 900, boundWidth is 0.39 and boundHeight is 0.72. The smaller factor, 0.39, gives x
    /// = 624 and y = 468.
    /// </summary>
    private void PrintPage(object sender, System.Drawing.Printing.PrintPageEventArgs e)
    {
      // Get the width and height of the bitmap.
      float width = capturedScreenBitmap.Width / capturedScreenBitmap.HorizontalResolution * 100.0f;
      float height = capturedScreenBitmap.Height / capturedScreenBitmap.VerticalResolution * 100.0f;

      // Get boundaries of paper
      float boundWidth = e.MarginBounds.Width / width;
      float boundHeight = e.MarginBounds.Height / height;

      float x, y;

      // When both factors are at least 1, the bitmap is drawn at its pixel dimensions. Otherwise
      // both sides use the smaller factor. x and y are the drawn width and height; the position is
      // always the top-left corner of the margin.
      if (boundWidth >= 1 && boundHeight >= 1)
      {
        x = capturedScreenBitmap.Width;
        y = capturedScreenBitmap.Height;
      }
      else if (boundWidth < boundHeight)
      {
        x = capturedScreenBitmap.Width * boundWidth;
        y = capturedScreenBitmap.Height * boundWidth;
      }
      else
      {
        x = capturedScreenBitmap.Width * boundHeight;
        y = capturedScreenBitmap.Height * boundHeight;
      }

      e.Graphics.DrawImage(capturedScreenBitmap, e.MarginBounds.Left, e.MarginBounds.Top, x, y);
      // The capture always fits on one page.
      e.HasMorePages = false;
    }

		/// <summary>
		/// This runs on the analysis thread. The capture itself is marshalled to the UI thread with
		/// Invoke, and the bitmap is then saved here. An extension other than PNG, BMP or JPG
		/// writes no file.
		/// </summary>
		private void ScreenDump(string filename)
		{
			// this callback gets called from the analysis thread, 
			// so invoke the on the UI thread
			this.Invoke(new VoidDelegate(CaptureScreen));

			// The extension is upper-cased, so ".png" and ".PNG" match alike.
			FileInfo fileInfo = new FileInfo(filename);
			switch (fileInfo.Extension.ToUpper())
			{
				case ".PNG":
					capturedScreenBitmap.Save(filename, ImageFormat.Png);
					break;
				case ".BMP":
					capturedScreenBitmap.Save(filename, ImageFormat.Bmp);
					break;
				case ".JPG":
					capturedScreenBitmap.Save(filename, ImageFormat.Jpeg);
					break;
			}
		}

		private void CaptureScreen()
		{
			// Without user32/gdi32 (not Windows), the window's rectangle is copied from the screen
			// (drawing the window into the bitmap would give only its background, not its controls).
			if (Environment.OSVersion.Platform != PlatformID.Win32NT)
			{
				capturedScreenBitmap = new Bitmap(this.Width, this.Height);
				// As below: the window repaints what a closed menu or dialog covered before the copy.
				this.BringToFront();
				Application.DoEvents();
				using (Graphics graphics = Graphics.FromImage(capturedScreenBitmap))
				{
					graphics.CopyFromScreen(this.Location, Point.Empty, this.Size);
					// Mono gives a new bitmap no resolution; PrintPage scales the picture by it.
					capturedScreenBitmap.SetResolution(graphics.DpiX, graphics.DpiY);
				}
				return;
			}
			Win32API.RECT rc = new Win32API.RECT();
			// The window rectangle, not the client rectangle, is used, and GetWindowDC is used
			// below, so the capture includes the frame and the menu.
			Win32API.GetWindowRect(this.Handle, ref rc);
			
			// The size comes from the window rectangle. For example, Left 10 and Right 810 give a
			// width of 800.
			int width = rc.Right - rc.Left;
			int height = rc.Bottom - rc.Top;

			//create a target Bitmap DC.
			capturedScreenBitmap = new Bitmap(width, height);

			using (Graphics graphics = Graphics.FromImage (capturedScreenBitmap))
			{
				//get the source and target DC.
				IntPtr hdcDest = graphics.GetHdc();
				// GetWindowDC covers the whole window, so BitBlt starting at 0, 0 copies from the
				// frame's top-left corner.
				IntPtr hdcSrc = Win32API.GetWindowDC(this.Handle);

				// Using this order really accomplishes 
				// not showing the save dialog, or some
				// long operation dialog in the captured image.
				this.BringToFront();
				Application.DoEvents();

				//bit block transfer into the Bitmap DC.
				Win32API.BitBlt(hdcDest,0, 0, width ,height,hdcSrc,0,0,Win32API.SRCCOPY);

				//release the device context.
				Win32API.ReleaseDC(this.Handle,hdcSrc);
				// The window DC is released first, and the bitmap's HDC is released inside the
				// using block, before the Graphics object is disposed.
				graphics.ReleaseHdc(hdcDest);
			}
		}

		/// <summary>
		/// Platform-invoke declarations for capturing the window on Windows. RECT is a sequential
		/// struct whose fields match the Win32 RECT order, and SRCCOPY is the raster operation that
		/// copies source pixels unchanged.
		/// </summary>
		private class Win32API
		{
			public struct RECT
			{
				public int Left;
				public int Top;
				public int Right;
				public int Bottom;
			}

			[DllImport("user32.dll")]
			public static extern bool GetWindowRect(IntPtr hWnd, ref RECT lpRect);

			public static uint SRCCOPY = 0x00CC0020;
			[DllImport("gdi32.dll")]
			public static extern bool BitBlt(IntPtr hdcDest, int nXDest, int nYDest, int
				nWidth, int nHeight, IntPtr hdcSrc, int nXSrc, int nYSrc, uint dwRop);

			[DllImport("user32.dll")]
			public static extern IntPtr GetDC(IntPtr hWnd);

			[DllImport("user32.dll")]
			public static extern IntPtr GetWindowDC(IntPtr hWnd);

			[DllImport("user32.dll")]
			public static extern int ReleaseDC(IntPtr hWnd, IntPtr hDC);
		}

		/// <summary>
		/// Used to marshal CaptureScreen onto the UI thread from ScreenDump.
		/// </summary>
		private delegate void VoidDelegate ();

		#region Calibration Diagnostics helpers
		delegate Control CreateCalDiagsControlDelegate ();
		delegate void ShowCalDiagsDelegate (CreateCalDiagsControlDelegate del, string txt);

		/// <summary>
		/// Wraps the control from createDel in a modal form with no control box, sized to the
		/// control and centred on this window. An exception while showing it is reported as a fatal
		/// Error, and the guard flag is cleared in finally.
		/// </summary>
		private void ShowCalDiagsDialog (CreateCalDiagsControlDelegate createDel, string title)
		{
			// This guard stops a second cal/diag dialog from opening while one is already showing.
			// When createDel returns null the flag stays true and later calls return early.
			if (showingCalDiags)
			{
				return;
			}
			showingCalDiags = true;
			Control control = createDel ();
			
			if(control != null)
			{
				try
				{
					control.Dock = DockStyle.Fill;

					Form f = new Form ();
					f.SuspendLayout ();
					f.ControlBox = false;
					f.ClientSize = control.Size;
					f.Icon = this.Icon;
					f.Controls.Add (control);
					f.Font = new Font ("Tahoma", 9);
					f.StartPosition = FormStartPosition.CenterParent;
					
					f.Text = title;
					f.ResumeLayout (false);
					f.ShowDialog (this);
					f.Dispose ();
				}
				catch ( System.Exception e )
				{
					Error err = new Error ( e, (int)LancerPIErrors.FatalError );
					err.Fire ( null );
				}
				finally
				{
					showingCalDiags = false;
				}
			}
		}
		#endregion

    /// <summary>
    /// Builds the menus, toolbars, docked panels, dialogs and print document, and wires the
    /// designer event handlers. menuWindow is the MDI window list, so open views appear in that
    /// menu. The SetChildIndex calls fix the z-order that WinForms uses when docking the top and
    /// bottom panels.
    /// </summary>
    private void InitializeComponent() {
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(AnalysisWindow));
      this.menu = new System.Windows.Forms.MenuStrip();
      this.menuFile = new System.Windows.Forms.ToolStripMenuItem();
      this.menuFileRecall = new System.Windows.Forms.ToolStripMenuItem();
      this.menuFileSave = new System.Windows.Forms.ToolStripMenuItem();
      this.menuFileSaveAs = new System.Windows.Forms.ToolStripMenuItem();
      this.menuFileSaveOnTrigger = new System.Windows.Forms.ToolStripMenuItem();
      this.menuFileAcqSaveOptions = new System.Windows.Forms.ToolStripMenuItem();
      this.toolStripSeparator11 = new System.Windows.Forms.ToolStripSeparator();
      this.menuFileAcquisitionDataInfo = new System.Windows.Forms.ToolStripMenuItem();
      this.menuFileMeasurementDataInfo = new System.Windows.Forms.ToolStripMenuItem();
      this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
      this.menuFilePrint = new System.Windows.Forms.ToolStripMenuItem();
      this.menuFilePrintPreview = new System.Windows.Forms.ToolStripMenuItem();
      this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
      this.menuFilePreset = new System.Windows.Forms.ToolStripMenuItem();
      this.menuFileAppPresets = new System.Windows.Forms.ToolStripMenuItem();
      this.toolStripSeparator3 = new System.Windows.Forms.ToolStripSeparator();
      this.menuFileExit = new System.Windows.Forms.ToolStripMenuItem();
      this.menuView = new System.Windows.Forms.ToolStripMenuItem();
      this.menuViewFullScreen = new System.Windows.Forms.ToolStripMenuItem();
      this.menuViewReplayToolbar = new System.Windows.Forms.ToolStripMenuItem();
      this.menuViewMarkerToolbar = new System.Windows.Forms.ToolStripMenuItem();
      this.menuViewStatusBar = new System.Windows.Forms.ToolStripMenuItem();
      this.menuRun = new System.Windows.Forms.ToolStripMenuItem();
      this.menuRunRun = new System.Windows.Forms.ToolStripMenuItem();
      this.menuRunResume = new System.Windows.Forms.ToolStripMenuItem();
      this.menuRunAbort = new System.Windows.Forms.ToolStripMenuItem();
      this.toolStripSeparator4 = new System.Windows.Forms.ToolStripSeparator();
      this.menuRunSingleSequence = new System.Windows.Forms.ToolStripMenuItem();
      this.menuRunContinuous = new System.Windows.Forms.ToolStripMenuItem();
      this.menuReplay = new System.Windows.Forms.ToolStripMenuItem();
      this.menuReplayAll = new System.Windows.Forms.ToolStripMenuItem();
      this.menuReplayCurrent = new System.Windows.Forms.ToolStripMenuItem();
      this.menuReplayFromSelected = new System.Windows.Forms.ToolStripMenuItem();
      this.menuReplayFirst = new System.Windows.Forms.ToolStripMenuItem();
      this.menuReplayPrevious = new System.Windows.Forms.ToolStripMenuItem();
      this.menuReplayNext = new System.Windows.Forms.ToolStripMenuItem();
      this.menuReplayLast = new System.Windows.Forms.ToolStripMenuItem();
      this.toolStripSeparator10 = new System.Windows.Forms.ToolStripSeparator();
      this.menuReplayPause = new System.Windows.Forms.ToolStripMenuItem();
      this.menuReplayStop = new System.Windows.Forms.ToolStripMenuItem();
      this.toolStripSeparator5 = new System.Windows.Forms.ToolStripSeparator();
      this.selectAllToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
      this.menuReplaySelect = new System.Windows.Forms.ToolStripMenuItem();
      this.menuReplayShowToolbar = new System.Windows.Forms.ToolStripMenuItem();
      this.menuMarkers = new System.Windows.Forms.ToolStripMenuItem();
      this.menuMarkersPeak = new System.Windows.Forms.ToolStripMenuItem();
      this.menuMarkersNextPeak = new System.Windows.Forms.ToolStripMenuItem();
      this.menuMarkersNextLeft = new System.Windows.Forms.ToolStripMenuItem();
      this.menuMarkersNextRight = new System.Windows.Forms.ToolStripMenuItem();
      this.menuMarkersNextLower = new System.Windows.Forms.ToolStripMenuItem();
      this.menuMarkersNextHigher = new System.Windows.Forms.ToolStripMenuItem();
      this.menuMarkersToCenter = new System.Windows.Forms.ToolStripMenuItem();
      this.menuMarkersDefine = new System.Windows.Forms.ToolStripMenuItem();
      this.menuSetup = new System.Windows.Forms.ToolStripMenuItem();
      this.menuSetupDisplays = new System.Windows.Forms.ToolStripMenuItem();
      this.toolStripSeparator6 = new System.Windows.Forms.ToolStripSeparator();
      this.menuSetupSettings = new System.Windows.Forms.ToolStripMenuItem();
      this.menuSetupTrigger = new System.Windows.Forms.ToolStripMenuItem();
      this.menuSetupAcquire = new System.Windows.Forms.ToolStripMenuItem();
      this.menuSetupAnalysis = new System.Windows.Forms.ToolStripMenuItem();
      this.toolStripSeparatorBeforeAmplitude = new System.Windows.Forms.ToolStripSeparator();
      this.menuSetupAmplitude = new System.Windows.Forms.ToolStripMenuItem();
      this.menuSetupConfigInOut = new System.Windows.Forms.ToolStripMenuItem();
      this.toolStripSeparatorAfterConfigInOut = new System.Windows.Forms.ToolStripSeparator();
      this.menuSetupPreset = new System.Windows.Forms.ToolStripMenuItem();
      this.menuSetupAppPresets = new System.Windows.Forms.ToolStripMenuItem();
      this.menuTools = new System.Windows.Forms.ToolStripMenuItem();
      this.menuToolsSearch = new System.Windows.Forms.ToolStripMenuItem();
      this.toolStripSeparator9 = new System.Windows.Forms.ToolStripSeparator();
      this.menuToolsAlignments = new System.Windows.Forms.ToolStripMenuItem();
      this.toolStripSeparatorAfterAlignments = new System.Windows.Forms.ToolStripSeparator();
      this.menuToolsDiagnostics = new System.Windows.Forms.ToolStripMenuItem();
      this.menuToolsCalibration = new System.Windows.Forms.ToolStripMenuItem();
      this.toolStripSeparatorAfterCalibration = new System.Windows.Forms.ToolStripSeparator();
      this.menuToolsInstallUpgrades = new System.Windows.Forms.ToolStripMenuItem();
      this.menuToolsOptions = new System.Windows.Forms.ToolStripMenuItem();
      this.menuWindow = new System.Windows.Forms.ToolStripMenuItem();
      this.menuWindowCloseView = new System.Windows.Forms.ToolStripMenuItem();
      this.toolStripSeparator12 = new System.Windows.Forms.ToolStripSeparator();
      this.menuWindowCascade = new System.Windows.Forms.ToolStripMenuItem();
      this.menuWindowTileHorizontally = new System.Windows.Forms.ToolStripMenuItem();
      this.menuWindowTileVertically = new System.Windows.Forms.ToolStripMenuItem();
      this.menuWindowLockWindows = new System.Windows.Forms.ToolStripMenuItem();
      this.menuHelp = new System.Windows.Forms.ToolStripMenuItem();
      this.menuHelpUserManual = new System.Windows.Forms.ToolStripMenuItem();
      this.toolStripSeparator7 = new System.Windows.Forms.ToolStripSeparator();
      this.menuHelpPrintableOnlineHelp = new System.Windows.Forms.ToolStripMenuItem();
      this.menuHelpReference = new System.Windows.Forms.ToolStripMenuItem();
      this.menuHelpQuickStart = new System.Windows.Forms.ToolStripMenuItem();
      this.toolStripSeparator8 = new System.Windows.Forms.ToolStripSeparator();
      this.menuHelpAbout = new System.Windows.Forms.ToolStripMenuItem();
      this.panelMarkerToolbar = new System.Windows.Forms.Panel();
      this.markerBar = new Zalrotor.RF.RSA.HI.MarkerBar();
      this.printDocument = new System.Drawing.Printing.PrintDocument();
      this.saveFileDialog = new System.Windows.Forms.SaveFileDialog();
      this.openFileDialog = new System.Windows.Forms.OpenFileDialog();
      this.panelApplicationToolbar = new System.Windows.Forms.Panel();
      this.buttonDisplays = new System.Windows.Forms.Button();
      this.checkBoxMarkerToolbar = new System.Windows.Forms.CheckBox();
      this.buttonRun = new Zalrotor.RF.RSA.HI.RunButton();
      this.buttonReplay = new System.Windows.Forms.CheckBox();
      this.tecFrequency = new Zalrotor.RF.RSA.HI.UnstackedTEC();
      this.tecRefLev = new Zalrotor.RF.RSA.HI.UnstackedTEC();
      this.checkBoxSettings = new System.Windows.Forms.CheckBox();
      this.checkBoxTrigger = new System.Windows.Forms.CheckBox();
      this.checkBoxAcquire = new System.Windows.Forms.CheckBox();
      this.checkBoxAnalyze = new System.Windows.Forms.CheckBox();
      this.checkBoxAmplitude = new System.Windows.Forms.CheckBox();
      this.panelControlPanelArea = new System.Windows.Forms.Panel();
      this.replayBar1 = new Zalrotor.RF.RSA.HI.Controls.ReplayBar();
      this.panelReplayToolbar = new System.Windows.Forms.Panel();
      this.menu.SuspendLayout();
      this.panelMarkerToolbar.SuspendLayout();
      this.panelApplicationToolbar.SuspendLayout();
      this.panelReplayToolbar.SuspendLayout();
      this.SuspendLayout();
      // 
      // menu
      // 
      this.menu.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.menuFile,
            this.menuView,
            this.menuRun,
            this.menuReplay,
            this.menuMarkers,
            this.menuSetup,
            this.menuTools,
            this.menuWindow,
            this.menuHelp});
      this.menu.Location = new System.Drawing.Point(0, 0);
      this.menu.MdiWindowListItem = this.menuWindow;
      this.menu.Name = "menu";
      this.menu.Padding = new System.Windows.Forms.Padding(7, 2, 0, 2);
      this.menu.Size = new System.Drawing.Size(792, 24);
      this.menu.TabIndex = 0;
      this.menu.Text = "menuStrip1";
      // 
      // menuFile
      // 
      this.menuFile.Checked = true;
      this.menuFile.CheckState = System.Windows.Forms.CheckState.Checked;
      this.menuFile.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.menuFileRecall,
            this.menuFileSave,
            this.menuFileSaveAs,
            this.menuFileSaveOnTrigger,
            this.menuFileAcqSaveOptions,
            this.toolStripSeparator11,
            this.menuFileAcquisitionDataInfo,
            this.menuFileMeasurementDataInfo,
            this.toolStripSeparator1,
            this.menuFilePrint,
            this.menuFilePrintPreview,
            this.toolStripSeparator2,
            this.menuFilePreset,
            this.menuFileAppPresets,
            this.toolStripSeparator3,
            this.menuFileExit});
      this.menuFile.Name = "menuFile";
      this.menuFile.Size = new System.Drawing.Size(35, 20);
      this.menuFile.Text = "&File";
      // 
      // menuFileRecall
      // 
      this.menuFileRecall.Image = ((System.Drawing.Image)(resources.GetObject("menuFileRecall.Image")));
      this.menuFileRecall.Name = "menuFileRecall";
      this.menuFileRecall.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.O)));
      this.menuFileRecall.Size = new System.Drawing.Size(200, 22);
      this.menuFileRecall.Text = "Recall...";
      this.menuFileRecall.Click += new System.EventHandler(this.menuFileRecall_Click);
      // 
      // menuFileSave
      // 
      this.menuFileSave.Image = ((System.Drawing.Image)(resources.GetObject("menuFileSave.Image")));
      this.menuFileSave.Name = "menuFileSave";
      this.menuFileSave.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.S)));
      this.menuFileSave.Size = new System.Drawing.Size(200, 22);
      this.menuFileSave.Text = "&Save";
      this.menuFileSave.Click += new System.EventHandler(this.menuFileSave_Click);
      // 
      // menuFileSaveAs
      // 
      this.menuFileSaveAs.Name = "menuFileSaveAs";
      this.menuFileSaveAs.Size = new System.Drawing.Size(200, 22);
      this.menuFileSaveAs.Text = "Save &As...";
      this.menuFileSaveAs.Click += new System.EventHandler(this.menuFileSaveAs_Click);
      // 
      // menuFileSaveOnTrigger
      // 
      this.menuFileSaveOnTrigger.Name = "menuFileSaveOnTrigger";
      this.menuFileSaveOnTrigger.Size = new System.Drawing.Size(200, 22);
      this.menuFileSaveOnTrigger.Text = "Save on trigger...";
      this.menuFileSaveOnTrigger.Visible = false;
      this.menuFileSaveOnTrigger.Click += new System.EventHandler(this.menuFileSaveOnTrigger_Click);
      // 
      // menuFileAcqSaveOptions
      // 
      this.menuFileAcqSaveOptions.Name = "menuFileAcqSaveOptions";
      this.menuFileAcqSaveOptions.Size = new System.Drawing.Size(200, 22);
      this.menuFileAcqSaveOptions.Text = "Acquisition save options";
      this.menuFileAcqSaveOptions.Visible = false;
      this.menuFileAcqSaveOptions.Click += new System.EventHandler(this.menuFileAcqSaveOptions_Click);
      // 
      // toolStripSeparator11
      // 
      this.toolStripSeparator11.Name = "toolStripSeparator11";
      this.toolStripSeparator11.Size = new System.Drawing.Size(197, 6);
      // 
      // menuFileAcquisitionDataInfo
      // 
      this.menuFileAcquisitionDataInfo.Name = "menuFileAcquisitionDataInfo";
      this.menuFileAcquisitionDataInfo.Size = new System.Drawing.Size(200, 22);
      this.menuFileAcquisitionDataInfo.Text = "Acquisition data info";
      this.menuFileAcquisitionDataInfo.Visible = false;
      this.menuFileAcquisitionDataInfo.Click += new System.EventHandler(this.menuFileAcquisitionDataInfo_Click);
      // 
      // menuFileMeasurementDataInfo
      // 
      this.menuFileMeasurementDataInfo.Name = "menuFileMeasurementDataInfo";
      this.menuFileMeasurementDataInfo.Size = new System.Drawing.Size(200, 22);
      this.menuFileMeasurementDataInfo.Text = "Measurement data info";
      this.menuFileMeasurementDataInfo.Click += new System.EventHandler(this.menuFileMeasurementDataInfo_Click);
      // 
      // toolStripSeparator1
      // 
      this.toolStripSeparator1.Name = "toolStripSeparator1";
      this.toolStripSeparator1.Size = new System.Drawing.Size(197, 6);
      // 
      // menuFilePrint
      // 
      this.menuFilePrint.Image = ((System.Drawing.Image)(resources.GetObject("menuFilePrint.Image")));
      this.menuFilePrint.Name = "menuFilePrint";
      this.menuFilePrint.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.P)));
      this.menuFilePrint.Size = new System.Drawing.Size(200, 22);
      this.menuFilePrint.Text = "&Print...";
      this.menuFilePrint.Click += new System.EventHandler(this.menuFilePrint_Click);
      // 
      // menuFilePrintPreview
      // 
      this.menuFilePrintPreview.Name = "menuFilePrintPreview";
      this.menuFilePrintPreview.Size = new System.Drawing.Size(200, 22);
      this.menuFilePrintPreview.Text = "Print Pre&view";
      this.menuFilePrintPreview.Click += new System.EventHandler(this.menuFilePrintPreview_Click);
      // 
      // toolStripSeparator2
      // 
      this.toolStripSeparator2.Name = "toolStripSeparator2";
      this.toolStripSeparator2.Size = new System.Drawing.Size(197, 6);
      // 
      // menuFilePreset
      // 
      this.menuFilePreset.Image = ((System.Drawing.Image)(resources.GetObject("menuFilePreset.Image")));
      this.menuFilePreset.Name = "menuFilePreset";
      this.menuFilePreset.Size = new System.Drawing.Size(200, 22);
      this.menuFilePreset.Text = "Preset";
      this.menuFilePreset.Click += new System.EventHandler(this.menuFilePreset_Click);
      // 
      // menuFileAppPresets
      // 
      this.menuFileAppPresets.Name = "menuFileAppPresets";
      this.menuFileAppPresets.Size = new System.Drawing.Size(200, 22);
      this.menuFileAppPresets.Text = "Application Presets...";
      this.menuFileAppPresets.Click += new System.EventHandler(this.menuFileAppPresets_Click);
      // 
      // toolStripSeparator3
      // 
      this.toolStripSeparator3.Name = "toolStripSeparator3";
      this.toolStripSeparator3.Size = new System.Drawing.Size(197, 6);
      // 
      // menuFileExit
      // 
      this.menuFileExit.Name = "menuFileExit";
      this.menuFileExit.Size = new System.Drawing.Size(200, 22);
      this.menuFileExit.Text = "E&xit";
      this.menuFileExit.Click += new System.EventHandler(this.menuFileExit_Click);
      // 
      // menuView
      // 
      this.menuView.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.menuViewFullScreen,
            this.menuViewReplayToolbar,
            this.menuViewMarkerToolbar,
            this.menuViewStatusBar});
      this.menuView.Name = "menuView";
      this.menuView.Size = new System.Drawing.Size(41, 20);
      this.menuView.Text = "&View";
      // 
      // menuViewFullScreen
      // 
      this.menuViewFullScreen.Name = "menuViewFullScreen";
      this.menuViewFullScreen.Size = new System.Drawing.Size(157, 22);
      this.menuViewFullScreen.Text = "F&ull Screen";
      this.menuViewFullScreen.Click += new System.EventHandler(this.menuViewFullScreen_Click);
      // 
      // menuViewReplayToolbar
      // 
      this.menuViewReplayToolbar.CheckOnClick = true;
      this.menuViewReplayToolbar.Name = "menuViewReplayToolbar";
      this.menuViewReplayToolbar.Size = new System.Drawing.Size(157, 22);
      this.menuViewReplayToolbar.Text = "Replay toolbar";
      this.menuViewReplayToolbar.Click += new System.EventHandler(this.menuViewReplayToolbar_Click);
      // 
      // menuViewMarkerToolbar
      // 
      this.menuViewMarkerToolbar.Name = "menuViewMarkerToolbar";
      this.menuViewMarkerToolbar.Size = new System.Drawing.Size(157, 22);
      this.menuViewMarkerToolbar.Text = "Marker Toolbar";
      this.menuViewMarkerToolbar.Click += new System.EventHandler(this.menuViewMarkerToolbar_Click);
      // 
      // menuViewStatusBar
      // 
      this.menuViewStatusBar.Name = "menuViewStatusBar";
      this.menuViewStatusBar.Size = new System.Drawing.Size(157, 22);
      this.menuViewStatusBar.Text = "Status Bar";
      this.menuViewStatusBar.Click += new System.EventHandler(this.menuViewStatusBar_Click);
      // 
      // menuRun
      // 
      this.menuRun.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.menuRunRun,
            this.menuRunResume,
            this.menuRunAbort,
            this.toolStripSeparator4,
            this.menuRunSingleSequence,
            this.menuRunContinuous});
      this.menuRun.Name = "menuRun";
      this.menuRun.Size = new System.Drawing.Size(38, 20);
      this.menuRun.Text = "Run";
      // 
      // menuRunRun
      // 
      this.menuRunRun.Name = "menuRunRun";
      this.menuRunRun.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.R)));
      this.menuRunRun.Size = new System.Drawing.Size(163, 22);
      this.menuRunRun.Text = "Run";
      this.menuRunRun.Click += new System.EventHandler(this.menuRunRun_Click);
      // 
      // menuRunResume
      // 
      this.menuRunResume.Name = "menuRunResume";
      this.menuRunResume.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.U)));
      this.menuRunResume.Size = new System.Drawing.Size(163, 22);
      this.menuRunResume.Text = "Resume";
      this.menuRunResume.Click += new System.EventHandler(this.menuRunResume_Click);
      // 
      // menuRunAbort
      // 
      this.menuRunAbort.Name = "menuRunAbort";
      this.menuRunAbort.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.A)));
      this.menuRunAbort.Size = new System.Drawing.Size(163, 22);
      this.menuRunAbort.Text = "Abort";
      this.menuRunAbort.Click += new System.EventHandler(this.menuRunAbort_Click);
      // 
      // toolStripSeparator4
      // 
      this.toolStripSeparator4.Name = "toolStripSeparator4";
      this.toolStripSeparator4.Size = new System.Drawing.Size(160, 6);
      // 
      // menuRunSingleSequence
      // 
      this.menuRunSingleSequence.Image = ((System.Drawing.Image)(resources.GetObject("menuRunSingleSequence.Image")));
      this.menuRunSingleSequence.Name = "menuRunSingleSequence";
      this.menuRunSingleSequence.Size = new System.Drawing.Size(163, 22);
      this.menuRunSingleSequence.Text = "Single Sequence";
      this.menuRunSingleSequence.Click += new System.EventHandler(this.menuRunSingleSequence_Click);
      // 
      // menuRunContinuous
      // 
      this.menuRunContinuous.Image = ((System.Drawing.Image)(resources.GetObject("menuRunContinuous.Image")));
      this.menuRunContinuous.Name = "menuRunContinuous";
      this.menuRunContinuous.Size = new System.Drawing.Size(163, 22);
      this.menuRunContinuous.Text = "Continuous";
      this.menuRunContinuous.Click += new System.EventHandler(this.menuRunContinuous_Click);
      // 
      // menuReplay
      // 
      this.menuReplay.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.menuReplayAll,
            this.menuReplayCurrent,
            this.menuReplayFromSelected,
            this.toolStripSeparator10,
            this.menuReplayPause,
            this.menuReplayStop,
            this.toolStripSeparator5,
            this.selectAllToolStripMenuItem,
            this.menuReplaySelect,
            this.menuReplayShowToolbar});
      this.menuReplay.Name = "menuReplay";
      this.menuReplay.Size = new System.Drawing.Size(52, 20);
      this.menuReplay.Text = "Replay";
      // 
      // menuReplayAll
      // 
      this.menuReplayAll.CheckOnClick = true;
      this.menuReplayAll.Image = global::Zalrotor.RF.RSA.HI.Properties.Resources.ReplayAll;
      this.menuReplayAll.Name = "menuReplayAll";
      this.menuReplayAll.Size = new System.Drawing.Size(226, 22);
      this.menuReplayAll.Text = "Replay all selected records";
      // 
      // menuReplayCurrent
      // 
      this.menuReplayCurrent.CheckOnClick = true;
      this.menuReplayCurrent.Image = global::Zalrotor.RF.RSA.HI.Properties.Resources.ReplayCurrent;
      this.menuReplayCurrent.Name = "menuReplayCurrent";
      this.menuReplayCurrent.Size = new System.Drawing.Size(226, 22);
      this.menuReplayCurrent.Text = "Replay current record";
      // 
      // menuReplayFromSelected
      // 
      this.menuReplayFromSelected.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.menuReplayFirst,
            this.menuReplayPrevious,
            this.menuReplayNext,
            this.menuReplayLast});
      this.menuReplayFromSelected.Name = "menuReplayFromSelected";
      this.menuReplayFromSelected.Size = new System.Drawing.Size(226, 22);
      this.menuReplayFromSelected.Text = "Replay from selected";
      // 
      // menuReplayFirst
      // 
      this.menuReplayFirst.CheckOnClick = true;
      this.menuReplayFirst.Image = global::Zalrotor.RF.RSA.HI.Properties.Resources.ReplayFirst;
      this.menuReplayFirst.Name = "menuReplayFirst";
      this.menuReplayFirst.Size = new System.Drawing.Size(140, 22);
      this.menuReplayFirst.Text = "First record";
      // 
      // menuReplayPrevious
      // 
      this.menuReplayPrevious.CheckOnClick = true;
      this.menuReplayPrevious.Image = global::Zalrotor.RF.RSA.HI.Properties.Resources.ReplayPrev;
      this.menuReplayPrevious.Name = "menuReplayPrevious";
      this.menuReplayPrevious.Size = new System.Drawing.Size(140, 22);
      this.menuReplayPrevious.Text = "Previous";
      // 
      // menuReplayNext
      // 
      this.menuReplayNext.CheckOnClick = true;
      this.menuReplayNext.Image = global::Zalrotor.RF.RSA.HI.Properties.Resources.ReplayNext;
      this.menuReplayNext.Name = "menuReplayNext";
      this.menuReplayNext.Size = new System.Drawing.Size(140, 22);
      this.menuReplayNext.Text = "Next";
      // 
      // menuReplayLast
      // 
      this.menuReplayLast.CheckOnClick = true;
      this.menuReplayLast.Image = global::Zalrotor.RF.RSA.HI.Properties.Resources.ReplayLast;
      this.menuReplayLast.Name = "menuReplayLast";
      this.menuReplayLast.Size = new System.Drawing.Size(140, 22);
      this.menuReplayLast.Text = "Last record";
      // 
      // toolStripSeparator10
      // 
      this.toolStripSeparator10.Name = "toolStripSeparator10";
      this.toolStripSeparator10.Size = new System.Drawing.Size(223, 6);
      // 
      // menuReplayPause
      // 
      this.menuReplayPause.CheckOnClick = true;
      this.menuReplayPause.Image = global::Zalrotor.RF.RSA.HI.Properties.Resources.Pause;
      this.menuReplayPause.Name = "menuReplayPause";
      this.menuReplayPause.Size = new System.Drawing.Size(226, 22);
      this.menuReplayPause.Text = "Pause";
      // 
      // menuReplayStop
      // 
      this.menuReplayStop.Image = global::Zalrotor.RF.RSA.HI.Properties.Resources.Stop;
      this.menuReplayStop.Name = "menuReplayStop";
      this.menuReplayStop.Size = new System.Drawing.Size(226, 22);
      this.menuReplayStop.Text = "Stop";
      // 
      // toolStripSeparator5
      // 
      this.toolStripSeparator5.Name = "toolStripSeparator5";
      this.toolStripSeparator5.Size = new System.Drawing.Size(223, 6);
      // 
      // selectAllToolStripMenuItem
      // 
      this.selectAllToolStripMenuItem.Name = "selectAllToolStripMenuItem";
      this.selectAllToolStripMenuItem.Size = new System.Drawing.Size(226, 22);
      this.selectAllToolStripMenuItem.Text = "Select all";
      this.selectAllToolStripMenuItem.Click += new System.EventHandler(this.selectAllToolStripMenuItem_Click);
      // 
      // menuReplaySelect
      // 
      this.menuReplaySelect.CheckOnClick = true;
      this.menuReplaySelect.Name = "menuReplaySelect";
      this.menuReplaySelect.Size = new System.Drawing.Size(226, 22);
      this.menuReplaySelect.Text = "Select records from history...";
      this.menuReplaySelect.Click += new System.EventHandler(this.menuReplaySelect_Click);
      // 
      // menuReplayShowToolbar
      // 
      this.menuReplayShowToolbar.Checked = true;
      this.menuReplayShowToolbar.CheckOnClick = true;
      this.menuReplayShowToolbar.CheckState = System.Windows.Forms.CheckState.Checked;
      this.menuReplayShowToolbar.Name = "menuReplayShowToolbar";
      this.menuReplayShowToolbar.Size = new System.Drawing.Size(226, 22);
      this.menuReplayShowToolbar.Text = "Replay toolbar";
      this.menuReplayShowToolbar.Click += new System.EventHandler(this.menuReplayShowToolbar_Click);
      // 
      // menuMarkers
      // 
      this.menuMarkers.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.menuMarkersPeak,
            this.menuMarkersNextPeak,
            this.menuMarkersToCenter,
            this.menuMarkersDefine});
      this.menuMarkers.Name = "menuMarkers";
      this.menuMarkers.Size = new System.Drawing.Size(57, 20);
      this.menuMarkers.Text = "Markers";
      // 
      // menuMarkersPeak
      // 
      this.menuMarkersPeak.Name = "menuMarkersPeak";
      this.menuMarkersPeak.Size = new System.Drawing.Size(221, 22);
      this.menuMarkersPeak.Text = "Peak";
      this.menuMarkersPeak.Click += new System.EventHandler(this.menuMarkersPeak_Click);
      // 
      // menuMarkersNextPeak
      // 
      this.menuMarkersNextPeak.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.menuMarkersNextLeft,
            this.menuMarkersNextRight,
            this.menuMarkersNextLower,
            this.menuMarkersNextHigher});
      this.menuMarkersNextPeak.Name = "menuMarkersNextPeak";
      this.menuMarkersNextPeak.Size = new System.Drawing.Size(221, 22);
      this.menuMarkersNextPeak.Text = "Next Peak";
      // 
      // menuMarkersNextLeft
      // 
      this.menuMarkersNextLeft.Image = ((System.Drawing.Image)(resources.GetObject("menuMarkersNextLeft.Image")));
      this.menuMarkersNextLeft.Name = "menuMarkersNextLeft";
      this.menuMarkersNextLeft.Size = new System.Drawing.Size(193, 22);
      this.menuMarkersNextLeft.Text = "Next left";
      this.menuMarkersNextLeft.Click += new System.EventHandler(this.menuMarkersNextLeft_Click);
      // 
      // menuMarkersNextRight
      // 
      this.menuMarkersNextRight.Image = ((System.Drawing.Image)(resources.GetObject("menuMarkersNextRight.Image")));
      this.menuMarkersNextRight.Name = "menuMarkersNextRight";
      this.menuMarkersNextRight.Size = new System.Drawing.Size(193, 22);
      this.menuMarkersNextRight.Text = "Next right";
      this.menuMarkersNextRight.Click += new System.EventHandler(this.menuMarkersNextRight_Click);
      // 
      // menuMarkersNextLower
      // 
      this.menuMarkersNextLower.Image = ((System.Drawing.Image)(resources.GetObject("menuMarkersNextLower.Image")));
      this.menuMarkersNextLower.Name = "menuMarkersNextLower";
      this.menuMarkersNextLower.Size = new System.Drawing.Size(193, 22);
      this.menuMarkersNextLower.Text = "Next lower (absolute)";
      this.menuMarkersNextLower.Click += new System.EventHandler(this.menuMarkersNextLower_Click);
      // 
      // menuMarkersNextHigher
      // 
      this.menuMarkersNextHigher.Image = ((System.Drawing.Image)(resources.GetObject("menuMarkersNextHigher.Image")));
      this.menuMarkersNextHigher.Name = "menuMarkersNextHigher";
      this.menuMarkersNextHigher.Size = new System.Drawing.Size(193, 22);
      this.menuMarkersNextHigher.Text = "Next higher (absolute)";
      this.menuMarkersNextHigher.Click += new System.EventHandler(this.menuMarkersNextHigher_Click);
      // 
      // menuMarkersToCenter
      // 
      this.menuMarkersToCenter.Name = "menuMarkersToCenter";
      this.menuMarkersToCenter.Size = new System.Drawing.Size(221, 22);
      this.menuMarkersToCenter.Text = "Marker to Center Frequency";
      this.menuMarkersToCenter.Click += new System.EventHandler(this.menuMarkersToCenter_Click);
      // 
      // menuMarkersDefine
      // 
      this.menuMarkersDefine.Name = "menuMarkersDefine";
      this.menuMarkersDefine.Size = new System.Drawing.Size(221, 22);
      this.menuMarkersDefine.Text = "Define Markers...";
      this.menuMarkersDefine.Click += new System.EventHandler(this.menuMarkersDefine_Click);
      // 
      // menuSetup
      // 
      this.menuSetup.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.menuSetupDisplays,
            this.toolStripSeparator6,
            this.menuSetupSettings,
            this.menuSetupTrigger,
            this.menuSetupAcquire,
            this.menuSetupAnalysis,
            this.toolStripSeparatorBeforeAmplitude,
            this.menuSetupAmplitude,
            this.menuSetupConfigInOut,
            this.toolStripSeparatorAfterConfigInOut,
            this.menuSetupPreset,
            this.menuSetupAppPresets});
      this.menuSetup.Name = "menuSetup";
      this.menuSetup.Size = new System.Drawing.Size(47, 20);
      this.menuSetup.Text = "Setup";
      this.menuSetup.DropDownOpening += new System.EventHandler(this.menuSetup_DropDownOpening);
      // 
      // menuSetupDisplays
      // 
      this.menuSetupDisplays.Name = "menuSetupDisplays";
      this.menuSetupDisplays.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.M)));
      this.menuSetupDisplays.ShowShortcutKeys = false;
      this.menuSetupDisplays.Size = new System.Drawing.Size(188, 22);
      this.menuSetupDisplays.Text = "&Displays";
      this.menuSetupDisplays.Click += new System.EventHandler(this.menuSetupDisplays_Click);
      // 
      // toolStripSeparator6
      // 
      this.toolStripSeparator6.Name = "toolStripSeparator6";
      this.toolStripSeparator6.Size = new System.Drawing.Size(185, 6);
      // 
      // menuSetupSettings
      // 
      this.menuSetupSettings.Name = "menuSetupSettings";
      this.menuSetupSettings.ShortcutKeys = System.Windows.Forms.Keys.F4;
      this.menuSetupSettings.ShowShortcutKeys = false;
      this.menuSetupSettings.Size = new System.Drawing.Size(188, 22);
      this.menuSetupSettings.Text = "&Settings";
      this.menuSetupSettings.Click += new System.EventHandler(this.menuSetupSettings_Click);
      // 
      // menuSetupTrigger
      // 
      this.menuSetupTrigger.Name = "menuSetupTrigger";
      this.menuSetupTrigger.ShortcutKeys = System.Windows.Forms.Keys.F2;
      this.menuSetupTrigger.ShowShortcutKeys = false;
      this.menuSetupTrigger.Size = new System.Drawing.Size(188, 22);
      this.menuSetupTrigger.Text = "&Trigger";
      this.menuSetupTrigger.Click += new System.EventHandler(this.menuSetupTrigger_Click);
      // 
      // menuSetupAcquire
      // 
      this.menuSetupAcquire.Name = "menuSetupAcquire";
      this.menuSetupAcquire.ShortcutKeys = System.Windows.Forms.Keys.F3;
      this.menuSetupAcquire.ShowShortcutKeys = false;
      this.menuSetupAcquire.Size = new System.Drawing.Size(188, 22);
      this.menuSetupAcquire.Text = "Ac&quire";
      this.menuSetupAcquire.Click += new System.EventHandler(this.menuSetupAcquire_Click);
      // 
      // menuSetupAnalysis
      // 
      this.menuSetupAnalysis.Name = "menuSetupAnalysis";
      this.menuSetupAnalysis.ShortcutKeys = System.Windows.Forms.Keys.F5;
      this.menuSetupAnalysis.ShowShortcutKeys = false;
      this.menuSetupAnalysis.Size = new System.Drawing.Size(188, 22);
      this.menuSetupAnalysis.Text = "A&nalysis";
      this.menuSetupAnalysis.Click += new System.EventHandler(this.menuSetupAnalysis_Click);
      // 
      // toolStripSeparatorBeforeAmplitude
      // 
      this.toolStripSeparatorBeforeAmplitude.Name = "toolStripSeparatorBeforeAmplitude";
      this.toolStripSeparatorBeforeAmplitude.Size = new System.Drawing.Size(185, 6);
      // 
      // menuSetupAmplitude
      // 
      this.menuSetupAmplitude.Name = "menuSetupAmplitude";
      this.menuSetupAmplitude.Size = new System.Drawing.Size(188, 22);
      this.menuSetupAmplitude.Text = "A&mplitude";
      this.menuSetupAmplitude.Click += new System.EventHandler(this.menuSetupAmplitude_Click);
      // 
      // menuSetupConfigInOut
      // 
      this.menuSetupConfigInOut.Name = "menuSetupConfigInOut";
      this.menuSetupConfigInOut.Size = new System.Drawing.Size(188, 22);
      this.menuSetupConfigInOut.Text = "&Configure In/Out";
      this.menuSetupConfigInOut.Click += new System.EventHandler(this.menuSetupConfigInOut_Click);
      // 
      // toolStripSeparatorAfterConfigInOut
      // 
      this.toolStripSeparatorAfterConfigInOut.Name = "toolStripSeparatorAfterConfigInOut";
      this.toolStripSeparatorAfterConfigInOut.Size = new System.Drawing.Size(185, 6);
      // 
      // menuSetupPreset
      // 
      this.menuSetupPreset.Image = ((System.Drawing.Image)(resources.GetObject("menuSetupPreset.Image")));
      this.menuSetupPreset.Name = "menuSetupPreset";
      this.menuSetupPreset.Size = new System.Drawing.Size(188, 22);
      this.menuSetupPreset.Text = "Preset";
      this.menuSetupPreset.Click += new System.EventHandler(this.menuSetupPreset_Click);
      // 
      // menuSetupAppPresets
      // 
      this.menuSetupAppPresets.Name = "menuSetupAppPresets";
      this.menuSetupAppPresets.Size = new System.Drawing.Size(188, 22);
      this.menuSetupAppPresets.Text = "Application Presets...";
      this.menuSetupAppPresets.Click += new System.EventHandler(this.menuSetupAppPresets_Click);
      // 
      // menuTools
      // 
      this.menuTools.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.menuToolsSearch,
            this.toolStripSeparator9,
            this.menuToolsAlignments,
            this.toolStripSeparatorAfterAlignments,
            this.menuToolsDiagnostics,
            this.menuToolsCalibration,
            this.toolStripSeparatorAfterCalibration,
            this.menuToolsInstallUpgrades,
            this.menuToolsOptions});
      this.menuTools.Name = "menuTools";
      this.menuTools.Size = new System.Drawing.Size(44, 20);
      this.menuTools.Text = "Tools";
      // 
      // menuToolsSearch
      // 
      this.menuToolsSearch.Image = global::Zalrotor.RF.RSA.HI.Properties.Resources.SearchBinoc;
      this.menuToolsSearch.Name = "menuToolsSearch";
      this.menuToolsSearch.Size = new System.Drawing.Size(175, 22);
      this.menuToolsSearch.Text = "Searc&h...";
      this.menuToolsSearch.Click += new System.EventHandler(this.menuToolsSearch_Click);
      // 
      // toolStripSeparator9
      // 
      this.toolStripSeparator9.Name = "toolStripSeparator9";
      this.toolStripSeparator9.Size = new System.Drawing.Size(172, 6);
      // 
      // menuToolsAlignments
      // 
      this.menuToolsAlignments.Name = "menuToolsAlignments";
      this.menuToolsAlignments.Size = new System.Drawing.Size(175, 22);
      this.menuToolsAlignments.Text = "A&lignments";
      this.menuToolsAlignments.Click += new System.EventHandler(this.menuToolsAlignments_Click);
      // 
      // toolStripSeparatorAfterAlignments
      // 
      this.toolStripSeparatorAfterAlignments.Name = "toolStripSeparatorAfterAlignments";
      this.toolStripSeparatorAfterAlignments.Size = new System.Drawing.Size(172, 6);
      // 
      // menuToolsDiagnostics
      // 
      this.menuToolsDiagnostics.Name = "menuToolsDiagnostics";
      this.menuToolsDiagnostics.Size = new System.Drawing.Size(175, 22);
      this.menuToolsDiagnostics.Text = "Diagnostics";
      this.menuToolsDiagnostics.Click += new System.EventHandler(this.menuToolsDiagnostics_Click);
      // 
      // menuToolsCalibration
      // 
      this.menuToolsCalibration.Name = "menuToolsCalibration";
      this.menuToolsCalibration.Size = new System.Drawing.Size(175, 22);
      this.menuToolsCalibration.Text = "Calibration";
      this.menuToolsCalibration.Click += new System.EventHandler(this.menuToolsCalibration_Click);
      // 
      // toolStripSeparatorAfterCalibration
      // 
      this.toolStripSeparatorAfterCalibration.Name = "toolStripSeparatorAfterCalibration";
      this.toolStripSeparatorAfterCalibration.Size = new System.Drawing.Size(172, 6);
      // 
      // menuToolsInstallUpgrades
      // 
      this.menuToolsInstallUpgrades.Name = "menuToolsInstallUpgrades";
      this.menuToolsInstallUpgrades.Size = new System.Drawing.Size(175, 22);
      this.menuToolsInstallUpgrades.Text = "Install Upgrades...";
      this.menuToolsInstallUpgrades.Click += new System.EventHandler(this.menuToolsInstallUpgrades_Click);
      // 
      // menuToolsOptions
      // 
      this.menuToolsOptions.Name = "menuToolsOptions";
      this.menuToolsOptions.Size = new System.Drawing.Size(175, 22);
      this.menuToolsOptions.Text = "Options";
      this.menuToolsOptions.Click += new System.EventHandler(this.menuToolsOptions_Click);
      // 
      // menuWindow
      // 
      this.menuWindow.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.menuWindowCloseView,
            this.toolStripSeparator12,
            this.menuWindowCascade,
            this.menuWindowTileHorizontally,
            this.menuWindowTileVertically,
            this.menuWindowLockWindows});
      this.menuWindow.Name = "menuWindow";
      this.menuWindow.Size = new System.Drawing.Size(57, 20);
      this.menuWindow.Text = "&Window";
      // 
      // menuWindowCloseView
      // 
      this.menuWindowCloseView.Name = "menuWindowCloseView";
      this.menuWindowCloseView.Size = new System.Drawing.Size(160, 22);
      this.menuWindowCloseView.Text = "Close View";
      this.menuWindowCloseView.Click += new System.EventHandler(this.menuWindowCloseView_Click);
      // 
      // toolStripSeparator12
      // 
      this.toolStripSeparator12.Name = "toolStripSeparator12";
      this.toolStripSeparator12.Size = new System.Drawing.Size(157, 6);
      // 
      // menuWindowCascade
      // 
      this.menuWindowCascade.Image = ((System.Drawing.Image)(resources.GetObject("menuWindowCascade.Image")));
      this.menuWindowCascade.Name = "menuWindowCascade";
      this.menuWindowCascade.Size = new System.Drawing.Size(160, 22);
      this.menuWindowCascade.Text = "Cascade";
      this.menuWindowCascade.Click += new System.EventHandler(this.menuWindowCascade_Click);
      // 
      // menuWindowTileHorizontally
      // 
      this.menuWindowTileHorizontally.Image = ((System.Drawing.Image)(resources.GetObject("menuWindowTileHorizontally.Image")));
      this.menuWindowTileHorizontally.Name = "menuWindowTileHorizontally";
      this.menuWindowTileHorizontally.Size = new System.Drawing.Size(160, 22);
      this.menuWindowTileHorizontally.Text = "Tile Hori&zontally";
      this.menuWindowTileHorizontally.Click += new System.EventHandler(this.menuWindowTileHorizontally_Click);
      // 
      // menuWindowTileVertically
      // 
      this.menuWindowTileVertically.Image = ((System.Drawing.Image)(resources.GetObject("menuWindowTileVertically.Image")));
      this.menuWindowTileVertically.Name = "menuWindowTileVertically";
      this.menuWindowTileVertically.Size = new System.Drawing.Size(160, 22);
      this.menuWindowTileVertically.Text = "Tile &Vertically";
      this.menuWindowTileVertically.Click += new System.EventHandler(this.menuWindowTileVertically_Click);
      // 
      // menuWindowLockWindows
      // 
      this.menuWindowLockWindows.Image = ((System.Drawing.Image)(resources.GetObject("menuWindowLockWindows.Image")));
      this.menuWindowLockWindows.Name = "menuWindowLockWindows";
      this.menuWindowLockWindows.Size = new System.Drawing.Size(160, 22);
      this.menuWindowLockWindows.Text = "&Lock Windows";
      this.menuWindowLockWindows.Click += new System.EventHandler(this.menuWindowLockWindows_Click);
      // 
      // menuHelp
      // 
      this.menuHelp.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.menuHelpUserManual,
            this.toolStripSeparator7,
            this.menuHelpPrintableOnlineHelp,
            this.menuHelpReference,
            this.menuHelpQuickStart,
            this.toolStripSeparator8,
            this.menuHelpAbout});
      this.menuHelp.Name = "menuHelp";
      this.menuHelp.Size = new System.Drawing.Size(40, 20);
      this.menuHelp.Text = "&Help";
      // 
      // menuHelpUserManual
      // 
      this.menuHelpUserManual.Image = global::Zalrotor.RF.RSA.HI.Properties.Resources.UserManual;
      this.menuHelpUserManual.Name = "menuHelpUserManual";
      this.menuHelpUserManual.ShortcutKeys = System.Windows.Forms.Keys.F1;
      this.menuHelpUserManual.Size = new System.Drawing.Size(222, 22);
      this.menuHelpUserManual.Text = "&User Manual On-line";
      this.menuHelpUserManual.Click += new System.EventHandler(this.menuHelpUserManual_Click);
      // 
      // toolStripSeparator7
      // 
      this.toolStripSeparator7.Name = "toolStripSeparator7";
      this.toolStripSeparator7.Size = new System.Drawing.Size(219, 6);
      // 
      // menuHelpPrintableOnlineHelp
      // 
      this.menuHelpPrintableOnlineHelp.Name = "menuHelpPrintableOnlineHelp";
      this.menuHelpPrintableOnlineHelp.Size = new System.Drawing.Size(222, 22);
      this.menuHelpPrintableOnlineHelp.Text = "User Manual (PDF)";
      this.menuHelpPrintableOnlineHelp.Click += new System.EventHandler(this.menuHelpPrintableOnlineHelp_Click);
      // 
      // menuHelpReference
      // 
      this.menuHelpReference.Name = "menuHelpReference";
      this.menuHelpReference.Size = new System.Drawing.Size(222, 22);
      this.menuHelpReference.Text = "Application Reference (PDF)";
      this.menuHelpReference.Click += new System.EventHandler(this.menuHelpReference_Click);
      // 
      // menuHelpQuickStart
      // 
      this.menuHelpQuickStart.Name = "menuHelpQuickStart";
      this.menuHelpQuickStart.Size = new System.Drawing.Size(222, 22);
      this.menuHelpQuickStart.Text = "Quick Start Manual (PDF)";
      this.menuHelpQuickStart.Click += new System.EventHandler(this.menuHelpQuickStart_Click);
      // 
      // toolStripSeparator8
      // 
      this.toolStripSeparator8.Name = "toolStripSeparator8";
      this.toolStripSeparator8.Size = new System.Drawing.Size(219, 6);
      // 
      // menuHelpAbout
      // 
      this.menuHelpAbout.Name = "menuHelpAbout";
      this.menuHelpAbout.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.F1)));
      this.menuHelpAbout.Size = new System.Drawing.Size(222, 22);
      this.menuHelpAbout.Text = "&About something...";
      this.menuHelpAbout.Click += new System.EventHandler(this.menuHelpAbout_Click);
      // 
      // panelMarkerToolbar
      // 
      this.panelMarkerToolbar.Controls.Add(this.markerBar);
      this.panelMarkerToolbar.Dock = System.Windows.Forms.DockStyle.Bottom;
      this.panelMarkerToolbar.Location = new System.Drawing.Point(0, 514);
      this.panelMarkerToolbar.Name = "panelMarkerToolbar";
      this.panelMarkerToolbar.Size = new System.Drawing.Size(792, 32);
      this.panelMarkerToolbar.TabIndex = 2;
      // 
      // markerBar
      // 
      this.markerBar.Dock = System.Windows.Forms.DockStyle.Fill;
      this.markerBar.Font = new System.Drawing.Font("Tahoma", 9F);
      this.markerBar.Location = new System.Drawing.Point(0, 0);
      this.markerBar.Name = "markerBar";
      this.markerBar.Size = new System.Drawing.Size(792, 32);
      this.markerBar.TabIndex = 0;
      // 
      // printDocument
      // 
      this.printDocument.PrintPage += new System.Drawing.Printing.PrintPageEventHandler(this.PrintPage);
      // 
      // openFileDialog
      // 
      this.openFileDialog.Filter = "Setup files|*.Setup";
      // 
      // panelApplicationToolbar
      // 
      this.panelApplicationToolbar.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
      this.panelApplicationToolbar.Controls.Add(this.buttonDisplays);
      this.panelApplicationToolbar.Controls.Add(this.checkBoxMarkerToolbar);
      this.panelApplicationToolbar.Controls.Add(this.buttonRun);
      this.panelApplicationToolbar.Controls.Add(this.buttonReplay);
      this.panelApplicationToolbar.Controls.Add(this.tecFrequency);
      this.panelApplicationToolbar.Controls.Add(this.tecRefLev);
      this.panelApplicationToolbar.Controls.Add(this.checkBoxSettings);
      this.panelApplicationToolbar.Controls.Add(this.checkBoxTrigger);
      this.panelApplicationToolbar.Controls.Add(this.checkBoxAcquire);
      this.panelApplicationToolbar.Controls.Add(this.checkBoxAnalyze);
      this.panelApplicationToolbar.Controls.Add(this.checkBoxAmplitude);
      this.panelApplicationToolbar.Dock = System.Windows.Forms.DockStyle.Top;
      this.panelApplicationToolbar.Location = new System.Drawing.Point(0, 24);
      this.panelApplicationToolbar.Name = "panelApplicationToolbar";
      this.panelApplicationToolbar.Size = new System.Drawing.Size(792, 32);
      this.panelApplicationToolbar.TabIndex = 1;
      // 
      // buttonDisplays
      // 
      this.buttonDisplays.FlatStyle = System.Windows.Forms.FlatStyle.System;
      this.buttonDisplays.ImeMode = System.Windows.Forms.ImeMode.NoControl;
      this.buttonDisplays.Location = new System.Drawing.Point(4, 2);
      this.buttonDisplays.Name = "buttonDisplays";
      this.buttonDisplays.Size = new System.Drawing.Size(56, 24);
      this.buttonDisplays.TabIndex = 0;
      this.buttonDisplays.Text = "Displays";
      this.buttonDisplays.Click += new System.EventHandler(this.buttonMeasure_Click);
      // 
      // checkBoxMarkerToolbar
      // 
      this.checkBoxMarkerToolbar.Appearance = System.Windows.Forms.Appearance.Button;
      this.checkBoxMarkerToolbar.FlatStyle = System.Windows.Forms.FlatStyle.System;
      this.checkBoxMarkerToolbar.Location = new System.Drawing.Point(68, 2);
      this.checkBoxMarkerToolbar.Name = "checkBoxMarkerToolbar";
      this.checkBoxMarkerToolbar.Size = new System.Drawing.Size(56, 24);
      this.checkBoxMarkerToolbar.TabIndex = 1;
      this.checkBoxMarkerToolbar.Text = "Markers";
      this.checkBoxMarkerToolbar.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
      this.checkBoxMarkerToolbar.CheckedChanged += new System.EventHandler(this.checkBoxMarkerToolbar_CheckedChanged);
      // 
      // buttonRun
      // 
      this.buttonRun.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold);
      this.buttonRun.Location = new System.Drawing.Point(739, 2);
      this.buttonRun.Name = "buttonRun";
      this.buttonRun.Size = new System.Drawing.Size(48, 24);
      this.buttonRun.TabIndex = 9;
      this.buttonRun.Text = "Run";
      // 
      // buttonReplay
      // 
      this.buttonReplay.Appearance = System.Windows.Forms.Appearance.Button;
      this.buttonReplay.Image = global::Zalrotor.RF.RSA.HI.Properties.Resources.ReplayAll;
      this.buttonReplay.ImeMode = System.Windows.Forms.ImeMode.NoControl;
      this.buttonReplay.Location = new System.Drawing.Point(670, 2);
      this.buttonReplay.Name = "buttonReplay";
      this.buttonReplay.Size = new System.Drawing.Size(68, 24);
      this.buttonReplay.TabIndex = 8;
      this.buttonReplay.Text = "Replay";
      this.buttonReplay.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageBeforeText;
      // 
      // tecFrequency
      // 
      this.tecFrequency.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold);
      this.tecFrequency.KnobIcon = true;
      this.tecFrequency.LabelText = "Freq:";
      this.tecFrequency.Location = new System.Drawing.Point(304, 4);
      this.tecFrequency.Name = "tecFrequency";
      this.tecFrequency.Size = new System.Drawing.Size(178, 19);
      this.tecFrequency.TabIndex = 10;
      this.tecFrequency.TabStop = false;
      this.tecFrequency.TextBoxVisible = false;
      // 
      // tecRefLev
      // 
      this.tecRefLev.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold);
      this.tecRefLev.KnobIcon = true;
      this.tecRefLev.LabelText = "RefLev:";
      this.tecRefLev.Location = new System.Drawing.Point(480, 4);
      this.tecRefLev.Name = "tecRefLev";
      this.tecRefLev.Size = new System.Drawing.Size(150, 19);
      this.tecRefLev.TabIndex = 0;
      this.tecRefLev.TabStop = false;
      this.tecRefLev.TextBoxVisible = false;
      // 
      // checkBoxSettings
      // 
      this.checkBoxSettings.Appearance = System.Windows.Forms.Appearance.Button;
      this.checkBoxSettings.FlatStyle = System.Windows.Forms.FlatStyle.System;
      this.checkBoxSettings.Location = new System.Drawing.Point(124, 2);
      this.checkBoxSettings.Name = "checkBoxSettings";
      this.checkBoxSettings.Size = new System.Drawing.Size(56, 24);
      this.checkBoxSettings.TabIndex = 2;
      this.checkBoxSettings.Text = "Settings";
      this.checkBoxSettings.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
      this.checkBoxSettings.CheckedChanged += new System.EventHandler(this.checkBoxSettings_CheckedChanged);
      // 
      // checkBoxTrigger
      // 
      this.checkBoxTrigger.Appearance = System.Windows.Forms.Appearance.Button;
      this.checkBoxTrigger.FlatStyle = System.Windows.Forms.FlatStyle.System;
      this.checkBoxTrigger.Location = new System.Drawing.Point(180, 2);
      this.checkBoxTrigger.Name = "checkBoxTrigger";
      this.checkBoxTrigger.Size = new System.Drawing.Size(40, 24);
      this.checkBoxTrigger.TabIndex = 3;
      this.checkBoxTrigger.Text = "Trig";
      this.checkBoxTrigger.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
      this.checkBoxTrigger.CheckedChanged += new System.EventHandler(this.checkBoxTrigger_CheckedChanged);
      // 
      // checkBoxAcquire
      // 
      this.checkBoxAcquire.Appearance = System.Windows.Forms.Appearance.Button;
      this.checkBoxAcquire.FlatStyle = System.Windows.Forms.FlatStyle.System;
      this.checkBoxAcquire.Location = new System.Drawing.Point(220, 2);
      this.checkBoxAcquire.Name = "checkBoxAcquire";
      this.checkBoxAcquire.Size = new System.Drawing.Size(40, 24);
      this.checkBoxAcquire.TabIndex = 4;
      this.checkBoxAcquire.Text = "Acq";
      this.checkBoxAcquire.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
      this.checkBoxAcquire.CheckedChanged += new System.EventHandler(this.checkBoxAcquire_CheckedChanged);
      // 
      // checkBoxAnalyze
      // 
      this.checkBoxAnalyze.Appearance = System.Windows.Forms.Appearance.Button;
      this.checkBoxAnalyze.FlatStyle = System.Windows.Forms.FlatStyle.System;
      this.checkBoxAnalyze.Location = new System.Drawing.Point(260, 2);
      this.checkBoxAnalyze.Name = "checkBoxAnalyze";
      this.checkBoxAnalyze.Size = new System.Drawing.Size(40, 24);
      this.checkBoxAnalyze.TabIndex = 5;
      this.checkBoxAnalyze.Text = "Ana";
      this.checkBoxAnalyze.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
      this.checkBoxAnalyze.CheckedChanged += new System.EventHandler(this.checkBoxAnalyze_CheckedChanged);
      // 
      // checkBoxAmplitude
      // 
      this.checkBoxAmplitude.Appearance = System.Windows.Forms.Appearance.Button;
      this.checkBoxAmplitude.FlatStyle = System.Windows.Forms.FlatStyle.System;
      this.checkBoxAmplitude.Location = new System.Drawing.Point(629, 2);
      this.checkBoxAmplitude.Name = "checkBoxAmplitude";
      this.checkBoxAmplitude.Size = new System.Drawing.Size(40, 24);
      this.checkBoxAmplitude.TabIndex = 7;
      this.checkBoxAmplitude.Text = "Ampl";
      this.checkBoxAmplitude.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
      this.checkBoxAmplitude.CheckedChanged += new System.EventHandler(this.checkBoxAmplitude_CheckedChanged);
      // 
      // panelControlPanelArea
      // 
      this.panelControlPanelArea.Dock = System.Windows.Forms.DockStyle.Bottom;
      this.panelControlPanelArea.Location = new System.Drawing.Point(0, 314);
      this.panelControlPanelArea.Name = "panelControlPanelArea";
      this.panelControlPanelArea.Size = new System.Drawing.Size(792, 200);
      this.panelControlPanelArea.TabIndex = 1;
      this.panelControlPanelArea.Visible = false;
      // 
      // replayBar1
      // 
      this.replayBar1.Dock = System.Windows.Forms.DockStyle.Fill;
      this.replayBar1.Font = new System.Drawing.Font("Tahoma", 9F);
      this.replayBar1.Location = new System.Drawing.Point(0, 0);
      this.replayBar1.Name = "replayBar1";
      this.replayBar1.Size = new System.Drawing.Size(788, 24);
      this.replayBar1.TabIndex = 3;
      // 
      // panelReplayToolbar
      // 
      this.panelReplayToolbar.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
      this.panelReplayToolbar.Controls.Add(this.replayBar1);
      this.panelReplayToolbar.Dock = System.Windows.Forms.DockStyle.Top;
      this.panelReplayToolbar.Location = new System.Drawing.Point(0, 56);
      this.panelReplayToolbar.Name = "panelReplayToolbar";
      this.panelReplayToolbar.Size = new System.Drawing.Size(792, 28);
      this.panelReplayToolbar.TabIndex = 4;
      // 
      // AnalysisWindow
      // 
      this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 14F);
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.ClientSize = new System.Drawing.Size(792, 546);
      this.Controls.Add(this.panelReplayToolbar);
      this.Controls.Add(this.panelControlPanelArea);
      this.Controls.Add(this.panelApplicationToolbar);
      this.Controls.Add(this.panelMarkerToolbar);
      this.Controls.Add(this.menu);
      this.Font = new System.Drawing.Font("Tahoma", 9F);
      this.Location = new System.Drawing.Point(0, 0);
      this.MainMenuStrip = this.menu;
      this.Name = "AnalysisWindow";
      this.Text = "AnalysisWindow";
      this.Controls.SetChildIndex(this.menu, 0);
      this.Controls.SetChildIndex(this.panelMarkerToolbar, 0);
      this.Controls.SetChildIndex(this.panelApplicationToolbar, 0);
      this.Controls.SetChildIndex(this.panelControlPanelArea, 0);
      this.Controls.SetChildIndex(this.panelReplayToolbar, 0);
      this.menu.ResumeLayout(false);
      this.menu.PerformLayout();
      this.panelMarkerToolbar.ResumeLayout(false);
      this.panelApplicationToolbar.ResumeLayout(false);
      this.panelReplayToolbar.ResumeLayout(false);
      this.ResumeLayout(false);
      this.PerformLayout();

    }
	}
}
