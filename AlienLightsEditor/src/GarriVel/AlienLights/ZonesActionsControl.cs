/*
 * A Windows Forms user control for editing the zones of the theme manager's current visualization
 * and the actions inside each zone. Each model Zone is wrapped in a ZoneActions object, which
 * places its zone button in Zones_panel and its action buttons in Actions_panel, stacked downward
 * from Initpoint. InitData must supply a ThemeManager before Load or RefreshData can build
 * anything. The add and remove handlers change the model (ZoneList, AddNewAction, RemoveAction)
 * and the wrappers together, set IsModified and raise ValuesChanged. UpdateCommands then enables
 * the four buttons against the limits of five zones and six actions per zone.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Data;
using System.Windows.Forms;
using System.Reflection;
using GarriVel.AlienLights.CustomAutoScrollPanel;

namespace GarriVel.AlienLights
{
	public class ZonesActionsControl : System.Windows.Forms.UserControl
	{
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;
        private ImageButtonControl RemoveAction_imageButtonControl;
		private ImageButtonControl AddAction_imageButtonControl;
		private ImageButtonControl RemoveZone_imageButtonControl;
		private ImageButtonControl AddZone_imageButtonControl;
        private System.Windows.Forms.PictureBox Title_pictureBox;
		private System.Windows.Forms.PictureBox BottomDivisor_pictureBox;
        /// <summary>
        /// ZoneActions wrappers in display order. The index of the selected zone decides which
        /// neighbour is selected after a removal.
        /// </summary>
        private ArrayList _ZonesList = new ArrayList();
		private ScrollablePanel Zones_panel;
		private ScrollablePanel Actions_panel;

		private const int YSpace = 0;
		private const int XSpace = 10;
		/// <summary>
		/// Origin of the first zone. Each later zone is placed below the previous one by offsetting
		/// Initpoint by that zone's height.
		/// </summary>
		private const int XInitPoint = 0;
		private const int YInitPoint = 5;

		/// <summary>
		/// ACTIONSMAXIMUM is compared with _ActionsCount, the total across all zones.
		/// ACTIONS_PER_ROW_MAXIMUM is compared with the selected zone's NumberOfActions, so it acts
		/// as the per-zone cap.
		/// </summary>
		private const int ACTIONSMAXIMUM = 60;
		private const int ACTIONS_PER_ROW_MAXIMUM = 6;
		private const int ZONES_MAXIMUM = 5;

		/// <summary>
		/// Returns an empty string when no zone is selected, for example after ClearVisualization
		/// or right after a zone removal.
		/// </summary>
		public string ActiveZone 
		{
			get 
			{
				if ( _CurrentZoneActions != null )
					return _CurrentZoneActions.ZoneName;
				else 
					return "";
			}
		}

		/// <summary>
		/// Total actions in all zones. ReadThemeManager rebuilds it, and the add and remove action
		/// handlers adjust it by one.
		/// </summary>
		private int _ActionsCount = 0;
		private System.Windows.Forms.ContextMenu contextMenu1;
		private System.Windows.Forms.Panel panel1;
		private System.Windows.Forms.PictureBox pictureBoxLateralbar;
		/// <summary>
		/// Largest action count in any single zone. AdjustActionsPanelSpace turns it into a row
		/// count.
		/// </summary>
		private int _MaxNumberAction = 0;
		private int _AppliedActionRows = 1;
		/// <summary>
		/// Next free position for a zone. Point is a struct, so Offset called on this field moves
		/// the field itself.
		/// </summary>
		private System.Drawing.Point Initpoint;
		private ThemeManager _ThemeManager;
		/// <summary>
		/// The selected zone wrapper, or null. Most handlers dereference it.
		/// </summary>
		private ZoneActions _CurrentZoneActions;
		private System.Windows.Forms.PictureBox StretchTitle_pictureBox;
		private System.Windows.Forms.PictureBox pictureBox1;

		#region Events
		[Description("Event fired when the zone button is selected."),Category("Behavior")]
		public event ZoneChangedHandler ZoneChanged;
		#endregion

		#region Events
		[Description("Event fired when any change is done."),Category("Behavior")]
		public event System.EventHandler ValuesChanged;
		#endregion

		public ZonesActionsControl()
		{
			InitializeComponent();

			Zones_panel.ShowScrollBars = true;
			Actions_panel.ShowScrollBars = true;

			Actions_panel.ShowScrollBars = true;

			Zones_panel.EnableAutoScrollHorizontal = true;
			Actions_panel.EnableAutoScrollHorizontal = true;

			Zones_panel.EnableAutoScrollVertical = true;
			Actions_panel.EnableAutoScrollVertical = true;

			// The handler is attached to a static event, so every ZoneActions instance opens the
			// edit form through this control; Dispose detaches it.
			ZoneActions.ZoneDoubleClick += new ZoneActions.ZoneDoubleClickHandler(ShowEditZoneForm);

			// Replaces the designer texts with localized ones. The title image is looked up
			// through LocalizationManager first, then as the embedded resource
			// Images.ZonesActions.png scoped to this type. If neither is found, the designer image
			// stays.
			SetCorrectLanguage();
			string imageName = "ZonesActions";
			Image img = LocalizationManager.GetImage(imageName);
			if (img == null)
			{
				imageName = string.Format("Images.{0}.png", imageName);
				System.IO.Stream imageStream = this.GetType().Assembly.GetManifestResourceStream(this.GetType(), imageName);
				if (imageStream != null) img = Image.FromStream(imageStream);
			}
			if (img != null)
				Title_pictureBox.Image = img;

		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// The static ZoneDoubleClick event holds a delegate referencing this control. It must
			// be detached here, or it would keep the control alive and keep opening forms for it.
			if( disposing )
			{
				ZoneActions.ZoneDoubleClick -= new ZoneActions.ZoneDoubleClickHandler(ShowEditZoneForm);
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
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(ZonesActionsControl));
			this.RemoveAction_imageButtonControl = new ImageButtonControl();
			this.AddAction_imageButtonControl = new ImageButtonControl();
			this.RemoveZone_imageButtonControl = new ImageButtonControl();
			this.AddZone_imageButtonControl = new ImageButtonControl();
			this.Title_pictureBox = new System.Windows.Forms.PictureBox();
			this.BottomDivisor_pictureBox = new System.Windows.Forms.PictureBox();
			this.Zones_panel = new CustomAutoScrollPanel.ScrollablePanel();
			this.Actions_panel = new CustomAutoScrollPanel.ScrollablePanel();
			this.contextMenu1 = new System.Windows.Forms.ContextMenu();
			this.panel1 = new System.Windows.Forms.Panel();
			this.pictureBox1 = new System.Windows.Forms.PictureBox();
			this.pictureBoxLateralbar = new System.Windows.Forms.PictureBox();
			this.StretchTitle_pictureBox = new System.Windows.Forms.PictureBox();
			this.panel1.SuspendLayout();
			this.SuspendLayout();
			// 
			// RemoveAction_imageButtonControl
			// 
			this.RemoveAction_imageButtonControl.BackColor = System.Drawing.Color.Transparent;
			this.RemoveAction_imageButtonControl.ButtonText = "- Remove Action";
			this.RemoveAction_imageButtonControl.DisabledColor = System.Drawing.Color.Gray;
			this.RemoveAction_imageButtonControl.Font = new System.Drawing.Font("Myriad Web Pro", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.RemoveAction_imageButtonControl.Location = new System.Drawing.Point(144, 247);
			this.RemoveAction_imageButtonControl.Name = "RemoveAction_imageButtonControl";
			this.RemoveAction_imageButtonControl.NormalImage = ((System.Drawing.Image)(resources.GetObject("RemoveAction_imageButtonControl.NormalImage")));
			this.RemoveAction_imageButtonControl.OffsetY = 1;
			this.RemoveAction_imageButtonControl.PressedImage = ((System.Drawing.Image)(resources.GetObject("RemoveAction_imageButtonControl.PressedImage")));
			this.RemoveAction_imageButtonControl.Size = new System.Drawing.Size(168, 24);
			this.RemoveAction_imageButtonControl.TabIndex = 4;
			this.RemoveAction_imageButtonControl.Click += new System.EventHandler(this.RemoveAction_imageButtonControl_Click);
			// 
			// AddAction_imageButtonControl
			// 
			this.AddAction_imageButtonControl.BackColor = System.Drawing.Color.Transparent;
			this.AddAction_imageButtonControl.ButtonText = "+ Add Action";
			this.AddAction_imageButtonControl.DisabledColor = System.Drawing.Color.Gray;
			this.AddAction_imageButtonControl.Font = new System.Drawing.Font("Myriad Web Pro", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.AddAction_imageButtonControl.Location = new System.Drawing.Point(144, 224);
			this.AddAction_imageButtonControl.Name = "AddAction_imageButtonControl";
			this.AddAction_imageButtonControl.NormalImage = ((System.Drawing.Image)(resources.GetObject("AddAction_imageButtonControl.NormalImage")));
			this.AddAction_imageButtonControl.OffsetY = 1;
			this.AddAction_imageButtonControl.PressedImage = ((System.Drawing.Image)(resources.GetObject("AddAction_imageButtonControl.PressedImage")));
			this.AddAction_imageButtonControl.Size = new System.Drawing.Size(168, 24);
			this.AddAction_imageButtonControl.TabIndex = 5;
			this.AddAction_imageButtonControl.Click += new System.EventHandler(this.AddAction_imageButtonControl_Click);
			// 
			// RemoveZone_imageButtonControl
			// 
			this.RemoveZone_imageButtonControl.BackColor = System.Drawing.Color.Transparent;
			this.RemoveZone_imageButtonControl.ButtonText = "- Remove Zone";
			this.RemoveZone_imageButtonControl.DisabledColor = System.Drawing.Color.Gray;
			this.RemoveZone_imageButtonControl.Font = new System.Drawing.Font("Myriad Web Pro", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.RemoveZone_imageButtonControl.Location = new System.Drawing.Point(0, 40);
			this.RemoveZone_imageButtonControl.Name = "RemoveZone_imageButtonControl";
			this.RemoveZone_imageButtonControl.NormalImage = ((System.Drawing.Image)(resources.GetObject("RemoveZone_imageButtonControl.NormalImage")));
			this.RemoveZone_imageButtonControl.OffsetY = 1;
			this.RemoveZone_imageButtonControl.PressedImage = ((System.Drawing.Image)(resources.GetObject("RemoveZone_imageButtonControl.PressedImage")));
			this.RemoveZone_imageButtonControl.Size = new System.Drawing.Size(143, 24);
			this.RemoveZone_imageButtonControl.TabIndex = 6;
			this.RemoveZone_imageButtonControl.Click += new System.EventHandler(this.RemoveZone_imageButtonControl_Click);
			// 
			// AddZone_imageButtonControl
			// 
			this.AddZone_imageButtonControl.BackColor = System.Drawing.Color.Transparent;
			this.AddZone_imageButtonControl.ButtonText = "+ Add Zone";
			this.AddZone_imageButtonControl.DisabledColor = System.Drawing.Color.Gray;
			this.AddZone_imageButtonControl.Font = new System.Drawing.Font("Myriad Web Pro", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.AddZone_imageButtonControl.Location = new System.Drawing.Point(0, 17);
			this.AddZone_imageButtonControl.Name = "AddZone_imageButtonControl";
			this.AddZone_imageButtonControl.NormalImage = ((System.Drawing.Image)(resources.GetObject("AddZone_imageButtonControl.NormalImage")));
			this.AddZone_imageButtonControl.OffsetY = 1;
			this.AddZone_imageButtonControl.PressedImage = ((System.Drawing.Image)(resources.GetObject("AddZone_imageButtonControl.PressedImage")));
			this.AddZone_imageButtonControl.Size = new System.Drawing.Size(143, 24);
			this.AddZone_imageButtonControl.TabIndex = 7;
			this.AddZone_imageButtonControl.Click += new System.EventHandler(this.AddZone_imageButtonControl_Click);
			// 
			// Title_pictureBox
			// 
			this.Title_pictureBox.Image = ((System.Drawing.Image)(resources.GetObject("Title_pictureBox.Image")));
			this.Title_pictureBox.Location = new System.Drawing.Point(0, 0);
			this.Title_pictureBox.Name = "Title_pictureBox";
			this.Title_pictureBox.Size = new System.Drawing.Size(740, 17);
			this.Title_pictureBox.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
			this.Title_pictureBox.TabIndex = 9;
			this.Title_pictureBox.TabStop = false;
			// 
			// BottomDivisor_pictureBox
			// 
			this.BottomDivisor_pictureBox.Image = ((System.Drawing.Image)(resources.GetObject("BottomDivisor_pictureBox.Image")));
			this.BottomDivisor_pictureBox.Location = new System.Drawing.Point(143, 227);
			this.BottomDivisor_pictureBox.Name = "BottomDivisor_pictureBox";
			this.BottomDivisor_pictureBox.Size = new System.Drawing.Size(5, 47);
			this.BottomDivisor_pictureBox.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
			this.BottomDivisor_pictureBox.TabIndex = 1;
			this.BottomDivisor_pictureBox.TabStop = false;
			// 
			// Zones_panel
			// 
			this.Zones_panel.AutoScroll = true;
			this.Zones_panel.AutoScrollHorizontalMaximum = 100;
			this.Zones_panel.AutoScrollHorizontalMinimum = 0;
			this.Zones_panel.AutoScrollHPos = 0;
			this.Zones_panel.AutoScrollMargin = new System.Drawing.Size(100, 0);
			this.Zones_panel.AutoScrollVerticalMaximum = 0;
			this.Zones_panel.AutoScrollVerticalMinimum = 0;
			this.Zones_panel.AutoScrollVPos = 0;
			this.Zones_panel.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(43)), ((System.Byte)(43)), ((System.Byte)(43)));
			this.Zones_panel.EnableAutoScrollHorizontal = true;
			this.Zones_panel.EnableAutoScrollVertical = true;
			this.Zones_panel.Location = new System.Drawing.Point(0, 17);
			this.Zones_panel.Name = "Zones_panel";
			this.Zones_panel.Size = new System.Drawing.Size(160, 207);
			this.Zones_panel.TabIndex = 10;
			this.Zones_panel.VisibleAutoScrollHorizontal = true;
			this.Zones_panel.VisibleAutoScrollVertical = true;
			// 
			// Actions_panel
			// 
			this.Actions_panel.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.Actions_panel.AutoScroll = true;
			this.Actions_panel.AutoScrollHorizontalMaximum = 100;
			this.Actions_panel.AutoScrollHorizontalMinimum = 0;
			this.Actions_panel.AutoScrollHPos = 0;
			this.Actions_panel.AutoScrollVerticalMaximum = 0;
			this.Actions_panel.AutoScrollVerticalMinimum = 0;
			this.Actions_panel.AutoScrollVPos = 0;
			this.Actions_panel.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(43)), ((System.Byte)(43)), ((System.Byte)(43)));
			this.Actions_panel.EnableAutoScrollHorizontal = true;
			this.Actions_panel.EnableAutoScrollVertical = true;
			this.Actions_panel.Location = new System.Drawing.Point(147, 17);
			this.Actions_panel.Name = "Actions_panel";
			this.Actions_panel.Size = new System.Drawing.Size(565, 207);
			this.Actions_panel.TabIndex = 11;
			this.Actions_panel.VisibleAutoScrollHorizontal = true;
			this.Actions_panel.VisibleAutoScrollVertical = true;
			this.Actions_panel.ScrollVertical += new System.Windows.Forms.ScrollEventHandler(this.Actions_panel_ScrollVertical);
			// 
			// panel1
			// 
			this.panel1.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(43)), ((System.Byte)(43)), ((System.Byte)(43)));
			this.panel1.Controls.Add(this.AddZone_imageButtonControl);
			this.panel1.Controls.Add(this.RemoveZone_imageButtonControl);
			this.panel1.Controls.Add(this.pictureBox1);
			this.panel1.Location = new System.Drawing.Point(0, 207);
			this.panel1.Name = "panel1";
			this.panel1.Size = new System.Drawing.Size(168, 73);
			this.panel1.TabIndex = 12;
			// 
			// pictureBox1
			// 
			this.pictureBox1.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.pictureBox1.Image = ((System.Drawing.Image)(resources.GetObject("pictureBox1.Image")));
			this.pictureBox1.Location = new System.Drawing.Point(0, 0);
			this.pictureBox1.Name = "pictureBox1";
			this.pictureBox1.Size = new System.Drawing.Size(144, 17);
			this.pictureBox1.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
			this.pictureBox1.TabIndex = 14;
			this.pictureBox1.TabStop = false;
			// 
			// pictureBoxLateralbar
			// 
			this.pictureBoxLateralbar.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Left));
			this.pictureBoxLateralbar.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("pictureBoxLateralbar.BackgroundImage")));
			this.pictureBoxLateralbar.Location = new System.Drawing.Point(143, 16);
			this.pictureBoxLateralbar.Name = "pictureBoxLateralbar";
			this.pictureBoxLateralbar.Size = new System.Drawing.Size(4, 384);
			this.pictureBoxLateralbar.TabIndex = 0;
			this.pictureBoxLateralbar.TabStop = false;
			// 
			// StretchTitle_pictureBox
			// 
			this.StretchTitle_pictureBox.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.StretchTitle_pictureBox.Image = ((System.Drawing.Image)(resources.GetObject("StretchTitle_pictureBox.Image")));
			this.StretchTitle_pictureBox.Location = new System.Drawing.Point(659, 0);
			this.StretchTitle_pictureBox.Name = "StretchTitle_pictureBox";
			this.StretchTitle_pictureBox.Size = new System.Drawing.Size(53, 17);
			this.StretchTitle_pictureBox.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
			this.StretchTitle_pictureBox.TabIndex = 13;
			this.StretchTitle_pictureBox.TabStop = false;
			// 
			// ZonesActionsControl
			// 
			this.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(85)), ((System.Byte)(85)), ((System.Byte)(85)));
			this.Controls.Add(this.StretchTitle_pictureBox);
			this.Controls.Add(this.pictureBoxLateralbar);
			this.Controls.Add(this.Actions_panel);
			this.Controls.Add(this.RemoveAction_imageButtonControl);
			this.Controls.Add(this.AddAction_imageButtonControl);
			this.Controls.Add(this.panel1);
			this.Controls.Add(this.BottomDivisor_pictureBox);
			this.Controls.Add(this.Title_pictureBox);
			this.Controls.Add(this.Zones_panel);
			this.Name = "ZonesActionsControl";
			this.Size = new System.Drawing.Size(712, 272);
			this.Load += new System.EventHandler(this.ZonesActionsControl_Load);
			this.panel1.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// Only stores the manager. Nothing is shown until RefreshData runs, directly or through
		/// Load.
		/// </summary>
		public void InitData(ThemeManager themeManager)
		{
			this._ThemeManager = themeManager;
		}

		public void RefreshData()
		{
            // Clearing first guarantees the panels end up empty and the buttons disabled even when
            // there is no visualization to read.
            ClearVisualization();
			if (_ThemeManager == null || _ThemeManager.CurrentVisualization == null) return; 

			_ActionsCount = 0;

			ReadThemeManager();

			UpdateCommands();
		}

		/// <summary>
		/// Clear's UpdateCommands enables AddZone, because 0 zones is under the limit. The lines
		/// below then turn it off, so after this call all four buttons are disabled until
		/// RefreshData re-runs UpdateCommands.
		/// </summary>
		public void ClearVisualization()
		{
			Clear();
			_ActionsCount = 0;
			_MaxNumberAction = 0;
			_CurrentZoneActions = null;
			AddZone_imageButtonControl.Enabled = false;
			AddAction_imageButtonControl.Enabled = false;
			RemoveZone_imageButtonControl.Enabled = _ZonesList.Count > 0;
			RemoveAction_imageButtonControl.Enabled = _ActionsCount > 0;
		}

		private void Clear()
		{
			// Resetting to 1 makes the next AdjustActionsPanelSpace apply its row count to the
			// newly built zones.
			_AppliedActionRows = 1;
			_ZonesList.Clear();
			Zones_panel.Controls.Clear();
			Actions_panel.Controls.Clear();
			UpdateCommands();
		}

		/// <summary>
		/// Example: zones holding 2, 5 and 1 actions give _ActionsCount 8 and _MaxNumberAction 5,
		/// which AdjustActionsPanelSpace then turns into 2 rows.
		/// </summary>
		private void ReadThemeManager()
		{
			if (_ThemeManager != null && _ThemeManager.CurrentVisualization != null)
			{
				Initpoint = new Point(XInitPoint, YInitPoint);
				foreach (Zone zone in _ThemeManager.CurrentVisualization.ZoneList)
				{
					LoadZoneActions(zone);

					_ActionsCount += zone.ActionList.Count;

					if (_MaxNumberAction < zone.ActionList.Count)
					{
						_MaxNumberAction = zone.ActionList.Count;
					}
				}
				AdjustActionsPanelSpace();
			}
		}

		public void AdjustActionsPanelSpace()
		{
			// Dividing by 3.0 avoids integer division. 5 actions give Ceiling(1.67) = 2 rows,
			// while 3 actions give 1 row and return at once.
			int maxActionRows = Convert.ToInt32(Math.Ceiling(_MaxNumberAction/3.0));
			// _AppliedActionRows remembers the row count already applied to every zone, so an unchanged
			// maximum does no work. Clear resets it to 1, which forces a fresh pass after a reload.
			if (maxActionRows <= 1 || _AppliedActionRows == maxActionRows) return;
			ZoneActions za;
			foreach(object o in _ZonesList)
			{
				za = (ZoneActions) o;
				za.AdjustActionsSpace(maxActionRows);
			}
			_AppliedActionRows = maxActionRows;
		}

		private void LoadZoneActions(Zone zone)
		{
			SuspendLayout();

			// The wrapper receives both panels and the start point, so it creates and places its
			// own controls in them.
			ZoneActions zoneActions = new ZoneActions(zone.Name, zone.Loop, zone.ActionList, this.Zones_panel, this.Actions_panel, Initpoint);
			zoneActions.ValuesChanged += new System.EventHandler(this.zoneActions_ValuesChanged);
			zoneActions.ZoneActionsSelected += new ZoneActions.ZoneActionsSelectedHandler(this.zoneActions_ZoneActionsSelected);
			zoneActions.UpdateLoopValue += new ZoneActions.ZoneActionsSelectedHandler(this.UpdateLoopValue);

			_ZonesList.Add(zoneActions);

			// Moves Initpoint down by this zone's height so the next zone starts directly below
			// it.
			Initpoint.Offset(XInitPoint, zoneActions.GetHeight());

			// Only the first zone loaded is selected automatically.
			if (_ZonesList.Count == 1) zoneActions.Selected = true;
			ResumeLayout();

		}
		private void RefreshZone(ZoneActions zone)
		{
		}
		
		private void SetZoneActionsActive(ZoneActions zone)
		{
		}

		public void AddZone(string zoneName)
		{
			if (_ThemeManager != null && _ThemeManager.CurrentVisualization != null)
			{
				// The new Zone's index is the current ZoneList count. After loading it,
				// Actions_panel is scrolled to its vertical maximum.
				Actions_panel.AutoScrollVPos = 0; 
				Actions_panel.performScrollVertical(new ScrollEventArgs(ScrollEventType.First,0));
				Zone zone = new Zone(zoneName, false, false, _ThemeManager.CurrentVisualization.ZoneList.Count);
				_ThemeManager.CurrentVisualization.ZoneList.Add(zone);
				LoadZoneActions(zone);
				_ThemeManager.IsModified = true;
				// Button states only change at these counts. The first zone enables RemoveZone,
				// and the fifth disables AddZone; counts 2 to 4 leave them as they were.
				if (_ZonesList.Count == 1 || _ZonesList.Count == ZONES_MAXIMUM )
				{
					UpdateCommands();
				}
				Actions_panel.performScrollVertical(new ScrollEventArgs(ScrollEventType.EndScroll, Actions_panel.AutoScrollVerticalMaximum));
			}
		}

		private void EditZone(string zoneName)
		{
			if (_ThemeManager != null && _ThemeManager.CurrentVisualization != null)
			{
				// The model zone is found by the wrapper's old name. The wrapper is therefore
				// renamed only afterwards, since looking it up by the new name would find nothing.
				_ThemeManager.CurrentVisualization.ZoneList[_CurrentZoneActions.ZoneName].Name = zoneName;
				_CurrentZoneActions._ZoneButton.ButtonText = zoneName;
				_CurrentZoneActions.ZoneName = zoneName;
				_ThemeManager.IsModified = true;

				if ( ValuesChanged != null )
					ValuesChanged(null,null);
			}
		}

		private void ShowEditZoneForm (object sender, EventArgs args)
		{
			// Opens the zone form in edit mode with the double-clicked button's name. Its ZoneAdd
			// event applies the new name through EditZone.
			AddZoneForm form = new AddZoneForm(this._ThemeManager, AddZoneForm.EditMode.Edit, ZONES_MAXIMUM, ((ImageButtonZone)sender).ZoneName);
			form.ZoneAdd += new AddZoneForm.ZoneAddHandler(this.EditZone);
			form.ShowDialog();
		}

		private void ZonesActionsControl_Load(object sender, System.EventArgs e)
		{
			// Nothing is built without a manager or in Basic mode.
			if (_ThemeManager == null || _ThemeManager.ThemeMode == WorkingMode.Basic) return;
			RefreshData();
		}

		private void UpdateLoopValue(object sender, ZoneSelectedEventArg arg)
		{
			if (sender != null)
			{
				_ThemeManager.IsModified = true;
				// A null sender keeps the current zone as it is. The call only copies arg.Loop
				// into the model zone and raises ZoneChanged.
				zoneActions_ZoneActionsSelected(null, arg);
				if ( ValuesChanged != null )
					ValuesChanged(null,null);
			}
		}

		private void zoneActions_ZoneActionsSelected(object sender, ZoneSelectedEventArg arg)
		{
			// Deselection notices are ignored. Only the zone becoming selected does any work.
			if (!arg.Selected) return;
			// With a real sender, the previous zone is deselected and the sender becomes current.
			if (sender != null && _CurrentZoneActions != null && _CurrentZoneActions.Selected) _CurrentZoneActions.Selected = false; 
			if (sender != null) _CurrentZoneActions = (ZoneActions)sender;
			UpdateCommands();
			// The model zone is looked up by name. If it is missing, the lookup gives null and an
			// error message replaces the Loop update.
			Zone zone = _ThemeManager.CurrentVisualization.ZoneList[_CurrentZoneActions.ZoneName];
			if (zone != null)
			{
				zone.Loop = arg.Loop;
			}
			else
			{
				string error = LocalizationManager.GetString("ReviewThemeError", "Please Review Theme.");
				MsgBox.Show(error);
			}
			if (ZoneChanged != null)
			{
				if (arg.Selected)
					ZoneChanged(this._CurrentZoneActions.ZoneName);
			}
		}

		private void zoneActions_ValuesChanged(object sender, System.EventArgs e)
		{
			// Forwards the change with this control as sender, after marking the theme modified.
			_ThemeManager.IsModified = true;
			if ( ValuesChanged != null )
				ValuesChanged(this, e);
		}

		private void Actions_panel_ScrollHorizontal(object sender, ScrollEventArgs e)
		{
		}

		/// <summary>
		/// Keeps Zones_panel vertically in step with Actions_panel. For thumb drags, the new
		/// position is copied explicitly before the event is forwarded.
		/// </summary>
		private void Actions_panel_ScrollVertical(object sender, ScrollEventArgs e)
		{
			if (e.Type == ScrollEventType.ThumbPosition || e.Type == ScrollEventType.ThumbTrack)
			{
				Zones_panel.AutoScrollVPos = e.NewValue;
			}
			Zones_panel.performScrollVertical(e);
		}

		private void AddAction_imageButtonControl_Click(object sender, System.EventArgs e)
		{
			string error = "";
			// The total limit is checked before the per-zone one. The dereference relies on
			// UpdateCommands enabling this button only while a zone is current.
			if (_ActionsCount < ACTIONSMAXIMUM)
			{
				if(this._CurrentZoneActions.NumberOfActions < ACTIONS_PER_ROW_MAXIMUM)
				{
					AddAction();
				}
				else
				{
					error = LocalizationManager.GetString("MaxActionsPerZoneReachedError", "Sorry, new Actions cannot be created, you have already reached the maximum number of Actions per Zones allowed.");
					MsgBox.Show(error, MsgBoxButtons.Ok, MsgBoxIcon.Exclamation);
				}
			}
			else
			{
				error = LocalizationManager.GetString("TotalMaxActionsReachedError", "Sorry, new Actions cannot be created, you have already reached the maximum number of Actions allowed.");
				MsgBox.Show(error, MsgBoxButtons.Ok ,MsgBoxIcon.Exclamation);
			}
		}

		private void AddAction()
		{
			if (_CurrentZoneActions != null) 
			{
				Action action = new Action();
				ActionForm form = new ActionForm(action, ActionForm.EditMode.New);
				if (DialogResult.OK == form.ShowDialog())
				{
					Actions_panel.performScrollHorizontal(new ScrollEventArgs(ScrollEventType.First,0));
					// Pulse and SetColor get a black second color before the model builds its own
					// Action from type, colors and motion. That returned Action, not the form's
					// one, is what the wrapper shows.
					if(action.Type == Action.ActionType.Pulse || action.Type == Action.ActionType.SetColor) 
						action.Color2 = Color.Black.ToArgb();
					Action newAction = _ThemeManager.CurrentVisualization.AddNewAction(_CurrentZoneActions.ZoneName, action.Type, Color.FromArgb(action.Color1), Color.FromArgb(action.Color2), action.Motion);
					ImageButtonAction ibAction = _CurrentZoneActions.AddAction(newAction);
					ibAction.Selected = true;
					_ActionsCount++;
					RemoveAction_imageButtonControl.Enabled = true;
					// Button states change only at 1 action, which enables RemoveAction, and at 6,
					// which disables AddAction.
					if(_CurrentZoneActions.NumberOfActions == 1 || _CurrentZoneActions.NumberOfActions == ACTIONS_PER_ROW_MAXIMUM)
						UpdateCommands();
					// to refresh the preview
					if ( ValuesChanged != null )
						ValuesChanged(null,null);
					// When this zone becomes the largest, the row count is recomputed for every
					// zone.
					if(_MaxNumberAction < _CurrentZoneActions.NumberOfActions)
					{
						_MaxNumberAction = _CurrentZoneActions.NumberOfActions;
						AdjustActionsPanelSpace();
					}
				}
			}
		}

		private void RemoveAction_imageButtonControl_Click(object sender, System.EventArgs e)
		{
			if (_CurrentZoneActions != null && _CurrentZoneActions._CurrentActionButton != null)
			{
				string message = LocalizationManager.GetString("RemoveActionQuestion", "Are you sure you want to remove this Action?");
				if (MsgBox.Show(message, MsgBoxButtons.YesNo, MsgBoxIcon.Question) == DialogResult.Yes)
				{
					// The model entry is removed using the selected button's Action before the
					// wrapper drops that button.
					_ThemeManager.CurrentVisualization.RemoveAction(_CurrentZoneActions.ZoneName, _CurrentZoneActions._CurrentActionButton.Action);
					_CurrentZoneActions.RemoveAction();
					_ActionsCount--;
					// Any count under six re-enables AddAction, and a count of zero disables
					// RemoveAction.
					if(_CurrentZoneActions.NumberOfActions < ACTIONS_PER_ROW_MAXIMUM)
						UpdateCommands();
					if(_CurrentZoneActions.NumberOfActions == 0)
						_CurrentZoneActions.Loop = false;
					if ( ValuesChanged != null )
						ValuesChanged(null,null);
				}
			}
		}

		private void AddZone_imageButtonControl_Click(object sender, System.EventArgs e)
		{
			if (_ZonesList.Count <= ZONES_MAXIMUM)
			{
				// The form receives the zone limit. Its ZoneAdd event creates the zone through
				// AddZone.
				AddZoneForm form = new AddZoneForm(this._ThemeManager, AddZoneForm.EditMode.New, ZONES_MAXIMUM);
				form.ZoneAdd += new AddZoneForm.ZoneAddHandler(this.AddZone);
				form.ShowDialog();
			}
			else
				UpdateCommands();

		}

		private void RemoveZone_imageButtonControl_Click(object sender, System.EventArgs e)
		{
			// Gives -1 when no zone is current, so the handler does nothing.
			int zoneIndex = _ZonesList.IndexOf(_CurrentZoneActions);
			if (zoneIndex != -1)
			{
				string message = LocalizationManager.GetString("RemoveItemQuestion", "Are you sure you want to remove '{0}'?");
				if (MsgBox.Show(string.Format(message, _CurrentZoneActions.ZoneName), MsgBoxButtons.YesNo, MsgBoxIcon.Question) == DialogResult.Yes)
				{
					Actions_panel.performScrollVertical(new ScrollEventArgs(ScrollEventType.First,0));
					Actions_panel.performScrollHorizontal(new ScrollEventArgs(ScrollEventType.First,0));
					_ThemeManager.CurrentVisualization.ZoneList.Remove(_CurrentZoneActions.ZoneName);
					// True only when the list held a single zone.
					bool wasOnlyZone = zoneIndex == 0 && (_ZonesList.Count == zoneIndex + 1);
					_CurrentZoneActions.Clear();
					_ZonesList.Remove(_CurrentZoneActions);
					// Remaining zones are laid out again from the origin. Example: removing B from
					// A, B, C (index 1) relocates A and C, then selects index 0, which is A.
					Initpoint = new Point(XInitPoint, YInitPoint);
					if (!wasOnlyZone)
					{
						RelocateZoneActions();
						if(_ZonesList.Count < ZONES_MAXIMUM)
							UpdateCommands();
					}
					else
					{
						UpdateCommands();
					}
					// Cleared before a neighbour is selected, so if that selection reaches
					// zoneActions_ZoneActionsSelected it does not try to deselect the removed
					// wrapper.
					_CurrentZoneActions = null;
					if (_ZonesList.Count > 0)
					{
						ZoneActions zoneActions = null;
						// Removing index 0 selects the zone that moved into index 0. Any other
						// removal selects the zone just above it.
						zoneActions = (ZoneActions)_ZonesList[(zoneIndex == 0) ? zoneIndex : zoneIndex - 1];
						zoneActions.Selected = true;
					}
					_ThemeManager.IsModified = true;
					if ( ValuesChanged != null )
						ValuesChanged(null,null);
				}
			}
		}

		/// <summary>
		/// Uses Initpoint as reset by the caller and leaves a 5-pixel gap between zones. Initpoint
		/// ends below the last zone, which is where AddZone places the next one.
		/// </summary>
		private void RelocateZoneActions()
		{
			SuspendLayout();
			foreach(object o in _ZonesList)
			{
				ZoneActions zoneActions = (ZoneActions)o;
				zoneActions.Relocate(Initpoint);
				Initpoint.Offset(XInitPoint, 5 + zoneActions.GetHeight());
			}
			ResumeLayout();
		}

		private void UpdateCommands()
		{
			// Example: 2 zones with the current one holding 6 actions enables AddZone, RemoveZone
			// and RemoveAction, and disables AddAction.
			bool hasZones = _ZonesList.Count > 0;
			bool hasActions = (_CurrentZoneActions != null && _CurrentZoneActions.NumberOfActions > 0);
			bool NextAction = (_CurrentZoneActions != null && hasZones && _CurrentZoneActions.NumberOfActions < ACTIONS_PER_ROW_MAXIMUM);
			bool NextZone = _ZonesList.Count < ZONES_MAXIMUM;

			AddZone_imageButtonControl.Enabled		= NextZone;
			RemoveZone_imageButtonControl.Enabled	= hasZones;
			AddAction_imageButtonControl.Enabled	= NextAction;
			RemoveAction_imageButtonControl.Enabled	= hasZones && hasActions;  
		}

		private void SetCorrectLanguage()
		{
			// Each key falls back to the given English text when no translation is found.
			RemoveAction_imageButtonControl.ButtonText	= LocalizationManager.GetString("RemoveAction", "- Remove Action");
			AddAction_imageButtonControl.ButtonText	= LocalizationManager.GetString("AddAction", "+ Add Action");
			RemoveZone_imageButtonControl.ButtonText	= LocalizationManager.GetString("RemoveZone", "- Remove Zone");
			AddZone_imageButtonControl.ButtonText	= LocalizationManager.GetString("AddZone", "+ Add Zone");

		}
	}
}
