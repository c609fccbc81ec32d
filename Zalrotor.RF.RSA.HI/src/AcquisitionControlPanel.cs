/*
 * Hosts one acquisition setup control. Each time an analysis chain is assigned, the previous
 * control is removed and disposed, the chain's sources are asked in order for a setup UI provider,
 * and the first provider's control fills the panel. Valid reports whether a control is shown, and
 * ValidChanged fires after every assignment, including a null one.
 */
using System;
using System.Windows.Forms;

using Zalrotor.RF.RSA.Shared;
using Zalrotor.RF.Lancer;

namespace Zalrotor.RF.RSA.HI
{
	/// <summary>
	/// Control panel that hosts the acquisition setup UI of the chain's first source that offers one.
	/// </summary>
	public class AcquisitionControlPanel : ControlPanel
	{
		private ILancerSystem system;
		private Control control;

		public AcquisitionControlPanel(ILancerSystem system)
			: base()
		{
			this.system = system;
			this.labelControlPanelName.Text = "Acquire";
			this.PanelName = "Acquire";
			this.Name = "AcquisitionControlPanel";
		}

		public event EventHandler ValidChanged;

		public bool Valid
		{
			get { return null != control; }
		}

		public IAnalysisChainParameter AnalysisChain
		{
			set
			{
				if (control != null)
				{
					this.panelControlArea.Controls.Remove(control);
					control.Dispose();
					control = null;
				}
				if (value != null)
				{
					// Stops at the first source that has a provider, even if that provider returns
					// no control; later sources are not asked.
					foreach (AcquisitionSourceInformation source in value.Sources)
					{
						IProvideAcquisitionSetupUI provider = this.system.Sources.GetInstanceSetupUIObject(typeof(IProvideAcquisitionSetupUI), source.Identifier) as IProvideAcquisitionSetupUI;
						if (provider != null)
						{
							control = provider.CreateAcquisitionSetupUI(value.AnalysisIdentifier);
							break;
						}
					}
				}
				if (control != null)
				{
					this.panelControlArea.Controls.Add(control);
					control.Dock = DockStyle.Fill;
				}
				if (ValidChanged != null)
				{
					ValidChanged(this, EventArgs.Empty);
				}
			}
		}
	}
}
