/*
 * Builds the settings panel for an IQ diagram measurement as a tab control of eight pages, each
 * holding one child editor, docked into the base panel's control area. The full constructor first
 * creates the controls, then binds each editor to the parameter objects it edits. These come from
 * the shared demod parameters, the IQ diagram parameters or the system parameters. Editors built
 * through the designer constructor stay unbound.
 */
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using Zalrotor.RF.Lancer;
using Zalrotor.RF.Lancer.DSPLWrapper;
using Zalrotor.RF.Lancer.PluginsShared;
using Zalrotor.RF.RSA;
using Zalrotor.RF.RSA.Server;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.GPDigitalDemodAnalysis
{
  /// <summary>
  /// Control panel for IQ Diagram measurements/analyses.
  /// </summary>
  public class IQDiagramControlPanel : GPDemodControlPanel
  {
    #region Data
    private IContainer components;
    /// <summary>
    /// Docked to fill panelControlArea, which comes from the base class. It holds the pages in the
    /// order they are added in InitializeComponent.
    /// </summary>
    private TabControl tabControlErrorVsTimeAnalysisSettings;
    private TabPage tabPageModulation;
    private ModulationControl modulationControl1;
    private TabPage tabPageFreqAndBW;
    private FreqAndFiltersControl freqAndFiltersControl1;
    private TabPage tabPageAdvancedParams;
    private AdvancedParamsControl advancedParamsControl1;
    private TabPage tabPageFind;
    private FindControl findControl1;
    private TabPage tabPageAnalysisTime;
    private Zalrotor.RF.RSA.HI.AnalysisTimeControl analysisTimeControl1;
    private TabPage tabPageTraces;
    private TabPage tabPageScale;
    private DiagramScaleControl scaleControl1;
    private TabPage tabPageDisplay;
    private GPDemodDisplayControl gpDemodDispCtrl;
    private IQDiagramTraceParametersControl iqDiagramTraceParametersControl1;
    private IIQDiagramParameters iqDiagramParams;
    #endregion

    #region Constructors and Destructors
    /// <summary>
    /// Parameterless constructor for the Windows Forms designer. The panel it builds has no
    /// parameters bound to its child controls.
    /// </summary>
    public IQDiagramControlPanel()
    {
      // The base class is built through its own parameterless constructor here, so the base panel
      // also gets no analysis parameters.
      InitializeComponent();
    }
    /// <summary>
    /// Builds a working panel. analysisParams is passed to the base constructor as well as to most
    /// child editors. measInfo is read only for the header text.
    /// </summary>
    public IQDiagramControlPanel(
      IDiagramMeasurementInformation measInfo,
      IGPDigitalDemodParameters analysisParams,
      IIQDiagramParameters iqDiagramParams,
      ILancerAnalysisParameters systemParameters)
      : base(analysisParams)
    {
      // Must run first, because it creates the child controls that the following lines configure.
      InitializeComponent();
      // The header text follows the measurement name, so one panel class can serve several IQ
      // diagram measurement types.
      labelControlPanelName.Text = measInfo.Name + " Settings";
      this.iqDiagramParams = iqDiagramParams;
      modulationControl1.SetParameters(analysisParams, systemParameters);
      freqAndFiltersControl1.SetParameters(analysisParams);
      advancedParamsControl1.SetParameters(analysisParams);
      findControl1.SetParameters(analysisParams);
      // The analysis time editor gets the time units together with both the requested and the
      // actual analysis length, so it can show both values next to each other.
      analysisTimeControl1.SetParameters(systemParameters, analysisParams.TimeUnits, analysisParams.AnalysisLengthRequested, analysisParams.AnalysisLengthActual);
      // Display preferences come from the IQ diagram parameters, while symbol readout comes from
      // the shared demod parameters.
      gpDemodDispCtrl.GraphParameters = iqDiagramParams.Graph;
      gpDemodDispCtrl.symbolReadoutControl.Parameter = analysisParams.SymbolReadout;
      // The horizontal scale comes from the shared demod parameters, but the vertical scale on the
      // next call comes from the IQ diagram parameters.
      scaleControl1.SetHorizParameters(analysisParams.DiagramHorizontalOffset,
                                       analysisParams.DiagramHorizontalScale,
                                       analysisParams.ResetDiagramHorizontalScale,
                                       false);
      // The auto-scale flag travels with the vertical offset and scale, so the scale tab works
      // from a single vertical parameter set.
      scaleControl1.SetVerticalParamters(iqDiagramParams.VerticalOffset,
                                    iqDiagramParams.VerticalScale,
                                    iqDiagramParams.VerticalAutoScale);
      iqDiagramTraceParametersControl1.SetTraceParameters(iqDiagramParams.ITrace);
      iqDiagramTraceParametersControl1.IQParameters = iqDiagramParams;
      iqDiagramTraceParametersControl1.Parameters = analysisParams;
    }
    #endregion

    
    #region Protected Methods
    /// <summary>
    /// Dispose of any resources used by this panel.
    /// </summary>
    /// <param name="disposing">True to release both managed and unmanaged resources; false to release only unmanaged resources.</param>
    protected override void Dispose(bool disposing)
    {
      // Managed components are released only on an explicit Dispose, never from the finalizer
      // path.
      if (disposing && (components != null))
      {
        components.Dispose();
      }
      // Runs on both the explicit and the finalizer path, so the base panel releases its own
      // resources in either case.
      base.Dispose(disposing);
    }
    #endregion
    #region Windows Form Designer generated code
    /// <summary>
    /// Required method for Designer support - do not modify
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
      this.tabControlErrorVsTimeAnalysisSettings = new System.Windows.Forms.TabControl();
      this.tabPageModulation = new System.Windows.Forms.TabPage();
      this.modulationControl1 = new Zalrotor.RF.Lancer.GPDigitalDemodAnalysis.ModulationControl();
      this.tabPageFreqAndBW = new System.Windows.Forms.TabPage();
      this.freqAndFiltersControl1 = new Zalrotor.RF.Lancer.GPDigitalDemodAnalysis.FreqAndFiltersControl();
      this.tabPageAdvancedParams = new System.Windows.Forms.TabPage();
      this.advancedParamsControl1 = new Zalrotor.RF.Lancer.GPDigitalDemodAnalysis.AdvancedParamsControl();
      this.tabPageFind = new System.Windows.Forms.TabPage();
      this.findControl1 = new Zalrotor.RF.Lancer.GPDigitalDemodAnalysis.FindControl();
      this.tabPageAnalysisTime = new System.Windows.Forms.TabPage();
      this.analysisTimeControl1 = new Zalrotor.RF.RSA.HI.AnalysisTimeControl();
      this.tabPageTraces = new System.Windows.Forms.TabPage();
      this.iqDiagramTraceParametersControl1 = new Zalrotor.RF.Lancer.GPDigitalDemodAnalysis.IQDiagramTraceParametersControl();
      this.tabPageScale = new System.Windows.Forms.TabPage();
      this.scaleControl1 = new Zalrotor.RF.Lancer.GPDigitalDemodAnalysis.DiagramScaleControl();
      this.tabPageDisplay = new System.Windows.Forms.TabPage();
      this.gpDemodDispCtrl = new Zalrotor.RF.Lancer.GPDigitalDemodAnalysis.GPDemodDisplayControl();
      this.panelControlArea.SuspendLayout();
      this.tabControlErrorVsTimeAnalysisSettings.SuspendLayout();
      this.tabPageModulation.SuspendLayout();
      this.tabPageFreqAndBW.SuspendLayout();
      this.tabPageAdvancedParams.SuspendLayout();
      this.tabPageFind.SuspendLayout();
      this.tabPageAnalysisTime.SuspendLayout();
      this.tabPageTraces.SuspendLayout();
      this.tabPageScale.SuspendLayout();
      this.tabPageDisplay.SuspendLayout();
      this.SuspendLayout();
      // 
      // panelControlArea
      // 
      this.panelControlArea.Controls.Add(this.tabControlErrorVsTimeAnalysisSettings);
      // 
      // tabControlErrorVsTimeAnalysisSettings
      // 
      this.tabControlErrorVsTimeAnalysisSettings.Controls.Add(this.tabPageModulation);
      this.tabControlErrorVsTimeAnalysisSettings.Controls.Add(this.tabPageFreqAndBW);
      this.tabControlErrorVsTimeAnalysisSettings.Controls.Add(this.tabPageAdvancedParams);
      this.tabControlErrorVsTimeAnalysisSettings.Controls.Add(this.tabPageFind);
      this.tabControlErrorVsTimeAnalysisSettings.Controls.Add(this.tabPageAnalysisTime);
      this.tabControlErrorVsTimeAnalysisSettings.Controls.Add(this.tabPageTraces);
      this.tabControlErrorVsTimeAnalysisSettings.Controls.Add(this.tabPageScale);
      this.tabControlErrorVsTimeAnalysisSettings.Controls.Add(this.tabPageDisplay);
      this.tabControlErrorVsTimeAnalysisSettings.Dock = System.Windows.Forms.DockStyle.Fill;
      this.tabControlErrorVsTimeAnalysisSettings.ItemSize = new System.Drawing.Size(48, 19);
      this.tabControlErrorVsTimeAnalysisSettings.Location = new System.Drawing.Point(0, 0);
      this.tabControlErrorVsTimeAnalysisSettings.Name = "tabControlErrorVsTimeAnalysisSettings";
      this.tabControlErrorVsTimeAnalysisSettings.SelectedIndex = 0;
      this.tabControlErrorVsTimeAnalysisSettings.Size = new System.Drawing.Size(616, 168);
      this.tabControlErrorVsTimeAnalysisSettings.TabIndex = 0;
      // 
      // tabPageModulation
      // 
      this.tabPageModulation.Controls.Add(this.modulationControl1);
      this.tabPageModulation.Location = new System.Drawing.Point(4, 23);
      this.tabPageModulation.Name = "tabPageModulation";
      this.tabPageModulation.Size = new System.Drawing.Size(608, 141);
      this.tabPageModulation.TabIndex = 4;
      this.tabPageModulation.Text = "Modulation Params";
      // 
      // modulationControl1
      // 
      this.modulationControl1.Dock = System.Windows.Forms.DockStyle.Fill;
      this.modulationControl1.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
      this.modulationControl1.Location = new System.Drawing.Point(0, 0);
      this.modulationControl1.Name = "modulationControl1";
      this.modulationControl1.Size = new System.Drawing.Size(608, 141);
      this.modulationControl1.TabIndex = 0;
      // 
      // tabPageFreqAndBW
      // 
      this.tabPageFreqAndBW.Controls.Add(this.freqAndFiltersControl1);
      this.tabPageFreqAndBW.Location = new System.Drawing.Point(4, 23);
      this.tabPageFreqAndBW.Name = "tabPageFreqAndBW";
      this.tabPageFreqAndBW.Size = new System.Drawing.Size(608, 141);
      this.tabPageFreqAndBW.TabIndex = 8;
      this.tabPageFreqAndBW.Text = "Freq & BW";
      // 
      // freqAndFiltersControl1
      // 
      this.freqAndFiltersControl1.Dock = System.Windows.Forms.DockStyle.Fill;
      this.freqAndFiltersControl1.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
      this.freqAndFiltersControl1.Location = new System.Drawing.Point(0, 0);
      this.freqAndFiltersControl1.Name = "freqAndFiltersControl1";
      this.freqAndFiltersControl1.Size = new System.Drawing.Size(608, 141);
      this.freqAndFiltersControl1.TabIndex = 0;
      // 
      // tabPageAdvancedParams
      // 
      this.tabPageAdvancedParams.Controls.Add(this.advancedParamsControl1);
      this.tabPageAdvancedParams.Location = new System.Drawing.Point(4, 23);
      this.tabPageAdvancedParams.Name = "tabPageAdvancedParams";
      this.tabPageAdvancedParams.Size = new System.Drawing.Size(608, 141);
      this.tabPageAdvancedParams.TabIndex = 5;
      this.tabPageAdvancedParams.Text = "Advanced Params";
      // 
      // advancedParamsControl1
      // 
      this.advancedParamsControl1.Dock = System.Windows.Forms.DockStyle.Fill;
      this.advancedParamsControl1.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
      this.advancedParamsControl1.Location = new System.Drawing.Point(0, 0);
      this.advancedParamsControl1.Name = "advancedParamsControl1";
      this.advancedParamsControl1.Size = new System.Drawing.Size(608, 141);
      this.advancedParamsControl1.TabIndex = 0;
      // 
      // tabPageFind
      // 
      this.tabPageFind.Controls.Add(this.findControl1);
      this.tabPageFind.Location = new System.Drawing.Point(4, 23);
      this.tabPageFind.Name = "tabPageFind";
      this.tabPageFind.Size = new System.Drawing.Size(608, 141);
      this.tabPageFind.TabIndex = 7;
      this.tabPageFind.Text = "Find";
      // 
      // findControl1
      // 
      this.findControl1.Dock = System.Windows.Forms.DockStyle.Fill;
      this.findControl1.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
      this.findControl1.Location = new System.Drawing.Point(0, 0);
      this.findControl1.Name = "findControl1";
      this.findControl1.Size = new System.Drawing.Size(608, 141);
      this.findControl1.TabIndex = 0;
      // 
      // tabPageAnalysisTime
      // 
      this.tabPageAnalysisTime.Controls.Add(this.analysisTimeControl1);
      this.tabPageAnalysisTime.Location = new System.Drawing.Point(4, 23);
      this.tabPageAnalysisTime.Name = "tabPageAnalysisTime";
      this.tabPageAnalysisTime.Size = new System.Drawing.Size(608, 141);
      this.tabPageAnalysisTime.TabIndex = 6;
      this.tabPageAnalysisTime.Text = "Analysis Time";
      // 
      // analysisTimeControl1
      // 
      this.analysisTimeControl1.Dock = System.Windows.Forms.DockStyle.Fill;
      this.analysisTimeControl1.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
      this.analysisTimeControl1.Location = new System.Drawing.Point(0, 0);
      this.analysisTimeControl1.Name = "analysisTimeControl1";
      this.analysisTimeControl1.Size = new System.Drawing.Size(608, 141);
      this.analysisTimeControl1.TabIndex = 0;
      // 
      // tabPageTraces
      // 
      this.tabPageTraces.Controls.Add(this.iqDiagramTraceParametersControl1);
      this.tabPageTraces.Location = new System.Drawing.Point(4, 23);
      this.tabPageTraces.Name = "tabPageTraces";
      this.tabPageTraces.Size = new System.Drawing.Size(608, 141);
      this.tabPageTraces.TabIndex = 1;
      this.tabPageTraces.Text = "Trace";
      // 
      // iqDiagramTraceParametersControl1
      // 
      this.iqDiagramTraceParametersControl1.Dock = System.Windows.Forms.DockStyle.Fill;
      this.iqDiagramTraceParametersControl1.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
      this.iqDiagramTraceParametersControl1.Location = new System.Drawing.Point(0, 0);
      this.iqDiagramTraceParametersControl1.Name = "iqDiagramTraceParametersControl1";
      this.iqDiagramTraceParametersControl1.Size = new System.Drawing.Size(608, 141);
      this.iqDiagramTraceParametersControl1.TabIndex = 0;
      // 
      // tabPageScale
      // 
      this.tabPageScale.Controls.Add(this.scaleControl1);
      this.tabPageScale.Location = new System.Drawing.Point(4, 23);
      this.tabPageScale.Name = "tabPageScale";
      this.tabPageScale.Size = new System.Drawing.Size(608, 141);
      this.tabPageScale.TabIndex = 2;
      this.tabPageScale.Text = "Scale";
      // 
      // scaleControl1
      // 
      this.scaleControl1.Dock = System.Windows.Forms.DockStyle.Fill;
      this.scaleControl1.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
      this.scaleControl1.Location = new System.Drawing.Point(0, 0);
      this.scaleControl1.Name = "scaleControl1";
      this.scaleControl1.Size = new System.Drawing.Size(608, 141);
      this.scaleControl1.TabIndex = 0;
      // 
      // tabPageDisplay
      // 
      this.tabPageDisplay.Controls.Add(this.gpDemodDispCtrl);
      this.tabPageDisplay.Location = new System.Drawing.Point(4, 23);
      this.tabPageDisplay.Name = "tabPageDisplay";
      this.tabPageDisplay.Size = new System.Drawing.Size(608, 141);
      this.tabPageDisplay.TabIndex = 3;
      this.tabPageDisplay.Text = "Prefs";
      // 
      // gpDemodDispCtrl
      // 
      this.gpDemodDispCtrl.Dock = System.Windows.Forms.DockStyle.Fill;
      this.gpDemodDispCtrl.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
      this.gpDemodDispCtrl.Location = new System.Drawing.Point(0, 0);
      this.gpDemodDispCtrl.Name = "gpDemodDispCtrl";
      this.gpDemodDispCtrl.Size = new System.Drawing.Size(608, 141);
      this.gpDemodDispCtrl.TabIndex = 0;
      // 
      // IQDiagramControlPanel
      // 
      this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 14F);
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.Name = "IQDiagramControlPanel";
      this.panelControlArea.ResumeLayout(false);
      this.tabControlErrorVsTimeAnalysisSettings.ResumeLayout(false);
      this.tabPageModulation.ResumeLayout(false);
      this.tabPageFreqAndBW.ResumeLayout(false);
      this.tabPageAdvancedParams.ResumeLayout(false);
      this.tabPageFind.ResumeLayout(false);
      this.tabPageAnalysisTime.ResumeLayout(false);
      this.tabPageTraces.ResumeLayout(false);
      this.tabPageScale.ResumeLayout(false);
      this.tabPageDisplay.ResumeLayout(false);
      this.ResumeLayout(false);

    }
    #endregion
  }
}
