/*
 * Shows the current visualization's zones as a grid of selectable buttons and lets a colour be
 * applied either to the active zone or to all zones. InitData supplies the ThemeManager whose
 * CurrentVisualization is the model; AddZone, RemoveZone and RefreshData change that model and the
 * buttons together. Button selection flows through ImageButtonZoneList, whose ActiveZoneChanged is
 * raised again here as ZoneChanged. The "all" check box switches that list into group-selection
 * mode, and Columns sets the control's width and the grid's column count.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace GarriVel.AlienLights
{
    /// <summary>
    /// Summary description for ZoneControl.
    /// </summary>
    public class ZoneControl : UserControl
    {

        #region Constants

        private const int BUTTON_WIDTH = 148;
        private const int SEPARATOR    = 6;

        #endregion

        #region Private Members

        private Container components  = null;
        private ImageButtonZoneList _zoneButtonList = new ImageButtonZoneList();
        private Panel panelZoneButton;
        private ThemeManager _themeManager;
        private int _columns;
        private Panel ZonesTitle_panel;
        private ImageCheckBox checkBoxSelect;
        private Label All_label;

        #endregion

        #region Events Management

        public event ZoneChangedHandler ZoneChanged = null;
        public event ZoneRemovedHandler ZoneRemoved = null;

        #endregion

        #region Internal Properties

        /// <summary>
        /// Returns an empty string when there is no active button.
        /// </summary>
        public string ActiveZone
        {
            get
            {
                return ((this._zoneButtonList.ActiveZone == null) ?  "" : this._zoneButtonList.ActiveZone.ZoneName);
            }
        }

        public int Columns
        {
            get
            {
                return this._columns;
            }

            set
            {
                // Non-positive values are ignored. The width is 6 + columns × 154, so 3 columns
                // give 468.
                if (value > 0)
                {
                    this._columns = value;
                    this.Width = SEPARATOR + this._columns * (BUTTON_WIDTH + SEPARATOR);
                }
            }
        }

        #endregion

        #region Constructors and Destructors

        public ZoneControl()
        {
            ///
            /// Required for Windows Form Designer support
            ///
            InitializeComponent();

            // A localized image is preferred. Otherwise the embedded resource built from the same
            // name is used, and if neither exists the designer background stays.
            string resourceName = "Zones";
            Image image = LocalizationManager.GetImage(resourceName);

            if (image == null)
            {
                resourceName = string.Format( "Images.{0}.png", resourceName);

                // Read embeded file for the other images
                System.IO.Stream stream = this.GetType().Assembly.GetManifestResourceStream(this.GetType(), resourceName);

                if (stream != null)
                    image = Image.FromStream(stream);
            }

            if (image != null)
            {
                this.ZonesTitle_panel.BackgroundImage = image;
            }

            ///
            /// Default size 
            ///
            this.Columns = 1;

            // This is the list used from here on. NotifyActiveChange is hooked to it so that
            // ActiveZoneChanged reaches listeners as ZoneChanged.
            this._zoneButtonList = new ImageButtonZoneList();
            this._zoneButtonList.ActiveZoneChanged +=  new ImageButtonZoneList.ActiveZoneChangedHandler(this.NotifyActiveChange);

            SetCorrectLanguage();
        }

        public ZoneControl(int columns) : this()
        {
            // Goes through the setter, so the width fits the columns and a non-positive value
            // keeps the one-column default.
            this.Columns = columns;
        }

        protected override void Dispose( bool disposing )
        {
            if( disposing )
            {
                if( components != null )
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        #endregion

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ZoneControl));
            this.panelZoneButton = new System.Windows.Forms.Panel();
            this.ZonesTitle_panel = new System.Windows.Forms.Panel();
            this.All_label = new System.Windows.Forms.Label();
            this.checkBoxSelect = new GarriVel.AlienLights.ImageCheckBox();
            this.ZonesTitle_panel.SuspendLayout();
            this.SuspendLayout();
            // 
            // panelZoneButton
            // 
            this.panelZoneButton.AutoScroll = true;
            this.panelZoneButton.BackColor = System.Drawing.SystemColors.Control;
            this.panelZoneButton.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("panelZoneButton.BackgroundImage")));
            this.panelZoneButton.Location = new System.Drawing.Point(0, 16);
            this.panelZoneButton.Name = "panelZoneButton";
            this.panelZoneButton.Size = new System.Drawing.Size(918, 44);
            this.panelZoneButton.TabIndex = 6;
            // 
            // ZonesTitle_panel
            // 
            this.ZonesTitle_panel.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("ZonesTitle_panel.BackgroundImage")));
            this.ZonesTitle_panel.Controls.Add(this.All_label);
            this.ZonesTitle_panel.Controls.Add(this.checkBoxSelect);
            this.ZonesTitle_panel.Dock = System.Windows.Forms.DockStyle.Top;
            this.ZonesTitle_panel.Location = new System.Drawing.Point(0, 0);
            this.ZonesTitle_panel.Name = "ZonesTitle_panel";
            this.ZonesTitle_panel.Size = new System.Drawing.Size(918, 17);
            this.ZonesTitle_panel.TabIndex = 7;
            // 
            // All_label
            // 
            this.All_label.AutoSize = true;
            this.All_label.BackColor = System.Drawing.Color.Transparent;
            this.All_label.Font = new System.Drawing.Font("Myriad Web Pro", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.All_label.ForeColor = System.Drawing.SystemColors.ActiveCaptionText;
            this.All_label.Location = new System.Drawing.Point(875, 1);
            this.All_label.Name = "All_label";
            this.All_label.Size = new System.Drawing.Size(27, 14);
            this.All_label.TabIndex = 1;
            this.All_label.Text = "ALL";
            // 
            // checkBoxSelect
            // 
            this.checkBoxSelect.CheckedImage = global::GarriVel.AlienLights.Properties.Resources.sqrCheckbox_On;
            this.checkBoxSelect.Location = new System.Drawing.Point(859, 2);
            this.checkBoxSelect.Name = "checkBoxSelect";
            this.checkBoxSelect.NormalImage = global::GarriVel.AlienLights.Properties.Resources.sqrCheckbox_Off;
            this.checkBoxSelect.Size = new System.Drawing.Size(12, 12);
            this.checkBoxSelect.TabIndex = 0;
            this.checkBoxSelect.CheckedChanged += new System.EventHandler(this.checkBoxSelect_CheckedChanged);
            // 
            // ZoneControl
            // 
            this.Controls.Add(this.ZonesTitle_panel);
            this.Controls.Add(this.panelZoneButton);
            this.Name = "ZoneControl";
            this.Size = new System.Drawing.Size(918, 60);
            this.ZonesTitle_panel.ResumeLayout(false);
            this.ZonesTitle_panel.PerformLayout();
            this.ResumeLayout(false);

        }
        #endregion

        private void SetCorrectLanguage()
        {
            All_label.Text = LocalizationManager.GetString("ALL", "All");
        }

        public void SetActiveZone(string zoneName)
        {
            this._zoneButtonList.SetActiveButtonZone(zoneName);
        }

        /// <summary>
        /// Must run before AddZone or RemoveZone, which use the ThemeManager without a null check;
        /// RefreshData simply returns early without it.
        /// </summary>
        public void InitData(ThemeManager themeManager)
        {
            this._themeManager = themeManager;
        }


        private void NotifyActiveChange(string zoneName)
        {
            if (this.ZoneChanged != null)
                this.ZoneChanged(zoneName);
        }

        /// <summary>
        /// The new zone's number is its 1-based position: with 2 buttons already present it gets 3.
        /// The model entry is added before its button, which starts black.
        /// </summary>
        public void AddZone( string ZoneName)
        {
            Zone zone = new Zone( ZoneName, false, false, this._zoneButtonList.Count + 1);
            this._themeManager.CurrentVisualization.ZoneList.Add(zone);

            AddButton( ZoneName, this.panelZoneButton, Color.Black);
        }

        /// <summary>
        /// Removes the zone from the model by name, then removes the active button, then raises
        /// ZoneRemoved.
        /// </summary>
        private void RemoveZone( string ZoneName)
        {
            this._themeManager.CurrentVisualization.ZoneList.Remove( ZoneName);
            RemoveButton( ZoneName);

            if (this.ZoneRemoved != null)
            {
                this.ZoneRemoved();
            }

        }
        private void AddButton( string zoneName, Control parent, Color clr)
        {

            ImageButtonZone buttonZone = new ImageButtonZone( parent, "Images.Zone Button_Base.png",
                                        "Images.Zone Button_Selector.png",
                                        "Images.Zone Button_Pressed.png",
                                        "Images.Zone Button_MO.png",
                                        "", "Images.Zone Button_Overlay.png",
                                        zoneName,
                                        0, 0, clr);
			// Selection events go straight to the list, which tracks the active button.
			buttonZone.ButtonSelected+=new GarriVel.AlienLights.ImageButtonControl.ButtonSelectedHandler(this._zoneButtonList.SetActiveButtonZone);

            // Scrolling is reset so the computed location is relative to the panel's unscrolled
            // origin.
            panelZoneButton.AutoScrollPosition = new Point(0, 0);
            // The free width is split into columns+1 equal gaps. For a 918-wide panel with 3
            // columns of 148-wide buttons, (918−444)/4=118. The fifth button (Count 4) lands at
            // row 1, column 1, with x=118+266=384 and y=6+(height+6).
            int separationH = (parent.Width - (this._columns * buttonZone.Width)) / (this._columns+1);
            
            int column = 0;
            int row = 0;
            
            row = this._zoneButtonList.Count / this._columns;
            column = (this._zoneButtonList.Count % this._columns);

            int x = separationH + column*(buttonZone.Width + separationH);
            int y = SEPARATOR + row*(buttonZone.Height + SEPARATOR);

            buttonZone.Location = new Point( x, y);
            // Location is computed before Add, so Count is the new button's index; the first
            // button added becomes active.
            this._zoneButtonList.Add( buttonZone);
            
            if (this._zoneButtonList.Count == 1)
                this._zoneButtonList.SetActiveButtonZone(buttonZone);
        }

        private void RelocateZoneButtons( Control parent)
        {
            if (this._zoneButtonList.Count > 0)
            {
                int index = 0;
                ImageButtonZone bZone = (ImageButtonZone)this._zoneButtonList[index];
                
                // The gap uses BUTTON_WIDTH, while each step uses the button's own Width. After a
                // removal every button moves to the slot of its new index, and the first button is
                // selected again.
                int separationH = (parent.Width - (this._columns * BUTTON_WIDTH)) / (this._columns+1);

                for (index = 0; index < this._zoneButtonList.Count; index++)
                {
                    bZone = (ImageButtonZone)this._zoneButtonList[index];

                    int row    = index / this._columns;
                    int column = index % this._columns;

                    int x = separationH + column*(bZone.Width + separationH);
                    int y = SEPARATOR + row*(bZone.Height + SEPARATOR);

                    bZone.Location = new Point( x, y);
                    
                    if (index == 0)
                        this._zoneButtonList.SetActiveButtonZone(bZone);
                }
            }
        }

        private void RemoveButton( string zoneName)
        {
            // Removes whichever button is active. After relocation the first remaining button is
            // selected, and the removed button is disposed last.
            ImageButtonZone zone = this._zoneButtonList.ActiveZone;
            this._zoneButtonList.Remove( zone);
            panelZoneButton.AutoScrollPosition = new Point(0, 0);
            
            RelocateZoneButtons( this.panelZoneButton);
            
            zone.Dispose();
        }

        public void SetColorToCurrentZone( Color color)
        {
            if ((this._themeManager != null) && (this._themeManager.CurrentVisualization != null))
            {
                // Without "all" checked only the active zone is coloured; with no button there is
                // no active zone and nothing is coloured.
                if ( !this.checkBoxSelect.Checked)
                {
                    if (this._zoneButtonList.ActiveZone == null)
                        return;
                    // The model is updated first, then the button, so both show the same colour;
                    // the action is a SetColor with an empty second colour.
                    this._themeManager.CurrentVisualization.SetZoneActionColor(this._zoneButtonList.ActiveZone.ZoneName,
                                                                                0, Action.ActionType.SetColor,
                                                                                color, Color.Empty);

                    this._zoneButtonList.ActiveZone.Color = color;
                }
                else
                {
                    // With "all" checked, every zone gets the colour, both in the model and on its
                    // button.
                    foreach( ImageButtonZone btnZone in this._zoneButtonList)
                    {
                        this._themeManager.CurrentVisualization.SetZoneActionColor(btnZone.ZoneName,
                                                                                    0, Action.ActionType.SetColor,
                                                                                    color, Color.Empty);
                        btnZone.Color = color;
                    }
                }
            }
        }

        /// <summary>
        /// Rebuilds all buttons from the model. Each button takes the colour of its zone's first
        /// action (Color1 read as ARGB), or black when the zone has no actions.
        /// </summary>
        public void RefreshData()
        {
            if (this._themeManager == null)
                return;

            CleanZoneButtonList();
            if (this._themeManager.CurrentVisualization != null)
            {
                foreach (Zone zone in this._themeManager.CurrentVisualization.ZoneList)
                {
                    Color c = zone.ActionList.Count > 0 ? Color.FromArgb(((Action)(zone.ActionList[0])).Color1) : Color.Black;
                    AddButton(zone.Name, this.panelZoneButton, c);
                }
            }
        }

        private void CleanZoneButtonList()
        {
            // Buttons are taken off the panel and disposed before the list is cleared, which also
            // drops the active reference.
            this.panelZoneButton.Controls.Clear();
            foreach (ImageButtonZone btnZone in this._zoneButtonList)
                btnZone.Dispose();
            this._zoneButtonList.Clear();

            // Unchecking leaves group mode. The list is already empty by then, so any deselect
            // pass this triggers has no buttons to touch.
            this.checkBoxSelect.Checked = false;
        }

        private void checkBoxSelect_CheckedChanged(object sender, EventArgs e)
        {
            // Enable/Disable select all.
            if (checkBoxSelect.Checked)
            {
                // AllSelected is set before the loop, so while it is true the list's handler keeps
                // the current active button and raises no ZoneChanged. Selecting all and
                // deselecting all both skip the active button.
                this._zoneButtonList.AllSelected = true;
                this._zoneButtonList.SelectAllButtonZones();
            }
            else
            {
                this._zoneButtonList.AllSelected = false;
                this._zoneButtonList.DeselectAllButtonZones();
            }
        }
    }
}
