using System;
using System.Collections;
using System.Windows.Forms;

using Zalrotor.RF.RSA.Shared;
using Zalrotor.RF.Lancer;

namespace Zalrotor.RF.RSA.HI
{
	/// <summary>
	/// MDI main window of one analysis chain: it shows a view for each measurement view of the
	/// chain, keeps the active view, and offers the hooks the application window builds on.
	/// </summary>
	public class RSAWindow : Form
	{
		protected ILancerSystem system;
		protected IFrontPanelDriver fp;
		protected Identifier idChain;
		protected RSAView activeView;
		protected MdiLayout layout = MdiLayout.TileHorizontal;
		private CloseWindowDelegate closer;
		private IAnalysisChainParameter chain;
		private Hashtable views = new Hashtable();
		private bool updatingViews;

		public RSAWindow()
		{
		}

		public RSAWindow(ILancerSystem system, IFrontPanelDriver fp, CloseWindowDelegate closer)
		{
			this.system = system;
			this.fp = fp;
			this.closer = closer;
			this.IsMdiContainer = true;
			this.system.AnalysisChains.ActiveAnalysisChanged += new EventHandler(this.OnActiveAnalysisChanged);
		}

		public virtual Identifier AnalysisChainID
		{
			get
			{
				return this.idChain;
			}
			set
			{
				if (this.chain != null)
				{
					this.chain.MeasurementViewAdded -= new EventHandler(this.OnMeasurementViewsChanged);
					this.chain.MeasurementViewRemoved -= new EventHandler(this.OnMeasurementViewsChanged);
					this.chain.PrimaryMeasurementViewChanged -= new EventHandler(this.OnMeasurementViewsChanged);
				}
				this.idChain = value;
				this.chain = (value == null) ? null : this.system.AnalysisChains.GetAnalysisChain(value);
				if (this.chain != null)
				{
					this.chain.MeasurementViewAdded += new EventHandler(this.OnMeasurementViewsChanged);
					this.chain.MeasurementViewRemoved += new EventHandler(this.OnMeasurementViewsChanged);
					this.chain.PrimaryMeasurementViewChanged += new EventHandler(this.OnMeasurementViewsChanged);
				}
				this.InitializeAnalysis();
			}
		}

		public ILancerAnalysisParameters GetAnalysisParameters()
		{
			IAnalysis analysis = (this.idChain == null) ? null : this.system.Analyses.GetAnalysisInstance(this.idChain);
			return (analysis == null) ? null : analysis.SystemParameters as ILancerAnalysisParameters;
		}

		/// <summary>
		/// Lays the views out again in the space the docked bars and panels leave.
		/// </summary>
		public void ResizeViews()
		{
			this.TileWindows(true, false);
		}

		public void Preset()
		{
			this.system.Preset();
		}

		/// <summary>
		/// Arranges the views in the current layout; activate also brings the active view forward.
		/// </summary>
		protected void TileWindows(bool arrange, bool activate)
		{
			if (arrange && this.IsMdiContainer)
			{
				this.LayoutMdi(this.layout);
			}
			if (activate && this.activeView != null)
			{
				this.activeView.Activate();
			}
		}

		protected virtual void InitializeAnalysis()
		{
			this.UpdateViews();
			this.ReflectActiveStateOfAnalysis();
		}

		protected virtual void ReflectActiveStateOfAnalysis()
		{
		}

		protected virtual void ShowClosingNotification()
		{
		}

		protected virtual void ViewAdded(RSAView view)
		{
			// Mono activates a view without MdiChildActivate (a click: see WndProc).
			view.Activated += delegate { this.SelectView(view); };
			view.MdiParent = this;
			view.Show();
		}

		protected virtual void ViewClosed(RSAView view)
		{
			view.Close();
			view.Dispose();
		}

		protected virtual void ShowActiveMeasurementSettings()
		{
		}

		protected virtual void SetFullScreenMode(bool enable)
		{
			this.FormBorderStyle = enable ? FormBorderStyle.None : FormBorderStyle.Sizable;
			this.WindowState = FormWindowState.Normal;
			this.WindowState = FormWindowState.Maximized;
		}

		protected void OnShowDiagnostics(object sender, EventArgs e)
		{
			IProvideDiagnostics provider = sender as IProvideDiagnostics;
			if (provider == null)
			{
				provider = this.system.Sources.GetClassSetupUIObject(typeof(IProvideDiagnostics), null) as IProvideDiagnostics;
			}
			if (provider != null && provider.Running)
			{
				this.ShowProviderControl(provider.CreateControl(), "Diagnostics");
			}
		}

		protected void OnShowCalibration(object sender, EventArgs e)
		{
			IProvideCalibration provider = sender as IProvideCalibration;
			if (provider == null)
			{
				provider = this.system.Sources.GetClassSetupUIObject(typeof(IProvideCalibration), null) as IProvideCalibration;
			}
			if (provider != null && provider.Running)
			{
				this.ShowProviderControl(provider.CreateControl(), "Calibration");
			}
		}

