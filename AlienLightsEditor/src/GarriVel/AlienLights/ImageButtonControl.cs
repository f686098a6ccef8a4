/*
 * A panel that acts as an image button: it paints the patch of its parent's background lying under
 * it, then one state image, then a centered text. Appearance setters call Invalidate so OnPaint
 * redraws, and the mouse overrides set the pressed, hover and selected flags that OnPaint reads.
 * ButtonSelected is raised when a left press first selects the button, and ButtonClick on left
 * release. Every constructor chains to the parameterless one, which turns the designer background
 * image into NormalImage. The resource constructors then load images from manifest resources named
 * relative to the runtime type and size the control to the normal image.
 */
using System;
using System.IO;
using System.ComponentModel;
using System.Reflection;
using System.Drawing;
using System.Windows.Forms;

namespace GarriVel.AlienLights
{
   public class ImageButtonControl : Panel
   {
      #region Events
      public delegate void ButtonSelectedHandler(object sender, ButtonSelectedEventArg arg);
      public delegate void ButtonClickHandler(object sender, ButtonClickEventArg arg);

      [Category("Behavior")]
      [Description("Event fired when the button change the Selected property.")]
      public event ButtonSelectedHandler ButtonSelected;

      [Category("Behavior")]
      [Description("Event fired when the mouse click on the button. Return the button state.")]
      public event ButtonClickHandler ButtonClick;

      #endregion

      #region Properties
      [Category("Appearance"),
       Description("Get or set the image to be shown when the button is on normal state."),
       DefaultValue(null),
       Editor("System.Drawing.Design.ImageEditor, System.Drawing.Design, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a",typeof(System.Drawing.Design.UITypeEditor))]
      public Image NormalImage
      {
         get {return _NormalImg;}
         set 
         {
            _NormalImg = value;
            // Resizes the control to the image; a null value keeps the size.
            if (_NormalImg != null)
            {
               this.Width = _NormalImg.Width;
               this.Height = _NormalImg.Height;
            }
            this.Invalidate();
         }
      }

      /// <summary>
      /// Text color used by OnPaint when the control is disabled; Gray unless changed. The setter
      /// does not invalidate, so a change shows at the next repaint.
      /// </summary>
      public Color DisabledColor
      {
         get {return _DisabledColor;}
         set {_DisabledColor = value;}
      }

      /// <summary>
      /// Unlike NormalImage, this setter and the other state image setters neither resize nor
      /// invalidate; a new image appears at the next repaint.
      /// </summary>
      [Category("Appearance"),
       Description("Get or set the image to be shown when the button is selected."),
       DefaultValue(null),
       Editor("System.Drawing.Design.ImageEditor, System.Drawing.Design, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a",typeof(System.Drawing.Design.UITypeEditor))]
      public Image SelectedImage
      {
         get {return _SelectedImg;}
         set {_SelectedImg = value;}
      }

      [Category("Appearance"),
      Description("Get or set the image to be shown when the button is pressed."),
      DefaultValue(null),
      Editor("System.Drawing.Design.ImageEditor, System.Drawing.Design, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a",typeof(System.Drawing.Design.UITypeEditor))]
      public Image PressedImage
      {
         get {return _PressedImg;}
         set {_PressedImg = value;}
      }

      [Category("Appearance"),
       Description("Get or set the image to be shown when the button is on hover state."),
       DefaultValue(null),
       Editor("System.Drawing.Design.ImageEditor, System.Drawing.Design, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a",typeof(System.Drawing.Design.UITypeEditor))]
      public Image HoverImage
      {
         get {return _HoverImg;}
         set {_HoverImg = value;}
      }

      [Category("Appearance"),
       Description("Get or set the image to be shown when the button is disabled."),
       DefaultValue(null),
       Editor("System.Drawing.Design.ImageEditor, System.Drawing.Design, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a",typeof(System.Drawing.Design.UITypeEditor))]
      public Image DisabledImage
      {
         get {return _DisabledImg;}
         set {_DisabledImg = value;}
      }

      [Category("Appearance"),
      Description("Get or set the button text."),
      DefaultValue("")]
      public string ButtonText
      {
         get {return _Text;}
         set 
         {
            _Text = value;
            this.Invalidate();
         }
      }

