using System;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.Collections.Generic;
using System.Collections;
using System.Diagnostics;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.RSA.HI
{
    /// <summary>
    /// Renders a collection of traces.  This class subclasses Renderer.  It can render 
    /// a collection of trace renderers in the right order and takes into account whether
    /// or not the trace is the active one.
    /// </summary>
	public class TraceCollectionRenderer : Renderer, IEnumerable<TraceRenderer>
	{
        /// <summary>
        /// Creates a copy of an instance of the <see cref="TraceCollectionRenderer"/> class.
        /// </summary>
        /// <returns>A copy of the current instance of the <see cref="TraceCollectionRenderer"/> class.</returns>
        public override object Clone()
        {
            TraceCollectionRenderer result = new TraceCollectionRenderer();

            // The copy holds clones of the traces in their current order. The bottom trace, graph
            // parameters and legend settings are not carried over and start at their defaults.
            foreach (TraceRenderer renderer in this.renderers)
            {
                result.Add(renderer.Clone() as TraceRenderer);
            }

            // This registers the active and enable handlers on the cloned traces' own parameters.
            result.Subscribe();

            return result;
        }

		/// <summary>
		/// List order is drawing order: later entries paint over earlier ones. The active trace is
		/// moved to the end.
		/// </summary>
		List<TraceRenderer> renderers = new List<TraceRenderer>();
		/// <summary>
		/// This trace is drawn before all others, whatever its position in the list. It is null
		/// when no trace is forced to the bottom.
		/// </summary>
		TraceRenderer bottomTrace;

        /// <summary>
        /// Adds the trace renderer to the collection.
        /// </summary>
        /// <param name="renderer">The trace renderer to add.</param>
		public void Add(TraceRenderer renderer)
		{
            this.renderers.Add(renderer);
            // Any trace's DataChanged is forwarded as this collection's DataChanged, so the
            // consumer redraws the whole stack.
            this.NotifyHelper.Add(renderer, "DataChanged", new EventHandler(renderer_DataChanged), false);
		}

        /// <summary>
        /// Forces the trace renderer to the bottom of the Z order so that it is rendered first 
        /// when the traces are rendered (painter's algorithm).
        /// </summary>
        /// <param name="renderer">The trace renderer to place at the bottom of the Z order.</param>
		public void ForceToBottomOfZOrder(TraceRenderer renderer)
		{
			// A renderer that is not in the collection is ignored, and the previous bottom trace
			// stays.
			if (this.renderers.Contains(renderer))
			{
				this.bottomTrace = renderer;
			}
		}

        /// <summary>
        /// Subscribes the trace collection renderer to active trace and trace enable change
        /// events.
        /// </summary>
        public void Subscribe()
        {
            // Add registers only DataChanged. Traces added after this call get no active or enable
            // handling until Subscribe runs again.
            foreach (TraceRenderer renderer in renderers)
            {
                this.NotifyHelper.Add(renderer.TraceParameters.Active, new EventHandler(Active_ValueChanged), true);
                this.NotifyHelper.Add(renderer.TraceParameters.Enable, new EventHandler(Enable_ValueChanged), true);
            }

            this.NotifyHelper.Initialize();
        }

        /// <summary>
        /// Gets the trace parameters for the specified trace.
        /// </summary>
        /// <param name="trace">The trace for which to get the collection of trace parameters.</param>
        /// <returns>The trace parameters for the specified trace.</returns>
		public ITraceParameters GetTraceParameters(TraceSelection trace)
		{
			ITraceParameters result = null;

			// The loop does not stop at the first match, so if several traces match, the last one
			// wins. The result is null when none matches.
			foreach (TraceRenderer tr in renderers)
			{
				if (tr.TraceParameters.Trace == trace)
				{
					result = tr.TraceParameters;
				}
			}

			return result;
		}

        /// <summary>
        /// Disposes of all the trace renderers in the collection.
        /// </summary>
        protected override void DoDispose()
        {
            // The collection owns its traces and disposes them here. RemoveAll, by contrast, only
            // drops them.
            foreach (TraceRenderer renderer in renderers)
            {
                renderer.Dispose();
            }

            renderers.Clear();

            this.bottomTrace = null;

            base.DoDispose();
        }

        /// <summary>
        /// Removes all renderers from the collection.
        /// </summary>
        public void RemoveAll()
        {
            // Traces are dropped without being disposed. All notifications are removed, including
            // the per-trace DataChanged forwarding.
            this.renderers.Clear();
            this.bottomTrace = null;
            this.NotifyHelper.RemoveAll();
        }

        IGraphParameters graphParameters;

        /// <summary>
        /// Sets the parameters for the graph.
        /// </summary>
        /// <value>The graph for which to set the parameters.</value>
		public IGraphParameters GraphParameters
		{
            set
            {
                this.graphParameters = value;

                this.NotifyHelper.Add(graphParameters.ShowTraceLegend, "ValueChanged", new EventHandler(ShowTraceLegend_ValueChanged), true);
                this.NotifyHelper.Initialize();
            }
		}

        /// <summary>
        /// This value is read only when ShowTraceLegend notifies, so set it before GraphParameters.
        /// The legend shows only when both are true.
        /// </summary>
        bool legendSupported;

        /// <summary>
        /// Sets a value indicating whether the trace legend is supported.
        /// </summary>
        public bool LegendSupported
        {
            set
            {
                this.legendSupported = value;
            }
        }

        bool showLegend;

        /// <summary>
        /// Renders the traces to the given graphics object clipped to the given rectangle and 
        /// transformed using the supplied coordinate transformation.
        /// </summary>
        /// <param name="g">The graphics object to render into.</param>
        /// <param name="ct">The coordinate transform object used to transform world coordinates
        /// to client coordinates.</param>
        /// <param name="r">The clipping rectangle.</param>
		public override void Draw(Graphics g, CoordinateTransform ct, Rectangle r)
		{
			// Force the bottom trace to the bottom if we're doing that
			if (bottomTrace != null)
			{
				// Painter's order: the bottom trace first, then the rest in list order, then all
				// legends on top of every trace.
				bottomTrace.Draw(g, ct, r);
			}

			// Paint all the others
			foreach (TraceRenderer tr in renderers)
			{
				// The forced bottom trace is skipped here so it is not painted a second time over
				// the others.
				if (tr != bottomTrace)
				{
					tr.Draw(g, ct, r);
				}
			}

			if(this.showLegend)
			{
				foreach(TraceRenderer tr in renderers)
				{
					tr.DrawLegend(g, r);
				}
			}
		}

        /// <summary>
        /// Gets the rendering plane where the traces are rendered.
        /// </summary>
        /// <value>The RenderingPlaneType.</value>
        public override RenderingPlaneType RenderingPlane
        {
            get { return RenderingPlaneType.Data; }
        }

        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0", Justification = "Reviewed.")]
        private void Active_ValueChanged(object sender, EventArgs e)
        {
            TraceRenderer adder = null;

            // Only the first active trace found is moved. Moving it to the end of the list makes
            // it paint last, on top. If no trace is active, nothing is redrawn.
            foreach (TraceRenderer renderer in renderers)
            {
                if (renderer.TraceParameters.Active.Value)
                {
                    adder = renderer;
                    break;
                }
            }

            if (adder != null)
            {
                renderers.Remove(adder);
                renderers.Add(adder);
                RequestRedraw();
            }
        }

        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0", Justification = "Reviewed.")]
        private void Enable_ValueChanged(object sender, EventArgs e)
        {
			// Legend rows are placed by trace ID 0 to 9, not by list order, starting 60 px down
			// and 12 px apart. With traces 0, 2 and 3 enabled they land at y = 60, 72 and 84.
			// Disabled traces keep their previous LegendLocation, and IDs above 9 are never
			// placed.
			int y = 60;

			for(int i = 0; i < 10; i++)
			{
				TraceRenderer renderer = FindTraceByID(i);

				if((renderer != null) && renderer.TraceParameters.Enable.Value)
				{
					renderer.LegendLocation = new Point(10, y);
					y += 12;
				}
			}
        }

        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0", Justification = "Reviewed.")]
        private void ShowTraceLegend_ValueChanged(object sender, EventArgs e)
        {
            this.showLegend = this.graphParameters.ShowTraceLegend.Value && legendSupported;
            RequestRedraw();
        }

        /// <summary>
        /// Returns the first renderer whose trace enum value equals id, or null if there is none.
        /// </summary>
        private TraceRenderer FindTraceByID(int id)
        {
            TraceRenderer trace = null;

            foreach(TraceRenderer renderer in this.renderers)
            {
                if(id == (int)renderer.TraceParameters.Trace)
                {
                    trace = renderer;
                    break;
                }
            }

            return trace;
        }

        private void renderer_DataChanged(object sender, EventArgs e)
        {
            this.RequestRedraw();
        }

        #region IEnumerable<TraceRenderer> Members

        /// <summary>
        /// Returns an enumerator that iterates through the collection.
        /// </summary>
        /// <returns>The enumerator instance.</returns>
        public IEnumerator<TraceRenderer> GetEnumerator()
        {
            return renderers.GetEnumerator();
        }

        #endregion

        #region IEnumerable Members

        /// <summary>
        /// Returns an enumerator that iterates through the collection.
        /// </summary>
        /// <returns>The enumerator instance.</returns>
        IEnumerator IEnumerable.GetEnumerator()
        {
            return renderers.GetEnumerator();
        }

        #endregion
	}
}
