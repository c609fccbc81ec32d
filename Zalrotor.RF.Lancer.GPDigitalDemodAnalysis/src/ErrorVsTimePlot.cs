/*
 * Time plot for error-versus-time results that turns each supplied trace description into a
 * renderer bound to the shared results and subscribes them.
 */
using System;
using System.Windows.Forms;
using System.ComponentModel;

using Zalrotor.RF.RSA.Shared;
using Zalrotor.RF.RSA.HI;

using Zalrotor.RF.Lancer.PluginsShared;

namespace Zalrotor.RF.Lancer.GPDigitalDemodAnalysis
{
	public class ErrorVsTimePlot : TimePlot
	{
		private System.ComponentModel.IContainer components;

		public ErrorVsTimePlot()
		{
			InitializeComponent();
		}

		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if( components != null )
					components.Dispose();
			}
			base.Dispose( disposing );
		}

		/// <summary>
		/// Adds one renderer per TraceInformation, all sharing results but each with its own trace
		/// result and parameters, then subscribes the renderer list once after all are added; with
		/// no traces nothing is added but Subscribe still runs.
		/// </summary>
		public void CreateErrorVsTimeRenderers(IErrorVsTimeResults results,
            params TimePlot.TraceInformation[] traces)
		{
			foreach (TraceInformation traceInfo in traces)
			{
				ErrorVsTimeRenderer renderer = new ErrorVsTimeRenderer();
				renderer.Results = results;
				renderer.TraceResult = traceInfo.Result;
				renderer.TraceParameters = traceInfo.TraceParameters;
				base.TraceRenderers.Add(renderer);
			}
            base.TraceRenderers.Subscribe();
		}

		#region Component Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
		}
		#endregion

	}
}