      /// <summary>
      /// Added to the vertically centered text position in OnPaint; positive values move the text
      /// down.
      /// </summary>
      [Category("Appearance"),
      Description("Get or set the offset on the Y axel of the button text."),
      DefaultValue(0)]
      public int OffsetY
      {
         get {return _OffsetY;}
         set
         {
            _OffsetY = value;
            this.Invalidate();
         }
      }

      [Category("Behavior"), 
      DefaultValue(false),
      Description("Get or set if the button is selected.")]
      public bool Selected
      {
         get {return _Selected;}
         set
         {
            // Only a real change updates the field, raises ButtonSelected and redraws; assigning
            // the current value does nothing. The event is raised after the field changes, so
            // handlers read the new state.
            if (_Selected != value)
            {
               _Selected = value;
               if (ButtonSelected != null)
               {
                  ButtonSelectedEventArg e = new ButtonSelectedEventArg(_Selected);
                  ButtonSelected(this, e);
               }
               this.Invalidate();
            }
         }
      }

      /// <summary>
      /// Read only by OnMouseDown, where it decides whether the press point is recorded.
      /// </summary>
      [Category("Behavior"),
      DefaultValue(true),
      Description("Get or set if the button can be dragged.")]
      public bool AllowDrag
      {
	      get { return _AllowDrag; }
	      set { _AllowDrag = value; }
      }    
      #endregion

      #region Constants
      /// <summary>
      /// Set when WinForms reports the pointer resting over the control and cleared when it leaves;
      /// OnPaint uses it to pick the hover image.
      /// </summary>
      protected bool      _MouseHover      = false;
      /// <summary>
      /// Client coordinates of the last left press, recorded only while dragging is allowed.
      /// </summary>
      private Point       _LeftButtonPoint = Point.Empty;
      #endregion

      #region Members
      /// <summary>
      /// State images; any may be null, in which case OnPaint falls through to the next state in
      /// its priority order.
      /// </summary>
      protected Image   _NormalImg    = null;
      protected Image   _SelectedImg;
      protected Image   _PressedImg;
      protected Image   _HoverImg;
      protected Image   _DisabledImg;
      private   Color   _DisabledColor;

      protected string  _Text         = "";
      protected int     _OffsetY      = 0;

      protected bool    _Selected     = false;
      protected bool    _AllowDrag    = true;
      /// <summary>
      /// True from a mouse press until the next release; it outranks the selected and hover images
      /// when painting.
      /// </summary>
      protected bool    _Pressed      = false;
      #endregion

      /// <summary> 
      /// Required designer variable.
      /// </summary>
       private System.ComponentModel.Container components = null;

      public ImageButtonControl()
      {
         //
         // Required for Windows.Forms Class Composition Designer support
         //
         InitializeComponent();
         
         // All painting is done in OnPaint and double-buffered, so the layered background, image
         // and text draw without flicker.
         this.SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint | ControlStyles.DoubleBuffer, true);
         // Moves the designer-loaded background image into the normal image, and so resizes the
         // control to it. The background is then cleared so it is not drawn twice. If no
         // background image was loaded, the NormalImage setter receives null and the size stays.
         NormalImage             = this.BackgroundImage;
         this.BackgroundImage    = null;
         this.BackColor = Color.Transparent;
         this.Font      = new Font("Myriad Web Pro", 11, FontStyle.Bold);
         DisabledColor = Color.Gray;
      }

      public ImageButtonControl(Control parent):this() 
      {
         // Setting Parent after the chained constructor adds the control to the parent's Controls.
         this.Parent = parent;
      }

