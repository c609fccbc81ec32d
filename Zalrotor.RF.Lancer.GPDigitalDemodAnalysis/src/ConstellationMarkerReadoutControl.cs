/*
 * A Windows Forms user control that shows a six-row readout (marker label, time and constellation
 * values) for the active marker of a demodulation measurement. The host sets Markers,
 * MeasurementId, ConstellationParameters and ConstellationResults; each setter registers handlers
 * on m_notifyHelper and calls Initialize. When the active marker changes, m_markerNotifyHelper is
 * rebound to that marker's per-measurement X, Y and Enabled events, which feed UpdateMarkerValues.
 * Visibility follows the marker's Enabled flag and the graph's ShowMarkerReadout setting.
 * MeasurementId should be set before the first active-marker change, since it selects the
 * measurement marker.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.ComponentModel;

using Zalrotor.RF.RSA.Shared;
using Zalrotor.RF.RSA.HI;

namespace Zalrotor.RF.Lancer.GPDigitalDemodAnalysis {
	public class ConstellationMarkerReadoutControl : UserControl {
		private System.ComponentModel.Container components;
		private System.Windows.Forms.Label labelTitle0;
		private System.Windows.Forms.Label labelTitle1;
		private System.Windows.Forms.Label labelTitle2;
		private System.Windows.Forms.Label labelTitle3;
		private System.Windows.Forms.Label labelTitle4;
		private System.Windows.Forms.Label labelTitle5;
		private System.Windows.Forms.Label labelValue0;
		private System.Windows.Forms.Label labelValue1;
		private System.Windows.Forms.Label labelValue2;
		private System.Windows.Forms.Label labelValue3;
		private System.Windows.Forms.Label labelValue4;
		private System.Windows.Forms.Label labelValue5;

		private Zalrotor.RF.RSA.Shared.IMarkers m_markers;
		/// <summary>
		/// The measurement marker currently subscribed to; the security-level and modulation-type
		/// handlers refresh from it, and it stays null until an active marker has been seen.
		/// </summary>
		private Zalrotor.RF.RSA.Shared.IMeasurementMarkerParameter activeMeasurementMarker;
		private IsdbNotifyHelper m_notifyHelper = new IsdbNotifyHelper();
		/// <summary>
		/// Holds only the current marker's subscriptions, kept apart from m_notifyHelper so that
		/// RemoveAll on a marker switch leaves the control-level ones in place.
		/// </summary>
		private IsdbNotifyHelper m_markerNotifyHelper= new IsdbNotifyHelper();
		private string m_measurementId;
		private IConstellationParameters m_constellationParameters;
		private IConstellationResults m_constellationResults;
		/// <summary>
		/// Cached by ModulationTypeChanged; until that fires, UpdateMarkerValues tests the enum's
		/// default value.
		/// </summary>
		private GPModulationType m_modulationType;

		Redactor redactor = new Redactor();

		public ConstellationMarkerReadoutControl()
		{
			InitializeComponent();
		}

		/// <summary>
		/// The two helpers and the redactor are created by this control, so it disposes them here.
		/// </summary>
		protected override void Dispose( bool disposing ) {
			if( disposing ) {
				m_notifyHelper.Dispose();
				m_markerNotifyHelper.Dispose();
				redactor.Dispose();
				if( components != null ) {
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		/// <summary>
		/// Two columns: titles at x=0, 60 px wide, and values at x=57, 100 px wide, with rows every
		/// 16 px from y=0 to y=80. The value labels start with no text.
		/// </summary>
		private void InitializeComponent()
		{
			this.labelTitle0 = new System.Windows.Forms.Label();
			this.labelTitle1 = new System.Windows.Forms.Label();
			this.labelTitle2 = new System.Windows.Forms.Label();
			this.labelTitle3 = new System.Windows.Forms.Label();
			this.labelTitle4 = new System.Windows.Forms.Label();
			this.labelTitle5 = new System.Windows.Forms.Label();
			this.labelValue0 = new System.Windows.Forms.Label();
			this.labelValue1 = new System.Windows.Forms.Label();
			this.labelValue2 = new System.Windows.Forms.Label();
			this.labelValue3 = new System.Windows.Forms.Label();
			this.labelValue4 = new System.Windows.Forms.Label();
			this.labelValue5 = new System.Windows.Forms.Label();
			this.SuspendLayout();
			// 
			// labelTitle0
			// 
			this.labelTitle0.Location = new System.Drawing.Point(0, 0);
			this.labelTitle0.Name = "labelTitle0";
			this.labelTitle0.Size = new System.Drawing.Size(60, 15);
			this.labelTitle0.TabIndex = 0;
			this.labelTitle0.Text = "Marker:";
			// 
			// labelTitle1
			// 
			this.labelTitle1.Location = new System.Drawing.Point(0, 16);
			this.labelTitle1.Name = "labelTitle1";
			this.labelTitle1.Size = new System.Drawing.Size(60, 15);
			this.labelTitle1.TabIndex = 1;
			this.labelTitle1.Text = "Time:";
			// 
			// labelTitle2
			// 
			this.labelTitle2.Location = new System.Drawing.Point(0, 32);
			this.labelTitle2.Name = "labelTitle2";
			this.labelTitle2.Size = new System.Drawing.Size(60, 15);
			this.labelTitle2.TabIndex = 2;
			this.labelTitle2.Text = "Mag:";
			// 
			// labelTitle3
			// 
			this.labelTitle3.Location = new System.Drawing.Point(0, 48);
			this.labelTitle3.Name = "labelTitle3";
			this.labelTitle3.Size = new System.Drawing.Size(60, 15);
			this.labelTitle3.TabIndex = 3;
			this.labelTitle3.Text = "Phase:";
			// 
			// labelTitle4
			// 
			this.labelTitle4.Location = new System.Drawing.Point(0, 64);
			this.labelTitle4.Name = "labelTitle4";
			this.labelTitle4.Size = new System.Drawing.Size(60, 15);
			this.labelTitle4.TabIndex = 4;
			this.labelTitle4.Text = "Symbol:";
			// 
			// labelTitle5
			// 
			this.labelTitle5.Location = new System.Drawing.Point(0, 80);
			this.labelTitle5.Name = "labelTitle5";
			this.labelTitle5.Size = new System.Drawing.Size(60, 15);
			this.labelTitle5.TabIndex = 5;
			this.labelTitle5.Text = "Value:";
			// 
			// labelValue0
			// 
			this.labelValue0.Location = new System.Drawing.Point(57, 0);
			this.labelValue0.Name = "labelValue0";
			this.labelValue0.Size = new System.Drawing.Size(100, 15);
			this.labelValue0.TabIndex = 6;
			// 
			// labelValue1
			// 
			this.labelValue1.Location = new System.Drawing.Point(57, 16);
			this.labelValue1.Name = "labelValue1";
			this.labelValue1.Size = new System.Drawing.Size(100, 15);
			this.labelValue1.TabIndex = 7;
			// 
			// labelValue2
			// 
			this.labelValue2.Location = new System.Drawing.Point(57, 32);
			this.labelValue2.Name = "labelValue2";
			this.labelValue2.Size = new System.Drawing.Size(100, 15);
			this.labelValue2.TabIndex = 8;
			// 
			// labelValue3
			// 
			this.labelValue3.Location = new System.Drawing.Point(57, 48);
			this.labelValue3.Name = "labelValue3";
			this.labelValue3.Size = new System.Drawing.Size(100, 15);
			this.labelValue3.TabIndex = 9;
			// 
			// labelValue4
			// 
			this.labelValue4.Location = new System.Drawing.Point(57, 64);
			this.labelValue4.Name = "labelValue4";
			this.labelValue4.Size = new System.Drawing.Size(100, 15);
			this.labelValue4.TabIndex = 10;
			// 
			// labelValue5
			// 
			this.labelValue5.Location = new System.Drawing.Point(57, 80);
			this.labelValue5.Name = "labelValue5";
			this.labelValue5.Size = new System.Drawing.Size(100, 15);
			this.labelValue5.TabIndex = 11;
			// 
			// ConstellationMarkerReadoutControl
			// 
			this.Controls.Add(this.labelValue5);
			this.Controls.Add(this.labelValue4);
			this.Controls.Add(this.labelValue3);
			this.Controls.Add(this.labelValue2);
			this.Controls.Add(this.labelValue1);
			this.Controls.Add(this.labelValue0);
			this.Controls.Add(this.labelTitle5);
			this.Controls.Add(this.labelTitle4);
			this.Controls.Add(this.labelTitle3);
			this.Controls.Add(this.labelTitle2);
			this.Controls.Add(this.labelTitle1);
			this.Controls.Add(this.labelTitle0);
			this.Name = "ConstellationMarkerReadoutControl";
			this.Size = new System.Drawing.Size(157, 95);
			this.ResumeLayout(false);
		}

		public IMarkers Markers {
			// Adding the redactor subscription here makes security-level refreshes depend on
			// Markers being set.
			set {
				m_markers = value;
				m_notifyHelper.Add(m_markers, "ActiveMarkerChanged", OnActiveMarkerChanged);
				m_notifyHelper.Add(redactor, "SecurityLevelChanged", redactor_SecurityLevelChanged);
				m_notifyHelper.Initialize();
			}
		}
		public string MeasurementId {
			// Only stored; OnActiveMarkerChanged passes it to GetMeasurementMarker.
			set {
				m_measurementId = value;
			}
		}
		public IConstellationParameters ConstellationParameters {
			// Reads value.Graph at once, so a null value throws here.
			set {
				m_constellationParameters = value;
				m_notifyHelper.Add(value.Graph.ShowMarkerReadout, ShowMarkerReadout_ValueChanged);
				m_notifyHelper.Initialize();
			}
		}
		public IConstellationResults ConstellationResults {
			set {
				m_constellationResults = value;
				m_notifyHelper.Add(value.ModulationType, ModulationTypeChanged);
				m_notifyHelper.Initialize();
			}
		}

		/// <summary>
		/// The old marker's events are dropped before the new ones are added, so a stale marker
		/// can't overwrite the labels. Visibility is not changed here; only the EnabledChanged and
		/// ShowMarkerReadout paths set it.
		/// </summary>
		private void OnActiveMarkerChanged( object sender, EventArgs e ) {
			IMarkerParameter activeMarker = m_markers.ActiveMarker;
			if( activeMarker != null ) {
				this.labelValue0.Text = activeMarker.MarkerLabel;
				m_markerNotifyHelper.RemoveAll();
				activeMeasurementMarker = activeMarker.GetMeasurementMarker(m_measurementId);
				m_markerNotifyHelper.Add(activeMeasurementMarker, "YValueChanged", OnActiveMarkerValueChanged);
				m_markerNotifyHelper.Add(activeMeasurementMarker, "XValueChanged", OnActiveMarkerXValueChanged);
				m_markerNotifyHelper.Add(activeMeasurementMarker, "EnabledChanged", OnActiveMarkerEnabledChanged);
				m_markerNotifyHelper.Initialize();
			} else {
				NoActiveMarker();
			}
		}
		/// <summary>
		/// An X move is handled by the same path as a Y change: a full refresh.
		/// </summary>
		private void OnActiveMarkerXValueChanged( object sender, EventArgs e ) {
			IMeasurementMarkerParameter marker = sender as IMeasurementMarkerParameter;
			if( marker != null )
				OnActiveMarkerValueChanged(marker,e);
		}
		private void OnActiveMarkerValueChanged( object sender, EventArgs e ) {
			IMeasurementMarkerParameter marker = sender as IMeasurementMarkerParameter;
			if( marker != null )
				UpdateMarkerValues(marker);
		}

		private void redactor_SecurityLevelChanged(object sender, EventArgs e) {
			if (activeMeasurementMarker != null) {
				UpdateMarkerValues(activeMeasurementMarker);
			}
		}

		/// <summary>
		/// Reuses the enabled-check with no sender, since that handler reads its state from the
		/// fields.
		/// </summary>
		private void ShowMarkerReadout_ValueChanged(object sender, EventArgs e) {
			this.OnActiveMarkerEnabledChanged(null, EventArgs.Empty);
		}

		private void ModulationTypeChanged(object sender, EventArgs e) {
			m_modulationType = m_constellationResults.ModulationType.Value;
			// FSK has no magnitude or phase, so rows move up: row 2 shows frequency deviation, row
			// 3 the symbol number, row 4 the symbol value, and row 5 is blank.
			if (m_constellationResults.IsFSK(m_modulationType)) {
                this.labelTitle2.Text = "Freq Dev:";
				this.labelTitle3.Text = "Symbol:";
				this.labelTitle4.Text = "Value:";
				this.labelTitle5.Text = string.Empty;
			} else {
				this.labelTitle2.Text = "Mag:";
				this.labelTitle3.Text = "Phase:";
				this.labelTitle4.Text = "Symbol:";
				this.labelTitle5.Text = "Value:";
			}
			if (this.activeMeasurementMarker != null) {
				UpdateMarkerValues(activeMeasurementMarker);
			}
		}

		/// <summary>
		/// Nothing changes while the marker has no extension or no results are set. Each extended
		/// result is fetched by name and formatted; time, phase and frequency join their first two
		/// strings with a space. All but the symbol number go through RedactString, and the FSK
		/// check picks which strings reach which rows.
		/// </summary>
		private void UpdateMarkerValues(IMeasurementMarkerParameter marker) {
			IMeasurementMarkerParameterExtension extension = marker.Extension;
			if ((extension != null) && (m_constellationResults != null)) {
				ExtendedMarkerResultAttribute valueAttribute = ExtendedMarkerResultAttribute.Value;
				string[] valueStrings = marker.X[MarkerX.Time].ToStrings(MarkerAttribute.MarkerX);
                string label0Text = redactor.RedactString(valueStrings[0] + " " + valueStrings[1]);
				string resultName = ConstellationMeasurementMarkerExtension.MagnitudeExtendedResult.name;
				IExtendedMarkerResult extendedResult = extension.GetExtendedResult(resultName);
				valueStrings = extendedResult.ToString(valueAttribute);
				string label2Text = redactor.RedactString(valueStrings[0]);
				resultName = ConstellationMeasurementMarkerExtension.PhaseExtendedResult.name;
				extendedResult = extension.GetExtendedResult(resultName);
				valueStrings = extendedResult.ToString(valueAttribute);
				string label3Text = redactor.RedactString(valueStrings[0] + " " + valueStrings[1]);
                resultName = ConstellationMeasurementMarkerExtension.FrequencyExtendedResult.name;
                extendedResult = extension.GetExtendedResult(resultName);
                valueStrings = extendedResult.ToString(valueAttribute);
                string labelFreqDevText = redactor.RedactString(valueStrings[0] + " " + valueStrings[1]);
				resultName = ConstellationMeasurementMarkerExtension.SymbolNumberExtendedResult.name;
				extendedResult = extension.GetExtendedResult(resultName);
				valueStrings = extendedResult.ToString(valueAttribute);
				string label4Text = valueStrings[0];
				resultName = ConstellationMeasurementMarkerExtension.SymbolExtendedResult.name;
				extendedResult = extension.GetExtendedResult(resultName);
				valueStrings = extendedResult.ToString(valueAttribute);
				string label5Text = redactor.RedactString(valueStrings[0]);
				if (m_constellationResults.IsFSK(m_modulationType)) {
					this.labelValue1.Text = label0Text;
					this.labelValue2.Text = labelFreqDevText;
					this.labelValue3.Text = label4Text;
					this.labelValue4.Text = label5Text;
					this.labelValue5.Text = string.Empty;
				} else {
					this.labelValue1.Text = label0Text;
					this.labelValue2.Text = label2Text;
					this.labelValue3.Text = label3Text;
					this.labelValue4.Text = label4Text;
					this.labelValue5.Text = label5Text;
				}
			}
		}
		/// <summary>
		/// The control shows only when there is an active marker, parameters are set,
		/// ShowMarkerReadout is true and the marker is enabled; otherwise it hides.
		/// </summary>
		private void OnActiveMarkerEnabledChanged( object sender, EventArgs e ) {
			IMarkerParameter activeMarker = m_markers.ActiveMarker;
			if( ( activeMarker != null ) && (m_constellationParameters != null) && (m_constellationParameters.Graph.ShowMarkerReadout.Value)) {
				this.Visible = activeMarker.Enabled;
			} else {
				NoActiveMarker();
			}
		}
		private void NoActiveMarker() {
			this.Visible = false;
		}
	}
}
