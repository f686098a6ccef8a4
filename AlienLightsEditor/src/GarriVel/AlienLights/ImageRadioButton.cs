/*
 * Draws a radio button from two images, one for the unchecked state and one for the checked state,
 * in place of the standard look. The control takes the normal image's size, either when that
 * property is set or when the resource constructor loads both images. Each paint first fills the
 * control with what lies beneath it on the parent, then draws the image for the current state on
 * top.
 */
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace GarriVel.AlienLights
{
    [ToolboxBitmap(typeof(RadioButton))]
    public class ImageRadioButton : RadioButton
    {
        protected Image _NormalImage;
        private Image _CheckedImage;

        [Category("Appearance"), Description("Get or set the image to be shown when the button is on normal state."), DefaultValue(null), Editor("System.Drawing.Design.ImageEditor, System.Drawing.Design, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a", typeof(System.Drawing.Design.UITypeEditor))]
        public Image NormalImage
        {
            get { return _NormalImage; }
            set
            {
                // Setting the normal image resizes the control to that image's size; null keeps
                // the size.
                _NormalImage = value;
                if (_NormalImage != null)
                {
                    this.Width = _NormalImage.Width;
                    this.Height = _NormalImage.Height;
                }
                this.Invalidate();
            }
        }

        [Category("Appearance"), Description("Get or set the image to be shown when the button is pressed."), DefaultValue(null), Editor("System.Drawing.Design.ImageEditor, System.Drawing.Design, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a", typeof(System.Drawing.Design.UITypeEditor))]
        public Image CheckedImage
        {
            get { return _CheckedImage; }
            // Unlike NormalImage, setting this neither resizes nor invalidates the control, so the
            // change shows only at the next repaint.
            set { _CheckedImage = value; }
        }

        public ImageRadioButton() : base()
        {
        }

        /// <summary>
        /// Image names are looked up as embedded resources in the namespace of the runtime type; a
        /// name that is not found leaves that image null.
        /// </summary>
        public ImageRadioButton(Control parent, string normalImg, string pressedImg, int x, int y) : base()
        {
            this.Parent = parent; 

            System.Reflection.Assembly assembly = this.GetType().Assembly;
            System.IO.Stream stream = assembly.GetManifestResourceStream(this.GetType(), normalImg);

            if (stream != null)
                _NormalImage = Image.FromStream(stream );

            stream = assembly.GetManifestResourceStream(this.GetType(), pressedImg);

            if (stream != null)
                _CheckedImage = Image.FromStream(stream);

            // The normal image must load here, because its size becomes the control's size.
            this.Width = _NormalImage.Width;
            this.Height = _NormalImage.Height;
            this.Location = new Point(x, y);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            if (this.Parent.BackgroundImage != null)
            {
                Bitmap bg = new Bitmap(this.ClientRectangle.Width, this.ClientRectangle.Height);
                Graphics bGraphics = Graphics.FromImage(bg);

                // The source rectangle starts at the control's location in parent coordinates, so
                // a 40x30 button at (10,20) copies parent image pixels 10–50 by 20–50, unscaled,
                // to mimic transparency.
                bGraphics.DrawImage(this.Parent.BackgroundImage, this.ClientRectangle, this.Location.X, this.Location.Y, this.ClientRectangle.Width, this.ClientRectangle.Height, GraphicsUnit.Pixel);

                e.Graphics.DrawImage(bg, this.ClientRectangle);
                bGraphics.Dispose();
                bg.Dispose();
            }
            else
            {
                SolidBrush brush = new SolidBrush(this.Parent.BackColor);
                e.Graphics.FillRectangle(brush, this.ClientRectangle);
                brush.Dispose();
            }

            // With no image for the current state, only the background is painted.
            Image img = (this.Checked) ? _CheckedImage : _NormalImage;

            if (img == null) return;

            int startX = (this.Width - img.Width) / 2;
            int startY = (this.Height - img.Height) / 2;

            Rectangle r = new Rectangle(0, 0, this.Width, this.Height);

            // The whole image is stretched to the full control size, so a 32x32 image on a 40x40
            // control is scaled up.
            e.Graphics.DrawImage(img, r, 0, 0, img.Width, img.Height, GraphicsUnit.Pixel);
        }
    }
}