      public ImageButtonControl(
                                 Control  parent, 
                                 string  normalImg, string selectedImg, string hoverImg, string pressedImg, string disabledImg, 
                                 string  text):this()
      {
         this.Parent    = parent;
         _Selected      = false;
         this.AllowDrop = true;
         _AllowDrag     = true;

         // Each name is looked up in the assembly of the runtime type and scoped by that type's
         // namespace, so a derived class resolves names in its own namespace. A missing resource
         // gives null and that image stays unset.
         System.Reflection.Assembly exe = this.GetType().Assembly;
         Stream imgStream = exe.GetManifestResourceStream(this.GetType(), normalImg);
         if (imgStream != null)
            this.NormalImage = System.Drawing.Image.FromStream(imgStream);
   
         imgStream = exe.GetManifestResourceStream(this.GetType(), selectedImg);
         if (imgStream != null)
            this.SelectedImage = System.Drawing.Image.FromStream(imgStream);

         imgStream = exe.GetManifestResourceStream(this.GetType(), hoverImg);
         if (imgStream != null)
            this.HoverImage = System.Drawing.Image.FromStream(imgStream);

         imgStream = exe.GetManifestResourceStream(this.GetType(), pressedImg);
         if (imgStream != null)
            this.PressedImage = System.Drawing.Image.FromStream(imgStream);

         imgStream = exe.GetManifestResourceStream(this.GetType(), disabledImg);
         if (imgStream != null)
            this.DisabledImage = System.Drawing.Image.FromStream(imgStream);

         // Sizes the control to whichever normal image is in place: the loaded resource, or else
         // the one set from the designer background by this().
         this.Width  = _NormalImg.Width;
         this.Height = _NormalImg.Height;

         // Written straight to the field, so no repaint is requested here.
         _Text       = text;
      }

      public ImageButtonControl(
                                 Control  parent, 
                                 string  normalImg, string selectedImg, string hoverImg, string pressedImg, string disabledImg, 
                                 string  text,         
                                 int      x, int y):this(parent, normalImg, selectedImg, hoverImg, pressedImg, disabledImg, text)
      {         
         // Location is set only after parent, images and size are in place.
         this.Location   = new Point(x, y);
      }
      
