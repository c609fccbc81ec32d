using System;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;
using System.Reflection;
using System.IO;
using System.Windows.Forms;
using System.Collections.Generic;
using Zalrotor.RF.RSA.Shared;
using Zalrotor.RF.Lancer;

namespace Zalrotor.RF.RSA.HI
{
    /// <summary>
    /// Provides an abstract base class for graphical "plots" used
    /// in measurement GUIs.
    /// </summary>
	public abstract class Plot : Control
	{
        private IContainer components;
		private ToolStripMenuItem tsmiMarkerToPeak;
		private ToolStripMenuItem tsmiAddMarker;
		private ToolStripMenuItem tsmiAllMarkersOff;
		private ToolStripMenuItem tsmiPan;
		private ToolStripMenuItem tsmiZoom;
		private ToolStripSeparator tssResetScale;
		private ToolStripMenuItem tsmiResetScale;
		private ToolStripMenuItem tsmiSelect;
		private ToolStripSeparator tssMarkers;
		private ToolStripMenuItem tsmiSpanZoom;
		private ToolStripMenuItem tsmiCFPan;

        /// <summary>
        /// When the marker is sent out
        /// </summary>
        public event EventHandler MarkerSelected
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                markerSelected += value;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                markerSelected -= value;
            }
        }

        /// <summary>
        /// Plot context menu strip
        /// </summary>		
        protected ContextMenuStrip cms;

        /// <summary>
        /// Property for measurement Id
        /// </summary>
        public virtual string MeasurementId
        {
            get { return null; }
        }

        /// <summary>
        /// The Horizantal Axis Domain
        /// </summary>
        public virtual IXDomainDescription XDomain
        {
            get { return null; }
        }

        /// <summary>
        /// Factory Method for creating Marker Renderer,allows derived class to subclass
        /// </summary>
        /// <param name="mmp">The measurement marker parameter for this marker.</param>
        /// <param name="xDomain">
        /// An <see cref="IXDomainDescription"/> that describes the X Axis of the 
        /// plot.
        /// </param>
        /// <returns>A new marker renderer.</returns>
        public virtual MarkerRenderer CreateMarkerRenderer(IMeasurementMarkerParameter mmp,
            IXDomainDescription xDomain)
        {
            return new MarkerRenderer(mmp, xDomain, null);
        }

        #region drag
        /// <summary>
        /// Description of the current mouse drag mode
        /// </summary>
        protected enum DragMode { Select, SpanZoom, CFPan, Zoom, Pan };

        /// <summary>
        /// Base class for drag activities
        /// </summary>
        public abstract class DragActivityBase
        {
            /// <summary>
            /// Number of steps by which the cursor has to move in the, "direction"
            /// of the current drag operation before the initial "axis lock" is 
            /// broken. This is a direction-selection rather than an axis locking
            /// function; it allows the user to drag diagonally so that a two-
            /// parameter window can be changed on both axes.
            /// </summary>
            private const int initialAxisThreshold = 10;

            /// <summary>
            /// After the primary axis has been selected for dragging, this specifies
            /// the number of steps by which the user has to move the mouse in the
            /// perpendicular direction for the secondary axis to "unlock". This
            /// number should be larger than initialAxisThreshold to allow some
            /// dragging in the off-primary axis without triggering a transition to
            /// dragging on both axes.
            /// </summary>
            private const int secondaryAxisThreshold = 50;

            /// <summary>
            /// On end of drag (e.g. mouse up), has any drag action taken place?
            /// </summary>
            /// <returns></returns>
            public bool HasDragActivated
            {
                // Both flags false means the cursor never left the lock thresholds. OnMouseUp
                // treats that as a press without a drag.
                get { return XDragEnabled || YDragEnabled; }
            }
    
            /// <summary>
            /// Used by derived drag activities to determine whether or not to suspend
            /// the analysis (measurement) during drag activity
            /// </summary>
            public virtual bool SuspendAnalysisDuringDrag
            {
                get { return true; }
            }

            /// <summary>
            /// Plot point to track.
            /// </summary>
            private Point anchor;

            /// <summary>
            /// True when horizontal drags enabled
            /// </summary>
            private bool xDragEnabled;

            /// <summary>
            /// True when vertical drags are enabled.
            /// </summary>
            private bool yDragEnabled;

            /// <summary>
            /// Create a new DragActivityBase instance.
            /// </summary>
            /// <param name="anchor">
            /// The point at which the user has started a drag
            /// operation.
            /// </param>
            protected DragActivityBase(Point anchor)
            {
                this.anchor = anchor;
            }

            /// <summary>
            /// Update the drag location.
            /// </summary>
            /// <param name="p">
            /// The new drag location.
            /// </param>
            protected void UpdateLocation(Point p)
            {
                // Horizontal-axis, "Axis Lock" processing
                if (!xDragEnabled)
                {                    
                    // The threshold for one axis is raised once the other axis has unlocked. The
                    // first axis unlocks after more than 10 px of movement; the second needs more
                    // than 50 px. Slight off-axis wobble therefore doesn't drag both axes.
                    int threshold = yDragEnabled ? secondaryAxisThreshold : initialAxisThreshold;
                    // Both comparisons are measured from the fixed anchor, not from the last
                    // position. Once an axis is enabled it stays enabled for the rest of this
                    // drag.
                    xDragEnabled = Math.Abs(p.X - anchor.X) > threshold;
                }

                // Vertical-axis "Axis Lock" processing
                if (!yDragEnabled)
                {
                    // X is evaluated first, so a diagonal move past both thresholds in one step
                    // unlocks only X here. Y then needs the secondary threshold.
                    int threshold = xDragEnabled ? secondaryAxisThreshold : initialAxisThreshold;
                    yDragEnabled = Math.Abs(p.Y - anchor.Y) > threshold;
                }
            }

            /// <summary>
            /// Is the horizontal axis locked?
            /// ref: locking/unlocking discussion above
            /// </summary>
            protected bool XDragEnabled
            {
                get { return xDragEnabled; }
            }

            /// <summary>
            /// Is the vertical axis locked?
            /// ref: locking/unlocking discussion above
            /// </summary>
            protected bool YDragEnabled
            {
                get { return yDragEnabled; }
            }

            /// <summary>
            /// Property accessor for the horizontal component of
            /// the drag anchor.
            /// </summary>
            protected int AnchorX
            {
                get { return anchor.X; }
            }

            /// <summary>
            /// Property accessor for the vertical component of
            /// the drag anchor.
            /// </summary>
            protected int AnchorY
            {
                get { return anchor.Y; }
            }
        }

        /// <summary>
        /// Encapsulation of the behavior defined by left-clicking and
        /// dragging. Created by DetermineSelectDragActivity and DetermineSelectDragActivity.
        /// <see cref="DetermineSelectDragActivity"/>
        /// </summary>
        public interface IDragActivity
        {

            /// <summary>
            /// End of drag - Has any drag action taken place?
            /// return TRUE if a dragging action has taken place
            /// </summary>
            /// <returns></returns>
            bool HasDragActivated
            {
                get;
            }

            /// <summary>
            /// Used by derived drag activities to determine whether or not to suspend
            /// analysis (measurement) during drag activity
            /// </summary>
            bool SuspendAnalysisDuringDrag
            {
                get; 
            }

            /// <summary>
            /// The cursor to show when the drag activity is selected but not
            /// yet active.
            /// </summary>
            Cursor Cursor
            {
                get;
            }

            /// <summary>
            /// Perform processing at the start of the drag.
            /// </summary>
            void BeginDrag();

            /// <summary>
            /// Perform processing during the drag.
            /// </summary>
            /// <param name="point">
            /// The new location cursor.
            /// </param>
            /// <param name="ct">
            /// A <see cref="CoordinateTransform"/> that can be used to
            /// transform from world to display coordinates and vice versa.
            /// </param>
            void ContinueDrag(Point point, CoordinateTransform ct);

            /// <summary>
            /// Perform final processing and resource reclamation at
            /// the end of the drag.
            /// </summary>
            void EndDrag();
        }

        /// <summary>
        /// Drag activity that moves a marker.
        /// </summary>
        protected class MarkerDragActivity : DragActivityBase, IDragActivity
        {
            /// <summary>
            /// Marker being dragged.
            /// </summary>
            protected IMeasurementMarkerParameter marker;

            /// <summary>
            /// Transform to and from plot display and world
            /// coordinates.
            /// </summary>
            protected CoordinateTransform transform;

            /// <summary>
            /// Represents the X domain description of the Marker
            /// </summary>
            private IXDomainDescription xDomain;

            /// <summary>
            /// When the Marker drag activity is finished
            /// </summary>
            private EventHandler finished;

            /// <summary>
            /// Create a new MarkerDragActivity instance.
            /// </summary>
            /// <param name="anchor">
            /// The point at which the user has begun a drag.
            /// </param>
            /// <param name="transform">
            /// A <see cref="CoordinateTransform"/>
            /// </param>
            /// <param name="marker">
            /// The measurement marker parameter to drag.
            /// </param>
            /// <param name="xDomain">
            /// A <see cref="IXDomainDescription"/>, needed to create X objectives of the 
            /// appropriate type. 
            /// </param>
            /// <param name="finished">
            /// Optional handler that can be called when the drag is complete.
            /// </param>
            public MarkerDragActivity(Point anchor, CoordinateTransform transform,
                IMeasurementMarkerParameter marker, IXDomainDescription xDomain, EventHandler finished)
                : base(anchor)
            {
                this.marker = marker;
                this.xDomain = xDomain;
                this.transform = transform;
                this.finished = finished;
            }

            /// <summary>
            /// Get a value indicating whether drag activation should suspend
            /// analysis. (Specifically, should analysis be suspended while
            /// dragging a maker to find a new peak
            /// </summary>
            public override bool SuspendAnalysisDuringDrag
            {
                get { return false; }
            }

            /// <summary>
            /// The marker is activated at mouse down, before any movement, so clicking a marker
            /// makes it active even without a drag.
            /// </summary>
            void IDragActivity.BeginDrag()
            {
                marker.Activate();
            }

            void IDragActivity.ContinueDrag(Point point, CoordinateTransform ct)
            {
                UpdateLocation(point);
                DragMarker(point);
            }

            void IDragActivity.EndDrag()
            {
                // finished is optional; the plot passes markerSelected, which is null when nobody
                // has subscribed.
                if (finished != null)
                {
                    finished(this, EventArgs.Empty);
                }
            }

            /// <summary>
            /// Prompt the user by changing the mouse cursor.
            /// </summary>
            Cursor IDragActivity.Cursor
            {
                get { return cursor; }
            }

            /// <summary>
            /// Perform a mouse-driven peak search.
            /// </summary>
            /// <param name="point">
            /// The location of the center for the search.
            /// </param>
            protected virtual void DragMarker(Point point)
            {
                // The marker does not move until horizontal movement breaks the initial axis lock.
                // Vertical motion alone never moves it.
                if (XDragEnabled)
                {
                    // 25 pixels to left of center
                    double left = transform.MapClientXToWorldX(point.X - 25);
                    // 25 pixels to right of center
                    double right = transform.MapClientXToWorldX(point.X + 25);
                    // The search width is the world distance covered by 50 px around the cursor,
                    // so the peak search window stays the same on screen at any zoom. Example: 0.1
                    // world units per pixel gives a width of 5.
                    marker.LocalPeakSearchWidth = right - left;

                    double newX = transform.MapClientXToWorldX(point.X);
                    SetVal status = marker.SetXValues(SearchMode.LocalPeak,
                        new MarkerXValue(xDomain, newX));
                    // If the peak search reports neither the requested value nor a coupled change,
                    // the marker is placed directly at the cursor's X instead.
                    if ((status != SetVal.Quantized) && (status != SetVal.OK))
                    {
                        marker.X[xDomain].SetValue(newX);
                    }
                }
            }

            /// <summary>
            /// The cursor to indicate "drag the marker".
            /// </summary>
            private static Cursor cursor;

            /// <summary>
            /// Perform static initialization for MarkerDragActivity.
            /// </summary>
            static MarkerDragActivity()
            {
                Assembly asm = Assembly.GetAssembly(typeof(Plot));
                using (Stream cs = asm.GetManifestResourceStream(
                    "Zalrotor.RF.RSA.HI.Plots.MarkerMove.cur"))
                {
                    // The cursor is loaded once from an embedded resource and shared by all
                    // instances. The resource name must match the embedded file path, or the type
                    // initializer fails.
                    cursor = new Cursor(cs);
                }
            }
        }

        /// <summary>
        /// Base class for drag activities that handle axis window movement.
        /// </summary>
        protected class AxisWindowDragActivity : DragActivityBase, IDragActivity
        {
            /// <summary>
            /// Horizontal-axis window drag window for this instance.      
            /// </summary>
            protected IAxisWindow xAxisWindow;

            /// <summary>
            /// Vertical-axis window drag window for this instance.
            /// </summary>
            protected IAxisWindow yAxisWindow;

            /// <summary>
            /// The current DragMode.
            /// </summary>
            protected DragMode mode;

            /// <summary>
            /// The location from which the last horizontal drag originated.
            /// </summary>
            protected int xPrevious;

            /// <summary>
            /// The location from which the last vertical drag originated.
            /// </summary>
            protected int yPrevious;

            /// <summary>
            /// The size of the plot.
            /// </summary>
            protected Size size;
            

            private static Cursor spanZoomCursor;
            private static Cursor cfPanCursor;
            private static Cursor zoomCursor;
            private static Cursor panCursor;

            /// <summary>
            /// Create a new AxisWindowDragActivity instance.
            /// </summary>
            /// <param name="anchor">
            /// The point at which the user has started the drag.
            /// </param>
            /// <param name="size">
            /// The size of the plot.
            /// </param>
            /// <param name="xAxisWindow">
            /// Window for horizontal-axis workings.
            /// </param>
            /// <param name="yAxisWindow">
            /// Window for vertical-axis workings.
            /// </param>
            /// <param name="mode">
            /// Specifies the type of drag being performed.
            /// </param>
            public AxisWindowDragActivity(Point anchor, Size size,
                IAxisWindow xAxisWindow, IAxisWindow yAxisWindow, DragMode mode)
                : base(anchor)
            {
                this.xAxisWindow = xAxisWindow;
                this.yAxisWindow = yAxisWindow;
                this.mode = mode;
                this.size = size;
            }

            /// <summary>
            /// Perform processing at the start of the drag.
            /// </summary>
            public virtual void BeginDrag()
            {
                if (xAxisWindow != null)
                {
                    // The pivot is stored as a 0..1 fraction of the plot. X grows to the right; Y
                    // is inverted so that 0 is the bottom. Example: anchor (100, 50) on a 400x200
                    // plot gives X pivot 0.25 and Y pivot 0.75.
                    xAxisWindow.PivotPosition = (double)AnchorX / size.Width;
                }
                if (yAxisWindow != null)
                {
                    yAxisWindow.PivotPosition = 1.0 - (double)AnchorY / size.Height;
                }
                xPrevious = AnchorX;
                // yPrevious is stored in the inverted frame used by DragDimension. If it were
                // stored raw, the first vertical delta would jump.
                yPrevious = size.Height - AnchorY;
            }

            void IDragActivity.ContinueDrag(Point point, CoordinateTransform ct)
            {
                UpdateLocation(point);
                // An axis is dragged only after its lock breaks and only if a window exists for
                // it. A plot with one window ignores movement on the other axis.
                if (XDragEnabled && xAxisWindow != null)
                {
                    DragX(point.X);
                }
                if (YDragEnabled && yAxisWindow != null)
                {
                    DragY(point.Y);
                }
            }

            /// <summary>
            /// Perform final processing at the end of the drag.
            /// </summary>
            public virtual void EndDrag()
            {
            }

            Cursor IDragActivity.Cursor
            {
                get
                {                                        
                    if (mode == DragMode.SpanZoom) return spanZoomCursor;
                    if (mode == DragMode.CFPan) return cfPanCursor;
                    if (mode == DragMode.Zoom) return zoomCursor;                    
                    // Pan, and any mode not listed above, falls back to the pan cursor.
                    return panCursor;

                }
            }

            /// <summary>
            /// Used by derived drag activities to determine whether or not to suspend
            /// analysis (measurement) during drag activity
            /// </summary>
            public override bool SuspendAnalysisDuringDrag
            {
                get
                {
                    // Analysis is paused if either axis window asks for it; a missing axis does
                    // not count.
                    return ((xAxisWindow != null && xAxisWindow.SuspendAnalysisDuringDrag) ||
                        (yAxisWindow != null && yAxisWindow.SuspendAnalysisDuringDrag));
                }
            }

            /// <summary>
            /// Handle processing for horizontal axis drags.
            /// </summary>
            /// <param name="x">The current horizontal location.</param>
            protected virtual void DragX(int x)
            {
                DragDimension(xAxisWindow, x, ref xPrevious, size.Width, false);
            }

            /// <summary>
            /// Handle processing for vertical axis drags.
            /// </summary>
            /// <param name="y">The current vertical location.</param>
            protected virtual void DragY(int y)
            {
                DragDimension(yAxisWindow, y, ref yPrevious, size.Height, true);
            }

            private void DragDimension(IAxisWindow window, int location,
                ref int previous, int size, bool invert)
            {
                if (invert)
                {
                    // Screen Y grows downward while the axis grows upward. Flipping makes a drag
                    // up raise the value, matching the flip applied to yPrevious and the Y pivot
                    // in BeginDrag.
                    location = size - location;
                }
                // previous is updated on every call, so each call applies only the increment since
                // the last move. That keeps repeated multiplicative zoom steps consistent.
                int delta = previous - location;
                previous = location;

                double currentScale, currentOffset, newScale;
                // Scale and Offset are written inside one transaction so that observers see the
                // paired change as a single update rather than an intermediate window.
                using (ITransaction transaction = RSASystem.System.ISDB.BeginTransaction())
                {
                    switch (mode)
                    {
                        case DragMode.SpanZoom:
                        case DragMode.Zoom:
                            currentScale = window.Scale.Value;
                            currentOffset = window.Offset.Value;

                            // Each pixel of drag multiplies the scale by e^(delta/100), so zoom is
                            // exponential and symmetric: 100 px one way scales by about 2.718, 100
                            // px back restores it. Dragging back to the start returns the original
                            // scale exactly, whatever path was taken.
                            window.Scale.Value = currentScale * Math.Exp((double)(delta) / 100);

                            // The scale is read back after assignment instead of reusing the
                            // computed value, because the window may clamp or quantize it; the
                            // offset correction must use the value actually applied.
                            newScale = window.Scale.Value;

                            // The offset is corrected by the scale change times the pivot distance
                            // from the window's zero, so the world value under the pivot stays put
                            // while zooming. Example: scale 10 to 5 with the zero-based pivot at
                            // 0.3 moves the offset by (10-5)*0.3 = 1.5.
                            window.Offset.Value = ((currentScale - newScale) * ZeroBasedPivotPosition(window)) + currentOffset;
                            break;
                        case DragMode.CFPan:
                        case DragMode.Pan:
                            // In pan modes the pivot tracks the cursor, so a zoom that follows
                            // starts around the last panned position.
                            window.PivotPosition = (double)location / (double)size;

                            // Pan moves the offset by the drag as a fraction of the plot size
                            // times the current scale. Example: 50 px on a 500 px wide plot with
                            // scale 20 shifts the offset by 2. delta is previous minus current, so
                            // the data follows the cursor.
                            window.Offset.Value = window.Offset.Value + ((double)delta / (double)size * window.Scale.Value);

                            break;
                    }
                }
            }

            private double ZeroBasedPivotPosition(IAxisWindow window)
            {
                // Converts PivotPosition (0 at the left or bottom, 1 at the right or top) into a
                // fraction measured from the point the offset refers to. With MiddleOfWindowIsZero
                // a pivot of 0.8 becomes 0.3; with LeftOfWindowIsZero it becomes -0.2.
                double a = window.PivotPosition;

                switch (window.OffsetMode)
                {
                    case OffsetMode.Mid:
                        a -= 0.5;
                        break;
                    case OffsetMode.End:
                        a -= 1.0;
                        break;
                    default:
                        break;
                }
                return a;
            }

            static AxisWindowDragActivity()
            {
                Assembly asm = Assembly.GetAssembly(typeof(Plot));
                using (Stream cs = asm.GetManifestResourceStream(
                    "Zalrotor.RF.RSA.HI.Plots.SpanZoom.cur"))
                {
                    spanZoomCursor = new Cursor(cs);
                }
                using (Stream cs = asm.GetManifestResourceStream(
                    "Zalrotor.RF.RSA.HI.Plots.CFPan.cur"))
                {
                    cfPanCursor = new Cursor(cs);
                }
                using (Stream cs = asm.GetManifestResourceStream(
                    "Zalrotor.RF.RSA.HI.Plots.ZoomGlass.cur"))
                {
                    zoomCursor = new Cursor(cs);
                }
                using (Stream cs = asm.GetManifestResourceStream(
                    "Zalrotor.RF.RSA.HI.Plots.PanHand.cur"))
                {
                    panCursor = new Cursor(cs);
                }

            }
        }
        #endregion  //< drag

        #region ctor, etc

        /// <summary>
        /// Constructor that initializes the Plot Control
        /// </summary>
		public Plot() : base()
		{
			InitializeComponent();

			SetStyle(ControlStyles.UserPaint |
                ControlStyles.AllPaintingInWmPaint |
                ControlStyles.DoubleBuffer, true);

			UpdateStyles();

            IRSASystem system = RSASystem.System;

            // The base BackColor is set here because the public BackColor property hides it and is
            // read-only.
            base.BackColor = Color.White;

            if (system != null)
            {
                systemHelper.Add(system, "PresetReceived", System_PresetReceived, true);

                ILancerSystem lsystem = system as ILancerSystem;
                // The system is cast to ILancerSystem and used without a null check.
                systemHelper.Add(lsystem.GlobalHIParameters.ColorScheme, 
                    "ValueChanged", ColorScheme_ValueChanged, true);                
                
                systemHelper.Initialize();

                // The first analysis identifier is used; this assumes the array is not empty.
                // suspend stays null when there is no analysis, and EnableStateMachine then does
                // nothing.
                Identifier[] ids = system.AnalysisChains.AnalysisIdentifiers;
                analysis = system.Analyses.GetAnalysisInstance(ids[0]);
                if (analysis != null)
                {
                    suspend = analysis.SystemParameters.Suspend;
                }
            }

            traceRenderers.LegendSupported = this.TraceLegendSupported;
            AddRenderer(traceRenderers);

        }

        #endregion  //< ctor, etc
        
        #region context menu

        private void cms_Opening(object sender, CancelEventArgs e)
		{
            // Drag modes and reset are shown only when a horizontal or vertical window is set.
            // Span zoom and CF pan also need a frequency window.
            bool axesSupported = ((horizontal != null) || (vertical != null));

            tsmiSelect.Visible = axesSupported;
            tsmiSpanZoom.Visible = frequency != null;
            tsmiCFPan.Visible = frequency != null;
            tsmiZoom.Visible = axesSupported;
            tsmiPan.Visible = axesSupported;
            tssResetScale.Visible = axesSupported;
            tsmiResetScale.Visible = axesSupported;

            tssMarkers.Visible = axesSupported;
            if (markers == null)
			{
				tsmiMarkerToPeak.Enabled = false;
				tsmiAddMarker.Enabled = false;
				tsmiAllMarkersOff.Enabled = false;
				return;
			}
            AvailableMarkerCapabilities capabilities =
                AvailableMarkerCapabilities.None;
			IMarkerParameter mp = markers.ActiveMarker;
			// Markers[0] is used when no marker is active. Without any marker, move capabilities
			// are assumed, which leaves Marker to peak disabled.
			if (mp == null) mp = markers.Markers[0];
			if (mp != null)
			{
				IMeasurementMarkerParameter mmp = mp.GetMeasurementMarker(MeasurementId);
				if (mmp != null) capabilities = mmp.Capabilities.Value;
			}
            tsmiMarkerToPeak.Enabled = ((capabilities & AvailableMarkerCapabilities.MinimumMaximum) != 0);
            int enabledMarkers = markers.EnabledMarkerCount;
            // Add marker is offered only while some marker is still disabled.
            tsmiAddMarker.Enabled = (enabledMarkers < markers.Count);
			tsmiAllMarkersOff.Enabled = (enabledMarkers > 0);
		}

		private void tsmiSelect_CheckedChanged(object sender, EventArgs e)
		{
			if (tsmiSelect.Checked)
			{
				SelectDragMode(DragMode.Select);
			}
		}

        private void tsmiSpanZoom_CheckedChanged(object sender, EventArgs e)
        {
            if (tsmiSpanZoom.Checked)
            {
                SelectDragMode(DragMode.SpanZoom);
            }
        }

        private void tsmiCFPan_CheckedChanged(object sender, EventArgs e)
        {
            if (tsmiCFPan.Checked)
            {
                SelectDragMode(DragMode.CFPan);
            }
        }

		private void tsmiZoom_CheckedChanged(object sender, EventArgs e)
		{
			if (tsmiZoom.Checked)
			{
				SelectDragMode(DragMode.Zoom);
			}
		}

		private void tsmiPan_CheckedChanged(object sender, EventArgs e)
		{
			if (tsmiPan.Checked)
			{
				SelectDragMode(DragMode.Pan);
			}
		}

		private void SelectDragMode(DragMode dm)
		{
			mode = dm;
			// Setting Checked raises CheckedChanged again. Those calls only re-select the same
			// mode or uncheck items, whose handlers ignore unchecked states, so the recursion
			// ends.
			tsmiSelect.Checked = (dm == DragMode.Select);
            tsmiSpanZoom.Checked = (dm == DragMode.SpanZoom);
            tsmiCFPan.Checked = (dm == DragMode.CFPan);
            tsmiZoom.Checked = (dm == DragMode.Zoom);
            tsmiPan.Checked = (dm == DragMode.Pan);
		}

		private void tsmiResetScale_Click(object sender, EventArgs e)
		{
			if (horizontal != null) horizontal.ResetWindow();
            if (vertical != null) vertical.ResetWindow();
		}

        private void tsmiAddMarker_Click(object sender, EventArgs e)
        {
            if (markers != null)
            {
                markers.EnableNextMarker();
            }
            if (markerSelected != null)
            {
                markerSelected(this, EventArgs.Empty);
            }
        }

		private void tsmiAllMarkersOff_Click(object sender, EventArgs e)
		{
			if (markers != null) markers.DisableAllMarkers();
		}

		private void tsmiMarkerToPeak_Click(object sender, EventArgs e)
		{
			PeakSearch(SearchMode.LocalPeak);
		}

		private void PeakSearch(SearchMode mode)
		{
			IMeasurementMarkerParameter mmp = GetActiveMeasurementMarker();
			mmp.SetXValues(mode);
            if (markerSelected != null)
            {
                markerSelected(this, EventArgs.Empty);

            }
		}

		#endregion		

        #region Dispose
        /// <summary>
        /// Disposes of resources used by the PlotBase instance.
        /// </summary>
        /// <param name="disposing">
        /// Specifies whether managed as well unmanaged resources are to be released.
        /// </param>
        protected override void Dispose( bool disposing )
        {
            if( disposing )
            {
                if (components != null) 
                {
                    components.Dispose();
                }
                foreach (Renderer renderer in renderers)
                {
                    renderer.DataChanged -= renderer_DataChanged;
                    renderer.Dispose();
                }

                synchronizer.Dispose();
                resultsHelper.Dispose();
                markerHelper.Dispose();
                systemHelper.Dispose();
            }
            base.Dispose( disposing );
        }
        #endregion

        #region InitializeComponent
        /// <summary>
        /// Required method for Designer support.
        /// </summary>
        private void InitializeComponent()
		{
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Plot));
            this.cms = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.tsmiSelect = new System.Windows.Forms.ToolStripMenuItem();
            this.tsmiSpanZoom = new System.Windows.Forms.ToolStripMenuItem();
            this.tsmiCFPan = new System.Windows.Forms.ToolStripMenuItem();
            this.tsmiZoom = new System.Windows.Forms.ToolStripMenuItem();
            this.tsmiPan = new System.Windows.Forms.ToolStripMenuItem();
            this.tssResetScale = new System.Windows.Forms.ToolStripSeparator();
            this.tsmiResetScale = new System.Windows.Forms.ToolStripMenuItem();
            this.tssMarkers = new System.Windows.Forms.ToolStripSeparator();
            this.tsmiMarkerToPeak = new System.Windows.Forms.ToolStripMenuItem();
            this.tsmiAddMarker = new System.Windows.Forms.ToolStripMenuItem();
            this.tsmiAllMarkersOff = new System.Windows.Forms.ToolStripMenuItem();
            this.cms.SuspendLayout();
            this.SuspendLayout();
            // 
            // cms
            // 
            this.cms.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.tsmiSelect,
            this.tsmiSpanZoom,
            this.tsmiCFPan,
            this.tsmiZoom,
            this.tsmiPan,
            this.tssResetScale,
            this.tsmiResetScale,
            this.tssMarkers,
            this.tsmiMarkerToPeak,
            this.tsmiAddMarker,
            this.tsmiAllMarkersOff});
            this.cms.Name = "cms";
            this.cms.ShowItemToolTips = false;
            this.cms.Size = new System.Drawing.Size(180, 242);
            this.cms.Opening += new System.ComponentModel.CancelEventHandler(this.cms_Opening);
            // 
            // tsmiSelect
            // 
            this.tsmiSelect.Checked = true;
            this.tsmiSelect.CheckOnClick = true;
            this.tsmiSelect.CheckState = System.Windows.Forms.CheckState.Checked;
            this.tsmiSelect.Image = ((System.Drawing.Image)(resources.GetObject("tsmiSelect.Image")));
            this.tsmiSelect.Name = "tsmiSelect";
            this.tsmiSelect.Size = new System.Drawing.Size(179, 22);
            this.tsmiSelect.Text = "Select";
            this.tsmiSelect.CheckedChanged += new System.EventHandler(this.tsmiSelect_CheckedChanged);
            // 
            // tsmiSpanZoom
            // 
            this.tsmiSpanZoom.CheckOnClick = true;
            this.tsmiSpanZoom.Image = ((System.Drawing.Image)(resources.GetObject("tsmiSpanZoom.Image")));
            this.tsmiSpanZoom.Name = "tsmiSpanZoom";
            this.tsmiSpanZoom.Size = new System.Drawing.Size(179, 22);
            this.tsmiSpanZoom.Text = "Span Zoom";
            this.tsmiSpanZoom.CheckedChanged += new System.EventHandler(this.tsmiSpanZoom_CheckedChanged);
            // 
            // tsmiCFPan
            // 
            this.tsmiCFPan.CheckOnClick = true;
            this.tsmiCFPan.Image = ((System.Drawing.Image)(resources.GetObject("tsmiCFPan.Image")));
            this.tsmiCFPan.Name = "tsmiCFPan";
            this.tsmiCFPan.Size = new System.Drawing.Size(179, 22);
            this.tsmiCFPan.Text = "CF Pan";
            this.tsmiCFPan.CheckedChanged += new System.EventHandler(this.tsmiCFPan_CheckedChanged);
            // 
            // tsmiZoom
            // 
            this.tsmiZoom.CheckOnClick = true;
            this.tsmiZoom.Image = ((System.Drawing.Image)(resources.GetObject("tsmiZoom.Image")));
            this.tsmiZoom.Name = "tsmiZoom";
            this.tsmiZoom.Size = new System.Drawing.Size(179, 22);
            this.tsmiZoom.Text = "Zoom";
            this.tsmiZoom.CheckedChanged += new System.EventHandler(this.tsmiZoom_CheckedChanged);
            // 
            // tsmiPan
            // 
            this.tsmiPan.CheckOnClick = true;
            this.tsmiPan.Image = ((System.Drawing.Image)(resources.GetObject("tsmiPan.Image")));
            this.tsmiPan.Name = "tsmiPan";
            this.tsmiPan.Size = new System.Drawing.Size(179, 22);
            this.tsmiPan.Text = "Pan";
            this.tsmiPan.CheckedChanged += new System.EventHandler(this.tsmiPan_CheckedChanged);
            // 
            // tssResetScale
            // 
            this.tssResetScale.Name = "tssResetScale";
            this.tssResetScale.Size = new System.Drawing.Size(176, 6);
            // 
            // tsmiResetScale
            // 
            this.tsmiResetScale.Name = "tsmiResetScale";
            this.tsmiResetScale.Size = new System.Drawing.Size(179, 22);
            this.tsmiResetScale.Text = "Reset scale";
            this.tsmiResetScale.Click += new System.EventHandler(this.tsmiResetScale_Click);
            // 
            // tssMarkers
            // 
            this.tssMarkers.Name = "tssMarkers";
            this.tssMarkers.Size = new System.Drawing.Size(176, 6);
            // 
            // tsmiMarkerToPeak
            // 
            this.tsmiMarkerToPeak.Name = "tsmiMarkerToPeak";
            this.tsmiMarkerToPeak.Size = new System.Drawing.Size(179, 22);
            this.tsmiMarkerToPeak.Text = "Marker to peak";
            this.tsmiMarkerToPeak.Click += new System.EventHandler(this.tsmiMarkerToPeak_Click);
            // 
            // tsmiAddMarker
            // 
            this.tsmiAddMarker.Name = "tsmiAddMarker";
            this.tsmiAddMarker.Size = new System.Drawing.Size(179, 22);
            this.tsmiAddMarker.Text = "Add marker";
            this.tsmiAddMarker.Click += new System.EventHandler(this.tsmiAddMarker_Click);
            // 
            // tsmiAllMarkersOff
            // 
            this.tsmiAllMarkersOff.Name = "tsmiAllMarkersOff";
            this.tsmiAllMarkersOff.Size = new System.Drawing.Size(179, 22);
            this.tsmiAllMarkersOff.Text = "All markers off";
            this.tsmiAllMarkersOff.Click += new System.EventHandler(this.tsmiAllMarkersOff_Click);
            // 
            // Plot
            // 
            this.ContextMenuStrip = this.cms;
            this.cms.ResumeLayout(false);
            this.ResumeLayout(false);

		}
        #endregion  //< InitializeComponent

        #region Update protected events

        private void renderer_DataChanged(object sender, EventArgs e)
        {
            Invalidate();
        }		

		#endregion

		#region Event Handlers

        /// <summary>
        /// Method that handles changes to the active marker.
        /// </summary>
        /// <param name="sender">
        /// The object that raised the event.
        /// </param>
        /// <param name="e">
        /// A reference to an <see cref="EventArgs"/> object that describes the event.
        /// </param>
        private void Markers_ActiveMarkerChanged(object sender, EventArgs e) 
        {
            IMarkerParameter active = markers.ActiveMarker;
            // With no active marker the drawing order is left unchanged.
            if (active == null) return;
            int n = active.MarkerNumber;
            MarkerRenderer renderer = null;
            foreach (Renderer r in renderers)
            {
                MarkerRenderer mr = r as MarkerRenderer;
                if ((mr != null) && (mr.Marker != null) && (mr.Marker.MarkerNumber == n))
                {
                    renderer = mr;
                    break;
                }
            }
            if (renderer != null)
            {
                // Temporarily move the renderer to the end of the list
                // so that we get a chance to move the marker above the
                // other markers if it overlaps.
                renderers.Remove(renderer);
                renderers.Add(renderer);
            }
        }
               
        private void System_PresetReceived(object sender, System.EventArgs e) 
        {
            // Checking Select runs its handler, which returns the drag mode to Select after a
            // preset.
            tsmiSelect.Checked = true;
        }

        private void ColorScheme_ValueChanged(object sender, System.EventArgs e) 
        {
            base.BackColor = this.GetBackground();
            Invalidate();
        }

		#endregion		

        #region render
        /// <summary>
        /// Derived classes return the background that the "Plot" should use.
        /// This normally comes from the "light or dark" palette designation
        /// selected by the user, but may be forced for reasons of 
        /// measurement consistency (e.g., "Switching Speed" IQ measurements)
        /// </summary>
        /// <returns>background color</returns>
        protected virtual Color GetBackground() {

            ILancerSystem system = RSASystem.System as ILancerSystem;
            ColorSchemeSelection selection = system.GlobalHIParameters.ColorScheme.Value;

            return PlotPaletteManager.GetPalette(selection).Background;
        }
        

        /// <summary>
        /// Derived classes can overide if they do not support the legend
        /// feature.
        /// </summary>
        protected virtual bool TraceLegendSupported
        {
            get { return legendSupported; }
        }

        /// <summary>
        /// Set whether the trace legend is supported.
        /// </summary>
        /// <param name="supported">True if the legend is supported.</param>
        public void SetTraceLegendSupported(bool supported)
        {
            legendSupported = supported;
            traceRenderers.LegendSupported = supported;
        }

        /// <summary>
        /// The background color of the plot.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public new Color BackColor
        {
            get { return base.BackColor; }
        }

        /// <summary>
        /// Paint handler; renders the plot into the client rectangle.
        /// </summary>
        /// <param name="pe">
        /// A <see cref="PaintEventArgs"/> object that describes the event.
        /// </param>
        protected override void OnPaint(PaintEventArgs pe)
        {
            Render(pe.Graphics, ClientRectangle);
            base.OnPaint(pe);
        }

        /// <summary>
        /// Resize handler; updates the transform and redraws the plot.
        /// </summary>
        /// <param name="e">
        /// A <see cref="EventArgs"/> object that describes the event.
        /// </param>
        protected override void OnResize(EventArgs e)
        {
            UpdateTransform();
            Invalidate();
            base.OnResize(e);
        }
        
        /// <summary>
        /// Called to handle drawing of the trace and 
        /// axis event. Call base.OnPaint(pe) after
        /// custom processing to render the trace.
        /// </summary>
        /// <param name="g">
        /// Host graphics context.
        /// </param>
        /// <param name="r">
        /// Dimensions of graphics context (don't use transform stored in
        /// e.Graphics!)
        /// </param>
        protected virtual void Render(Graphics g, Rectangle r)
        {

            // The transform is rebuilt from the paint rectangle, so drawing and later mouse
            // mapping use the size that was actually painted.
            UpdateTransform(r);

            g.SetClip(r);

            bool outOfMemory = false;
            // Each plane is drawn in full across all renderers before the next, so the graticule
            // is underneath and readouts are on top. Within a plane, list order decides which
            // renderer is drawn on top.
            foreach (RenderingPlaneType plane in renderingOrder)
            {
                foreach (Renderer renderer in renderers)
                {
                    try
                    {
                        if (renderer.RenderingPlane == plane)
                        {
                            renderer.Draw(g, transform, r);
                        }
                    }
                    catch (OutOfMemoryException)
                    {
                        outOfMemory = true;
                    }
                }
            }

            // The status condition is added or removed only when the out-of-memory state changes,
            // not on every paint.
            if (outOfMemory != this.outOfMemory)
            {
                this.outOfMemory = outOfMemory;
                if (this.analysis != null)
                {
                    IStatusConditions statusInterface = analysis.SystemParameters.
                        StatusManager.GetInterfaceForMeasurementConditions(MeasurementId);
                    if (statusInterface != null)
                    {
                        if (outOfMemory)
                        {
                            statusInterface.AddStatusCondition((int)LancerPIErrors.OutOfMemory);
                        }
                        else
                        {
                            statusInterface.RemoveStatusCondition((int)LancerPIErrors.OutOfMemory);
                        }
                    }
                }
            }

            g.ResetClip();
        }
        #endregion
        
        #region Coordinates

        /// <summary>
        /// Update the current <see cref="CoordinateTransform"/> for this instance.
        /// </summary>
        protected void UpdateTransform()
        {
            UpdateTransform(ClientRectangle);
        }

        /// <summary>
        /// Update the current <see cref="CoordinateTransform"/> for this instance
        /// based upon the specified <see cref="Rectangle"/>.
        /// </summary>
        /// <param name="r">
        /// The rectangle with which to update this instance.
        /// </param>
        protected void UpdateTransform(Rectangle r)
        {
            transform.Update(r, xMin, yMin, xMax, yMax);
        }

        #endregion

        #region Miembros de IWorldCoordinates

        /// <summary>
        ///  Returns the minimum X value
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public double XMin
        {
            get { return xMin; }
            protected set 
            {
                UpdateCoordinate(ref xMin, value);
            }
        }


        /// <summary>
        ///  Returns the minimun Y value
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public double YMin
        {
            get { return yMin; }
            protected set
            {
                UpdateCoordinate(ref yMin, value);
            }
        }

        
        /// <summary>
        ///  Returns the maximum X value
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public double XMax
        {
            get { return xMax; }
            protected set
            {
                UpdateCoordinate(ref xMax, value);
            }
        }
       
        /// <summary>
        ///  Returns the maximum Y  value
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public double YMax
        {
            get { return yMax; }
            protected set
            {
                UpdateCoordinate(ref yMax, value);
            }
        }

        private void UpdateCoordinate(ref double coordinate, double val)
        {
            // The exact comparison means an unchanged value raises no event and triggers no
            // repaint. The event reports all four bounds, including ones not changed.
            if (coordinate != val)
            {
                coordinate = val;
                if (wcChanged != null)
                {
                    wcChanged(this, new WorldCoordinatesChangedArgs(xMin, xMax, yMin, yMax));
                }                
                Invalidate();
            }
        }

        /// <summary>
        /// When the world coordinates are changedd
        /// </summary>
        public event WorldCoordinatesChangedHandler WorldCoordinatesChanged
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add 
            {
                wcChanged += value;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                wcChanged -= value;
            }
        }

        #endregion

        #region Mouse

        /// <summary>
        /// Property to set true if redraw required for new results
        /// is required.
        /// </summary>
        protected virtual bool RedrawRequiredForNewResults
        {
            get { return true; }
        }

        /// <summary>
        /// Mouse down handler.
        /// </summary>
        /// <param name="e">
        /// A <see cref="MouseEventArgs"/> object that describes the event.
        /// </param>
        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            if (e.Button == MouseButtons.Left)
            {
                dragActivity = DetermineDragActivity(e.Location);
                if (dragActivity != null)
                {
                    if (dragActivity.SuspendAnalysisDuringDrag)
                    {
                        // The suspend parameter is set only when the activity asks for it.
                        // OnMouseUp and capture loss always clear it, whether or not it was set.
                        EnableStateMachine(false);  // pause
                    }
                    dragActivity.BeginDrag();
                }
            }
            // Press location and time are recorded for every button, not only the left one.
            mousePressLocation = e.Location;
            mousePressTime = DateTime.Now;
        }

        /// <summary>
        /// Mouse move handler.
        /// </summary>
        /// <param name="e">
        /// A <see cref="MouseEventArgs"/> object that describes the event.
        /// </param>
        protected override void OnMouseMove(MouseEventArgs e)
        {
            DateTime now = DateTime.Now;
            // Mouse moves are throttled to one every 50 ms or more, limiting drag updates and
            // cursor hit-tests. Moves in between are dropped, so intermediate positions are
            // skipped.
            if ((now - lastMouseMoveTime).TotalMilliseconds > 50)
            {
                lastMouseMoveTime = now;
                // Drag continues only while this control holds capture and the left button is
                // down. Without a button held, the move only updates the hover cursor.
                if (DragInProgress && (e.Button == MouseButtons.Left))
                {                   
                    dragActivity.ContinueDrag(e.Location, transform);
                }
                else if (e.Button == MouseButtons.None)
                {
                    IDragActivity activity = DetermineDragActivity(e.Location);
                    // The hover cursor comes from the same decision as a real mouse down, so it
                    // always previews what a press here would start.
                    this.Cursor = (activity != null) ? activity.Cursor : Cursors.Arrow;
                }
            }
            base.OnMouseMove(e);
        }

        /// <summary>
        /// Mouse up handler
        /// </summary>
        /// <param name="e">
        /// A <see cref="MouseEventArgs"/> object that describes the event.
        /// </param>
        protected override void OnMouseUp(MouseEventArgs e)
        {
            if (Capture && (e.Button == MouseButtons.Left))
            {
                // A left press held longer than 700 ms without the drag unlocking opens the
                // context menu at the release point, standing in for a right click on touch input.
                if ((DateTime.Now - mousePressTime).TotalMilliseconds > 700)
                {
                    if ((dragActivity == null) || (!dragActivity.HasDragActivated))
                    {
                        SimulateRightMouseClick(e.Location);
                    }
                }

                // EndDrag runs before dragActivity is cleared, so the marker-finished handler
                // still fires. OnMouseCaptureChanged can run the same cleanup; clearing the field
                // prevents a second EndDrag.
                if (dragActivity != null)
                {
                    dragActivity.EndDrag();
                    dragActivity = null;
                }
                EnableStateMachine(true);
            }
            base.OnMouseUp(e);
        }

        /// <summary>
        /// Mouse-Capture changed handler
        /// </summary>
        /// <param name="e">
        /// A <see cref="EventArgs"/> object that describes the event.
        /// </param>
        protected override void OnMouseCaptureChanged(EventArgs e)
        {
            base.OnMouseCaptureChanged(e);
            // Capture can be lost without a mouse up, for example to another window. Ending the
            // drag here keeps analysis from staying suspended.
            if (dragActivity != null)
            {
                dragActivity.EndDrag();
                dragActivity = null;
            }
            EnableStateMachine(true);
        }

        /// <summary>
        /// Determine the appropriate drag activity given the mouse's location and
        /// the current state of the control.
        /// </summary>
        /// <param name="point">
        /// The current location of the mouse.
        /// </param>
        /// <returns>An <see cref="IDragActivity"/> reference or null.</returns>
        protected virtual IDragActivity DetermineSelectDragActivity(Point point)
        {
            IDragActivity activity = null;
            IMeasurementMarkerParameter marker = FindCandidateMarker(point);
            if (marker != null)
            {
                activity = CreateMarkerDragActivity(point, transform, marker, markerSelected);
            }
            return activity;
        }

        /// <summary>
        /// Determine the appropriate drag activity given the mouse's location and
        /// the current state of the control.
        /// </summary>
        /// <param name="point">
        /// The current location of the mouse.
        /// </param>
        /// <returns>An <see cref="IDragActivity"/> reference or null.</returns>
        private IDragActivity DetermineDragActivity(Point point)
        {
            IDragActivity activity = null;
            activity = DetermineSelectDragActivity(point);
            // A marker under the cursor always takes precedence over axis dragging. In Select mode
            // nothing but marker dragging is possible.
            if ((mode != DragMode.Select) && (activity == null))
            {
                IAxisWindow h = horizontal;
                if (mode == DragMode.SpanZoom || mode == DragMode.CFPan)
                {
                    // Span zoom and CF pan act on the frequency window instead of the horizontal
                    // window. The vertical window is passed in every mode.
                    h = frequency;
                }
                activity = CreateAxisWindowDragActivity(point, ClientRectangle.Size, h, vertical, mode);
            }
            return activity;
        }

        /// <summary>
        /// Simulates the production of the right mouse click
        /// at Point p.
        /// </summary>
        /// <param name="p">The position of the simulated mouse click.</param>
        protected virtual void SimulateRightMouseClick(Point p) 
        {
            if (ContextMenuStrip != null) {
                ContextMenuStrip.Show(this, p);
            }
        }

        #endregion //< Mouse

        #region Renderer collection

        /// <summary>
        /// Add to private list of renderers.
        /// </summary>
        /// <param name="renderer">Renderer to add.</param>
        protected void AddRenderer(Renderer renderer)
        {
            // A duplicate add is ignored, so a renderer is never drawn twice or subscribed twice.
            if (!renderers.Contains(renderer))
            {
                renderers.Add(renderer);
                // Every renderer data change triggers a repaint. Dispose and RemoveRenderer
                // unsubscribe so the renderer doesn't keep the control alive.
                renderer.DataChanged += renderer_DataChanged;
                renderer.ParentControl = this;
                MarkerRenderer mr = renderer as MarkerRenderer;
                if (mr != null)
                {
                    markerRenderers.Add(mr);
                }
            }
        }

        /// <summary>
        /// Remove from private list of renderers.
        /// </summary>
        /// <param name="renderer">Renderer to remove.</param>
        protected void RemoveRenderer(Renderer renderer)
        {
            if (renderers.Contains(renderer))
            {
                renderers.Remove(renderer);
                renderer.DataChanged -= renderer_DataChanged;
                renderer.ParentControl = null;
                MarkerRenderer mr = renderer as MarkerRenderer;
                if (mr != null)
                {
                    markerRenderers.Remove(mr);
                }
            }
        }

        /// <summary>
        /// Return the current renderers.
        /// </summary>
        /// <param name="p">The reference for the protected property.</param>
        /// <returns>An array of renderers.</returns>
        protected Renderer[] GetRenderers(Plot p)
        {
            return p.renderers.ToArray();
        }

        /// <summary>
        /// Get the protected results consumer.
        /// </summary>
        /// <param name="p">The reference for the protected property.</param>
        /// <returns>An <see cref="IResultsCollectionParameter"/> reference.</returns>
        protected IResultsCollectionParameter GetResultsToSynchronize(Plot p)
        {
            return p.results;
        }
        #endregion

        #region protected properties

        /// <summary>
        /// Enable overlay of updated results for live views
        /// </summary>
        public IResultsCollectionParameter ResultsToSynchronize
        {
            set
            {
                // Assigning the same collection again does nothing. A new one replaces all earlier
                // result subscriptions before the new one is registered.
                if (results != value)
                {
                    results = value;
                    resultsHelper.RemoveAll();
                    if (results != null)
                    {
                        resultsHelper.Add(results, "ResultsChanged", OnResultsChanged, true);
                        resultsHelper.Initialize();
                    }
                    synchronizer.ResultsToSynchronize = results;
                }
            }
            protected get { return results; }
        }

        /// <summary>
        /// Called by derived classes to retrieve the trace renderer for the plot control
        /// </summary>
        protected TraceCollectionRenderer TraceRenderers
        {
            get { return traceRenderers; }
        }

        /// <summary>
        /// Set the markers shown by the plot; a renderer is created for each
        /// marker that has a measurement marker for this plot.
        /// </summary>
        public IMarkers Markers
        {
            set
            {
                markers = value;
                // The Markers setter dereferences value without a null check, so null cannot be
                // assigned. Renderers are created only for markers that have a measurement marker
                // for this plot's MeasurementId.
                markerHelper.Add(markers, "ActiveMarkerChanged", Markers_ActiveMarkerChanged, false);
                for (int i = 0; i < markers.Markers.Length; i++)
                {
                    IMarkerParameter mp = markers.Markers[i];
                    IMeasurementMarkerParameter mmp = mp.GetMeasurementMarker(MeasurementId);
                    if (mmp != null)
                    {
                        MarkerRenderer markerRenderer = CreateMarkerRenderer(mmp, XDomain);
                        // Graph parameters set before the markers are applied here. Ones set
                        // afterwards reach the markers through the GraphParameters setter.
                        if (graphParameters != null)
                        {
                            markerRenderer.GraphParameters = graphParameters;
                        }
                        AddRenderer(markerRenderer);
                    }
                }
            }
        }

        #endregion

        #region protected methods

        /// <summary>
        /// Adds ToolStripMenuItems to the Context Menu
        /// </summary>
        /// <param name="items">A ToolStrip Array of tool strip items</param>
        protected void AddToContextMenu(ToolStripItem[] items) 
        {
            this.cms.Items.AddRange(items);
        }

        /// <summary>
        /// Set graph parameter
        /// </summary>
        public virtual IGraphParameters GraphParameters
        {
            set
            {
                graphParameters = value;
                TraceRenderers.GraphParameters = value;
                foreach (Renderer renderer in GetRenderers(this))
                {
                    MarkerRenderer markerRenderer = renderer as MarkerRenderer;
                    if (markerRenderer != null)
                    {
                        markerRenderer.GraphParameters = graphParameters;
                    }
                }
            }
        }

        #endregion		

		#region fields

        private Point mousePressLocation;
        private DateTime lastMouseMoveTime = DateTime.Now;
        private DateTime mousePressTime;

        protected IMarkers markers;
        private IGraphParameters graphParameters;
        private bool legendSupported;

        /// <summary>
        /// List of renderers.
        /// </summary>
        private List<Renderer> renderers = new List<Renderer> ();
        private double xMin;
        private double yMin;
        private double xMax = 1;
        private double yMax = 1;

        private IResultsCollectionParameter results;
        protected CoordinateTransform transform = new CoordinateTransform();

        private IBooleanParameter suspend;
        private IAnalysis analysis;

        private bool outOfMemory = false;

        private IsdbNotifyHelper resultsHelper = new IsdbNotifyHelper();
        private IsdbNotifyHelper markerHelper = new IsdbNotifyHelper();
        private IsdbNotifyHelper systemHelper = new IsdbNotifyHelper();

        private TraceCollectionRenderer traceRenderers = new TraceCollectionRenderer();
        private List<MarkerRenderer> markerRenderers = new List<MarkerRenderer>();

        private IAxisWindow horizontal;
        private IAxisWindow frequency;
        private IAxisWindow vertical;
        private DragMode mode = DragMode.Select;
        private IDragActivity dragActivity;

        private ResultsConsumerSynchronization synchronizer = new ResultsConsumerSynchronization();

        private RenderingPlaneType[] renderingOrder =
            {
                RenderingPlaneType.Graticule,
                RenderingPlaneType.Background,
                RenderingPlaneType.Data,
                RenderingPlaneType.Overlay,
                RenderingPlaneType.Readout };

        /// <summary>
        /// Add a drag activity on an <see cref="IMarkerParameter"/>
        /// </summary>
        /// <param name="anchor">The location where the drag started</param>
        /// <param name="transform">The graph transform</param>
        /// <param name="marker">The marker which is being dragged</param>
        /// <param name="finished">Event handler that is raised when the drag ends</param>
        /// <returns></returns>
        protected virtual IDragActivity CreateMarkerDragActivity(Point anchor,
                    CoordinateTransform transform,
                    IMeasurementMarkerParameter marker,
                    EventHandler finished)
        {
            return new MarkerDragActivity(anchor, transform, marker, this.XDomain, finished);
        }

        /// <summary>
        /// Horizontal axis window
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public IAxisWindow HorizontalWindow
        {
            set { horizontal = value; }
        }

        /// <summary>
        /// Frequency window
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public IAxisWindow FrequencyWindow
        {
            set { frequency = value; }
        }

        /// <summary>
        /// Vertical axis window
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public IAxisWindow VerticalWindow
        {
            set { vertical = value; }
        }

        /// <summary>
        /// Create an instance of a 2D axis window.
        /// </summary>
        /// <param name="point">
        /// The location of the mouse at the first drag event.
        /// </param>
        /// <param name="size">
        /// The size of the plot window.
        /// </param>
        /// <param name="xAxisWindow">
        /// The axis window instance that represents the X axis.
        /// </param>
        /// <param name="yAxisWindow">
        /// The axis window instance that represents the Y axis.
        /// </param>
        /// <param name="mode">
        /// The current drag mode
        /// </param>
        /// <returns>
        /// A <see cref="IDragActivity"/> that reflects the current gathered 
        /// drag parameters.
        /// </returns>
        protected virtual IDragActivity CreateAxisWindowDragActivity(Point point, 
            Size size, IAxisWindow xAxisWindow, IAxisWindow yAxisWindow, DragMode mode)
        {
            return new AxisWindowDragActivity(point, size, xAxisWindow, yAxisWindow, mode);
        }

        
        /// <summary>
        /// Returns a boolean Value.  True if drag is in progress, false if no drag operation is in progress
        /// </summary>
        protected bool DragInProgress
        {
            // Capture is required too, so a stale activity after capture loss does not count as an
            // active drag.
            get { return Capture && dragActivity != null; }
        }

        /// <summary>
        /// The mouse button location when the mouse was pressed
        /// </summary>
        protected Point MousePressLocation
        {
            get { return mousePressLocation; }
        }

        #endregion

        #region Helpers

		/// <summary>
		/// Gets the currently active marker measurement.  Note to developers, the currently active marker is ALREADY being shared between the plots.
		/// What you see happening below Is just protection code.
		/// </summary>
		/// <returns></returns>
		protected IMeasurementMarkerParameter GetActiveMeasurementMarker() 
		{
			IMarkerParameter active = markers.ActiveMarker;          
			if (active == null)
			{
				// active marker out of sync.  Re-instantiate.
				markers.EnableNextMarker();
				active = markers.ActiveMarker;
			}
			// If no marker is active, the next one is enabled to restore one. The result can still
			// be null when the marker has no measurement marker here, and PeakSearch uses it
			// without a check.
			return active.GetMeasurementMarker(MeasurementId);
		}

		/// <summary>
		/// For each marker, call MeasureProximity on Renderer.
		/// Return the nearest IMeasurementMarker within the hit tolerance.
		/// </summary>
		/// <param name="point">Point.</param>
		/// <returns>Nearest marker within threshold, or null.</returns>
		private IMeasurementMarkerParameter FindCandidateMarker(Point point) {
			int bestSoFar = Int32.MaxValue;
			MarkerRenderer candidateMarker = null;
			// Renderers are scanned from last to first, so on equal proximity the earlier renderer
			// wins, since only a strictly smaller score replaces the candidate.
			for (int i = markerRenderers.Count - 1; i >= 0; i--) {
				MarkerRenderer mr = this.markerRenderers[i];
				int score = mr.MeasureProximity(point.X, point.Y);
				if (bestSoFar > score) {
					bestSoFar = score;
					candidateMarker = mr;
				}
			}
			IMeasurementMarkerParameter chosenMarker = null;
			// A marker is chosen only when its score is strictly below hitTolerance (20). With no
			// marker renderers, bestSoFar stays Int32.MaxValue and the result is null.
			if (bestSoFar < hitTolerance) {
				chosenMarker = candidateMarker.Marker.GetMeasurementMarker(this.MeasurementId);
			}
			return chosenMarker;
		}

        /// <summary>
        /// Enable/disable the analysis state machine (if available).
        /// </summary>
        /// <param name="enable">True to enable, false to disable.</param>
        private void EnableStateMachine(bool enable)
        {
            if (suspend != null)
            {
                // suspend is the inverse of enable: true pauses the analysis.
                suspend.Value = !enable;
            }
        }

		#endregion


		#region Response To Ordering

        private void OnResultsChanged(object sender, EventArgs e)
        {
            if (this.RedrawRequiredForNewResults)
            {
                this.Refresh();
            }
            // Consumption is reported after the redraw, whether or not a redraw was required.
            this.synchronizer.ReportResulstConsumed();
        }
		#endregion	


        #region Invariants

        /// <summary>
        /// Constant used to calibrate the threshold above which a marker is not 
        /// considered to have been dragged. 
        /// </summary>
        private const int hitTolerance = 20;

        #endregion

        /// <summary>
        /// When a marker is selected
        /// </summary>
        private EventHandler markerSelected;

        /// <summary>
        /// When world coordinates are changed
        /// </summary>
        private WorldCoordinatesChangedHandler wcChanged;
    }
}
