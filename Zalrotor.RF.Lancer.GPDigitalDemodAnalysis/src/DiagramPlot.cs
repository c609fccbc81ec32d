/*
 * A plot control that draws diagram traces over a graticule with a status overlay on top. The
 * constructor builds the graticule renderer through an overridable factory and registers it and
 * the status renderer. SetScaling stores the axis parameters and subscribes change handlers. Those
 * handlers copy the values into the plot's X and Y limits, rebuild the coordinate transform and
 * repaint. CreateTraceRenderers gives the diagram results to the graticule and to one new trace
 * renderer per trace, then subscribes the trace renderers. Subclasses change which renderers are
 * used by overriding the two factory methods.
 */
using System;
using Zalrotor.RF.RSA.Shared;
using Zalrotor.RF.RSA.HI;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace Zalrotor.RF.Lancer.GPDigitalDemodAnalysis
{
	public class DiagramPlot : Plot
	{
		/// <summary>
		/// Bundles one trace's inputs for CreateTraceRenderers, which passes on the parameters and
		/// result but not TraceColor.
		/// </summary>
		public class TraceInformation
		{
			public ITraceParameters TraceParameters;
			public IWaveformResult Result;
			public Color TraceColor;

			public TraceInformation(ITraceParameters traceParams, IWaveformResult result, Color traceColor)
			{
				this.TraceParameters = traceParams;
				this.Result = result;
				this.TraceColor = traceColor;
			}
		}

		private INumericParameter vertMin;
		private INumericParameter vertMax;

		private INumericParameter horizMin;
		private INumericParameter horizScale;

		/// <summary>
		/// The time pair is registered for change notification, but TimeChanged only repaints and
		/// reads neither value.
		/// </summary>
		private INumericParameter timeMin;
		private INumericParameter timeScale;
		
		protected IDiagramResults results;

		private StatusRenderer statusRenderer = new StatusRenderer();
		private DiagramGraticuleRenderer gr;
		private string m_measurementId;
		/// <summary>
		/// Holds the scaling-parameter subscriptions made in SetScaling, and is disposed with the
		/// control.
		/// </summary>
		private IsdbNotifyHelper notifyHelper = new IsdbNotifyHelper();
		private System.ComponentModel.IContainer components;

		// -------------------------------------------------------------------
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
		}
		// -------------------------------------------------------------------

		// public
		public DiagramPlot()
			: base()
		{
			InitializeComponent();

			// The graticule renderer is added before the status renderer, and it must exist before
			// GraphParameters or CreateTraceRenderers use it.
			this.AddRenderer(gr = GetDiagramGraticuleRenderer());
			this.AddRenderer(statusRenderer);
		}

		protected override void Dispose(bool disposing)
		{
			// Managed resources, the parameter subscriptions and the component container, are
			// released only on an explicit dispose, before base cleanup runs.
			if (disposing)
			{
				this.notifyHelper.Dispose();
				if (components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		// -[ Rendering Routines ]--------------------------------------------
		public override IGraphParameters GraphParameters
		{
			set
			{
				// The graticule renderer subscribes to the graticule on/off setting here, so each
				// assignment adds another subscription.
				gr.GraphParameters = value;
				base.GraphParameters = value;
			}
		}

		public override string MeasurementId
		{
			get { return m_measurementId; }
		}

		/// <summary>
		/// The horizontal domain is fixed to time whatever the scaling parameters are.
		/// </summary>
		public override IXDomainDescription XDomain
		{
			get { return RSA.Shared.MarkerX.Time; }
		}

		public override MarkerRenderer CreateMarkerRenderer(IMeasurementMarkerParameter mmp, IXDomainDescription xDomain)
		{
			// The requested domain is ignored, and every marker gets a diagram marker renderer.
			return new DiagramMarkerRenderer(mmp);
		}

		public IFilteredStatusConditions StatusConditions
		{
			set { statusRenderer.StatusConditions = value; }
		}

		// -------------------------------------------------------------------
		public void SetMeasurementId(string measurementId)
		{
			this.m_measurementId = measurementId;
		}

		public void SetScaling(INumericParameter vertMin, INumericParameter vertMax, IAxisWindow verticalAxisWindow
			, INumericParameter horizMin, INumericParameter horizScale, IAxisWindow horizAxisWindow
			, INumericParameter timeMin, INumericParameter timeScale)
		{
			// The fields are stored before any handler is registered, because the handlers read
			// them as soon as Initialize fires.
			this.vertMin = vertMin;
			this.vertMax = vertMax;
			this.VerticalWindow = verticalAxisWindow;

			this.horizMin = horizMin;
			this.horizScale = horizScale;
			this.HorizontalWindow = horizAxisWindow;

			this.timeMin = timeMin;
			this.timeScale = timeScale;

			// The true flag is passed only on the last registration of each pair, so one handler
			// call fires per axis once Initialize runs.
			this.notifyHelper.Add(vertMax, new EventHandler(this.VerticalChanged), false);
			this.notifyHelper.Add(vertMin, new EventHandler(this.VerticalChanged), true);

			this.notifyHelper.Add(horizScale, new EventHandler(this.HorizontalChanged), false);
			this.notifyHelper.Add(horizMin, new EventHandler(this.HorizontalChanged), true);

			this.notifyHelper.Add(timeScale, new EventHandler(this.TimeChanged), false);
			this.notifyHelper.Add(timeMin, new EventHandler(this.TimeChanged), true);
			this.notifyHelper.Initialize();
		}

		private void VerticalChanged(object sender, EventArgs e)
		{
			// The transform is rebuilt before invalidating so that the repaint maps points with
			// the new limits.
			this.YMin = vertMin.Value;
			this.YMax = vertMax.Value;
			this.UpdateTransform();
			this.Invalidate();
		}
		private void HorizontalChanged(object sender, EventArgs e)
		{
			// For example, horizontal minimum 2 and scale 4 give XMin 2 and XMax 6.
			this.XMin = horizMin.Value;
			// Horizontal maximum is derived as minimum plus scale, since the scale parameter is a
			// width and not an end point.
			this.XMax = this.XMin + horizScale.Value;
			this.UpdateTransform();
			this.Invalidate();
		}
		private void TimeChanged(object sender, EventArgs e)
		{
			this.Invalidate();
		}

		// -------------------------------------------------------------------
		public void CreateTraceRenderers(IDiagramResults results, params TraceInformation[] traces)
		{
			// Each call appends one renderer per trace to the existing ones, so calling it twice
			// draws duplicate traces.
			this.results = results;
			this.gr.Results = results;

			foreach (TraceInformation info in traces)
			{
				DiagramRenderer diagramRenderer = GetDiagramRenderer();
				diagramRenderer.Results = results;
				diagramRenderer.TraceResult = info.Result;
				diagramRenderer.TraceParameters = info.TraceParameters;
				TraceRenderers.Add(diagramRenderer);
			}

			// The subscription is made once, after all renderers are added, so every new renderer
			// is included.
			this.TraceRenderers.Subscribe();
		}

		// -------------------------------------------
		/// <summary>
		/// Returns the diagram trace renderer
		/// </summary>
		protected virtual DiagramRenderer GetDiagramRenderer()
		{
			return new DiagramRenderer();
		}

		// -------------------------------------------
		/// <summary>
		/// Returns the graticule renderer
		/// </summary>
		protected virtual DiagramGraticuleRenderer GetDiagramGraticuleRenderer()
		{
			// Runs from the DiagramPlot constructor, so an override executes before the subclass
			// constructor body and cannot rely on fields set there.
			return new DiagramGraticuleRenderer();
		}

	}
}