      /// <summary>
      /// Clean up any resources being used.
      /// </summary>
      protected override void Dispose( bool disposing )
      {
         // The container is disposed only on an explicit Dispose, not on the finalizer path where
         // disposing is false.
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
         System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(ImageButtonControl));
         // 
         // ImageButtonCustom
         // 
         this.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("$this.BackgroundImage")));
         this.Name = "ImageButtonCustom";
         this.Size = new System.Drawing.Size(75, 23);
      }
      #endregion

      protected override void OnPaint(PaintEventArgs e)
      {        
         // Lets the part of the parent's background image under the button show through. A
         // button taken out of its parent (which can still get a paint) draws nothing.
         if (this.Parent == null) return;
         if (this.Parent.BackgroundImage != null)
         {
		      // Copies the parent's background pixels at this control's Location into a
		      // client-sized bitmap and draws it; e.g. a 75x23 button at (40, 10) shows the parent
		      // image from (40, 10) to (115, 33).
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
         // Without a parent background image, the parent's back color is filled instead.
         Brush b = new SolidBrush(this.Parent.BackColor);
		      e.Graphics.FillRectangle(b, this.ClientRectangle);
		      b.Dispose();
	      }
         // Priority is disabled, pressed, selected, hover, normal. A state whose image is null
         // falls through, so a pressed and selected button with no pressed image shows the
         // selected image.
         if (!this.Enabled && _DisabledImg != null)
            e.Graphics.DrawImage(_DisabledImg, this.ClientRectangle);
         else if (_Pressed && _PressedImg != null)
            e.Graphics.DrawImage(_PressedImg, this.ClientRectangle);
         else if (_Selected && _SelectedImg != null)
            e.Graphics.DrawImage(_SelectedImg, this.ClientRectangle);
         else if (_MouseHover && _HoverImg != null)
            e.Graphics.DrawImage(_HoverImg, this.ClientRectangle);
         else if (_NormalImg != null)
            e.Graphics.DrawImage(_NormalImg, this.ClientRectangle);

         // Centers the text: with a width of 75 and a measured text width of 40, offsetX is (75 -
         // 40) / 2 = 17.5, truncated to 17. OffsetY is then added to the centered Y.
         SizeF txtSize = e.Graphics.MeasureString(_Text, this.Font);

         int offsetX = (int)((this.Width  - txtSize.Width)  / 2.0f);
         int offsetY = (int)((this.Height - txtSize.Height) / 2.0f) + _OffsetY;
         // Disabled text uses DisabledColor even when no disabled image exists.
         Color drawingColor = (this.Enabled ? ForeColor : DisabledColor);
         using (Brush textBrush = new SolidBrush(drawingColor))
            e.Graphics.DrawString(_Text, Font, textBrush, offsetX, offsetY);
      }

      #region Mouse Events
      protected override void OnMouseDown(MouseEventArgs e)
      {
         // Any mouse button takes focus.
         this.Focus();

         if (e.Button == MouseButtons.Left && _AllowDrag)
         {
            _LeftButtonPoint.X = e.X;
            _LeftButtonPoint.Y = e.Y;
         }
         // A left press selects the button but never deselects it. The field is set directly, so
         // ButtonSelected is raised here rather than through the Selected setter, and the
         // Invalidate below does the redraw.
         if (e.Button == MouseButtons.Left)
         {
            _Pressed = true;
            if (_Selected == false)
            {
               _Selected = true;
               if (ButtonSelected != null)
               {
                  ButtonSelectedEventArg ev = new ButtonSelectedEventArg(_Selected);
                  ButtonSelected(this, ev);
               }
            }
         }
         // Pressed is set for every mouse button, so a right press also shows the pressed image
         // until release.
         _Pressed = true;
         this.Invalidate();
      }

      protected override void OnMouseHover(EventArgs e)
      {
         // MouseHover comes after the pointer rests on the control, so the hover image appears
         // with a delay rather than on entry.
         _MouseHover = true;
         this.Invalidate();
      }
      
      protected override void OnMouseLeave(EventArgs e)
      {
         _MouseHover = false;
         this.Invalidate();
      }

      /// <summary>
      /// Empty override without a base call, so the MouseMove event is not raised to subscribers.
      /// </summary>
      protected override void OnMouseMove(MouseEventArgs e)
      {
      }

      /// <summary>
      /// Forwards drag feedback to the shared ImageListDrag instance when one exists; with no base
      /// call, the GiveFeedback event is not raised.
      /// </summary>
      protected override void OnGiveFeedback(GiveFeedbackEventArgs gfbevent)
      {
         if (ImageListDrag.g_ImageListDrag != null)
            ImageListDrag.g_ImageListDrag.DragDrop();
      }

      protected override void OnMouseUp(MouseEventArgs e)
      {
         if (e.Button == MouseButtons.Left)
         {
            bool pressed = _Pressed;
            _Pressed = false;
            // Click events are raised only for the left button. The pressed state is cleared
            // first, so the argument carries the state the button had before.
            if (ButtonClick != null)
            {
               ButtonClickEventArg ev = new ButtonClickEventArg(pressed);
               ButtonClick(this, ev);
            }
         }
         // Any other button only clears the pressed state and redraws, without a click event.
         _Pressed = false;
         this.Invalidate();
      }
      #endregion

      /// <summary>
      /// Every drag entering the control is offered the Copy effect, whatever its data.
      /// </summary>
      protected override void OnDragEnter(DragEventArgs drgevent)
      {
         base.OnDragEnter (drgevent);
         drgevent.Effect = DragDropEffects.Copy;
      }

      /// <summary>
      /// Scales the drag image to fit within 250 pixels on each side while keeping its aspect
      /// ratio. E.g. 500x100 becomes 250x(250*100/500) = 250x50, and 100x600 becomes
      /// (250*100/600)x250 = 41x250 after integer division.
      /// </summary>
      private ImageList BuildImageListForDragging()
      {
         // Build an imagelist to drag
         Bitmap bmpClone = new Bitmap(GetCompleteImage());
         ImageList imageList = new ImageList();
         Size imgSize = bmpClone.Size;
         if (imgSize.Width > 250)
         {
            imgSize.Width = 250;
            imgSize.Height = imgSize.Width * bmpClone.Size.Height / bmpClone.Width;
         }
         // Runs on the already scaled size, so an image that is still too tall is reduced again:
         // 1000x2000 becomes 250x500, then 125x250.
         if (imgSize.Height > 250)
         {
            imgSize.Height = 250;
            imgSize.Width = imgSize.Height * bmpClone.Size.Width / bmpClone.Height;
         }
         imageList.ImageSize = imgSize; 
         // 32-bit depth keeps the alpha channel of the drag image.
         imageList.ColorDepth = ColorDepth.Depth32Bit;
         imageList.Images.Add(bmpClone);

         return imageList;
      }
      private Bitmap GetCompleteImage()
      {
         return null;
      }
   }
}
