/*
 * Fills the symbol table readout from the active marker's measurement marker and the symbol table
 * results. The Markers setter subscribes to active-marker and security-level changes. Each
 * active-marker change rebinds the per-marker subscriptions. Value and security events rebuild the
 * labels through UpdateMarkerReadout, which needs both a measurement marker and results, while
 * enabled changes drive visibility.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.ComponentModel;

using Zalrotor.RF.RSA.Shared;
using Zalrotor.RF.RSA.HI;

namespace Zalrotor.RF.Lancer.GPDigitalDemodAnalysis {
/// <summary>
/// Two-row readout for the symbol table: marker and time, then symbol number and value. Time and
/// symbol value are redacted.
/// </summary>
public class SymbolTableMarkerReadoutControl : UserControl {
	/// <summary>
	/// Set through Markers; both marker handlers read it without a null check.
	/// </summary>
	private IMarkers m_markers;
	private ISymbolTableResults m_results;
	/// <summary>
	/// Null until the first active marker arrives; UpdateMarkerReadout does nothing while it is
	/// null.
	/// </summary>
	private Zalrotor.RF.RSA.Shared.IMeasurementMarkerParameter activeMeasurementMarker;
	private System.ComponentModel.Container components;
	private System.Windows.Forms.Label label1;
	private System.Windows.Forms.Label label2;
	private System.Windows.Forms.Label label5;
	private System.Windows.Forms.Label label6;
	private System.Windows.Forms.Label labelMkrNum;
	private System.Windows.Forms.Label labelMkrTime;
	private System.Windows.Forms.Label labelMkrSymbolNum;
	private System.Windows.Forms.Label labelMkrSymSymbol;
	/// <summary>
	/// Holds the subscriptions made by the Markers setter, which last for the control's lifetime.
	/// </summary>
	private IsdbNotifyHelper m_notifyHelper = new IsdbNotifyHelper();
	/// <summary>
	/// Holds only the current measurement marker's subscriptions and is emptied on every
	/// active-marker change.
	/// </summary>
	private IsdbNotifyHelper m_markerNotifyHelper = new IsdbNotifyHelper();
	private string m_measurementId;

	Redactor redactor = new Redactor();

	public SymbolTableMarkerReadoutControl() {
		InitializeComponent();
	}

	/// <summary>
	/// The notify helpers and the redactor are released only when disposing is true.
	/// </summary>
	protected override void Dispose(bool disposing) {
		if (disposing) {
			if (components != null)
				components.Dispose();
			m_notifyHelper.Dispose();
			m_markerNotifyHelper.Dispose();
			redactor.Dispose();
		}
		base.Dispose(disposing);
	}

	/// <summary>
	/// No marker or security event reaches this control until this setter has run, because the
	/// subscriptions are made here.
	/// </summary>
	public IMarkers Markers {
		set {
			m_markers = value;
			m_notifyHelper.Add(m_markers, "ActiveMarkerChanged", OnActiveMarkerChanged);
			m_notifyHelper.Add(redactor, "SecurityLevelChanged", redactor_SecurityLevelChanged);
			m_notifyHelper.Initialize();
		}
	}
	/// <summary>
	/// Setting results does not refresh the labels; they update on the next marker or security
	/// event.
	/// </summary>
	public ISymbolTableResults Results {
		set {
			m_results = value;
		}
	}
	/// <summary>
	/// Read in OnActiveMarkerChanged to pick the measurement marker, so set it before the active
	/// marker changes.
	/// </summary>
	public string MeasurementId {
		set {
			m_measurementId = value;
		}
	}

	private void InitializeComponent() {
			this.label1 = new System.Windows.Forms.Label();
			this.label2 = new System.Windows.Forms.Label();
			this.label5 = new System.Windows.Forms.Label();
			this.label6 = new System.Windows.Forms.Label();
			this.labelMkrNum = new System.Windows.Forms.Label();
			this.labelMkrTime = new System.Windows.Forms.Label();
			this.labelMkrSymbolNum = new System.Windows.Forms.Label();
			this.labelMkrSymSymbol = new System.Windows.Forms.Label();
			this.SuspendLayout();
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(0, 3);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(48, 15);
			this.label1.TabIndex = 0;
			this.label1.Text = "Marker:";
			// 
			// label2
			// 
			this.label2.Anchor = (System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left);
			this.label2.Location = new System.Drawing.Point(0, 24);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(48, 15);
			this.label2.TabIndex = 1;
			this.label2.Text = "Time:";
			// 
			// label5
			// 
			this.label5.Location = new System.Drawing.Point(144, 3);
			this.label5.Name = "label5";
			this.label5.Size = new System.Drawing.Size(56, 15);
			this.label5.TabIndex = 4;
			this.label5.Text = "Symbol:";
			// 
			// label6
			// 
			this.label6.Anchor = (System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left);
			this.label6.Location = new System.Drawing.Point(144, 24);
			this.label6.Name = "label6";
			this.label6.Size = new System.Drawing.Size(56, 15);
			this.label6.TabIndex = 5;
			this.label6.Text = "Value:";
			// 
			// labelMkrNum
			// 
			this.labelMkrNum.Location = new System.Drawing.Point(48, 3);
			this.labelMkrNum.Name = "labelMkrNum";
			this.labelMkrNum.Size = new System.Drawing.Size(92, 15);
			this.labelMkrNum.TabIndex = 6;
			// 
			// labelMkrTime
			// 
			this.labelMkrTime.Anchor = (System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left);
			this.labelMkrTime.Location = new System.Drawing.Point(48, 24);
			this.labelMkrTime.Name = "labelMkrTime";
			this.labelMkrTime.Size = new System.Drawing.Size(92, 15);
			this.labelMkrTime.TabIndex = 7;
			// 
			// labelMkrSymbolNum
			// 
			this.labelMkrSymbolNum.Location = new System.Drawing.Point(200, 3);
			this.labelMkrSymbolNum.Name = "labelMkrSymbolNum";
			this.labelMkrSymbolNum.Size = new System.Drawing.Size(100, 15);
			this.labelMkrSymbolNum.TabIndex = 10;
			// 
			// labelMkrSymSymbol
			// 
			this.labelMkrSymSymbol.Anchor = (System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left);
			this.labelMkrSymSymbol.Location = new System.Drawing.Point(200, 24);
			this.labelMkrSymSymbol.Name = "labelMkrSymSymbol";
			this.labelMkrSymSymbol.Size = new System.Drawing.Size(100, 15);
			this.labelMkrSymSymbol.TabIndex = 11;
			// 
			// SymbolTableMarkerReadoutControl
			// 
			this.Controls.Add(this.labelMkrSymSymbol);
			this.Controls.Add(this.labelMkrSymbolNum);
			this.Controls.Add(this.labelMkrTime);
			this.Controls.Add(this.labelMkrNum);
			this.Controls.Add(this.label6);
			this.Controls.Add(this.label5);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.label1);
			this.Name = "SymbolTableMarkerReadoutControl";
			this.Size = new System.Drawing.Size(304, 40);
			this.ResumeLayout(false);

		}


	/// <summary>
	/// Old per-marker subscriptions are removed before the new marker is bound, so an earlier
	/// marker can no longer write into these labels.
	/// </summary>
	private void OnActiveMarkerChanged( object sender, EventArgs e ) {
		IMarkerParameter activeMarker = m_markers.ActiveMarker;
		if ( activeMarker != null ) {
			this.labelMkrNum.Text = activeMarker.MarkerLabel;
			m_markerNotifyHelper.RemoveAll();
			activeMeasurementMarker = activeMarker.GetMeasurementMarker(m_measurementId);

			m_markerNotifyHelper.Add(activeMeasurementMarker, "YValueChanged", OnActiveMarkerValueChanged);
			m_markerNotifyHelper.Add(activeMeasurementMarker, "XValueChanged", OnActiveMarkerXValueChanged);
			m_markerNotifyHelper.Add(activeMeasurementMarker, "EnabledChanged", OnActiveMarkerEnabledChanged);
			m_markerNotifyHelper.Initialize();
		} else {
			// Hiding leaves the old label text in place.
			NoActiveMarker();
		}
	}

	/// <summary>
	/// The sender is ignored, so X and Y changes both rebuild the readout from the
	/// activeMeasurementMarker field.
	/// </summary>
	private void OnActiveMarkerXValueChanged( object sender, EventArgs e ) {
		UpdateMarkerReadout();
	}

	private void OnActiveMarkerValueChanged( object sender, EventArgs e ) {
		UpdateMarkerReadout();
	}

	/// <summary>
	/// Unlike the constellation panel, there is no show-readout setting here. Visibility follows
	/// the marker's Enabled state alone.
	/// </summary>
	private void OnActiveMarkerEnabledChanged( object sender, EventArgs e ) {
		IMarkerParameter activeMarker = m_markers.ActiveMarker;
		if ( activeMarker != null ) {
			this.Visible = activeMarker.Enabled;
		} else {
			NoActiveMarker();
		}
	}

	/// <summary>
	/// UpdateMarkerReadout guards against a missing marker or results, so this is harmless before
	/// either is set.
	/// </summary>
	private void redactor_SecurityLevelChanged(object sender, EventArgs e) {
		UpdateMarkerReadout();
	}

	/// <summary>
	/// Updates the Time and Symbol result fields from the current activeMeasurementMarker and m_results.
	/// </summary>
	private void UpdateMarkerReadout() {
		if (activeMeasurementMarker != null && m_results != null) {
			double trace;
			bool outOfRange;

			// The out-of-range flag is not used here. The range test below decides which time
			// string is shown.
			m_results.GetMarkerLocationQuantizedToResultPoints(activeMeasurementMarker, out trace, out outOfRange);
			IMeasurementMarkerXDomain xdomain = activeMeasurementMarker.X[MarkerX.Time];
			// The quantized location is converted with seconds as the unit, and the test below
			// compares that result with symbol indices.
			double seconds = xdomain.ConvertToTrace(trace, UnitsType.s);

			string[] valueStrings;

			// The quantized position is used only if it lies within symbol indices 0 to Count-1.
			// With 100 symbols, 98.5 passes (ceiling 99) and 99.2 fails (ceiling 100). With no
			// symbols, the test always fails and the marker's own time is shown.
			if ((0 <= Math.Floor(seconds))
				&& (Math.Ceiling(seconds) <= (m_results.Symbols.Count - 1))) {
				// Formats the quantized position rather than the marker's own X value.
				valueStrings = xdomain.ToStrings(new MarkerXValue(MarkerX.Time, seconds), MarkerAttribute.MarkerX);
			} else {
				valueStrings = activeMeasurementMarker.X[MarkerX.Time].ToStrings(MarkerAttribute.MarkerX);
			}

			// ToStrings gives the value in [0] and the units in [1], which are joined with a space
			// before redaction.
			labelMkrTime.Text = redactor.RedactString(valueStrings[0] + " " + valueStrings[1]);
			
			IMeasurementMarkerParameterExtension extension = activeMeasurementMarker.Extension;
			// Without an extension only the time row changes, and the symbol labels keep their
			// previous text.
			if ( extension != null ) {

				IExtendedMarkerResult result = extension.GetExtendedResult(SymbolTableMeasurementMarkerExtension.SymbolNumberExtendedResult.name);
				valueStrings = result.ToString(ExtendedMarkerResultAttribute.Value);
				// The symbol number is left unredacted, as in the constellation readout.
				labelMkrSymbolNum.Text = valueStrings[0];
				result = extension.GetExtendedResult(SymbolTableMeasurementMarkerExtension.SymbolExtendedResult.name);
				valueStrings = result.ToString(ExtendedMarkerResultAttribute.Value);
				labelMkrSymSymbol.Text = redactor.RedactString(valueStrings[0]);
			}
		}
	}
	private void NoActiveMarker() {
		this.Visible = false;
	}
}
}
