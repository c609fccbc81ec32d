using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Runtime.InteropServices;

namespace Zalrotor.RF.RSA.Shared
{
	/// <summary>
	/// Summary description for XPButton.
	/// </summary>
	public class XPButton : System.Windows.Forms.Button, System.IDisposable 
	{
		#region Private Win32 API Declarations

		/// <summary>
		/// Win32API
		/// </summary>
		private sealed class Win32API 
		{
			[DllImport("uxtheme.dll")]
			public static extern int IsThemeActive();

			[DllImport("uxtheme.dll")]
			public static extern IntPtr OpenThemeData(IntPtr hWnd, [MarshalAs(UnmanagedType.LPTStr)] string pszClassList);

			[DllImport("uxtheme.dll")]
			public static extern void CloseThemeData(IntPtr hTheme);

			[DllImport("uxtheme.dll")]
			public static extern void DrawThemeBackground(IntPtr hTheme, IntPtr hDC, int iPartId, int iStateId, ref RECT pRect, ref RECT pClipRect);

			[DllImport("uxtheme.dll")]
			public static extern void DrawThemeParentBackground(IntPtr hWnd, IntPtr hDC, ref RECT prc);

			public struct RECT 
			{
				public int left;
				public int top;
				public int right;
				public int bottom;
			}
		}
		#endregion 

		#region construction/destruction
		/// <summary>
		/// Win32APIConstants 
		/// </summary>
		private const int PB_PUSHBUTTON = 1;

		/// <summary>
		/// Available button states
		/// </summary>
		private const int PBS_NORMAL = 1;
		private const int PBS_HOT = 2;
		private const int PBS_PRESSED = 3;
		private const int PBS_DISABLED = 4;
		private const int PBS_DEFAULTED = 5;

		/// <summary>
		/// Starts at 0, which is not a state constant, and is then drawn as normal by the default
		/// branch.
		/// </summary>
		int iStateId;
		IntPtr hTheme = IntPtr.Zero;
		int iPartId = PB_PUSHBUTTON;

		/// <summary>
		/// XPButton
		/// </summary>
		public XPButton()
		{
		}

		/// <summary>
		/// Dispose
		/// </summary>
		public new void Dispose()
		{
			Dispose(true);
			// Hides Component.Dispose rather than overriding it, so it only runs when called
			// through an XPButton reference.
			GC.SuppressFinalize(this);
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				// The theme handle is freed only on explicit disposal, never during finalization.
				if (hTheme != IntPtr.Zero)
					Win32API.CloseThemeData(hTheme);
			}
			base.Dispose (disposing);
		}
		#endregion

		#region private
		/// <summary>
		/// Expose the Image property.  We expressly do not override it and provide our
		/// own Image property as the underlying Win32 button control relies upon THAT 
		/// image for rendering operations.  Our own image, however, will be shown
		/// when XP style buttons are in play (SEE OnPaint for the use of our image property).
		/// Allows focus rect to be centered on the image.
		/// </summary>
		[System.ComponentModel.Description("The image that will be displayed on the face of the control (even when using XP visual styles)")]
		[System.ComponentModel.Category("Appearance")]
		public Image XPImage
		{
			// XPImage reads and writes the base image, so the image set here is what
			// RenderButtonImage draws.
			get{return base.Image;}
			set{base.Image = value;}
		}

		/// <summary>
		/// Stop the designer from seeing this.
		/// </summary>
		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public new Image Image
		{
			// Read-only here so that designers and code set the image through XPImage.
			get{return base.Image;}
		}
		
		/// <summary>
		/// Prevent the designer from seeing flat style.
		/// </summary>
		[Browsable(false)]
		public new FlatStyle FlatStyle
		{
			get{return base.FlatStyle;}
		}


		/// <summary>
		/// Renders our visual style versatle XP button - if the theme isn't active, 
		/// the Win32 button's rendering characteristics take over.  We call this
		/// from our OnPaint override leaving the base OnPaint to do the lifting 
		/// (through an OnPaintBackground call) for XP classics style buttons...
		/// </summary>
		/// <param name="hDC"></param>
		/// <param name="r"></param>
		private void RenderButton(IntPtr hDC, System.Drawing.Rectangle r)
		{
			Win32API.RECT pRect = new Win32API.RECT();

			pRect.left = r.Left;
			pRect.right = r.Right;
			pRect.top = r.Top;
			pRect.bottom = r.Bottom;

			// The parent background is painted first so any transparent corners of the theme part
			// show the parent.
			Win32API.DrawThemeParentBackground(Handle, hDC, ref pRect);
			if (!Enabled)
			{
				// Disabled wins over every other state, and the image step is done by the caller
				// afterwards.
				Win32API.DrawThemeBackground(hTheme, hDC, iPartId, PBS_DISABLED, ref pRect, ref pRect);
				return;
			}
			// A default button gets the defaulted state drawn first; hot or pressed is then drawn
			// over it, otherwise that is all it gets.
			if (IsDefault)
				Win32API.DrawThemeBackground(hTheme, hDC, iPartId, PBS_DEFAULTED, ref pRect, ref pRect);
            
			switch(iStateId)
			{
				case PBS_HOT:
				case PBS_PRESSED:
					Win32API.DrawThemeBackground(hTheme, hDC, iPartId, iStateId, ref pRect, ref pRect);
					break;

				default:
					if(!IsDefault)
						Win32API.DrawThemeBackground(hTheme, hDC, iPartId, PBS_NORMAL, ref pRect, ref pRect);
					break;
			}
		}

