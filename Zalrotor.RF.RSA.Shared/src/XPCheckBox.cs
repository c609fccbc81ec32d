/*
 * Shows a checked or unchecked image on a check box drawn as a push button. Setting either image,
 * changing the checked state or changing visibility calls SetImage with the image for the current
 * state. When comctl32 is version 6 or later and the style is System, SetImage builds a fresh
 * ImageList and hands its handle to the native button. Otherwise it falls back to the managed
 * Image property.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Runtime.InteropServices;

namespace Zalrotor.RF.RSA.Shared
{
	/// <summary>
	/// A button-style check box that shows one image when checked and another when unchecked.
	/// </summary>
	public class XPCheckBox : System.Windows.Forms.CheckBox
	{
		private Image checkedImage;
		private Image uncheckedImage;
		private Image image;
		/// <summary>
		/// Holds the ImageList this control created most recently, so SetImage can dispose it once
		/// a replacement is installed.
		/// </summary>
		private ImageList ownedImageList;

		private struct DLLVERSIONINFO
		{
			public Int32 cbSize;
			public Int32 dwMajorVersion;
			public Int32 dwMinorVersion;
			public Int32 dwBuildNumber;
			public Int32 dwPlatformID;
		}

		public struct RECT
		{
			public Int32 left;
			public Int32 top;
			public Int32 right;
			public Int32 bottom;
		}

		/// <summary>
		/// Passed by reference to SendMessage, so the field order and sizes must match the native
		/// button image-list structure.
		/// </summary>
		private struct BUTTON_IMAGELIST
		{
			public IntPtr himl;
			public RECT margin;
			public Int32 uAlign;
		}

		[DllImport("user32.dll", CharSet = CharSet.Auto)]
		static extern Int32 SendMessage(IntPtr hWnd, Int32 msg, Int32 wParam, ref BUTTON_IMAGELIST lParam);

		[DllImport("comctl32.dll")]
		private static extern Int32 DllGetVersion(ref DLLVERSIONINFO dvi);

		/// <summary>
		/// The System flat style set here is what lets SetImage take the native image-list path.
		/// </summary>
		public XPCheckBox()
		{
			Appearance = Appearance.Button;
			base.FlatStyle= FlatStyle.System;
		}
		
		[Browsable(false)]
		public Image Image { get {return image;} }

		[Category("Appearance"),
		Description("The image that will be displayed on the face of the control (even when using XP visual styles)")]
		public Image CheckedImage
		{
			get
			{
				return checkedImage;
			}
			set
			{
				checkedImage = value;
				SetImage(Checked == true ? checkedImage : uncheckedImage);
			}
		}

		[Category("Appearance"),
		Description("The image that will be displayed on the face of the control (even when using XP visual styles)")]
		public Image UncheckedImage
		{
			get
			{
				return uncheckedImage;
			}
			set
			{
				uncheckedImage = value;
				SetImage(Checked == true ? checkedImage : uncheckedImage);
			}
		}

		/// <summary>
		/// Hidden and read-only, so callers and the designer cannot change the style; only
		/// base.FlatStyle is ever assigned.
		/// </summary>
		[Browsable(false)]
		new public FlatStyle FlatStyle
		{
			get { return base.FlatStyle; }
		}
		
		protected override void OnVisibleChanged(EventArgs e)
		{
			SetImage(Checked == true ? CheckedImage : UncheckedImage);
			base.OnVisibleChanged (e);
		}
		  
		private void SetImage(Image image)
		{
			this.image = image;
			if (CommonControlDLLVersion >= 6 && FlatStyle == FlatStyle.System)
			{
				RECT rect = new RECT();
				rect.left = 4;
				rect.top = 4;
				rect.right = 4;
				rect.bottom = 4;

				BUTTON_IMAGELIST bi = new BUTTON_IMAGELIST();
				bi.uAlign = 4; // 4 = fully centered horizontally and vertically.
				bi.margin = rect;
				
				// A new ImageList is created on every image change, and it is sized to the image
				// when there is one.
				ImageList previousList = ownedImageList;
				// With no image, the new list stays empty, so the button shows no image.
				ImageList = new ImageList();
				ownedImageList = ImageList;
				if (image != null)
				{
					ImageList.ImageSize = new Size(image.Width, image.Height);
					ImageList.Images.Add(image);
				}
				bi.himl = ImageList.Handle;

				Int32 BCM_SETIMAGELIST = 0x1602;
				SendMessage(Handle, BCM_SETIMAGELIST, 0, ref bi);
				// The old list is freed only after the button has been switched to the new handle.
				if (previousList != null)
				{
					previousList.Dispose();
				}
			}
			else
			{
				// After this runs, FlatStyle is Standard, so every later SetImage call also takes
				// this branch.
				base.FlatStyle = FlatStyle.Standard;
				base.Image = image;
			}
		}

		protected override void OnCheckedChanged(EventArgs e)
		{
			SetImage(Checked == true ? CheckedImage : UncheckedImage);
			base.OnCheckedChanged (e);
		}

		private Int32 CommonControlDLLVersion
		{
			get
			{
				DLLVERSIONINFO dvi = new DLLVERSIONINFO();

				// DllGetVersion expects cbSize to hold the struct's byte size before it fills in
				// the version fields.
				dvi.cbSize = Marshal.SizeOf(typeof(DLLVERSIONINFO));
				DllGetVersion(ref dvi); 
				return dvi.dwMajorVersion;
			}
		}
	}
}
