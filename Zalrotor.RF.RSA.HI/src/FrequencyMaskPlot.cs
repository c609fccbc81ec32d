/*
 * Shows and edits a frequency mask over a copy of one trace taken from another plot. The X axis
 * spans the mask's acquisition span centred on the measurement frequency, and the Y axis follows
 * the reference plot. Mask points are stored as offsets from that centre frequency, so the mouse
 * handlers subtract CenterFrequency when turning clicks into points and add it back when mapping
 * points to pixels. A press adds or picks a point and opens a point edit on the mask, moves drag
 * the selected point, and release closes the edit.
 */
using System.ComponentModel;
using System.Drawing;
using Zalrotor.RF.RSA.Shared;
using Zalrotor.RF.Lancer.Sources;
using System.Windows.Forms;
using HI = Zalrotor.RF.RSA.HI;

namespace Zalrotor.RF.RSA.HI
{
	public class FrequencyMaskPlot : Plot
	{
		private System.ComponentModel.Container components = null;

		private FrequencyMaskRenderer rendererMask = new FrequencyMaskRenderer(true);
		private GraticuleRenderer rendererGraticule = new GraticuleRenderer();

		private IMask mask = null;
		private Plot referencePlot = null;

		public FrequencyMaskPlot()
		{
			InitializeComponent();

            this.ContextMenuStrip = null;
			// added graticule renderer at the beginning such that it does not overlap the marker
			this.AddRenderer(rendererGraticule);
			this.AddRenderer(rendererMask);
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
		}

		public ITriggerSettings TriggerSettings
		{
			set
			{
				// A null value is ignored, so the previous mask and renderer settings stay in
				// place.
				if (null != value)
				{
					this.mask = value.FrequencyViolationMaskInput;
					rendererMask.TriggerSettings = value;
				}
			}
		}

		public bool InsertMode
		{
			set
			{
				this.insertMode = value;
			}
		}

		public void SetReferenceWaveform(Plot referencePlot, TraceSelection trace)
		{
			this.referencePlot = referencePlot;

			// Existing trace renderers are dropped first, so a trace that is not found leaves the
			// plot with no trace at all.
			this.TraceRenderers.RemoveAll();

			bool found = false;

			// Only the first trace renderer whose trace matches is cloned; the found flag stops
			// the outer loop once the inner loop has added it.
			foreach (Renderer renderer in this.GetRenderers(referencePlot))
			{
				if (found)
				{
					break;
				}
				TraceCollectionRenderer traceCollectionRenderer = renderer as TraceCollectionRenderer;
				if (null != traceCollectionRenderer)
				{
					foreach (TraceRenderer traceRenderer in traceCollectionRenderer)
					{
						if (traceRenderer.TraceParameters.Trace == trace)
						{
							this.TraceRenderers.Add(traceRenderer.Clone() as TraceRenderer);
							found = true;
							break;
						}
					}
				}
			}

			// Results are synchronised with the reference plot only when a trace was copied;
			// otherwise synchronisation is cleared.
			if (found)
			{
				this.ResultsToSynchronize = this.GetResultsToSynchronize(referencePlot);
			}
			else
			{
				this.ResultsToSynchronize = null;
			}

			this.Invalidate();
		}

		public INumericParameter MeasurementFrequency
		{
			set
			{
				this.measurementFrequency = value;
				this.rendererMask.CenterFrequency = value;
			}
		}

		protected override void Render(Graphics g, Rectangle r)
		{
			double center = (null != this.measurementFrequency) ? this.measurementFrequency.Value : 0;
			// Without a mask the view falls back to ±100 around the centre; for example, centre
			// 1e9 and AcquisitionSpan 10e6 give XMin 995e6 and XMax 1005e6.
			double half = (null != this.mask) ? this.mask.AcquisitionSpan / 2 : 100;

			this.XMin = center - half;
			this.XMax = center + half;
			// The Y range is copied from the reference plot on every render, so it tracks that
			// plot's scaling; without one it is fixed at -100 to 0.
			if (null != this.referencePlot)
			{
				this.YMin = this.referencePlot.YMin;
				this.YMax = this.referencePlot.YMax;
			}
			else
			{
				this.YMin = -100;
				this.YMax = 0;
			}
			base.Render(g, r);
		}