		private void ShowProviderControl(Control control, string title)
		{
			if (control == null)
			{
				return;
			}
			if (this.InvokeRequired)
			{
				this.BeginInvoke(new Action<Control, string>(this.ShowProviderControl), control, title);
				return;
			}
			using (Form f = new Form())
			{
				f.Text = title;
				f.Icon = this.Icon;
				f.ClientSize = control.Size;
				control.Dock = DockStyle.Fill;
				f.Controls.Add(control);
				f.StartPosition = FormStartPosition.CenterParent;
				f.ShowDialog(this);
			}
		}

		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);
			if (this.system != null && this.idChain == null)
			{
				this.Text = ApplicationInformation.Info.MainWindowName;
				if (ApplicationInformation.Info.AppIcon != null)
				{
					this.Icon = ApplicationInformation.Info.AppIcon;
				}
				this.AnalysisChainID = this.system.AnalysisChains.ActiveAnalysis;
			}
		}

		protected override void OnMdiChildActivate(EventArgs e)
		{
			base.OnMdiChildActivate(e);
			this.SelectView(this.ActiveMdiChild as RSAView);
		}

		protected override void WndProc(ref Message m)
		{
			base.WndProc(ref m);
			// Under Mono a click in a view activates it (the view gets this notice before its parents) with no
			// MdiChildActivate, and raises its Activated only if Mono counted it deactivated, which it does not
			// when the focus was outside the views (Settings, a panel) as another view was activated: the click
			// selects the view it left active.
			if (m.Msg == RSAMessage.WM_PARENTNOTIFY && (m.WParam.ToInt32() & 0xFFFF) == RSAMessage.WM_LBUTTONDOWN)
			{
				this.SelectView(this.ActiveMdiChild as RSAView);
			}
		}

		private void SelectView(RSAView view)
		{
			if (view != null && view != this.activeView)
			{
				this.activeView = view;
				this.ShowActiveMeasurementSettings();
				// The display the user selects becomes the chain's selected (primary) display.
				if (!this.updatingViews && this.chain != null)
				{
					using (this.system.ISDB.BeginTransaction())
					{
						this.chain.RequestSetPrimaryMeasurementView(view.MeasurementView);
					}
				}
			}
		}

		protected override void OnFormClosing(FormClosingEventArgs e)
		{
			this.ShowClosingNotification();
			base.OnFormClosing(e);
		}

		protected override void OnFormClosed(FormClosedEventArgs e)
		{
			if (this.system != null)
			{
				this.system.AnalysisChains.ActiveAnalysisChanged -= new EventHandler(this.OnActiveAnalysisChanged);
			}
			base.OnFormClosed(e);
			if (this.closer != null)
			{
				this.closer();
			}
		}

		private void OnActiveAnalysisChanged(object sender, EventArgs e)
		{
			if (this.InvokeRequired)
			{
				this.BeginInvoke(new EventHandler(this.OnActiveAnalysisChanged), sender, e);
				return;
			}
			this.ReflectActiveStateOfAnalysis();
		}

		private void OnMeasurementViewsChanged(object sender, EventArgs e)
		{
			if (this.InvokeRequired)
			{
				this.BeginInvoke(new EventHandler(this.OnMeasurementViewsChanged), sender, e);
				return;
			}
			this.UpdateViews();
		}

		/// <summary>
		/// Makes the open views match the chain's measurement views: new ones are created through
		/// the analysis plug-ins, views the chain no longer lists are closed.
		/// </summary>
		private void UpdateViews()
		{
			this.updatingViews = true;
			bool changed = false;
			string[] wanted = (this.chain == null) ? new string[0] : this.chain.MeasurementViews;
			foreach (string mv in new ArrayList(this.views.Keys))
			{
				if (Array.IndexOf(wanted, mv) < 0)
				{
					RSAView view = (RSAView)this.views[mv];
					this.views.Remove(mv);
					changed = true;
					if (view == this.activeView)
					{
						this.activeView = null;
					}
					this.ViewClosed(view);
				}
			}
			foreach (string mv in wanted)
			{
				if (!this.views.ContainsKey(mv))
				{
					RSAView view = this.system.Analyses.CreateMeasurementView(this.idChain,
						MeasurementViewParser.MeasurementIdentifier(mv), MeasurementViewParser.ViewIdentifier(mv));
					if (view != null)
					{
						this.views[mv] = view;
						this.ViewAdded(view);
						changed = true;
					}
				}
			}
			// The chain's primary view is the selected display: it is the active view. One already active (a click
			// selected it) is not activated again: Mono would move the focus to its first field, where Windows
			// leaves it in the field clicked.
			RSAView primary = (this.chain == null) ? null : this.views[this.chain.PrimaryMeasurementView ?? string.Empty] as RSAView;
			if (primary != null && primary != this.ActiveMdiChild)
			{
				primary.Activate();
			}
			this.activeView = primary ?? this.ActiveMdiChild as RSAView;
			this.updatingViews = false;
			this.ShowActiveMeasurementSettings();
			// Only views added or removed lay the views out again: a selection keeps the layout (a cascade).
			if (changed)
			{
				this.ResizeViews();
			}
		}
	}
}
