/*
 * Draws a check box as one of two images, picked by its Checked state. Each image can be set
 * through the designer properties, or loaded by the positioning constructor, which tries
 * LocalizationManager first and then an embedded PNG resource. OnPaint first fills the control
 * with whatever sits behind it: the matching part of the parent's BackgroundImage, or else the
 * parent's BackColor. It then stretches the current image over the whole control. Setting
 * NormalImage also resizes the control to match that image.
 */
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Design;
using System.Reflection;
using System.IO;

namespace GarriVel.AlienLights
{
	[ToolboxBitmap(typeof(CheckBox))] 
	public class ImageCheckBox : CheckBox
	{
		/// <summary>
		/// Drawn while unchecked. The constructor's resource fallback writes this field directly,
		/// so that path skips the resize done by the NormalImage setter.
		/// </summary>
		protected Image _NormalImage;

		[Description("Get or set the image to be shown when the checkbox is unselected.")]
		[DefaultValue(null)]
		[Category("Appearance")]
		[Editor("System.Drawing.Design.ImageEditor, System.Drawing.Design, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a", typeof(UITypeEditor))]
		public System.Drawing.Image NormalImage
		{
			get
			{
				return _NormalImage;
			}
			set
			{
				_NormalImage = value;
				// Setting the normal image resizes the control to that image; null keeps the size.
				if(_NormalImage != null)
				{
					Width = _NormalImage.Width; 
					Height = _NormalImage.Height; 
				}
				Invalidate();
			}
		}

		private Image _CheckedImage;
		[Description("Get or set the image to be shown when the checkbox is selected.")]
		[DefaultValue(null)]
		[Category("Appearance")]
		[Editor("System.Drawing.Design.ImageEditor, System.Drawing.Design, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a", typeof(UITypeEditor))]
		public Image CheckedImage
		{
			get
			{
				return _CheckedImage;
			}
			set
			{
				_CheckedImage = value;
			}
		}

		/// <summary>
		/// Both images stay null here, so only the parent's background is painted until they are
		/// set.
		/// </summary>
		public ImageCheckBox()
		{
		}

		/// <summary>
		/// Each name is tried first as a LocalizationManager image, then as the resource
		/// "Images.&lt;name&gt;.png", scoped to this type's namespace. For example, "lamp" becomes
		/// "Images.lamp.png".
		/// </summary>
		public ImageCheckBox(Control parent, string normalImg, string pressedImg, int x, int y)
		{
			Parent = parent;
			Assembly myAssembly = this.GetType().Assembly;
			Stream myStream = null;

			NormalImage = LocalizationManager.GetImage(normalImg);
			if(NormalImage==null)
			{
				myStream = myAssembly.GetManifestResourceStream( this.GetType(), string.Format("Images.{0}.png", normalImg) );
				if(myStream!=null)
					_NormalImage = Bitmap.FromStream(myStream);
			}  
			_CheckedImage = LocalizationManager.GetImage(pressedImg);
			if(CheckedImage==null)
			{
				myStream = myAssembly.GetManifestResourceStream( this.GetType(), string.Format("Images.{0}.png", pressedImg) );
				if(myStream!=null)
					_CheckedImage = Bitmap.FromStream(myStream);
			} 
			// Sizes the control from the normal image however it was loaded, so _NormalImage must
			// be non-null by this point.
			Width = _NormalImage.Width; 
			Height = _NormalImage.Height; 
			Location = new Point(x, y);
		}

		protected override void OnPaint(System.Windows.Forms.PaintEventArgs e) 
		{ 
			// With no parent there is no background to copy, so nothing is drawn at all.
			if(Parent == null) return;
			if(Parent.BackgroundImage != null)
			{
				Bitmap bmp = new Bitmap(this.ClientRectangle.Width , this.ClientRectangle.Height  );
				Graphics g = Graphics.FromImage(bmp);
				// Copies the patch of the parent's background that lies under the control, using
				// Location as the source offset, so the control blends into it.
				g.DrawImage(this.Parent.BackgroundImage, this.ClientRectangle, this.Location.X , this.Location.Y , this.ClientRectangle.Width , this.ClientRectangle.Height  , GraphicsUnit.Pixel); 
				e.Graphics.DrawImage(bmp, this.ClientRectangle); 
				g.Dispose();
				bmp.Dispose();
			}
			else
			{
				Brush backBrush = new SolidBrush(Parent.BackColor); 
				e.Graphics.FillRectangle(backBrush, ClientRectangle); 
				backBrush.Dispose();
			}

			// A null image for the current state leaves only the background visible.
			Image img = this.Checked ? _CheckedImage : _NormalImage; 
			if(img != null) 
			{ 
				int x = (Width - img.Width)  / 2; 
				int y = (Height- img.Height) / 2; 

				Rectangle imgRect = new Rectangle(0, 0, this.Width , this.Height );
				// The whole source image is scaled to fill the control rather than drawn at its
				// own size.
				e.Graphics.DrawImage(img, imgRect , 0, 0, img.Width, img.Height, GraphicsUnit.Pixel); 
			} 
		} 
	}
}