		protected override void OnMouseDown(MouseEventArgs e)
		{
			base.OnMouseDown(e);
			if (null == this.mask)
			{
				return;
			}
			// Insert mode or a right click adds a point at the cursor, relative to the centre; a
			// click at 1.002e9 with centre 1e9 stores X 2e6. The new point is then dragged like a
			// selected one.
			if (this.insertMode || e.Button == MouseButtons.Right)
			{
				double x = this.transform.MapClientXToWorldX(e.X);
				double y = this.transform.MapClientYToWorldY(e.Y);
				this.mask.AddPoint(x - this.CenterFrequency, y);
				this.dragging = true;
			}
			else if (e.Button == MouseButtons.Left)
			{
				double minDistance = double.MaxValue;
				int index = -1;
				int count = this.mask.Count;
				for (int i = 0; i < count; i++)
				{
					IMaskPoint point = this.mask[i];
					Point pixelLocation = this.transform.MapWorldToClientCoordinates(point.X.Value + this.CenterFrequency, point.Y.Value);
					double dx = pixelLocation.X - e.X;
					double dy = pixelLocation.Y - e.Y;
					// This is the squared pixel distance, so the threshold of 30 below is about
					// 5.5 pixels: a point at (100,50) is picked by a click at (103,54), which
					// gives 25, but not by one at (106,50), which gives 36.
					double distance = dx * dx + dy * dy;
					if (minDistance > distance)
					{
						minDistance = distance;
						index = i;
					}
				}
				if (minDistance < 30)
				{
					this.mask.SelectedIndex = index;
					this.dragging = (index != -1);
				}
			}
			// A point edit is opened on the mask only when a drag is starting; OnMouseUp closes
			// it.
			if (this.dragging)
			{
				this.mask.BeginPointEdit();
			}
			this.Invalidate();
		}

		protected override void OnMouseMove(MouseEventArgs e)
		{
			base.OnMouseMove(e);
			// Each move writes the cursor position into the mask's selected point, again as an
			// offset from the centre frequency.
			if (this.dragging)
			{
				double x = this.transform.MapClientXToWorldX(e.X);
				double y = this.transform.MapClientYToWorldY(e.Y);
				IMaskPoint point = this.mask.SelectedPoint;
				point.X.Value = x - this.CenterFrequency;
				point.Y.Value = y;
			}
		}

		protected override void OnMouseUp(MouseEventArgs e)
		{
			base.OnMouseUp(e);
			if (null != this.mask)
			{
				this.mask.EndPointEdit();
			}
			this.dragging = false;
		}
		/// <summary>
		/// Gives no select-drag activity for any point, which leaves presses to the mouse handlers
		/// in this class.
		/// </summary>
		protected override IDragActivity DetermineSelectDragActivity(Point point)
		{
			return null;
		}
		protected override void SimulateRightMouseClick(Point p)
		{
			// Adds a point as a right press would, but only when no drag is under way, and it
			// opens no point edit and does not redraw.
			if (!this.dragging && null != this.mask)
			{
				double x = this.transform.MapClientXToWorldX(p.X);
				double y = this.transform.MapClientYToWorldY(p.Y);
				this.mask.AddPoint(x - this.CenterFrequency, y);
			}
		}

		private bool insertMode = false;
		private bool dragging = false;
		private INumericParameter measurementFrequency = null;

		/// <summary>
		/// Centre used to convert between absolute and relative X; it is 0 when no measurement
		/// frequency is set, so offsets are then absolute.
		/// </summary>
		private double CenterFrequency
		{
			get
			{
				return null == this.measurementFrequency ? 0 : this.measurementFrequency.Value;
			}
		}
	}
}
