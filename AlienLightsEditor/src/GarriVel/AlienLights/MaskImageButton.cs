/*
 * Adds tinted mask layers to the image button: after the base painting, including its text, each
 * mask image is drawn over the client area with its own color applied through a color matrix.
 * Masks and colors live in two parallel lists matched by index. The MaskImage and Color setters
 * reset them to one entry, AddMaskImage appends a pair and ColorMaskImage recolors one entry. Each
 * constructor creates both lists, which must exist before any of these members run.
 */
using System.IO;
using System.Drawing;
using System.Drawing.Imaging;
using System.Collections;
using System.Windows.Forms;

namespace GarriVel.AlienLights
{
   public class MaskImageButton : ImageButtonControl
   {
      #region Properties
      public Image MaskImage
      {
         set 
         { 
            _MaskImage = value; 
            // Keeps only this mask, tinted by the current Color, so the two lists line up.
            _MaskImageList.Clear();
            _MaskImageList.Add(_MaskImage);
            _ColorList.Clear();
            _ColorList.Add(_Color);
            this.Invalidate();
         }
         get {return _MaskImage;}
      }
      public Color Color
      {
         set 
         { 
            // Replaces the whole color list with this one color; OnPaint reads one color per mask
            // by index.
            _Color = value; 
            _ColorList.Clear();
            _ColorList.Add(_Color);
            this.Invalidate();
         }
         get {return _Color;}
      }      
      #endregion

      #region Members
      protected Image      _MaskImage;
      /// <summary>
      /// Parallel to _ColorList: entry i is tinted with color i.
      /// </summary>
      protected ArrayList  _MaskImageList;
      protected Color      _Color;
      protected ArrayList  _ColorList;      
      #endregion
      

      /// <summary> 
      /// Required designer variable.
      /// </summary>
      private System.ComponentModel.Container components = null;


      public MaskImageButton()
      {
         //
         // Required for Windows.Forms Class Composition Designer support
         //
         InitializeComponent();

         // Created here so they exist before MaskImage, Color or the add methods touch them.
         _MaskImageList = new ArrayList();
         _ColorList = new ArrayList();
      }

      public MaskImageButton(
                            Control  parent):base(parent)
      {

         //
         // Required for Windows.Forms Class Composition Designer support
         //
         InitializeComponent();

         _MaskImageList = new ArrayList();
         _ColorList = new ArrayList();
      }

     
      /// <summary>
      /// This constructor makes the given mask, when found, the one mask, tinted by the color.
      /// </summary>
      public MaskImageButton(
                            Control  parent, 
                            string   normalImg, string selectedImg, string hoverImg, string pressedImg, string disabledImg, 
                            string   maskImg, 
                            string  text,         
                            int      x, int y,
                            Color    clr):base(parent, normalImg, selectedImg, hoverImg, pressedImg, disabledImg, text, x, y)
      {
         //
         // Required for Windows.Forms Class Composition Designer support
         //
         InitializeComponent();

         // Created before the setters below, which clear and fill them.
         _MaskImageList = new ArrayList();
         _ColorList = new ArrayList();

         System.Reflection.Assembly exe = this.GetType().Assembly;
         Stream imgStream = exe.GetManifestResourceStream(this.GetType(), maskImg);
         // A missing mask resource leaves the mask list empty, so nothing is tinted.
         if (imgStream != null)
            MaskImage = System.Drawing.Image.FromStream(imgStream);         
         // Set after MaskImage: that setter stored the previous color with the mask, and this
         // replaces it with clr.
         Color = clr;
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
         components = new System.ComponentModel.Container();
      }
      #endregion

      #region Events
      protected override void OnPaint(PaintEventArgs e)
      {
         base.OnPaint (e);
         // The loop counts masks, so extra colors are ignored. Each tint multiplies the channels
         // by the color's fraction: tint (0, 255, 0) keeps only the green of the mask, with alpha
         // unchanged.
         for (int i = 0; i < _MaskImageList.Count; ++i)
         {
            float r = ((Color)_ColorList[i]).R / 255.0f;
            float g = ((Color)_ColorList[i]).G / 255.0f;
            float b = ((Color)_ColorList[i]).B / 255.0f;
		      #region Color matrix
		      float[][] matrixItems = {
                                    new float[] {r, 0, 0, 0, 0},
                                    new float[] {0, g, 0, 0, 0},
                                    new float[] {0, 0, b, 0, 0},       
							               new float[] {0, 0, 0, 1, 0},
						                  new float[] {0, 0, 0, 0, 1}};
            #endregion
            ColorMatrix colorMatrix = new ColorMatrix(matrixItems);
            ImageAttributes imgAttributes = new ImageAttributes();
            imgAttributes.SetColorMatrix(colorMatrix);    
            Image img = (Image)_MaskImageList[i];
	         // The whole mask is stretched to the client area.
	         e.Graphics.DrawImage(img, this.ClientRectangle, 0, 0, img.Width, img.Height, GraphicsUnit.Pixel, imgAttributes);
            imgAttributes.Dispose();
         }
      }

      protected override void OnMouseDown(MouseEventArgs e)
      {
         base.OnMouseDown(e);
         this.Invalidate();
      }

      #endregion

      #region Methods
      /// <summary>
      /// Appends a pair at the same index in both lists; a later MaskImage assignment drops all
      /// added pairs.
      /// </summary>
      public void AddMaskImage(Image maskImg, Color clr)
      {
         _MaskImageList.Add(maskImg);
         _ColorList.Add(clr);
         this.Invalidate();
      }
      /// <summary>
      /// The index must lie within the color list, or ArrayList throws ArgumentOutOfRangeException.
      /// </summary>
      public void ColorMaskImage(int index, Color clr)
      {
         _ColorList[index] = clr;
         this.Invalidate();
      }
      #endregion
   }
}
