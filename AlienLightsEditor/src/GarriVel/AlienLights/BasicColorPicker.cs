/*
 * Shows a fixed palette of 24 colors as clickable panels over a rack image, marks the chosen one
 * with a selector frame and raises ApplySelectedColor when the user picks. The constructor builds
 * the designer panels, then SetInitialsSettings creates the color panels into _colorPanels, which
 * ColorList, FindColor and the SelectedColor setter all read. A click on a color panel, or on the
 * frame over the current color, goes through ProcessPanelClick, which moves the frame, stores the
 * color and fires the event. Setting SelectedColor in code moves the frame but fires nothing.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.IO;

namespace GarriVel.AlienLights
{
	/// <summary>
	/// Summary description for BasicColorPicker.
	/// </summary>
	public class BasicColorPicker : System.Windows.Forms.UserControl
	{
		#region Properties

		[Category("Appearance"), Description("Range of colors you can get or set on the SelectedColor property.")]
		public Color[] ColorList
		{
			get 
			{ 
				// Flattened row by row: entries 0 to 11 are the top row and 12 to 23 the bottom
				// row.
				Color[] list = new Color[24];
				for(int i = 0; i < 2; i++)
					for(int j = 0; j < 12; j++)
						list[i * 12 + j] = _colorPanels[i, j].ColorAssociated;
				
				return list; 
			}
		}

		[Category("Appearance"), Description("Get or set the color in the control.")]
		public Color SelectedColor
		{
			get { return _SelectedColor; }
			set 
			{
				// Only RGB is compared, so a value that differs from the current color only in
				// alpha is ignored.
				if(value.R == _SelectedColor.R && value.G == _SelectedColor.G && value.B == _SelectedColor.B)
					return;

				int x = 0, y = 0;

				// A color absent from the palette resets the selection to black and hides the
				// frame rather than keeping the old color.
				if(FindColor(value, out x, out y))
				{
					_SelectedColor = _colorPanels[x, y].ColorAssociated;
					MoveSelectorPanel(_colorPanels[x, y]);
				}
				else
				{
					_SelectedColor = Color.Black;
					Selector_panel.Visible = false;						
				}				
			}
		} 
		#endregion

		#region Events

		public delegate void ApplySelectedColorHandler(object sender, SelectedColorEventArgs e);

		[Category("Behavior"), Description("Event fired when the user select a color.")]
		public event ApplySelectedColorHandler ApplySelectedColor;

		#endregion

		#region Members
		private System.Windows.Forms.Panel Title_panel;
		private System.Windows.Forms.Panel ColorRack_panel;
		private System.Windows.Forms.Panel Selector_panel;

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		/// <summary>
		/// Indexed [row, column] with 2 rows and 12 columns; SetInitialsSettings fills every cell
		/// in the constructor, before any member reads it.
		/// </summary>
		private ColorPanel[,] _colorPanels = new ColorPanel[2,12];

		/// <summary>
		/// This starting value matches no palette entry, so Selector_panel_Click finds nothing
		/// until a color is picked or set.
		/// </summary>
		private Color _SelectedColor = Color.FromArgb(251, 174, 255);
		#endregion

		#region Constructors
		
		public BasicColorPicker()
		{
			// This call is required by the Windows.Forms Designer.
			this.SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.DoubleBuffer, true);//to avoid flickering

			InitializeComponent();
			SetInitialsSettings();			
		}

		#endregion

		#region Dispose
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
		#endregion

		#region Methods

		#region Component Designer code
		/// <summary>
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(BasicColorPicker));
			this.Title_panel = new System.Windows.Forms.Panel();
			this.ColorRack_panel = new System.Windows.Forms.Panel();
			this.Selector_panel = new System.Windows.Forms.Panel();
			this.ColorRack_panel.SuspendLayout();
			this.SuspendLayout();
			// 
			// Title_panel
			// 
			this.Title_panel.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("Title_panel.BackgroundImage")));
			this.Title_panel.Dock = System.Windows.Forms.DockStyle.Top;
			this.Title_panel.Location = new System.Drawing.Point(0, 0);
			this.Title_panel.Name = "Title_panel";
			this.Title_panel.Size = new System.Drawing.Size(918, 17);
			this.Title_panel.TabIndex = 0;
			// 
			// ColorRack_panel
			// 
			this.ColorRack_panel.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("ColorRack_panel.BackgroundImage")));
			this.ColorRack_panel.Controls.Add(this.Selector_panel);
			this.ColorRack_panel.Dock = System.Windows.Forms.DockStyle.Fill;
			this.ColorRack_panel.Location = new System.Drawing.Point(0, 17);
			this.ColorRack_panel.Name = "ColorRack_panel";
			this.ColorRack_panel.Size = new System.Drawing.Size(918, 157);
			this.ColorRack_panel.TabIndex = 1;
			// 
			// Selector_panel
			// 
			this.Selector_panel.BackColor = System.Drawing.Color.Transparent;
			this.Selector_panel.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("Selector_panel.BackgroundImage")));
			this.Selector_panel.Location = new System.Drawing.Point(11, 11);
			this.Selector_panel.Name = "Selector_panel";
			this.Selector_panel.Size = new System.Drawing.Size(63, 63);
			this.Selector_panel.TabIndex = 0;
			// 
			// BasicColorPicker
			// 
			this.Controls.Add(this.ColorRack_panel);
			this.Controls.Add(this.Title_panel);
			this.Name = "BasicColorPicker";
			this.Size = new System.Drawing.Size(918, 174);
			this.Load += new System.EventHandler(this.BasicColorPicker_Load);
			this.ColorRack_panel.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

		#region EventHandler
		private void panel_Click(object sender, System.EventArgs e)
		{
			if(sender == null)
				return;

			ProcessPanelClick((ColorPanel)sender);
		}

		private void Selector_panel_Click(object sender, System.EventArgs e)
		{
			if(sender == null)
				return;
			
			int x = 0, y = 0;

			if(FindColor(_SelectedColor, out x, out y))
				ProcessPanelClick(_colorPanels[x,y]);
		}

		private void BasicColorPicker_Load(object sender, System.EventArgs e)
		{
			// Prefers a localized "Colors" image; otherwise it loads the embedded resource
			// Images.Colors.png scoped to this type's namespace, and if neither exists the
			// designer's title image is kept.
			string imgName = "Colors";
			Image background = LocalizationManager.GetImage(imgName);

			if(background == null)
			{
				imgName			= String.Format("Images.{0}.png", imgName);
				Stream imgStream	= this.GetType().Assembly.GetManifestResourceStream(this.GetType(), imgName);

				if(imgStream != null)
					background  = Image.FromStream(imgStream);
			}
	
			if(background != null)
				Title_panel.BackgroundImage = background;			
		}
		#endregion

		private void SetInitialsSettings()
		{
			Color[,] localColorList = new Color[2, 12] 
				{{Color.FromArgb(255, 255, 255), Color.FromArgb(191, 191, 191), Color.FromArgb(140, 140, 140), Color.FromArgb(255, 255, 62), Color.FromArgb(188, 191, 46), Color.FromArgb(127, 128, 31), Color.FromArgb( 255, 153, 000), Color.FromArgb(191, 114, 000), Color.FromArgb(140, 84, 000), Color.FromArgb(255, 000, 000), Color.FromArgb(186, 000, 000), Color.FromArgb(128, 000, 000)},
				{Color.FromArgb(057, 224, 057), Color.FromArgb(040, 158, 040), Color.FromArgb(026, 102, 026), Color.FromArgb(051, 214, 255), Color.FromArgb( 000, 185, 232), Color.FromArgb( 000, 135, 168), Color.FromArgb( 010, 080, 255), Color.FromArgb( 007, 060, 191), Color.FromArgb( 005, 040, 128), Color.FromArgb( 146, 058, 235), Color.FromArgb( 102, 000, 204), Color.FromArgb( 076, 000, 153)}};
			
			// A decimal X keeps the 75.75-pixel step exact and truncates only when placing:
			// columns start at 14, 89, 165, 241 and so on up to 847, so the last 56-pixel panel
			// ends at 903, inside the 918-pixel rack. Rows sit at Y 15 and 87.
			decimal posX = 14;
			int posY  = 15;
			ColorPanel panel;


			for(int i = 0; i < 12; i++)
			{
				posY  = 15;
				for(int j = 0; j < 2; j++)
				{
					panel = new ColorPanel(new Point((int)posX, posY), 56, 56, localColorList[j, i]);
					// Names follow row then column, for example colorPanel0109 for row 1, column
					// 9.
					panel.Name = string.Format("colorPanel{0:00}{1:00}", j, i);
					panel.Click += new System.EventHandler(this.panel_Click);
					panel.TabStop = false;

					_colorPanels[j, i] = panel;
					this.ColorRack_panel.Controls.Add(panel);

					posY += 72;
				}

				posX += 75.75m;
			}

			Selector_panel.Click += new System.EventHandler(this.Selector_panel_Click);
		}

		private void MoveSelectorPanel(ColorPanel panel)
		{
			Selector_panel.Visible = false;
			Point loc = panel.Location;
			// The 63-pixel frame is shifted 3 left and 4 up so it surrounds the 56-pixel panel.
			loc.Offset(-3, -4);
			Selector_panel.Location = loc;
			Selector_panel.BringToFront();			
			Selector_panel.Visible = true;
		}

		private bool FindColor(Color color, out int row, out int column)
		{
			bool found = false;
			row = -1;
			column = -1;

			// Scans column by column, top row first, and stops at the first panel whose color
			// equals the argument; row and column stay -1 when none does.
			for(int i = 0; i < 12 && !found; i++)
			{
				for(int j = 0; j < 2 && !found; j++)
				{
						found = _colorPanels[j, i].ColorAssociated == color;
						if(found)
						{
							row = j;
							column = i;
						}
				}
			}

			return found;
		}

		private void ProcessPanelClick(ColorPanel panel)
		{
			MoveSelectorPanel(panel);
			_SelectedColor = panel.ColorAssociated;

			// The event carries both the RGB triple and the RGBtoHSV result for the same color.
			if(ApplySelectedColor != null)
			{
				ColorHandler.RGB  rgb = new ColorHandler.RGB(_SelectedColor.R, _SelectedColor.G, _SelectedColor.B);
				SelectedColorEventArgs args = new SelectedColorEventArgs(rgb, ColorHandler.RGBtoHSV(rgb));

				ApplySelectedColor(this, args);
			}
		}
		#endregion
	}
}
