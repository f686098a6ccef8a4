/*
 * A masked button standing for a named zone: it paints its own layers instead of the base
 * painting, tinting the single mask image by Color. It then writes the zone name in black,
 * shortened when long. Pressing runs the base press handling first and then raises the static
 * ZoneActive event with this button, so one handler can follow presses across all zones.
 */
using System.Drawing;
using System.Drawing.Imaging;
using System.Windows.Forms;

namespace GarriVel.AlienLights
{
   public class ImageButtonZone : MaskImageButton
   {
      #region Events
      public delegate void LedAssignHandler(string zoneName, string ledName);
      public delegate void ZoneRemoveHandler(string zoneName);

      public delegate void ColorSetHandler(Color color);

      public delegate void ZoneActiveHandler(ImageButtonZone button);
      /// <summary>
      /// Static, so it is shared by every zone; a handler stays referenced until it unsubscribes.
      /// </summary>
      public static event ZoneActiveHandler ZoneActive;

      #endregion

      #region Properties
      /// <summary>
      /// The zone name is the button text.
      /// </summary>
      public string ZoneName
      {
         get{return _Text;}
      }
      #endregion

      #region Constants
      /// <summary>
      /// Width in pixels of the strip, from the left edge, in which the text is centered when a
      /// mask exists.
      /// </summary>
      public const int TextZoneWidth     = 96;
      #endregion

      /// <summary> 
      /// Required designer variable.
      /// </summary>
      private System.ComponentModel.Container components = null;

      public ImageButtonZone()
      {
         //
         // Required for Windows.Forms Class Composition Designer support
         //
         InitializeComponent();
      }

      /// <summary>
      /// All loading happens in the base constructors; this only creates the component container.
      /// </summary>
      public ImageButtonZone(
                            Control  parent, 
                            string   normalImg, string selectedImg, string hoverImg, string pressedImg, string disabledImg, string maskImg, 
                            string  text, 
                            int      x, int y,
                            Color    clr):base(parent, normalImg, selectedImg, hoverImg, pressedImg, disabledImg, maskImg, text, x, y, clr)
      {

         //
         // Required for Windows.Forms Class Composition Designer support
         //
         InitializeComponent();
      }

      /// <summary>
      /// Clean up any resources being used.
      /// </summary>
      protected override void Dispose( bool disposing )
      {
         if( disposing )
         {
            if(components != null)
            {
               components.Dispose();
            }
         }
         base.Dispose( disposing );
      }

      #region Component Designer generated code
      /// <summary>
      /// Required method for Designer support - do not modify
      /// the contents of this method with the code editor.
      /// </summary>
      private void InitializeComponent()
      {
         this.components = new System.ComponentModel.Container();
      }
      #endregion

      /// <summary>
      /// Replaces the base painting entirely: the mask lists, the disabled image and the
      /// DisabledColor text are not used here.
      /// </summary>
      protected override void OnPaint(PaintEventArgs e)
      {
         if (this.Parent == null) return;
         if (this.Parent.BackgroundImage != null)
         {
		      Bitmap bmp      = new Bitmap(this.ClientRectangle.Width, this.ClientRectangle.Height);
		      Graphics g      = Graphics.FromImage(bmp);
   		   g.DrawImage(this.Parent.BackgroundImage,
	  			          this.ClientRectangle, 
			               this.Location.X,
				            this.Location.Y,
				            this.ClientRectangle.Width,
                        this.ClientRectangle.Height,
				            GraphicsUnit.Pixel);

		      e.Graphics.DrawImage(bmp, this.ClientRectangle);
		      g.Dispose();
		      bmp.Dispose();
	      }
	      else
	      {
         Brush b = new SolidBrush(this.Parent.BackColor);
		      e.Graphics.FillRectangle(b, this.ClientRectangle);
		      b.Dispose();
	      }
         // Order is pressed, selected, hover, normal, each falling through when its image is null.
         if (_Pressed && _PressedImg != null)
            e.Graphics.DrawImage(_PressedImg, this.ClientRectangle);
         else if (_Selected && _SelectedImg != null)
            e.Graphics.DrawImage(_SelectedImg, this.ClientRectangle);
         else if (_MouseHover && _HoverImg != null)
            e.Graphics.DrawImage(_HoverImg, this.ClientRectangle);
         else if (_NormalImg != null)
            e.Graphics.DrawImage(_NormalImg, this.ClientRectangle);
      
         if (_MaskImage != null)
         {
            // Each color channel is scaled by the tint's fraction and alpha is kept; with tint
            // (255, 128, 0) a white mask pixel becomes about (255, 128, 0) and black stays black.
            float r = _Color.R / 255.0f;
            float g = _Color.G / 255.0f;
            float b = _Color.B / 255.0f;
            float[][] matrixItems = {
                              new float[] {r, 0, 0, 0, 0},
                              new float[] {0, g, 0, 0, 0},
                              new float[] {0, 0, b, 0, 0},       
							         new float[] {0, 0, 0, 1, 0},
						            new float[] {0, 0, 0, 0, 1}};
            ColorMatrix colorMatrix = new ColorMatrix(matrixItems);
            ImageAttributes imgAttributes = new ImageAttributes();
            imgAttributes.SetColorMatrix(colorMatrix);
            e.Graphics.DrawImage(_MaskImage, ClientRectangle, 0, 0, _MaskImage.Width, _MaskImage.Height, GraphicsUnit.Pixel, imgAttributes);
            imgAttributes.Dispose();
         }
         Font fnt = this.Font;
         int textAreaWidth = TextZoneWidth;
         if (_MaskImage == null) textAreaWidth = this.Width;
         // Names over 12 characters keep their first 12 and get three dots appended, so a
         // 20-character name is drawn as 15 characters.
         string text = (_Text.Length > 12 ? _Text.Substring(0, 12) + "..." : _Text);
         SizeF txtSize = e.Graphics.MeasureString(text, fnt);
         // With the strip width 96 and a text 60 wide, textX is 18; the vertical center ignores
         // OffsetY.
         int textX = (int)((textAreaWidth  - txtSize.Width) / 2);
         int textY = (int)((this.Height - txtSize.Height) / 2);
         // Black regardless of ForeColor or Enabled.
         using (Brush textBrush = new SolidBrush(Color.Black))
            e.Graphics.DrawString(text, fnt, textBrush, textX, textY);
      }
      protected override void OnMouseDown(MouseEventArgs e)
      {
         // Base handling runs first, so selection and ButtonSelected come before ZoneActive.
         base.OnMouseDown (e);

         if (ZoneActive != null) ZoneActive(this);
      }
   }
}
