/*
 * Builds a borderless window that draws its own title bar from a left image, a stretching centre
 * panel holding the title label, a right image and a close button. Pressing the left mouse button
 * on any bar piece hands the drag to Windows as a caption drag. The constructor and every Resize
 * re-lay the bar from the form width, and TextChanged copies Text into the label, shortened to
 * fit. On Load the virtual SetRegion and SetCorrectLanguage hooks run; subclasses can build a
 * shaped window in SetRegion with CreateFormRegion.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Drawing2D;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.ComponentModel;

namespace GarriVel.AlienLights
{
	public class BaseForm : System.Windows.Forms.Form
	{
		protected PictureBox LeftTopBar_pictureBox;
		protected PictureBox RightTopBar_pictureBox;
		protected Panel CenterTopBar_panel;
		private Label Title_label;
		protected ImageButtonControl Close_imageButtonControl;
		private System.ComponentModel.Container components = null;

		/// <summary>
		/// Backing field for ShowClose; it starts true to match the close button, which the
		/// designer leaves visible.
		/// </summary>
		protected bool _ShowClose = true;

		[DllImport("user32.dll")] 
		public static extern bool ReleaseCapture();

		[DllImport("user32.dll")] 
		public static extern int SendMessage(IntPtr hWnd, int Msg, int wParam, int lParam);

		/// <summary>
		/// Sending WM_NCLBUTTONDOWN with HTCAPTION makes Windows treat the click as one on a
		/// caption, so the system runs its own window-move loop.
		/// </summary>
		private const int WM_NCLBUTTONDOWN = 0xA1;
		private const int HTCAPTION = 2;
		
		#region ShowClose property
		[Category("Appearance"), Description("Get or set if you want to show the close button.")]
		public bool ShowClose
		{
			get			{ return _ShowClose; }
			set
			{
				// Returning early on an unchanged value avoids a needless repaint.
				if (value == _ShowClose) return;
				_ShowClose = value;
				Close_imageButtonControl.Visible = _ShowClose;
				this.Invalidate();
			}
		}
		#endregion

		public BaseForm()
		{
			InitializeComponent();
			// Runs after InitializeComponent because it moves the controls created there and
			// places them from the real form width.
			ResetTitleControls();
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null)                     
					components.Dispose();
			}
			base.Dispose( disposing );
		}
		
		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(BaseForm));
			this.LeftTopBar_pictureBox = new PictureBox();
			this.RightTopBar_pictureBox = new PictureBox();
			this.CenterTopBar_panel = new Panel();
			this.Title_label = new Label();
			this.Close_imageButtonControl = new ImageButtonControl();
			this.CenterTopBar_panel.SuspendLayout();
			this.SuspendLayout();
			// 
			// LeftTopBar_pictureBox
			// 
			this.LeftTopBar_pictureBox.BackColor = System.Drawing.Color.Transparent;
			this.LeftTopBar_pictureBox.Image = ((System.Drawing.Image)(resources.GetObject("LeftTopBar_pictureBox.Image")));
			this.LeftTopBar_pictureBox.Location = new System.Drawing.Point(0, 0);
			this.LeftTopBar_pictureBox.Name = "LeftTopBar_pictureBox";
			this.LeftTopBar_pictureBox.Size = new System.Drawing.Size(11, 22);
			this.LeftTopBar_pictureBox.SizeMode = PictureBoxSizeMode.AutoSize;
			this.LeftTopBar_pictureBox.TabIndex = 0;
			this.LeftTopBar_pictureBox.TabStop = false;
			this.LeftTopBar_pictureBox.MouseDown += new System.Windows.Forms.MouseEventHandler(this.LeftTopBar_pictureBox_MouseDown);
			// 
			// RightTopBar_pictureBox
			// 
			this.RightTopBar_pictureBox.Anchor = ((AnchorStyles)((AnchorStyles.Top | AnchorStyles.Right)));
			this.RightTopBar_pictureBox.BackColor = System.Drawing.Color.Transparent;
			this.RightTopBar_pictureBox.Image = ((System.Drawing.Image)(resources.GetObject("RightTopBar_pictureBox.Image")));
			this.RightTopBar_pictureBox.Location = new System.Drawing.Point(373, 0);
			this.RightTopBar_pictureBox.Name = "RightTopBar_pictureBox";
			this.RightTopBar_pictureBox.Size = new System.Drawing.Size(11, 22);
			this.RightTopBar_pictureBox.SizeMode = PictureBoxSizeMode.AutoSize;
			this.RightTopBar_pictureBox.TabIndex = 1;
			this.RightTopBar_pictureBox.TabStop = false;
			this.RightTopBar_pictureBox.MouseDown += new System.Windows.Forms.MouseEventHandler(this.RightTopBar_pictureBox_MouseDown);
			// 
			// CenterTopBar_panel
			// 
			this.CenterTopBar_panel.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Left) | AnchorStyles.Right)));
			this.CenterTopBar_panel.BackColor = System.Drawing.Color.Transparent;
			this.CenterTopBar_panel.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("CenterTopBar_panel.BackgroundImage")));
			this.CenterTopBar_panel.Controls.Add(this.Title_label);
			this.CenterTopBar_panel.Location = new System.Drawing.Point(11, 0);
			this.CenterTopBar_panel.Name = "CenterTopBar_panel";
			this.CenterTopBar_panel.Size = new System.Drawing.Size(362, 22);
			this.CenterTopBar_panel.TabIndex = 2;
			this.CenterTopBar_panel.MouseDown += new System.Windows.Forms.MouseEventHandler(this.CenterTopBar_panel_MouseDown);
			// 
			// Title_label
			// 
			this.Title_label.AutoSize = true;
			this.Title_label.Font = new Font("Arial", 9F, FontStyle.Bold, GraphicsUnit.Point, ((Byte)(0)));
			this.Title_label.ForeColor = System.Drawing.Color.FromArgb(((System.Byte)(64)), ((System.Byte)(64)),((System.Byte)(64)));
			this.Title_label.Location = new System.Drawing.Point(0, 3);
			this.Title_label.Name = "Title_label";
			this.Title_label.Size = new System.Drawing.Size(30, 17);
			this.Title_label.TabIndex = 3;
			this.Title_label.Text = "Title";
			this.Title_label.MouseDown += new System.Windows.Forms.MouseEventHandler(this.Title_label_MouseDown);
			// 
			// Close_imageButtonControl
			// 
			this.Close_imageButtonControl.BackColor = System.Drawing.Color.Transparent;
			this.Close_imageButtonControl.Font = new System.Drawing.Font("Microsoft Sans Serif", 11F, System.Drawing.FontStyle.Bold);
			this.Close_imageButtonControl.HoverImage = ((System.Drawing.Image)(resources.GetObject("Close_imageButtonControl.HoverImage")));
			this.Close_imageButtonControl.Location = new System.Drawing.Point(366, 3);
			this.Close_imageButtonControl.Name = "Close_imageButtonControl";
			this.Close_imageButtonControl.NormalImage = ((System.Drawing.Image)(resources.GetObject("Close_imageButtonControl.NormalImage")));
			this.Close_imageButtonControl.PressedImage = ((System.Drawing.Image)(resources.GetObject("Close_imageButtonControl.PressedImage")));
			this.Close_imageButtonControl.Size = new System.Drawing.Size(14, 14);
			this.Close_imageButtonControl.TabIndex = 0;
			this.Close_imageButtonControl.ButtonClick += new ImageButtonControl.ButtonClickHandler(this.Close_imageButtonControl_ButtonClick);
			// 
			// BaseForm
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(191)), ((System.Byte)(191)), ((System.Byte)(191)));
			this.ClientSize = new System.Drawing.Size(384, 280);
			this.Controls.Add(this.Close_imageButtonControl);
			this.Controls.Add(this.CenterTopBar_panel);
			this.Controls.Add(this.RightTopBar_pictureBox);
			this.Controls.Add(this.LeftTopBar_pictureBox);
			this.FormBorderStyle = FormBorderStyle.None;
			this.Name = "BaseForm";
			this.ShowInTaskbar = false;
			this.StartPosition = FormStartPosition.CenterScreen;
			this.Resize += new System.EventHandler(this.BaseForm_Resize);
			this.Load += new System.EventHandler(this.BaseForm_Load);
			this.TextChanged += new System.EventHandler(this.BaseForm_TextChanged);
			this.CenterTopBar_panel.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion
		#region Events Handling
		private void BaseForm_Resize(object sender, System.EventArgs e)
		{
			ResetTitleControls();
		}
		private void CenterTopBar_panel_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			// Only the left button starts a drag; other buttons are ignored.
			if (e.Button != MouseButtons.Left) return;
			MoveWindow();
		}
		private void RightTopBar_pictureBox_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			if (e.Button != MouseButtons.Left) return;
			MoveWindow();
		}
		private void LeftTopBar_pictureBox_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			if (e.Button != MouseButtons.Left) return;
			MoveWindow();
		}
		private void Title_label_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			if (e.Button != MouseButtons.Left) return;
			MoveWindow();
		}
		private void Close_imageButtonControl_ButtonClick(object sender, ButtonClickEventArg arg)
		{
			CloseButtonClick();
		}
		private void BaseForm_TextChanged(object sender, System.EventArgs e)
		{
			Title_label.Text = this.Text;
			// Cuts the text down until the label fits with 10 px to spare. For a 13-character
			// title, i starts at 4, so the first try is 9 characters plus " ...", then 8, and so
			// on. Once i reaches the text length, the label is cleared.
			if (Title_label.Width > CenterTopBar_panel.Width - 10)
			{
				int i = 4;
				while (Title_label.Width > CenterTopBar_panel.Width - 10)
					if (i < this.Text.Length)
						Title_label.Text = this.Text.Substring(0, this.Text.Length - i++) + " ...";
					else Title_label.Text = "";
			}
		}
		private void BaseForm_Load(object sender, System.EventArgs e)
		{
			// Runs on Load, when the form has its final size and the bar images are loaded, so a
			// region built here matches the window.
			SetRegion();
			SetCorrectLanguage();
		}
		#endregion
		private void ResetTitleControls()
		{
			this.LeftTopBar_pictureBox.Location = new Point(0, 0);
			// With the designer width of 384 and 11 px side images, the right image goes to x 373
			// and the centre panel spans x 11 with width 362.
			this.RightTopBar_pictureBox.Location = new Point(this.Width - this.RightTopBar_pictureBox.Width, 0);
			this.CenterTopBar_panel.Location = new Point(this.LeftTopBar_pictureBox.Width, 0);
			this.CenterTopBar_panel.Width = this.Width - this.LeftTopBar_pictureBox.Width - this.RightTopBar_pictureBox.Width;
			this.Close_imageButtonControl.Location = new Point(this.Width - 18, 3);
			// Keeps the close button drawn above the bar pieces it overlaps.
			this.Close_imageButtonControl.BringToFront();
		}
		private void MoveWindow()
		{
			// Frees the mouse capture the clicked control took on mouse-down, so Windows can take
			// over the drag started by the message below.
			ReleaseCapture();
			SendMessage(this.Handle, WM_NCLBUTTONDOWN, HTCAPTION, 0);
		}
		/// <summary>
		/// Virtual so a subclass can replace plain closing, for example by hiding the form.
		/// </summary>
		protected virtual void CloseButtonClick()
		{
			Close();
		}
		protected virtual void SetRegion()
		{
		}
		/// <summary>
		/// Combines the opaque pixels of both side images, the full centre panel rectangle and the
		/// body below the bar into one path. The bar height is taken from the left image. The
		/// caller owns the returned Region.
		/// </summary>
		protected static Region CreateFormRegion(BaseForm frm)
		{
			GraphicsPath path = new GraphicsPath();
			using (GraphicsPath part = CalculateGraphicsPath((Bitmap)frm.LeftTopBar_pictureBox.Image, frm.LeftTopBar_pictureBox.Location)) path.AddPath(part, false);
			using (GraphicsPath part = CalculateGraphicsPath(frm.CenterTopBar_panel.Location, frm.CenterTopBar_panel.Size)) path.AddPath(part, true);
			using (GraphicsPath part = CalculateGraphicsPath((Bitmap)frm.RightTopBar_pictureBox.Image, frm.RightTopBar_pictureBox.Location)) path.AddPath(part, true);
			Rectangle MainRectangle = new Rectangle(0, frm.LeftTopBar_pictureBox.Height, frm.Width, frm.Height - frm.LeftTopBar_pictureBox.Height);
			using (GraphicsPath part = CalculateGraphicsPath(MainRectangle.Location, MainRectangle.Size)) path.AddPath(part, true);
			Region region = new Region(path);
			path.Dispose();
			return region;
		}
		/// <summary>
		/// Scans the bitmap row by row and adds a rectangle one pixel high for each run of pixels
		/// with alpha exactly 255. Pixels with alpha 254 or less count as transparent. For example,
		/// a row with alphas 0, 255, 255, 0 gives a rectangle at location.X+1 with width 2. After a
		/// run, j is set to the pixel that ended it, and the loop increment then steps past that
		/// pixel.
		/// </summary>
		protected static GraphicsPath CalculateGraphicsPath(Bitmap bitmap, Point location)
		{
			GraphicsPath path = new GraphicsPath();
			int XOffset = 0;
			uint opaqueAlpha = 0xFF000000;
			int maxWidth = bitmap.Width;
			int maxHeight = bitmap.Height;
			for(int i=0; i<bitmap.Height;i++)
			{
				XOffset = 0;
				for(int j=0; j<bitmap.Width;j++)
				{
					uint color = (uint)bitmap.GetPixel(j, i).ToArgb() & opaqueAlpha;
					if (color == opaqueAlpha)
					{
						if (j < maxWidth) maxWidth = j;
						if (i < maxHeight) maxHeight = i;
						XOffset = j;
						int x;
						for(x=j; x<bitmap.Width; x++)
						{
							color = (uint)bitmap.GetPixel(x, i).ToArgb() & opaqueAlpha;
							if (color != opaqueAlpha) break;
						}
						path.AddRectangle(new Rectangle(location.X + XOffset, location.Y + i, x - XOffset, 1));
						j = x;
					}
				}
			}
			return path;
		}
		protected static GraphicsPath CalculateGraphicsPath(Point location, Size size)
		{
			GraphicsPath path = new GraphicsPath();
			path.AddRectangle(new Rectangle(location.X, location.Y, size.Width, size.Height));
			return path;
		}
		protected virtual void SetCorrectLanguage()
		{
		}
	}
}