		/// <summary>
		/// Renders the button's image within the buttons face area - to be called
		/// AFTER the rendering of the button's visual style.  This method takes the
		/// button's current ImageAlign setting into account.
		/// </summary>
		/// <param name="g"></param>
		/// <param name="r"></param>
		private void RenderButtonImage(System.Drawing.Graphics g, System.Drawing.Rectangle r)
		{
			const int border = 4;
			if (Image != null)
			{
				// Indent as to the image don't stick on the border lines...
				r.Inflate(-border, -border);
				// Left alignment is the fallback for each axis not matched by a case below.
				int imgX = r.Left;	// assume left alignment for the image...
				 
				switch (ImageAlign)
				{
					// Get the X coordinate for the image...
					case System.Drawing.ContentAlignment.TopCenter:
					case System.Drawing.ContentAlignment.MiddleCenter:
					case System.Drawing.ContentAlignment.BottomCenter:
						// Integer division; a 40-wide area and a 16-wide image give an offset of
						// 12.
						imgX += (r.Width - Image.Width)/2;
						break;
				
					case System.Drawing.ContentAlignment.TopRight:
					case System.Drawing.ContentAlignment.MiddleRight:
					case System.Drawing.ContentAlignment.BottomRight:
						imgX += (r.Width - Image.Width);
						break;
				}

				// Get the Y coordinate for the image...
				int imgY = r.Top;   // assume row 1 for the image...
				switch (ImageAlign)
				{
					case System.Drawing.ContentAlignment.MiddleLeft:
					case System.Drawing.ContentAlignment.MiddleCenter:
					case System.Drawing.ContentAlignment.MiddleRight:
						imgY += (r.Height - Image.Height)/2;
						break;
				
					case System.Drawing.ContentAlignment.BottomLeft:
					case System.Drawing.ContentAlignment.BottomCenter:
					case System.Drawing.ContentAlignment.BottomRight:
						imgY += (r.Height - Image.Height);
						break;
				}
				
				// Ok let's draw the image...
				g.DrawImage(Image, imgX, imgY);
				// Disabled images are dimmed by painting a mostly opaque layer of the back color
				// over them.
				if (!Enabled)
					using (SolidBrush dimBrush = new SolidBrush(Color.FromArgb(196, BackColor)))
						g.FillRectangle(dimBrush, 
							imgX, imgY, Image.Width, Image.Height);
			}
		}

		/// <summary>
		/// Event handler
		/// </summary>
		/// <param name="pe"> to ...</param>
		/// <returns>void</returns>
		protected override void OnPaint(PaintEventArgs pe)
		{
			// Perform default processing to invoke the paint event...
			base.OnPaint(pe);

			// Are visual styles active?  If so, and we don't have the theme handle yet, 
			// open the theme...
			if (!this.DesignMode && Win32API.IsThemeActive() == 1 && hTheme == IntPtr.Zero)
				hTheme = Win32API.OpenThemeData(Handle, "Button");  // "Button" is the THEME's class name, not the WAPI's?!

			if (hTheme != IntPtr.Zero)	// these are available for xppro and winxp...
			{
				// Render the visual style button...
				System.Drawing.Graphics g = pe.Graphics;
				// ClientRectangle is a copy, so inflating it for the focus rectangle does not
				// change the control.
				Rectangle r = ClientRectangle;
				// The HDC must be released before any other drawing through the Graphics object,
				// so the image comes after.
				IntPtr dc = g.GetHdc();
				RenderButton(dc, r);
				g.ReleaseHdc(dc);
				// Now do the image blasting...
				RenderButtonImage(g, r);
				
				if (Focused && !DesignMode)
				{
					// Indent so we don't blast the button's edge...
					r.Inflate(-4, -4);
					ControlPaint.DrawFocusRectangle(g, r);
				}
			}
		}

		/// <summary>
		/// To avoid sublcassing user controls
		/// </summary>
		protected override void WndProc(ref Message m)
		{
			// Perform default processing...
			base .WndProc(ref m);

			// Is this a change to visual styles?
			if (m.Msg == 0x031a)
			{
				// The old theme handle no longer matches the new theme, so it is closed and
				// reopened on the next paint.
				if (hTheme != IntPtr.Zero)
				{
					Win32API.CloseThemeData(hTheme);
					hTheme = IntPtr.Zero;
				}
				Invalidate();
			}
		}
		#endregion
		
		#region overrides
		/// <summary>
		/// Event handler.
		/// </summary>
		/// <param name="e">EventArgs</param>
		/// <returns>void</returns>
		protected override void OnMouseEnter(EventArgs e)
		{
			base.OnMouseEnter(e);
			iStateId = PBS_HOT;
			Invalidate();
		}
		/// <summary>
		/// Event handler.
		/// </summary>
		/// <param name="e">EventArgs</param>
		/// <returns>void</returns>
		protected override void OnMouseLeave(EventArgs e)
		{
			base.OnMouseLeave(e);
			// Mouse state only tracks enter, leave, down and up; keyboard presses do not change
			// the drawn state.
			iStateId = PBS_NORMAL;
			Invalidate();
		}
		/// <summary>
		/// Event handler.
		/// </summary>
		/// <param name="e">MouseEventArgs</param>
		/// <returns>void</returns>
		protected override void OnMouseDown(MouseEventArgs e)
		{
			base.OnMouseDown(e);
			iStateId = PBS_PRESSED;
			Invalidate();
		}
		/// <summary>
		/// Event handler.
		/// </summary>
		/// <param name="e">MouseEventArgs</param>
		/// <returns>void</returns>
		protected override void OnMouseUp(MouseEventArgs e)
		{
			base.OnMouseUp(e);
			// After release the button is drawn as normal even while the cursor is still over it,
			// until it leaves and enters again.
			iStateId = PBS_NORMAL;
			Invalidate();
		}
		#endregion
	}
}
