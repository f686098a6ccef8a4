/*
 * Collects a zone name in a dialog that serves either to add zones or to edit one. The
 * constructors set the mode, which picks the title and button captions, and then store the zone
 * limit. The mode also decides whether Accept hooks CloseEditDialog. Typing enables Accept only
 * for non-blank text. On Accept, a name that passes the current visualization's ZoneList check is
 * raised through ZoneAdd, and then the field is cleared.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace GarriVel.AlienLights
{
	/// <summary>
	/// Summary description for AddZoneForm.
	/// </summary>
	public class AddZoneForm : BaseDialogForm
	{
		#region Properties
		public string ZoneName
		{
			get { return edtName.Text; }
		}
		#endregion

		#region Events
		public delegate void ZoneAddHandler(string zoneName);
		 /// <summary>
		 /// Subscribers receive the trimmed name. The close check later reads ZoneList.Count after
		 /// this event, so it sees only additions that the subscribers made.
		 /// </summary>
		 public event ZoneAddHandler ZoneAdd;
		#endregion

		#region Members
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.Windows.Forms.Label lblName;
		private System.Windows.Forms.TextBox edtName;
		private ThemeManager themeManager;

		private System.ComponentModel.Container components = null;
		/// <summary>
		/// The constructor always replaces this default with its maxZonesQty argument.
		/// </summary>
		private int m_maxZonesQty = 5;
		#endregion

		#region Constructors
		public AddZoneForm(ThemeManager themeManager, EditMode mode, int maxZonesQty)
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
			this.themeManager = themeManager;
			SetMode(mode);
			m_maxZonesQty	= maxZonesQty;
		}

		public AddZoneForm(ThemeManager themeManager ,EditMode mode, int maxZonesQty, string editName):this(themeManager, mode, maxZonesQty)
		{			
			// Runs after SetMode. Setting the text fires edtName_TextChanged, so a non-blank
			// editName enables Accept.
			edtName.Text = editName;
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

		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(AddZoneForm));
			this.edtName = new System.Windows.Forms.TextBox();
			this.lblName = new System.Windows.Forms.Label();
			this.SuspendLayout();
			// 
			// Cancel_imageButtonControl
			// 
			this.Cancel_imageButtonControl.ButtonText = "Done";
			this.Cancel_imageButtonControl.Font = new System.Drawing.Font("Myriad Web Pro", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.Cancel_imageButtonControl.Location = new System.Drawing.Point(167, 59);
			this.Cancel_imageButtonControl.Name = "Cancel_imageButtonControl";
			// 
			// Accept_imageButtonControl
			// 
			this.Accept_imageButtonControl.ButtonText = "Add";
			this.Accept_imageButtonControl.DisabledImage = ((System.Drawing.Image)(resources.GetObject("Accept_imageButtonControl.DisabledImage")));
			this.Accept_imageButtonControl.Font = new System.Drawing.Font("Myriad Web Pro", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.Accept_imageButtonControl.Location = new System.Drawing.Point(86, 59);
			this.Accept_imageButtonControl.Name = "Accept_imageButtonControl";
			// 
			// LeftTopBar_pictureBox
			// 
			this.LeftTopBar_pictureBox.Name = "LeftTopBar_pictureBox";
			// 
			// RightTopBar_pictureBox
			// 
			this.RightTopBar_pictureBox.Location = new System.Drawing.Point(237, 0);
			this.RightTopBar_pictureBox.Name = "RightTopBar_pictureBox";
			// 
			// CenterTopBar_panel
			// 
			this.CenterTopBar_panel.Name = "CenterTopBar_panel";
			this.CenterTopBar_panel.Size = new System.Drawing.Size(226, 22);
			// 
			// Close_imageButtonControl
			// 
			this.Close_imageButtonControl.Location = new System.Drawing.Point(230, 3);
			this.Close_imageButtonControl.Name = "Close_imageButtonControl";
			// 
			// edtName
			// 
			this.edtName.Location = new System.Drawing.Point(81, 34);
			this.edtName.Name = "edtName";
			this.edtName.Size = new System.Drawing.Size(155, 20);
			this.edtName.TabIndex = 0;
			this.edtName.TextChanged += new System.EventHandler(this.edtName_TextChanged);
			// 
			// lblName
			// 
			this.lblName.AutoSize = true;
			this.lblName.Location = new System.Drawing.Point(13, 36);
			this.lblName.Name = "lblName";
			this.lblName.Size = new System.Drawing.Size(66, 16);
			this.lblName.TabIndex = 1;
			this.lblName.Text = "Zone Name:";
			// 
			// AddZoneForm
			// 
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(248, 96);
			this.Controls.Add(this.lblName);
			this.Controls.Add(this.edtName);
			this.Name = "AddZoneForm";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "New Zone";
			this.Controls.SetChildIndex(this.edtName, 0);
			this.Controls.SetChildIndex(this.lblName, 0);
			this.Controls.SetChildIndex(this.LeftTopBar_pictureBox, 0);
			this.Controls.SetChildIndex(this.RightTopBar_pictureBox, 0);
			this.Controls.SetChildIndex(this.CenterTopBar_panel, 0);
			this.Controls.SetChildIndex(this.Cancel_imageButtonControl, 0);
			this.Controls.SetChildIndex(this.Accept_imageButtonControl, 0);
			this.Controls.SetChildIndex(this.Close_imageButtonControl, 0);
			this.ResumeLayout(false);

		}
		#endregion
		#endregion

		private void edtName_TextChanged(object sender, System.EventArgs e)
		{
			// Whitespace-only text such as "  " disables Accept.
			Accept_imageButtonControl.Enabled = (edtName.Text.Trim() != "");
		}

		protected override void SetRegion()
		{
			this.Region		= CreateFormRegion(this);
		}

		protected override void AcceptButtonClick()
		{
			if(edtName.Text.TrimEnd().Length == 0)
				return;

			// The untrimmed text is validated, while ZoneAdd gets it trimmed: " Red " is checked
			// as typed and raised as "Red".
			if(themeManager.CurrentVisualization.ZoneList.ValidateZoneName(edtName.Text))
			{
				if(ZoneAdd != null)
					ZoneAdd(edtName.Text.Trim());
				
				edtName.Clear();

				// The dialog stays open for more zones and closes only when the count reaches
				// exactly the maximum.
				if(themeManager.CurrentVisualization.ZoneList.Count == m_maxZonesQty)
					Close();
			}
			else
				edtName.Text = "";
			
		}

		public void SetMode(EditMode mode)
		{
			// The enum name is the lookup key and the fallback, so Edit yields "Edit Zone" without
			// resources.
			string title = LocalizationManager.GetString(mode.ToString(), mode.ToString());
			this.Text = title + " " + LocalizationManager.GetString("Zone", "Zone");
			
			if(mode == EditMode.New)
			{
				Accept_imageButtonControl.ButtonText		= LocalizationManager.GetString("Add", "Add");
				Cancel_imageButtonControl.ButtonText	= LocalizationManager.GetString("Done", "Done");
			}
			else
			{
				Accept_imageButtonControl.ButtonText		= LocalizationManager.GetString("Ok", "Ok");
				Cancel_imageButtonControl.ButtonText	= LocalizationManager.GetString("Cancel", "Cancel");
				// In edit mode Accept also closes through CloseEditDialog, in addition to
				// AcceptButtonClick.
				Accept_imageButtonControl.Click		+= new EventHandler(CloseEditDialog);
			}
		}

		private void CloseEditDialog(object sender, EventArgs e)
		{
			if(themeManager.CurrentVisualization.ZoneList.ValidateZoneName(edtName.Text))
				Close();
		}
        
		public enum EditMode
		{
			New = 0, 
			Edit
		}

		protected override void SetCorrectLanguage()
		{
			lblName.Text = LocalizationManager.GetString("ZoneName", "Zone Name") + ":";
		}

	}
}
