using System.Diagnostics;
using System.Drawing;
using System.Drawing.Imaging;
using System.Windows.Forms;

using Zalrotor.RF.RSA.HI;

namespace Zalrotor.RF.Lancer.Measurements
{
    /// <summary>
    /// A TraceRenderer for spectrogram displays.
    /// </summary>
    /// <remarks>
    /// <para>
    /// This class maintains a vertical queue of horizontal trace images
    /// the screen. Traces that are more than Height above the zero 
    /// line of the graph are dropped.
    /// </para>
    /// </remarks>
    public abstract class OGramRendererBase : TraceRenderer
    {
        
        #region Protected member variables

        /// <summary>
        /// Strips sit this many pixels in from each edge, so the usable area is two borders smaller
        /// in each dimension.
        /// </summary>
        protected const int border = 2;
        protected OGramStrip [] strips;

        #endregion
        
        #region IRenderer methods
		
        public override void Draw(Graphics g, CoordinateTransform t, Rectangle r)
        {
            // nothing to draw
            if (this.strips == null)
            {
                return;
            }
            
            // Strips never painted or scrolled out stay invalid and leave their row unpainted.
            for(int i = 0; i < this.strips.Length; ++i)
            {
                OGramStrip strip = this.strips[i];
                
                if (strip.Valid)
                { 
                    // Index 0 is drawn lowest and the last strip at the top, one pixel row per
                    // strip; with border 2 and 100 strips, strip 0 lands at y 101 and strip 99 at
                    // y 2.
                    g.DrawImage(this.strips[i].Bitmap, OGramRendererBase.border, OGramRendererBase.border + this.StripCount - i - 1);
                }
            }
            }
		
		#endregion
		
		#region Member functions
		
		public virtual void ResizeBitmap(int width, int height)
		{
            // A zero dimension keeps the current strips instead of allocating an empty set.
            if( width == 0 || height == 0 )
            {
                return;
            }
			// border is for clearance on left/right and top/bottom
            this.stripCount = height - 2 * OGramRendererBase.border;
            this.stripWidth = width - 2 * OGramRendererBase.border;
            // A client area smaller than two borders keeps the old strips array, although the
            // counts have already changed.
            if (this.stripCount < 0 || this.stripWidth <= 0)
            {
                return;
			}
            // Resizing discards all history; every new strip starts invalid until SetColors is
            // called on it.
            if (this.strips != null)
            {
                foreach (OGramStrip old in this.strips)
                {
                    old.Bitmap.Dispose();
                }
            }
            this.strips = new OGramStrip[this.StripCount];
            for (int i = 0; i < this.StripCount; i++)
            {
                this.strips[i] = new OGramStrip(this.StripWidth);
            }
        }
        
        protected void Scroll(int scroll)
        {
            if (scroll == 0)
            {
                return;
            }
            // Scroll works in both directions; rollCount is the distance, copyCount is how many
            // strips can survive the shift.
            int rollCount = scroll >= 0 ? scroll : -scroll;
            int copyCount = this.strips.Length - rollCount;
            for (int i = 0; i < this.strips.Length; i++)
            {
                // For a positive scroll the walk starts at the top so each source is read before
                // it is overwritten; for a negative scroll it starts at the bottom for the same
                // reason.
                int destIndex = scroll > 0 ? this.strips.Length - 1 - i : i;
                // The source is invalidated after copying so an entry that is not overwritten
                // later in the pass does not show the same scan twice.
                if (i < copyCount && strips[destIndex - scroll].Valid)
                {
                    strips[destIndex].CopyFrom(strips[destIndex - scroll]);
                    strips[destIndex - scroll].Valid = false;
                }
                else
                {
                    // Strips with no surviving source, the vacated end of the queue, are cleared
                    // rather than left showing stale data.
                    strips[destIndex].Valid = false;
                }
            }
        }
		
		/// <summary>
        /// Invalidate all of our strips.
        /// </summary>
        protected void Erase()
        {
            // Bitmaps are kept and only flagged invalid, so Draw skips them until new data is
            // written.
            foreach(OGramStrip os in this.strips)
            {
                os.Valid = false;
            }
        }
        
		#endregion

        #region Member properties

        protected int StripCount
        {
            get { return this.stripCount; }
        }
        
        protected int StripWidth
        {
            get { return this.stripWidth; }
        }

        #endregion

        #region Private member variables

        // how many strips our deque can hold
        private int stripCount;
        
        // same as width parameter of ResizeBitmap
        private int stripWidth;

        #endregion

        #region Private member functions

        /// <summary>
        /// Dump our strips to files in the Output directory.
        /// </summary>
        [Conditional("TEST")]
        private void DumpStrips()
        {
            for (int i = this.StripCount - 1; i >= 0; i--)
            {
                Color color = this.strips[i].Bitmap.GetPixel(1, 0);
            }
        }
		
		#endregion
        
        #region Inner classes
        
        // one bitmap strip
        protected class OGramStrip
        {
            /// <summary>
            /// Field order matches the byte order of Format32bppPArgb in memory: blue, green, red,
            /// then alpha.
            /// </summary>
            private struct PixelData
            {
                public byte blue;
                public byte green;
                public byte red;
                public byte alpha;
            }

            private Bitmap bitmap;
            private bool valid;
            
            public OGramStrip(int size)
            {
                // The strip is one pixel row high; its width is the strip width set by
                // ResizeBitmap.
                this.bitmap = new Bitmap(size, 1, PixelFormat.Format32bppPArgb);
            }
            
            public void CopyFrom(OGramStrip source)
            {
                // flag specifying whether this strip is live
                this.valid = source.Valid;
                
                // clone its bitmap
                Bitmap copy = source.Bitmap.Clone() as Bitmap;
                this.bitmap.Dispose();
                this.bitmap = copy;
            }

            /// <summary>
            /// Paint the bits with a new scan.
            /// </summary>
            /// <param name="data"></param>            
            public unsafe void SetColors(Color[] data)
            {
                // unsafe code necessary for fast pixel writes.  the PixelData
                // struct expresses the 32 bit color format we're using
               
                // border around the pixel map
                Rectangle r = new Rectangle(new Point(0,0), this.bitmap.Size);

                BitmapData bd = this.bitmap.LockBits(r, ImageLockMode.ReadWrite, this.bitmap.PixelFormat);

                PixelData* pPixel = (PixelData*)bd.Scan0;
                // data must not be longer than the bitmap width, because the pointer writes past
                // the locked row otherwise. Shorter data leaves the remaining pixels unchanged.
                for(int i = 0; i < data.Length; ++i) 
                {
                    pPixel->red = data[i].R;
                    pPixel->green = data[i].G;
                    pPixel->blue = data[i].B;
                    // Alpha is forced opaque, so premultiplied storage of the colour channels
                    // needs no scaling.
                    pPixel->alpha = 255;
                    pPixel++;
                }				
                this.bitmap.UnlockBits(bd);
                
                // flag this strip as live
                this.Valid = true;
            }
            
            // avoid cloning the bitmap because it's expensive
            public Bitmap Bitmap
            {
                get { return this.bitmap; }
            }
            
            public bool Valid
            {
                get { return this.valid; }
                set { this.valid = value; }
            }
        }
        
        #endregion
    }
}
