using System;
using System.ComponentModel;

using Zalrotor.RF.RSA.Shared;
using Zalrotor.RF.Lancer.PluginsShared;

namespace Zalrotor.RF.Lancer.GPDigitalDemodAnalysis
{
    /// <summary>
    /// Graph of source data points vs. time.
    /// </summary>
    public class SignalVsTimePlot : TimePlot
    {
        /// <summary>
        /// It stays null until InitializeComponent creates the container, so Dispose checks for
        /// null.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
        }

        /// <summary>
        /// Constructs a new instance of the <see cref="SignalVsTimePlot"/> class.
        /// </summary>
        public SignalVsTimePlot()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Releases all resources used by this <see cref="SignalVsTimePlot"/>.
        /// </summary>
        /// <param name="disposing"><b>true</b> to release both managed and unmanaged resources; <b>false</b> to release only unmanaged resources.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// One renderer is created per trace, and every renderer shares the same results object.
        /// With no traces, nothing is added, but Subscribe still runs.
        /// </summary>
        public void CreateSignalVsTimeRenderers(ISignalVsTimeResults results, params TraceInformation[] traces)
        {
            foreach (TraceInformation trace in traces)
            {
				SignalVsTimeRenderer renderer = new SignalVsTimeRenderer();
				renderer.Results = results;
				renderer.TraceResult = trace.Result;
				renderer.TraceParameters = trace.TraceParameters;

				TraceRenderers.Add(renderer);
            }

            // Subscribe is called once, after all renderers have been added.
            TraceRenderers.Subscribe();
        }
    }
}
