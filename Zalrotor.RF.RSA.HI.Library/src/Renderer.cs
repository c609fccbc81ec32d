using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.Windows.Forms;
using Zalrotor.RF.Lancer;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.RSA.HI
{
    /// <summary>
    /// A Renderer instance is responsible for rendering a piece of data to the display given some
    /// coordinate transform.  This is the base Renderer class, which hides all the events and contains
    /// a miscellaneous Draw method that the derived class overrides.  
    /// </summary>
    public abstract class Renderer : IDisposable, ICloneable
    {
        /// <summary>
        /// Derived classes register on this helper. The color-scheme subscription is kept in a
        /// separate helper, so a derived class that clears NotifyHelper does not lose it.
        /// </summary>
        private IsdbNotifyHelper helper = new IsdbNotifyHelper();
        private List<IDisposable> disposables = new List<IDisposable>();

        private IsdbNotifyHelper colorHelper = new IsdbNotifyHelper();

        private ColorSchemeSelection scheme = ColorSchemeSelection.Light;

        /// <summary>
        /// Constructor for the renderer base class.
        /// </summary>
        public Renderer()
        {
            // Both helpers are on the disposables list, so Dispose releases them before
            // CleanupGraphicsResources and DoDispose run.
            AddDisposable(helper);
            AddDisposable(colorHelper);

            // Make sure that the color scheme is properly setup.
            ILancerSystem lsCheck = RSASystem.System as ILancerSystem;
            if (lsCheck != null)
            {
                // Scheme changes go through ColorScheme_ValueChanged, which releases and rebuilds
                // the pens and brushes.
                colorHelper.Add(lsCheck.GlobalHIParameters.ColorScheme, "ValueChanged", new EventHandler(ColorScheme_ValueChanged), true);
                colorHelper.Initialize();
            }
            else
            {
                // With no Lancer system there is no scheme parameter to follow, so colors are
                // built once from the default Light scheme. This call runs before the derived
                // constructor body, so an override can use only fields set by initializers.
                UpdateColors();
            }
        }

        /// <summary>
        /// Event that is raised when the renderer wants to inform its user that it 
        /// needs re-rendering.  Usually this is a result of some property that has 
        /// been modified.
        /// </summary>
        public event EventHandler DataChanged;

        /// <summary>
        /// Requests the renderer consumer to redraw the renderer.
        /// </summary>
        protected void RequestRedraw()
        {
            if (DataChanged != null)
            {
                DataChanged(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Retrieves the helper object that aid in registering for parameter change notifications.
        /// When parameter values change, the helper will notify the <see cref="Renderer"/> to 
        /// re-render based on the new value.
        /// </summary>
        /// <value>The notification helper object.</value>
        protected IsdbNotifyHelper NotifyHelper
        {
            get{ return helper; }
        }

        /// <summary>
        /// Adds a disposable object that the <see cref="Renderer"/> class is responsible for disposing
        /// of.
        /// </summary>
        /// <param name="x">The disposable object to dispose of.</param>
        protected void AddDisposable(IDisposable x)
        {
            disposables.Add(x);
        }

        /// <summary>
        /// Determines if the object has been disposed.
        /// </summary>
        protected bool disposed;

        /// <summary>
        /// Cleans up all resources used by an instance of the class.
        /// </summary>
        public void Dispose()
        {
            // The flag makes repeated Dispose calls do nothing. The list is also cleared, so each
            // item is disposed only once.
            if (!this.disposed)
            {
                // Make sure that that any disposables added to the collection get disposed of.
                foreach (IDisposable d in disposables)
                {
                    d.Dispose();
                }
                disposables.Clear();

                // Graphics resources are released after the helpers and before derived cleanup, so
                // DoDispose runs with pens and brushes already gone.
                CleanupGraphicsResources();
                
                DoDispose();

                disposed = true;
            }
        }

        /// <summary>
        /// Cleans up graphics resources after transition from normal to graphics-off mode.
        /// </summary>
        protected virtual void CleanupGraphicsResources()
		{
		}

        /// <summary>
        /// Cleans up all resources used by an instance of the derived class.
        /// </summary>
        protected virtual void DoDispose()
        {
        }

        /// <summary>
        /// Creates a copy of an instance of the <see cref="Renderer"/> class.
        /// <para>
        /// This method will need to be overriden by derived classes to allow the <see cref="Clone"/> method to create a true copy of the object.  It is used in the multi-graph display to clone the appropriate renderers that are being
        /// retrieved from one graph and displayed in another graph.
        /// </para>
        /// </summary>
        /// <returns>A copy of the current instance of the <see cref="Renderer"/> class.</returns>
        public virtual object Clone()
        {
            // A derived class that supports copying must override this, because the base result is
            // null.
            return null;
        }

        private Control parent;

        /// <summary>
        /// Gets or sets the parent control for this renderer.
        /// </summary>
        public virtual Control ParentControl
        {
            get { return parent; }
            set { this.parent = value; }
        }

        /// <summary>
        /// Draws the Renderer instance given a current CoordinateTransform and a 
        /// rectangle representing the bounding area to render within.
        /// </summary>
        /// <param name="g">Graphics object used to perform the drawing</param>
        /// <param name="ct">CoordinateTransform object used to map world points to client pixels</param>
        /// <param name="r">Rectangle representing the bounding area in which to paint</param>
        public abstract void Draw(Graphics g, CoordinateTransform ct, Rectangle r);

        /// <summary>
        /// Gets the rendering plane that the renderer is to be drawn on.
        /// </summary>
        /// <value>One of the <see cref="RenderingPlaneType"/> members specifying the plane for which the renderer should be drawn on.</value>
        public abstract RenderingPlaneType RenderingPlane { get; }

        /// <summary>
        /// Gets the <see cref="PlotPalette"/> for the renderer to be used for plotting.
        /// </summary>
        protected PlotPalette CurrentPalette
        {
            // The palette is looked up on every access, so it always matches the last scheme
            // received.
            get { return PlotPaletteManager.GetPalette(scheme); }
        }

        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0", Justification = "Reviewed.")]
        private void ColorScheme_ValueChanged(object sender, EventArgs e)
        {
            IEnumParameter<ColorSchemeSelection> cs = sender as IEnumParameter<ColorSchemeSelection>;

            // Notifications from anything other than a color-scheme enum parameter are ignored.
            if (cs == null)
            {
                return;
            }

            // The scheme is stored before UpdateColors runs, because derived classes read
            // CurrentPalette there.
            this.scheme = cs.Value;

            // Dispose of color/pen resources
            CleanupGraphicsResources();

            // The old pens and brushes were released just above, so building new ones here does
            // not leave the previous objects undisposed.
            UpdateColors();
        }

        /// <summary>
        /// Updates the current plot palette being used based on the currently selected
        /// color scheme.  Derived classes can extend this to properly update their viewable
        /// attributes when this occurs.
        /// </summary>
        protected virtual void UpdateColors()
        {
        }

        /// <summary>
        /// Disposes the specified object and sets it to null.
        /// </summary>
        /// <typeparam name="T">The specific disposable object type.</typeparam>
        /// <param name="t">The object to dispose.</param>
        protected void DisposeObject<T>(ref T t) where T : IDisposable
        {
            // Passing the field by ref lets it be reset to null. A later call, for example Dispose
            // after a scheme change, then skips it.
            if (t != null)
            {
                t.Dispose();
                t = default(T);
            }
        }
	}
}
