/*
 * Toggle button bound to a boolean parameter: each click inverts the parameter, and each change of
 * it colours the text green when true or the system text colour when false. When visual styles are
 * active on Windows NT, the button is drawn with the theme API over the standard paint, and
 * iStateId, set by the mouse handlers, picks the hot, pressed or normal look. The theme handle is
 * opened lazily in OnPaint and closed on a theme change or on Dispose, so the next paint reopens
 * it.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Runtime.InteropServices;

using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.RSA.HI
{
	public class RunButton : Button, IDisposable
	{
		sealed class Win32API
		{
			[DllImport("uxtheme.dll", CharSet = CharSet.Auto)]
			public static extern int IsThemeActive();

			[DllImport("uxtheme.dll", CharSet = CharSet.Unicode)]
			public static extern IntPtr OpenThemeData(IntPtr hWnd, [MarshalAs(UnmanagedType.LPTStr)] string pszClassList);

			[DllImport("uxtheme.dll", CharSet = CharSet.Auto)]
			public static extern void CloseThemeData(IntPtr hTheme);

			[DllImport("uxtheme.dll", CharSet = CharSet.Auto)]
			public static extern void DrawThemeBackground(IntPtr hTheme, IntPtr hDC, int iPartId, int iStateId,
													ref RECT pRect, ref RECT pClipRect);

			[DllImport("uxtheme.dll", CharSet = CharSet.Auto)]
			public static extern void DrawThemeParentBackground(IntPtr hWnd, IntPtr hDC, ref RECT prc);

			public struct RECT
			{
				public int left;
				public int top;
				public int right;
				public int bottom;
			}
		}
		private const int PB_PUSHBUTTON = 1;
		private const int PBS_NORMAL = 1;
		private const int PBS_HOT = 2;
		private const int PBS_PRESSED = 3;
		private const int PBS_DISABLED = 4;
		private const int PBS_DEFAULTED = 5;
		/// <summary>
		/// Parameter toggled by clicks; while it is null, clicks change nothing.
		/// </summary>
		private IBooleanParameter run;
		IsdbNotifyHelper helper = new IsdbNotifyHelper();
		public RunButton() { }
		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				this.helper.RemoveAll();
			}
			if (disposing && hTheme != IntPtr.Zero)
			{
				Win32API.CloseThemeData(hTheme);
			}
			base.Dispose(disposing);
		}
		public IBooleanParameter Parameter
		{
			set
			{
				this.run = value;
				// Previous subscriptions are removed first, so only the newest parameter drives
				// the text colour.
				this.helper.RemoveAll();
				helper.Add(run, new EventHandler(this.run_ValueChanged), true);
				helper.Initialize();
			}
		}
		private void run_ValueChanged(object sender, EventArgs e)
		{
			this.ForeColor = run.Value ? Color.FromArgb(0, 200, 0) : SystemColors.ControlText;
		}
		protected override void OnClick(EventArgs e)
		{
			base.OnClick(e);
			if (null != run)
			{
				run.Value = !run.Value;
			}
		}
		private void RenderButton(IntPtr hDC, Rectangle r)
		{
			Win32API.RECT themeRect;
			themeRect.left = r.Left;
			themeRect.right = r.Right;
			themeRect.top = r.Top;
			themeRect.bottom = r.Bottom;

			// The parent background is drawn first so theme parts with transparent edges blend
			// into it.
			Win32API.DrawThemeParentBackground(this.Handle, hDC, ref themeRect);
			// A disabled button shows only the disabled state and ignores hover and press.
			if (!this.Enabled)
			{
				Win32API.DrawThemeBackground(hTheme, hDC, iPartId, PBS_DISABLED
											, ref themeRect,ref themeRect);
				return;
			}
			// A default button is drawn in the defaulted state, and hot or pressed is painted over
			// it. The normal state is skipped for it so the defaulted look stays. iStateId starts
			// at 0, which takes the default branch.
			if (this.IsDefault)
			{
				Win32API.DrawThemeBackground(hTheme, hDC, iPartId, PBS_DEFAULTED
											, ref themeRect,ref themeRect);
			}
			switch (iStateId)
			{
				case PBS_HOT:
				case PBS_PRESSED:
					Win32API.DrawThemeBackground(hTheme, hDC, iPartId, iStateId, ref themeRect, ref themeRect);
					break;
				default:
					if (!this.IsDefault)
					{
						Win32API.DrawThemeBackground(hTheme, hDC, iPartId, PBS_NORMAL
													, ref themeRect,ref themeRect);
					}
					break;
			}
		}
		private void RenderButtonText(Graphics g, Rectangle r)
		{
			// Text is centred horizontally in a rectangle inset by 5 pixels on each side.
			r.Inflate(-5, -5);
			using (StringFormat sf = new StringFormat())
			{
				sf.Alignment = StringAlignment.Center;
				if (this.Enabled)
				{
					using (SolidBrush brush = new SolidBrush(this.ForeColor))
						g.DrawString(this.Text, this.Font, brush, r, sf);
				}
				else
				{
					using (SolidBrush brush = new SolidBrush(SystemColors.GrayText))
						g.DrawString(this.Text, this.Font, brush, r, sf);
				}
			}
		}
		protected override void OnPaint(PaintEventArgs pe)
		{
			// The standard button is painted first, and when a theme handle exists the themed
			// button is painted over it.
			base.OnPaint(pe);
			// setup the theme if available and closes it when uninitializing
			if (!this.DesignMode && Environment.OSVersion.Platform == PlatformID.Win32NT && Win32API.IsThemeActive() == 1 && hTheme == IntPtr.Zero)
			{
				hTheme = Win32API.OpenThemeData(this.Handle, "Button");
			}
			// if theme is available paint it!
			if (hTheme != IntPtr.Zero)
			{
				// render master graphics object
				Graphics g = pe.Graphics;
				Rectangle r = this.ClientRectangle;
				IntPtr hDC = g.GetHdc();
				RenderButton(hDC, r);
				// The HDC must be released before GDI+ draws the text, because the Graphics object
				// cannot be used while it holds the handle.
				g.ReleaseHdc(hDC);
				RenderButtonText(g, r);
				if (this.Focused && !this.DesignMode)
				{
					// The focus rectangle is inset by 4 pixels, inside the theme border.
					r.Inflate(-4, -4);
					ControlPaint.DrawFocusRectangle(g, r);
				}
			}
		}
		protected override void WndProc(ref System.Windows.Forms.Message m)
		{
			base.WndProc(ref m);
			if (m.Msg == 0x031A)		// WM_THEMECHANGED
			{
				if (hTheme != IntPtr.Zero)
				{
					Win32API.CloseThemeData(hTheme);
					// Zeroing the handle makes the next OnPaint open theme data for the new theme.
					hTheme = IntPtr.Zero;
				}
				this.Invalidate();
			}
		}
		protected override void OnMouseEnter(EventArgs e)
		{
			base.OnMouseEnter(e);
			iStateId = PBS_HOT;
			this.Invalidate();
		}
		protected override void OnMouseLeave(EventArgs e)
		{
			base.OnMouseLeave(e);
			iStateId = PBS_NORMAL;
			this.Invalidate();
		}
		protected override void OnMouseDown(MouseEventArgs e)
		{
			base.OnMouseDown(e);
			iStateId = PBS_PRESSED;
			this.Invalidate();
		}
		protected override void OnMouseUp(MouseEventArgs e)
		{
			base.OnMouseUp(e);
			// Release shows the normal state even while the pointer is still over the button,
			// until the pointer enters again.
			iStateId = PBS_NORMAL;
			this.Invalidate();
		}
		private IntPtr hTheme = IntPtr.Zero;
		private int iPartId = PB_PUSHBUTTON;
		private int iStateId;
	}
}
