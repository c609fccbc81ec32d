using Zalrotor.RF.RSA.HI;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.PluginsShared
{
	/// <summary>
	/// Normally a simple plot with a single renderer but
	/// for the reference level will put a mark at the reference level
	/// on the left hand side of the plot.
	/// </summary>
	public class PowerPlot : Plot
	{
		private System.ComponentModel.Container components = null;
		
		/// <summary>
		/// Construct the plot.  Note it will immediately add the reference level renderer.
		/// </summary>
		public PowerPlot()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();

			// The renderer is added once here, so every PowerPlot draws the reference level mark
			// without further setup.
			base.AddRenderer(refLevelRenderer);
		}
	
		private Zalrotor.RF.RSA.HI.ReferenceLevelRenderer refLevelRenderer = 
			new ReferenceLevelRenderer();

		/// <summary>
		/// This parameter can be set to set the reference level to watch.
		/// </summary>
		public INumericParameter ReferenceLevel
		{
			set
			{
				// Write-only; the renderer keeps the parameter and the plot only forwards it.
				refLevelRenderer.ReferenceLevel = value;
			}
		}


		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing ) {
			// Managed components are released only on an explicit dispose, not from the finalizer
			// path.
			if( disposing ) {
				if(components != null) {
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent() {
			this.components = new System.ComponentModel.Container();
		}
		#endregion
	}
}
