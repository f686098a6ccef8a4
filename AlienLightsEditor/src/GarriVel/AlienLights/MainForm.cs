using System;
using System.Collections.Generic;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using System.Data;
using System.Reflection;
using System.IO;
using Microsoft.Win32;
using GarriVel.Utilities;

using GarriVel.AlienLights.Data;

namespace GarriVel.AlienLights
{
    /// <summary>
    /// Implements the GUI for the AlienFX Editor.
    /// </summary>
    public class MainForm : System.Windows.Forms.Form
    {
        #region Emuns

        /// <summary>
        /// The indexer of the parent nodes of the tree.
        /// </summary>
        private enum BranchType
        {
            /// <summary>
            /// System State branch.
            /// </summary>
            System_State,
            /// <summary>
            /// System events branch.
            /// </summary>
            System_Events,
            /// <summary>
            /// Applications branch.
            /// </summary>
            Applications
        }

        /// <summary>
        /// Describes the editable type of the application.
        /// </summary>
        public enum EditableState
        {
            /// <summary>
            /// The theme is in read only mode.
            /// </summary>
            ThemeReadOnly,
            /// <summary>
            /// The application is in read only mode.
            /// </summary>
            AppReadOnly,
            /// <summary>
            /// The application and the theme are not marked as read only.
            /// </summary>
            Editable
        }

        #endregion

        #region Helper structures

        /// <summary>
        /// Structure used to setup the tree.
        /// </summary>
        private struct Branch
        {
            /// <summary>
            /// The <see cref="BranchType"/> value for the branch.
            /// </summary>
            public BranchType type;
            /// <summary>
            /// The array of children for the branch.
            /// </summary>
            public int[] indexList;

            /// <summary>
            /// Pairs a top-level tree node type with indexes into the names of
            /// Visualizations.VisualizationType; LoadVisualizationTreeViewFromStructure reads
            /// indexList for every branch except Applications, whose children come from the loaded
            /// theme instead.
            /// </summary>
            public Branch(BranchType type, int[] indexList)
            {
                this.type = type;
                this.indexList = indexList;
            }
        }

        private delegate void FrameAction();

        #endregion

        #region Private Member Variables

        /// <summary>
        /// The visualization type value indicating an application visualization.
        /// </summary>
        private const int TYPE_APPLICATION = (int)Visualizations.VisualizationType.Application;
        /// <summary>
        /// The index value indication the node is the "Applications" node in relation to other tree nodes.
        /// </summary>
        private const int NODE_APPLICATION = (int)BranchType.Applications;

        /// <summary>
        /// The array that holds the structure of the nodes of the tree.
        /// </summary>
        private Branch[] branchArray;

        /// <summary>
        /// Datatable holding the frames of the current visualization.
        /// </summary>
        private DataTable datatableFrames = new DataTable("FramesByZone");
        /// <summary>
        /// Datatable holding the leds of the current visualization.
        /// </summary>
        private DataTable datatableLeds = new DataTable("LedsByZone");

        /// <summary>
        /// Path the registry names as the user's active theme, filled by LoadData and replaced by
        /// SetAsActiveTheme; SaveTheme and SaveThemeAs compare it with ThemeManager.ThemeFileName
        /// to decide whether the named event must be set after writing.
        /// </summary>
        private string m_ActiveThemeFile = "";
        /// <summary>
        /// Empty unless SetThemeToOpen was called before Load; when set, LoadData opens this file
        /// instead of the registry's active theme.
        /// </summary>
        private string m_ThemeToOpen = "";

        private System.ComponentModel.IContainer components;
        private TreeView treeViewVisualizations;
        private ThemeManager themeManager;
        /// <summary>
        /// Starts as Editable in LoadMainForm. AppReadOnly, set by LoadSystemLeds, is never cleared
        /// during the run because OpenTheme leaves it alone and New Theme refuses to run in it;
        /// ThemeReadOnly is cleared by opening a compatible theme or by New Theme.
        /// </summary>
        private EditableState editableState;

        private ZoneLedMapControl zoneLedMapControl;

        private bool m_loading_data = false;

        /// <summary>
        /// Localized link opened by Check For Update, with a built-in fallback when no translation
        /// exists; it is passed to Process.Start unchanged.
        /// </summary>
        private string m_UpdatePath = LocalizationManager.GetString("URLSupport", "http://support.example/");

        #endregion


        /// <summary>
        /// Menu bar whose events InitMenu wires to the MenuControl_ handlers below; UpdateEnable,
        /// SelectMode and CreateNewTheme push enable, view and checkbox state back into it.
        /// </summary>
        public MainMenuControl MenuControl;

        /// <summary>
        /// Its pages are named "&lt;WorkingMode&gt;_uiTabPage"; SelectMode builds that name from a
        /// mode and Mode_uiTab_Deselecting cuts it back at the first underscore, so renaming a page
        /// breaks both.
        /// </summary>
        private TabControl Mode_uiTab;
        private TabPage Basic_uiTabPage;
        private TabPage Advanced_uiTabPage;
        private BasicColorPicker BasicColorPickerControl;
        private ZoneControl zoneControl;
        private Panel BasicBottom_panel;
        private ImageButtonControl AddAplication_imageButtonControl;
        private ImageButtonControl RemoveApplication_imageButtonControl;
        private ImageButtonControl BasicApply_imageButtonCustom;
        private ImageButtonControl BasicSaveAs_imageButtonCustom;
        private ImageButtonControl BasicSave_imageButtonCustom;
        private Panel AdvanceBottom_panel;
        private ImageButtonControl AdvancePreview_imageButtonControl;
        private ImageButtonControl AdvanceSaveAs_imageButtonControl;
        private ImageButtonControl AdvanceSave_imageButtonControl;
        private ImageButtonControl AdvanceApply_imageButtonControl;
        private ZonesActionsControl zonesActionsControl;
        private PictureBox Views_pictureBox;
        private PictureBox pictureBox1;
        private PictureBox EventsTitle_pictureBox;


        #region Constructor

        /// <summary>
        /// Constructor for the MainForm.
        /// </summary>
        public MainForm()
        {
            // The designer controls must exist before anything below touches them, so this call
            // comes first.
            InitializeComponent();

            // Settings are loaded before InitMenu reads Mode, ShowWorkingModeDialog and Language
            // from them.
            ApplicationSettings.InitSettings();
            themeManager = ThemeManager.GetInstance();

            // Hands the shared ThemeManager to the LED map; no theme is loaded yet, that happens
            // in the Load event.
            InitZoneLedMap();

            InitMenu();

            // Selects the Advanced tab at start; OpenTheme and CreateNewTheme later switch to the
            // theme's own mode through SelectMode.
            Init_ModeTab();

            // Migrates old registry keys before the Load event reads the active theme;
            // GetActiveTheme runs the same migration again on every call.
            UpgradeRegister();
        }

        #endregion


        #region Windows Form Designer generated code
        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose( bool disposing )
        {
            // Only the designer container is released here, and only on the explicit Dispose path,
            // not from a finalizer.
            if( disposing )
            {
                if(components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose( disposing );
        }

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MainForm));
            this.Mode_uiTab = new System.Windows.Forms.TabControl();
            this.Basic_uiTabPage = new System.Windows.Forms.TabPage();
            this.BasicBottom_panel = new System.Windows.Forms.Panel();
            this.zoneControl = new ZoneControl();
            this.BasicColorPickerControl = new BasicColorPicker();
            this.Advanced_uiTabPage = new System.Windows.Forms.TabPage();
            this.EventsTitle_pictureBox = new System.Windows.Forms.PictureBox();
            this.pictureBox1 = new System.Windows.Forms.PictureBox();
            this.AdvanceBottom_panel = new System.Windows.Forms.Panel();
            this.AdvanceSaveAs_imageButtonControl = new ImageButtonControl();
            this.AdvanceSave_imageButtonControl = new ImageButtonControl();
            this.AdvanceApply_imageButtonControl = new ImageButtonControl();
            this.AdvancePreview_imageButtonControl = new ImageButtonControl();
            this.treeViewVisualizations = new System.Windows.Forms.TreeView();
            this.Views_pictureBox = new System.Windows.Forms.PictureBox();
            this.BasicSaveAs_imageButtonCustom = new ImageButtonControl();
            this.BasicSave_imageButtonCustom = new ImageButtonControl();
            this.BasicApply_imageButtonCustom = new ImageButtonControl();
            this.zonesActionsControl = new ZonesActionsControl();
            this.AddAplication_imageButtonControl = new ImageButtonControl();
            this.RemoveApplication_imageButtonControl = new ImageButtonControl();
            this.zoneLedMapControl = new ZoneLedMapControl();
            this.MenuControl = new MainMenuControl();
            this.Mode_uiTab.SuspendLayout();
            this.Basic_uiTabPage.SuspendLayout();
            this.BasicBottom_panel.SuspendLayout();
            this.Advanced_uiTabPage.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.EventsTitle_pictureBox)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
            this.AdvanceBottom_panel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.Views_pictureBox)).BeginInit();
            this.SuspendLayout();
            // 
            // treeViewVisualizations
            // 
            this.treeViewVisualizations.BackColor = System.Drawing.Color.Black;
            this.treeViewVisualizations.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.treeViewVisualizations.ForeColor = System.Drawing.Color.White;
            this.treeViewVisualizations.FullRowSelect = true;
            this.treeViewVisualizations.HideSelection = false;
            this.treeViewVisualizations.Location = new System.Drawing.Point(0, 17);
            this.treeViewVisualizations.Name = "treeViewVisualizations";
            this.treeViewVisualizations.Size = new System.Drawing.Size(168, 188);
            this.treeViewVisualizations.TabIndex = 1;
            this.treeViewVisualizations.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.treeViewVisualizations_AfterSelect);
            // 
            // Mode_uiTab
            // 
            this.Mode_uiTab.Controls.Add(this.Basic_uiTabPage);
            this.Mode_uiTab.Controls.Add(this.Advanced_uiTabPage);
            this.Mode_uiTab.Location = new System.Drawing.Point(-4, 368);
            this.Mode_uiTab.Margin = new System.Windows.Forms.Padding(0);
            this.Mode_uiTab.Name = "Mode_uiTab";
            this.Mode_uiTab.SelectedIndex = 0;
            this.Mode_uiTab.Size = new System.Drawing.Size(939, 302);
            this.Mode_uiTab.TabIndex = 30;
            this.Mode_uiTab.Deselecting += new System.Windows.Forms.TabControlCancelEventHandler(this.Mode_uiTab_Deselecting);
            // 
            // Basic_uiTabPage
            // 
            this.Basic_uiTabPage.BackColor = System.Drawing.Color.FromArgb(85, 85, 85);
            this.Basic_uiTabPage.Controls.Add(this.BasicBottom_panel);
            this.Basic_uiTabPage.Controls.Add(this.zoneControl);
            this.Basic_uiTabPage.Controls.Add(this.BasicColorPickerControl);
            this.Basic_uiTabPage.Location = new System.Drawing.Point(4, 27);
            this.Basic_uiTabPage.Margin = new System.Windows.Forms.Padding(0);
            this.Basic_uiTabPage.Name = "Basic_uiTabPage";
            this.Basic_uiTabPage.Size = new System.Drawing.Size(931, 271);
            this.Basic_uiTabPage.TabIndex = 0;
            this.Basic_uiTabPage.Text = "basic";
            // 
            // BasicBottom_panel
            // 
            this.BasicBottom_panel.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("BasicBottom_panel.BackgroundImage")));
            this.BasicBottom_panel.Controls.Add(this.BasicSaveAs_imageButtonCustom);
            this.BasicBottom_panel.Controls.Add(this.BasicSave_imageButtonCustom);
            this.BasicBottom_panel.Controls.Add(this.BasicApply_imageButtonCustom);
            this.BasicBottom_panel.Location = new System.Drawing.Point(0, 231);
            this.BasicBottom_panel.Margin = new System.Windows.Forms.Padding(0);
            this.BasicBottom_panel.Name = "BasicBottom_panel";
            this.BasicBottom_panel.Size = new System.Drawing.Size(918, 38);
            this.BasicBottom_panel.TabIndex = 5;
            // 
            // zoneControl
            // 
            this.zoneControl.Columns = 5;
            this.zoneControl.Location = new System.Drawing.Point(0, 0);
            this.zoneControl.Name = "zoneControl";
            this.zoneControl.Size = new System.Drawing.Size(918, 60);
            this.zoneControl.TabIndex = 3;
            // 
            // BasicColorPickerControl
            // 
            this.BasicColorPickerControl.Location = new System.Drawing.Point(0, 60);
            this.BasicColorPickerControl.Name = "BasicColorPickerControl";
            this.BasicColorPickerControl.SelectedColor = System.Drawing.Color.FromArgb(((int)(((byte)(251)))), ((int)(((byte)(174)))), ((int)(((byte)(255)))));
            this.BasicColorPickerControl.Size = new System.Drawing.Size(918, 172);
            this.BasicColorPickerControl.TabIndex = 1;
            this.BasicColorPickerControl.ApplySelectedColor += new BasicColorPicker.ApplySelectedColorHandler(this.BasicColorPickerControl_ApplySelectedColor);
            // 
            // Advanced_uiTabPage
            // 
            this.Advanced_uiTabPage.BackColor = System.Drawing.Color.FromArgb(85, 85, 85);
            this.Advanced_uiTabPage.Controls.Add(this.EventsTitle_pictureBox);
            this.Advanced_uiTabPage.Controls.Add(this.pictureBox1);
            this.Advanced_uiTabPage.Controls.Add(this.AdvanceBottom_panel);
            this.Advanced_uiTabPage.Controls.Add(this.treeViewVisualizations);
            this.Advanced_uiTabPage.Controls.Add(this.zonesActionsControl);
            this.Advanced_uiTabPage.Controls.Add(this.AddAplication_imageButtonControl);
            this.Advanced_uiTabPage.Controls.Add(this.RemoveApplication_imageButtonControl);
            this.Advanced_uiTabPage.Location = new System.Drawing.Point(4, 27);
            this.Advanced_uiTabPage.Margin = new System.Windows.Forms.Padding(0);
            this.Advanced_uiTabPage.Name = "Advanced_uiTabPage";
            this.Advanced_uiTabPage.Size = new System.Drawing.Size(931, 271);
            this.Advanced_uiTabPage.TabIndex = 1;
            this.Advanced_uiTabPage.Text = "advanced";
            this.Advanced_uiTabPage.Visible = false;
            // 
            // EventsTitle_pictureBox
            // 
            this.EventsTitle_pictureBox.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("EventsTitle_pictureBox.BackgroundImage")));
            this.EventsTitle_pictureBox.Location = new System.Drawing.Point(0, -1);
            this.EventsTitle_pictureBox.Name = "EventsTitle_pictureBox";
            this.EventsTitle_pictureBox.Size = new System.Drawing.Size(168, 17);
            this.EventsTitle_pictureBox.TabIndex = 32;
            this.EventsTitle_pictureBox.TabStop = false;
            // 
            // pictureBox1
            // 
            this.pictureBox1.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.pictureBox1.Image = ((System.Drawing.Image)(resources.GetObject("pictureBox1.Image")));
            this.pictureBox1.Location = new System.Drawing.Point(0, 206);
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.Size = new System.Drawing.Size(168, 17);
            this.pictureBox1.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
            this.pictureBox1.TabIndex = 31;
            this.pictureBox1.TabStop = false;
            // 
            // AdvanceBottom_panel
            // 
            this.AdvanceBottom_panel.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("AdvanceBottom_panel.BackgroundImage")));
            this.AdvanceBottom_panel.Controls.Add(this.AdvanceSaveAs_imageButtonControl);
            this.AdvanceBottom_panel.Controls.Add(this.AdvanceSave_imageButtonControl);
            this.AdvanceBottom_panel.Controls.Add(this.AdvanceApply_imageButtonControl);
            this.AdvanceBottom_panel.Controls.Add(this.AdvancePreview_imageButtonControl);
            this.AdvanceBottom_panel.Location = new System.Drawing.Point(483, 224);
            this.AdvanceBottom_panel.Name = "AdvanceBottom_panel";
            this.AdvanceBottom_panel.Size = new System.Drawing.Size(435, 47);
            this.AdvanceBottom_panel.TabIndex = 30;
            // 
            // AdvanceSaveAs_imageButtonControl
            // 
            this.AdvanceSaveAs_imageButtonControl.BackColor = System.Drawing.Color.Transparent;
            this.AdvanceSaveAs_imageButtonControl.ButtonText = "Save As";
            this.AdvanceSaveAs_imageButtonControl.DisabledColor = System.Drawing.Color.Gray;
            this.AdvanceSaveAs_imageButtonControl.DisabledImage = ((System.Drawing.Image)(resources.GetObject("AdvanceSaveAs_imageButtonControl.DisabledImage")));
            this.AdvanceSaveAs_imageButtonControl.Font = new System.Drawing.Font("Myriad Web Pro", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.AdvanceSaveAs_imageButtonControl.HoverImage = ((System.Drawing.Image)(resources.GetObject("AdvanceSaveAs_imageButtonControl.HoverImage")));
            this.AdvanceSaveAs_imageButtonControl.Location = new System.Drawing.Point(324, 4);
            this.AdvanceSaveAs_imageButtonControl.Name = "AdvanceSaveAs_imageButtonControl";
            this.AdvanceSaveAs_imageButtonControl.NormalImage = ((System.Drawing.Image)(resources.GetObject("AdvanceSaveAs_imageButtonControl.NormalImage")));
            this.AdvanceSaveAs_imageButtonControl.OffsetY = 1;
            this.AdvanceSaveAs_imageButtonControl.PressedImage = ((System.Drawing.Image)(resources.GetObject("AdvanceSaveAs_imageButtonControl.PressedImage")));
            this.AdvanceSaveAs_imageButtonControl.Size = new System.Drawing.Size(120, 37);
            this.AdvanceSaveAs_imageButtonControl.TabIndex = 9;
            this.AdvanceSaveAs_imageButtonControl.Click += new System.EventHandler(this.SaveAs_imageButtonControl_Click);
            // 
            // AdvanceSave_imageButtonControl
            // 
            this.AdvanceSave_imageButtonControl.BackColor = System.Drawing.Color.Transparent;
            this.AdvanceSave_imageButtonControl.ButtonText = "Save";
            this.AdvanceSave_imageButtonControl.DisabledColor = System.Drawing.Color.Gray;
            this.AdvanceSave_imageButtonControl.DisabledImage = ((System.Drawing.Image)(resources.GetObject("AdvanceSave_imageButtonControl.DisabledImage")));
            this.AdvanceSave_imageButtonControl.Font = new System.Drawing.Font("Myriad Web Pro", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.AdvanceSave_imageButtonControl.HoverImage = ((System.Drawing.Image)(resources.GetObject("AdvanceSave_imageButtonControl.HoverImage")));
            this.AdvanceSave_imageButtonControl.Location = new System.Drawing.Point(215, 4);
            this.AdvanceSave_imageButtonControl.Name = "AdvanceSave_imageButtonControl";
            this.AdvanceSave_imageButtonControl.NormalImage = ((System.Drawing.Image)(resources.GetObject("AdvanceSave_imageButtonControl.NormalImage")));
            this.AdvanceSave_imageButtonControl.OffsetY = 1;
            this.AdvanceSave_imageButtonControl.PressedImage = ((System.Drawing.Image)(resources.GetObject("AdvanceSave_imageButtonControl.PressedImage")));
            this.AdvanceSave_imageButtonControl.Size = new System.Drawing.Size(115, 37);
            this.AdvanceSave_imageButtonControl.TabIndex = 8;
            this.AdvanceSave_imageButtonControl.Click += new System.EventHandler(this.Save_imageButtonControl_Click);
            // 
            // AdvanceApply_imageButtonControl
            // 
            this.AdvanceApply_imageButtonControl.BackColor = System.Drawing.Color.Transparent;
            this.AdvanceApply_imageButtonControl.ButtonText = "Apply";
            this.AdvanceApply_imageButtonControl.DisabledColor = System.Drawing.Color.Gray;
            this.AdvanceApply_imageButtonControl.DisabledImage = ((System.Drawing.Image)(resources.GetObject("AdvanceApply_imageButtonControl.DisabledImage")));
            this.AdvanceApply_imageButtonControl.Font = new System.Drawing.Font("Myriad Web Pro", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.AdvanceApply_imageButtonControl.HoverImage = ((System.Drawing.Image)(resources.GetObject("AdvanceApply_imageButtonControl.HoverImage")));
            this.AdvanceApply_imageButtonControl.Location = new System.Drawing.Point(106, 4);
            this.AdvanceApply_imageButtonControl.Name = "AdvanceApply_imageButtonControl";
            this.AdvanceApply_imageButtonControl.NormalImage = ((System.Drawing.Image)(resources.GetObject("AdvanceApply_imageButtonControl.NormalImage")));
            this.AdvanceApply_imageButtonControl.OffsetY = 1;
            this.AdvanceApply_imageButtonControl.PressedImage = ((System.Drawing.Image)(resources.GetObject("AdvanceApply_imageButtonControl.PressedImage")));
            this.AdvanceApply_imageButtonControl.Size = new System.Drawing.Size(115, 37);
            this.AdvanceApply_imageButtonControl.TabIndex = 7;
            this.AdvanceApply_imageButtonControl.Click += new System.EventHandler(this.Apply_imageButtonControl_Click);
            // 
            // AdvancePreview_imageButtonControl
            // 
            this.AdvancePreview_imageButtonControl.BackColor = System.Drawing.Color.Transparent;
            this.AdvancePreview_imageButtonControl.ButtonText = "Preview";
            this.AdvancePreview_imageButtonControl.DisabledColor = System.Drawing.Color.Gray;
            this.AdvancePreview_imageButtonControl.DisabledImage = ((System.Drawing.Image)(resources.GetObject("AdvancePreview_imageButtonControl.DisabledImage")));
            this.AdvancePreview_imageButtonControl.Font = new System.Drawing.Font("Myriad Web Pro", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.AdvancePreview_imageButtonControl.HoverImage = ((System.Drawing.Image)(resources.GetObject("AdvancePreview_imageButtonControl.HoverImage")));
            this.AdvancePreview_imageButtonControl.Location = new System.Drawing.Point(-2, 4);
            this.AdvancePreview_imageButtonControl.Name = "AdvancePreview_imageButtonControl";
            this.AdvancePreview_imageButtonControl.NormalImage = ((System.Drawing.Image)(resources.GetObject("AdvancePreview_imageButtonControl.NormalImage")));
            this.AdvancePreview_imageButtonControl.OffsetY = 1;
            this.AdvancePreview_imageButtonControl.PressedImage = ((System.Drawing.Image)(resources.GetObject("AdvancePreview_imageButtonControl.PressedImage")));
            this.AdvancePreview_imageButtonControl.Size = new System.Drawing.Size(115, 37);
            this.AdvancePreview_imageButtonControl.TabIndex = 10;
            this.AdvancePreview_imageButtonControl.Click += new System.EventHandler(this.Preview_imageButtonControl_Click);
            // 
            // Views_pictureBox
            // 
            this.Views_pictureBox.Image = ((System.Drawing.Image)(resources.GetObject("Views_pictureBox.Image")));
            this.Views_pictureBox.Location = new System.Drawing.Point(0, 22);
            this.Views_pictureBox.Name = "Views_pictureBox";
            this.Views_pictureBox.Size = new System.Drawing.Size(918, 17);
            this.Views_pictureBox.TabIndex = 29;
            this.Views_pictureBox.TabStop = false;
            // 
            // BasicSaveAs_imageButtonCustom
            // 
            this.BasicSaveAs_imageButtonCustom.BackColor = System.Drawing.Color.Transparent;
            this.BasicSaveAs_imageButtonCustom.ButtonText = "Save As";
            this.BasicSaveAs_imageButtonCustom.DisabledColor = System.Drawing.Color.Gray;
            this.BasicSaveAs_imageButtonCustom.DisabledImage = ((System.Drawing.Image)(resources.GetObject("BasicSaveAs_imageButtonCustom.DisabledImage")));
            this.BasicSaveAs_imageButtonCustom.Font = new System.Drawing.Font("Myriad Web Pro", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.BasicSaveAs_imageButtonCustom.HoverImage = ((System.Drawing.Image)(resources.GetObject("BasicSaveAs_imageButtonCustom.HoverImage")));
            this.BasicSaveAs_imageButtonCustom.Location = new System.Drawing.Point(514, 0);
            this.BasicSaveAs_imageButtonCustom.Name = "BasicSaveAs_imageButtonCustom";
            this.BasicSaveAs_imageButtonCustom.NormalImage = ((System.Drawing.Image)(resources.GetObject("BasicSaveAs_imageButtonCustom.NormalImage")));
            this.BasicSaveAs_imageButtonCustom.PressedImage = ((System.Drawing.Image)(resources.GetObject("BasicSaveAs_imageButtonCustom.PressedImage")));
            this.BasicSaveAs_imageButtonCustom.Size = new System.Drawing.Size(120, 35);
            this.BasicSaveAs_imageButtonCustom.TabIndex = 6;
            this.BasicSaveAs_imageButtonCustom.Click += new System.EventHandler(this.SaveAs_imageButtonControl_Click);
            // 
            // BasicSave_imageButtonCustom
            // 
            this.BasicSave_imageButtonCustom.BackColor = System.Drawing.Color.Transparent;
            this.BasicSave_imageButtonCustom.ButtonText = "Save";
            this.BasicSave_imageButtonCustom.DisabledColor = System.Drawing.Color.Gray;
            this.BasicSave_imageButtonCustom.DisabledImage = ((System.Drawing.Image)(resources.GetObject("BasicSave_imageButtonCustom.DisabledImage")));
            this.BasicSave_imageButtonCustom.Font = new System.Drawing.Font("Myriad Web Pro", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.BasicSave_imageButtonCustom.HoverImage = ((System.Drawing.Image)(resources.GetObject("BasicSave_imageButtonCustom.HoverImage")));
            this.BasicSave_imageButtonCustom.Location = new System.Drawing.Point(399, 0);
            this.BasicSave_imageButtonCustom.Name = "BasicSave_imageButtonCustom";
            this.BasicSave_imageButtonCustom.NormalImage = ((System.Drawing.Image)(resources.GetObject("BasicSave_imageButtonCustom.NormalImage")));
            this.BasicSave_imageButtonCustom.PressedImage = ((System.Drawing.Image)(resources.GetObject("BasicSave_imageButtonCustom.PressedImage")));
            this.BasicSave_imageButtonCustom.Size = new System.Drawing.Size(115, 37);
            this.BasicSave_imageButtonCustom.TabIndex = 5;
            this.BasicSave_imageButtonCustom.Click += new System.EventHandler(this.Save_imageButtonControl_Click);
            // 
            // BasicApply_imageButtonCustom
            // 
            this.BasicApply_imageButtonCustom.BackColor = System.Drawing.Color.Transparent;
            this.BasicApply_imageButtonCustom.ButtonText = "Apply";
            this.BasicApply_imageButtonCustom.DisabledColor = System.Drawing.Color.Gray;
            this.BasicApply_imageButtonCustom.DisabledImage = ((System.Drawing.Image)(resources.GetObject("BasicApply_imageButtonCustom.DisabledImage")));
            this.BasicApply_imageButtonCustom.Font = new System.Drawing.Font("Myriad Web Pro", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.BasicApply_imageButtonCustom.HoverImage = ((System.Drawing.Image)(resources.GetObject("BasicApply_imageButtonCustom.HoverImage")));
            this.BasicApply_imageButtonCustom.Location = new System.Drawing.Point(284, 0);
            this.BasicApply_imageButtonCustom.Name = "BasicApply_imageButtonCustom";
            this.BasicApply_imageButtonCustom.NormalImage = ((System.Drawing.Image)(resources.GetObject("BasicApply_imageButtonCustom.NormalImage")));
            this.BasicApply_imageButtonCustom.PressedImage = ((System.Drawing.Image)(resources.GetObject("BasicApply_imageButtonCustom.PressedImage")));
            this.BasicApply_imageButtonCustom.Size = new System.Drawing.Size(115, 37);
            this.BasicApply_imageButtonCustom.TabIndex = 4;
            this.BasicApply_imageButtonCustom.Click += new System.EventHandler(this.Apply_imageButtonControl_Click);
            // 
            // zonesActionsControl
            // 
            this.zonesActionsControl.BackColor = System.Drawing.Color.FromArgb(85, 85, 85);
            this.zonesActionsControl.Location = new System.Drawing.Point(171, -1);
            this.zonesActionsControl.Name = "zonesActionsControl";
            this.zonesActionsControl.Size = new System.Drawing.Size(747, 274);
            this.zonesActionsControl.TabIndex = 27;
            this.zonesActionsControl.ZoneChanged += new ZoneChangedHandler(this.zonesActionsControl_ZoneChanged);
            this.zonesActionsControl.ValuesChanged += new System.EventHandler(this.zonesActionsControl_ValuesChanged);
            // 
            // AddAplication_imageButtonControl
            // 
            this.AddAplication_imageButtonControl.BackColor = System.Drawing.Color.Transparent;
            this.AddAplication_imageButtonControl.ButtonText = "+ Add Application";
            this.AddAplication_imageButtonControl.DisabledColor = System.Drawing.Color.Gray;
            this.AddAplication_imageButtonControl.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.AddAplication_imageButtonControl.Location = new System.Drawing.Point(0, 223);
            this.AddAplication_imageButtonControl.Name = "AddAplication_imageButtonControl";
            this.AddAplication_imageButtonControl.NormalImage = ((System.Drawing.Image)(resources.GetObject("AddAplication_imageButtonControl.NormalImage")));
            this.AddAplication_imageButtonControl.OffsetY = 1;
            this.AddAplication_imageButtonControl.PressedImage = ((System.Drawing.Image)(resources.GetObject("AddAplication_imageButtonControl.PressedImage")));
            this.AddAplication_imageButtonControl.Size = new System.Drawing.Size(168, 24);
            this.AddAplication_imageButtonControl.TabIndex = 28;
            this.AddAplication_imageButtonControl.ButtonClick += new ImageButtonControl.ButtonClickHandler(this.AddAplication_imageButtonControl_ButtonClick);
            // 
            // RemoveApplication_imageButtonControl
            // 
            this.RemoveApplication_imageButtonControl.BackColor = System.Drawing.Color.Transparent;
            this.RemoveApplication_imageButtonControl.ButtonText = "- Remove Application";
            this.RemoveApplication_imageButtonControl.DisabledColor = System.Drawing.Color.Gray;
            this.RemoveApplication_imageButtonControl.Enabled = false;
            this.RemoveApplication_imageButtonControl.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.RemoveApplication_imageButtonControl.Location = new System.Drawing.Point(0, 246);
            this.RemoveApplication_imageButtonControl.Name = "RemoveApplication_imageButtonControl";
            this.RemoveApplication_imageButtonControl.NormalImage = ((System.Drawing.Image)(resources.GetObject("RemoveApplication_imageButtonControl.NormalImage")));
            this.RemoveApplication_imageButtonControl.OffsetY = 1;
            this.RemoveApplication_imageButtonControl.PressedImage = ((System.Drawing.Image)(resources.GetObject("RemoveApplication_imageButtonControl.PressedImage")));
            this.RemoveApplication_imageButtonControl.Size = new System.Drawing.Size(168, 24);
            this.RemoveApplication_imageButtonControl.TabIndex = 29;
            this.RemoveApplication_imageButtonControl.ButtonClick += new ImageButtonControl.ButtonClickHandler(this.RemoveApplication_imageButtonControl_ButtonClick);
            // 
            // zoneLedMapControl
            // 
            this.zoneLedMapControl.Location = new System.Drawing.Point(0, 39);
            this.zoneLedMapControl.Name = "zoneLedMapControl";
            this.zoneLedMapControl.Size = new System.Drawing.Size(918, 356);
            this.zoneLedMapControl.TabIndex = 24;
            // 
            // MenuControl
            // 
            this.MenuControl.BackColor = System.Drawing.SystemColors.Control;
            this.MenuControl.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("MenuControl.BackgroundImage")));
            this.MenuControl.Location = new System.Drawing.Point(-1, 0);
            this.MenuControl.Name = "MenuControl";
            this.MenuControl.Size = new System.Drawing.Size(920, 22);
            this.MenuControl.TabIndex = 25;
            // 
            // MainForm
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(6, 14);
            this.BackColor = System.Drawing.SystemColors.Control;
            this.ClientSize = new System.Drawing.Size(918, 663);
            this.Controls.Add(this.Mode_uiTab);
            this.Controls.Add(this.zoneLedMapControl);
            this.Controls.Add(this.Views_pictureBox);
            this.Controls.Add(this.MenuControl);
            this.Font = new System.Drawing.Font("Trebuchet MS", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.Name = "MainForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Cyberel AlienFX Editor";
            this.Deactivate += new System.EventHandler(this.MainForm_Deactivate);
            this.Closing += new System.ComponentModel.CancelEventHandler(this.MainForm_Closing);
            this.Load += new System.EventHandler(this.MainForm_Load);
            this.Mode_uiTab.ResumeLayout(false);
            this.Basic_uiTabPage.ResumeLayout(false);
            this.BasicBottom_panel.ResumeLayout(false);
            this.Advanced_uiTabPage.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.EventsTitle_pictureBox)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
            this.AdvanceBottom_panel.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.Views_pictureBox)).EndInit();
            this.ResumeLayout(false);

        }
        #endregion

        #region Events

        /// <summary>
        /// LoadMainForm opens SystemLeds and the theme first; SetCorrectLanguage then replaces the
        /// designer's English button texts with localized ones.
        /// </summary>
        private void MainForm_Load(object sender, System.EventArgs e)
        {
            LoadMainForm();
            SetCorrectLanguage();

            // The getting-started form is shown only when the stored setting asks for it, and
            // ShowGettingStartedForm itself returns at once for any language but English.
            if (ApplicationSettings.ShowGettingStartedDialog)
                    ShowGettingStartedForm();
        }

        private void MainForm_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // CloseCurrentTheme returns false only when the user answered Yes to saving and the
            // save failed or was cancelled; that keeps the window open.
            e.Cancel = !CloseCurrentTheme();
        }

        private void treeViewVisualizations_AfterSelect(object sender, TreeViewEventArgs e)
        {
            // Branch nodes carry a BranchType in Tag, so they fall back to their shown text; child
            // nodes carry the enum name or application name as a string. If no visualization has
            // the chosen name, SelectVisualization clears the workspace.
            string currentNodeTag = "";

            if (e.Node.Tag is string)
                currentNodeTag = (string)e.Node.Tag;
            else
                currentNodeTag = e.Node.Text;

            AfterSelect(currentNodeTag);
        }
        
        private void AddAplication_imageButtonControl_ButtonClick(object sender, ButtonClickEventArg arg)
        {
            AddApplication();
        }

        private void RemoveApplication_imageButtonControl_ButtonClick(object sender, ButtonClickEventArg arg)
        {
            RemoveApplication();
        }

        /// <summary>
        /// Sets the event named CONFIGURATION_UPDATED after the active theme's file is written or
        /// the registry's active theme changes, so any process waiting on that name is signalled.
        /// </summary>
        private void SendEvent_ActiveThemeNotification()
        {
            NamedEvent processEvent = new NamedEvent("CONFIGURATION_UPDATED", true, false);
            processEvent.Set();
        }

        private void MainForm_Deactivate(object sender, EventArgs e)
        {
            FormDeactivated();
        }

        private void actionButton_Click(object sender, System.EventArgs e)
        {
            ActionForm frmActionForm = new ActionForm(
                new GarriVel.AlienLights.Action(),
                ActionForm.EditMode.New);
            frmActionForm.ShowDialog();
        }

        #region MenuControl Events

        /// <summary>
        /// AppReadOnly means SystemLeds.xml was not found, so no theme can be built. Otherwise any
        /// ThemeReadOnly state from an incompatible theme is dropped, and CreateNewTheme(true,
        /// false) gives createTheme = !true || !false = true and always shows the mode dialog with
        /// a Cancel button.
        /// </summary>
        private void MenuControl_NewTheme_Click(object sender, System.EventArgs e)
        {
            if (editableState == EditableState.AppReadOnly)
            {
                string message = LocalizationManager.GetString("NewThemeError", "The new theme cannot be created because the SystemLeds file could not be found.");
                MsgBox.Show(message);
            }
            else
            {
                editableState = EditableState.Editable;
                CreateNewTheme(true, false);
            }
        }

        private void MenuControl_OpenTheme_Click(object sender, System.EventArgs e)
        {
            // The dialog starts in the user's themes folder, created by CheckThemeDirectory if
            // missing, and filters on the ath extension.
            OpenFileDialog frmOpenFileDialog = new OpenFileDialog();
            frmOpenFileDialog.Title = LocalizationManager.GetString("OpenTheme", "Open Theme");

            CheckThemeDirectory(frmOpenFileDialog);
            SetDialogExtension(frmOpenFileDialog, "ath");
            if (frmOpenFileDialog.ShowDialog() == DialogResult.OK)
            {
                // The current theme is closed only after a file is chosen. If the close is
                // refused, the new file is not opened. A file that is not a theme leaves the
                // window as closing the theme does.
                if (CloseCurrentTheme() && !OpenTheme(frmOpenFileDialog.FileName))
                {
                    ChangeTitle(LocalizationManager.GetString("EditorName", "Cyberel AlienFX Editor"));
                    UpdateEnable();
                }
            }
        }

        private void MenuControl_CloseTheme_Click(object sender, System.EventArgs e)
        {
            // The title is reset to the bare editor name and the controls disabled only when the
            // close went ahead; UpdateEnable then sees no current visualization.
            if (CloseCurrentTheme())
            {
                ChangeTitle(LocalizationManager.GetString("EditorName", "Cyberel AlienFX Editor"));
                UpdateEnable();
            }
        }

        private void MenuControl_SaveTheme_Click(object sender, System.EventArgs e)
        {
            SaveTheme();
        }

        private void MenuControl_SaveThemeAs_Click(object sender, System.EventArgs e)
        {
            SaveThemeAs();
        }

        private void MenuControl_Apply_Click(object sender, System.EventArgs e)
        {
            // The menu's Apply and both Apply buttons share SetAsActiveTheme, which may save
            // first.
            SetAsActiveTheme();
        }

        private void MenuControl_GettingStarted_Click(object sender, System.EventArgs e)
        {
            ShowGettingStartedForm();
        }

        private void MenuControl_Exit_Click(object sender, System.EventArgs e)
        {
            Close();
        }

        private void MenuControl_BasicMode_Click(object sender, System.EventArgs e)
        {
            // SelectMode switches the tab and the stored setting only; the loaded theme's
            // ThemeMode is not changed by these menu items.
            SelectMode(WorkingMode.Basic);
        }

        private void MenuControl_AdvancedMode_Click(object sender, System.EventArgs e)
        {
            SelectMode(WorkingMode.Advanced);
        }

        private void MenuControl_ShowModeWindow_Click(object sender, System.EventArgs e)
        {
            // The menu item's checked state is stored; CreateNewTheme shows the mode dialog only
            // when this is on or when a Cancel button is wanted.
            ApplicationSettings.ShowWorkingModeDialog = (sender as ToolStripMenuItem).Checked;
        }
        
        private void MenuControl_Contents_Click(object sender, System.EventArgs e)
        {
            // The help file is looked for in the folder of the executing assembly, not in the
            // working directory.
            string currentDir = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
            string helpFile = currentDir + @"\AlienFX.chm";
            Help.ShowHelp(this, helpFile);
        }

        private void MenuControl_CheckForUpdate_Click(object sender, System.EventArgs e)
        {
            // Opens the localized link with the shell's default handler.
            System.Diagnostics.Process.Start(m_UpdatePath);
        }

        private void MenuControl_About_Click(object sender, System.EventArgs e)
        {
            AboutForm aboutForm = new AboutForm();
            aboutForm.ShowDialog();
        }

        #endregion

        #region Preview
        private void Preview_imageButtonControl_Click(object sender, System.EventArgs e)
        {
            // The map plays the current visualization's preview; the button sits in
            // AdvanceBottom_panel, which UpdateEnable disables when there is no visualization or
            // the state is not Editable.
            if (zoneLedMapControl == null)
                return;

            zoneLedMapControl.PlayPreview();
        }
        #endregion

        #region Apply

        private void Apply_imageButtonControl_Click(object sender, System.EventArgs e)
        {
            SetAsActiveTheme();
        }

        #endregion

        #region Save

        private void Save_imageButtonControl_Click(object sender, System.EventArgs e)
        {
            SaveTheme();
        }

        #endregion

        #region SaveAs

        private void SaveAs_imageButtonControl_Click(object sender, System.EventArgs e)
        {
            SaveThemeAs();
        }

        #endregion

        #region BasicColorPicker

        private void BasicColorPickerControl_ApplySelectedColor(object sender, SelectedColorEventArgs e)
        {
            // Without a current visualization the picked color is dropped; otherwise it goes to
            // the zone selected in zoneControl and the map is redrawn to show it.
            if (themeManager.CurrentVisualization != null)
            {
                zoneControl.SetColorToCurrentZone(BasicColorPickerControl.SelectedColor);
                zoneLedMapControl.Draw();
            }
        }

        #endregion

        #region zones

        private void zonesActionsControl_ZoneChanged(string zoneName)
        {
            // Advanced mode: the zone picked in the actions control is highlighted on the LED map.
            zoneLedMapControl.ActivateZone(zoneName);
        }

        private void zonesActionsControl_ValuesChanged(object sender, EventArgs e)
        {
            // After any action value edit the map reloads the active zone's data so the preview
            // matches what was just changed.
            zoneLedMapControl.RefreshData(zonesActionsControl.ActiveZone);
        }

        /// <summary>
        /// Basic mode zone strip, wired in LoadMainForm. The map is told first; then the color
        /// picker shows the zone's first action Color1, a packed ARGB int, or black when the zone
        /// has no actions.
        /// </summary>
        void zoneControl_ZoneChanged(string zoneName)
        {
            zoneLedMapControl.ActiveZoneChanged(zoneName);
            
            if (themeManager.CurrentVisualization != null && 
                themeManager.CurrentVisualization.ZoneList != null)
            {
                try
                {
                    Color selectedColor = Color.Black;
                    if (themeManager.CurrentVisualization.ZoneList[zoneName].ActionList != null && 
                        themeManager.CurrentVisualization.ZoneList[zoneName].ActionList.Count > 0)
                        selectedColor = Color.FromArgb(((Action)themeManager.CurrentVisualization.ZoneList[zoneName].ActionList[0]).Color1);
                    BasicColorPickerControl.SelectedColor = selectedColor;
                }
                catch
                {
                    // Any exception from the zone lookup or the cast to Action lands here and
                    // shows a message naming the zone; the picker keeps its previous color.
                    string message = LocalizationManager.GetString("SelectZoneError", "There was an error selecting the Zone '{0}'.");
                    MsgBox.Show(String.Format( message, zoneName));
                }
            }
        }

        /// <summary>
        /// A click on an LED toggles its membership: an LED in zone A clicked while zone B is
        /// active is deleted from A and added to B; the same LED clicked again while B is active is
        /// deleted from B and not added back.
        /// </summary>
        private void zoneLedMapControl_HotSpotClick(HotSpotClickEventArgs e)
        {
            if (themeManager == null || themeManager.CurrentVisualization == null)
                return;

            if (e.Type == HotSpot.HotSpotType.Led)
            {
                string ledZoneName = "";
                // ledZoneName receives the zone that currently holds the LED. It must be read
                // before the LED is deleted from all zones.
                themeManager.CurrentVisualization.GetLedZoneInformation(e.Name, out ledZoneName);

                // Removing the LED from every zone first keeps an LED in at most one zone of the
                // current visualization.
                themeManager.DeleteLedFromAllZones(themeManager.CurrentVisualization.Name, e.Name);

                if (zonesActionsControl.ActiveZone != ledZoneName)
                    themeManager.AddLedToZoneInCurrentVisualization(zonesActionsControl.ActiveZone, e.Name);

                // The map redraws the active zone so the LED's new membership shows at once.
                zoneLedMapControl.ActiveZoneChanged(zonesActionsControl.ActiveZone);
            }
            else if (e.Type == HotSpot.HotSpotType.Zone)
            {
                // A zone hot spot selects that zone in the Basic mode zone strip.
                zoneControl.SetActiveZone(e.Name);
            }
        }

        #endregion

        private void Mode_uiTab_Deselecting(object sender, TabControlCancelEventArgs e)
        {
            // With no theme loaded the tabs move freely.
            if (themeManager.Empty)
                return;

            // The mode is the page name up to its first underscore, e.g. "Basic_uiTabPage" gives
            // "Basic"; leaving the tab whose mode equals the theme's ThemeMode is cancelled, so
            // the tab of a loaded theme cannot be left by clicking.
            string modeName = e.TabPage.Name;
            int index = modeName.IndexOf('_');
            modeName = modeName.Substring(0, index);
            if (themeManager.ThemeMode.ToString() == modeName)
                e.Cancel = true;
        }

        #endregion

        private void InitZoneLedMap()
        {
            // The static LED count on BaseLedsView is set ahead of InitData, which receives the
            // shared ThemeManager.
            BaseLedsView.LedsQty = 10;

            zoneLedMapControl.InitData(themeManager);
        }


        #region Menus

        private void InitMenu()
        {
            #region File events

            // Menu events are wired here in code; InitializeComponent does not connect them.
            MenuControl.NewTheme_Click += new EventHandler(MenuControl_NewTheme_Click);
            MenuControl.OpenTheme_Click += new EventHandler(MenuControl_OpenTheme_Click);
            MenuControl.CloseTheme_Click += new EventHandler(MenuControl_CloseTheme_Click);
            MenuControl.SaveTheme_Click += new EventHandler(MenuControl_SaveTheme_Click);
            MenuControl.SaveThemeAs_Click += new EventHandler(MenuControl_SaveThemeAs_Click);
            MenuControl.Apply_Click += new EventHandler(MenuControl_Apply_Click);
            MenuControl.GettingStarted_Click += new EventHandler(MenuControl_GettingStarted_Click);
            MenuControl.Exit_Click += new EventHandler(MenuControl_Exit_Click);

            #endregion

            #region View events

            MenuControl.BasicMode_Click += new EventHandler(MenuControl_BasicMode_Click);
            MenuControl.AdvancedMode_Click += new EventHandler(MenuControl_AdvancedMode_Click);
            MenuControl.ShowModeWindow_Click += new EventHandler(MenuControl_ShowModeWindow_Click);

            #endregion

            #region Help events
            MenuControl.Contents_Click += new EventHandler(MenuControl_Contents_Click);

            MenuControl.CheckForUpdate_Click += new EventHandler(MenuControl_CheckForUpdate_Click);
            MenuControl.About_Click += new EventHandler(MenuControl_About_Click);
            #endregion

            // These three calls sync the menu's check marks with stored settings; the
            // getting-started command is offered only when the language is English.
            MenuControl.SelectViewCommand(ApplicationSettings.Mode);
            MenuControl.SetShowModeWindow(ApplicationSettings.ShowWorkingModeDialog);
            MenuControl.SetShowGettingStarted(ApplicationSettings.Language == Languages.English);
        }

        #endregion

       private void Init_ModeTab()
        {
            // The form starts on the Advanced tab whatever the stored mode.
            Mode_uiTab.SelectedTab = Advanced_uiTabPage;
        }   

        #region Private methods

        /// <summary>
        /// Method in charge of loading the form
        /// </summary>
        private void LoadMainForm()
        {
            //Set the title.
            ChangeTitle(LocalizationManager.GetString("EditorName", "Cyberel AlienFX Editor"));

            // Each header image is taken from LocalizationManager for the current language first,
            // then from an embedded "Images.<name>.png" resource scoped to this type's namespace;
            // if both fail the designer's image stays.
            Image image;
            Stream stream;

            string imageName = "Views";
            image = LocalizationManager.GetImage(imageName);
            if (image == null)
            {
                imageName = String.Format("Images.{0}.png", imageName);
                stream = this.GetType().Assembly.GetManifestResourceStream(this.GetType(), imageName);
                if (stream != null)
                    image = Image.FromStream(stream);
            }
            if (image != null)
                Views_pictureBox.Image = image;

            //EventsTitle_pictureBox
            imageName = "Events";
            image = LocalizationManager.GetImage(imageName);
            if (image == null)
            {
                imageName = String.Format("Images.{0}.png", imageName);
                stream = this.GetType().Assembly.GetManifestResourceStream(this.GetType(), imageName);
                if (stream != null)
                    image = Image.FromStream(stream);
            }
            if (image != null)
                EventsTitle_pictureBox.Image = image;

            // Open app as editable by default
            editableState = EditableState.Editable;

            themeManager = ThemeManager.GetInstance();

            // LoadData may set AppReadOnly and may open or create a theme before the zone controls
            // receive their data below.
            LoadData();

            // The LED map spans y 39 to 395 and overlaps the top of the tab control at y 368, so
            // the tab is sent back and the map and header image are brought forward.
            Mode_uiTab.SendToBack();
            
            zoneLedMapControl.BringToFront();
            
            Views_pictureBox.BringToFront();

            // Setup the ZonesActionsControl
            zoneControl.InitData(themeManager);
            zonesActionsControl.InitData(themeManager);
            // The Basic strip's ZoneChanged handler is attached only after InitData, and only the
            // control for the loaded theme's mode is refreshed.
            zoneControl.ZoneChanged += new ZoneChangedHandler(zoneControl_ZoneChanged);

            if (themeManager.ThemeMode == WorkingMode.Basic)
                zoneControl.RefreshData();
            else if (themeManager.ThemeMode == WorkingMode.Advanced)
                zonesActionsControl.RefreshData();

            // The map's hot spot clicks are handled only from here on, after the data is in place.
            zoneLedMapControl.HotSpotClick += new ZoneLedMapControl.HotSpotClickHandler(zoneLedMapControl_HotSpotClick);
        }

        /// <summary>
        /// Method that load files SystemLeds and the theme to run
        /// </summary>
        private void LoadData()
        {
            //SystemLEDs
            string fileName = string.Empty;
            // SystemLeds.xml is looked for directly in RootPath; without it the app is
            // AppReadOnly, no theme is opened at start-up and only UpdateEnable runs.
            fileName = ApplicationSettings.RootPath + "\\SystemLeds.xml";

            if (LoadSystemLeds(fileName))
            {
                // Attempt to open the theme in Application Settings as the "active theme"
                m_ActiveThemeFile = GetActiveTheme();
                // A file given through SetThemeToOpen wins; with none, the registry's active theme
                // is opened.
                string themeFileName = m_ThemeToOpen.Length == 0 ? m_ActiveThemeFile : m_ThemeToOpen;

                bool isTheActiveTheme = m_ThemeToOpen.Length == 0;

                if (themeFileName.Length > 0)
                {
                    // When the file cannot be loaded the user is told and CreateNewTheme(false,
                    // true) runs: createTheme = !false || !true = true, no Cancel is offered, and
                    // the mode dialog appears only if the setting asks for it.
                    if (!OpenTheme(themeFileName))
                    {
                        string message = LocalizationManager.GetString("OpenActiveThemeError", "The active theme could not be opened.\r\n\r\n Please create a new theme or open a theme from the Theme Menu and apply the theme by clicking the Apply button.");
                        MsgBox.Show(message);
                        CreateNewTheme(false, true);
                    }
                }
                else
                {
                    // An empty name, meaning no active theme and none requested, only shows a
                    // message; no theme is created.
                    string message = LocalizationManager.GetString("EmptyThemeError", "The theme file name is empty.");
                    MsgBox.Show(message);
                }
            }
            else
                UpdateEnable();
        }

        /// <summary>
        /// Load the SystemLeds configuration file
        /// Sample:
        /// <LedSystems>
        ///    <LedSystem>
        ///       <Name>Luke</Name>
        ///       <Code>P07</Code>
        ///       <Leds>10</Leds>
        ///    </LedSystem>
        ///    <LedSystem>
        ///       <Name>Tesla</Name>
        ///       <Code>P08</Code>
        ///       <Leds>15</Leds>
        ///    </LedSystem>
        /// </LedSystems>
        /// </summary>
        /// <param name="systemLedsFileName"></param>
        /// <returns></returns>
        private bool LoadSystemLeds(string systemLedsFileName)
        {
            bool rValue = false;
            if (File.Exists(systemLedsFileName))
            {
                // ReadXml with InferSchema fills ThemeManager's static DSSystemLeds DataSet from
                // the file; the file's own structure decides the tables and columns.
                ThemeManager.DSSystemLeds.ReadXml(systemLedsFileName, XmlReadMode.InferSchema);
                rValue = true;
            }
            else
            {
                //Set the edition mode for this app instance
                editableState = EditableState.AppReadOnly;

                // Show a warning message
                string message = LocalizationManager.GetString("SettingMissingError", "There are important settings missing in the application \r\n in order to complete the creation of a new theme or any modification. The only functionality you have available is opening an existing theme.\r\n Please reinstall the Cyberel AlienFX software.");
                // Show makes the form visible before the modal message, since this runs inside the
                // Load event.
                Show();
                MsgBox.Show(message);
            }

            return rValue;

        }


        /// <summary>
        /// Creates a new theme
        /// Shows the mode form allowing to cancel or change mode
        /// </summary>
        private void CreateNewTheme(bool showCancel, bool showInTaskBar)
        {
            // createTheme is false only for showCancel and showInTaskBar both true; then the
            // stored default mode seeds the dialog and, after closing, only UpdateEnable runs. The
            // two calls in this form, (true, false) and (false, true), both give true.
            WorkingMode mode = ApplicationSettings.Mode;
            bool createTheme = !showCancel || !showInTaskBar;

            // here check dontAsk mode and read the mode from
            // the config file.
            if (!createTheme)
                mode = ApplicationSettings.DefaultWorkingMode;

            // A Cancel in the dialog returns before anything is closed. Ticking the
            // don't-show-again box stores the picked mode as the default and unchecks the menu
            // item.
            if (ApplicationSettings.ShowWorkingModeDialog || showCancel)
            {
                ChooseModeForm chooseModeForm = new ChooseModeForm(mode, showCancel, showInTaskBar);
                if (chooseModeForm.ShowDialog() == DialogResult.OK)
                {
                    ApplicationSettings.ShowWorkingModeDialog = !chooseModeForm.DontShowAgain;
                    if (chooseModeForm.DontShowAgain)
                        ApplicationSettings.DefaultWorkingMode = chooseModeForm.Mode;
                    MenuControl.SetShowModeWindow(ApplicationSettings.ShowWorkingModeDialog);
                }
                else
                    return;
                // otherwise, use the selected mode
                mode = chooseModeForm.Mode;
            }

            // The current theme is closed only after the mode is chosen; if the close is refused
            // by a failed save, nothing new is created.
            if (CloseCurrentTheme())
            {
                if (createTheme)
                    CreateNewTheme(mode);
                else
                    UpdateEnable();

                // The mode is applied to the tab and settings, then the map loads the active zone
                // of the control for that mode.
                SelectMode(mode);
                string zoneName = "";
                if (mode == WorkingMode.Advanced)
                    zoneName = zonesActionsControl.ActiveZone;
                else if (mode == WorkingMode.Basic)
                    zoneName = zoneControl.ActiveZone;

                zoneLedMapControl.RefreshData(zoneName);

            }
        }

        private void CreateNewTheme(WorkingMode mode)
        {
            // ThemeManager builds the empty theme; the title uses the name it assigned.
            themeManager.CreateNewTheme(mode);

            // Set the title.
            ChangeTitle(LocalizationManager.GetString("EditorName", "Cyberel AlienFX Editor") + " - " + themeManager.ThemeName);

            if (mode == WorkingMode.Advanced)
            {
                // Rebuilding the tree selects its first child, which runs AfterSelect and loads
                // that visualization with refreshes, since m_loading_data is false here.
                LoadVisualizationTreeViewFromStructure();
            }
            else // mode == WorkingMode.Basic
            {
                // Basic mode has no tree, so the zone strip is reinitialized against the new theme
                // directly.
                zoneControl.InitData(themeManager);
                zoneControl.RefreshData();
            }

            SelectMode(mode);

            UpdateEnable();
        }

        private bool OpenTheme(string ThemeFileName)
        {
            // While this flag is true, SelectVisualization does not refresh the zone controls for
            // each tree selection. The flag is reset at the end whether or not the load succeeded.
            m_loading_data = true;
            bool isSuccess = false;

            // A fresh ThemeDataset is passed to LoadTheme, and the manager is cleared first;
            // callers that get false reset the title and controls themselves.
            ThemeDataset tsTheme = new ThemeDataset();

            themeManager.Clear();

            if (themeManager.LoadTheme(ThemeFileName, tsTheme))
            {
                //if opened by user in edition mode
                if (editableState != EditableState.AppReadOnly)
                {
                        if (ApplicationSettings.Model != themeManager.ThemeModel)
                        {
                            //If the theme model does not match this computer, show warning message
                            editableState = EditableState.ThemeReadOnly;
                            string message = LocalizationManager.GetString("OpenThemeError", "The theme you are opening is not compatible with this computer. \r\n You will not be able to edit the theme.");
                            MsgBox.Show(message, MsgBoxButtons.Ok, MsgBoxIcon.Exclamation);
                        }
                        else
                            editableState = EditableState.Editable;
                }

                //Set up the title.
                ChangeTitle(LocalizationManager.GetString("EditorName", "Cyberel AlienFX Editor") + " - " + themeManager.ThemeName);
                
                if (themeManager.ThemeMode == WorkingMode.Advanced)
                {
                    // The tree is rebuilt while m_loading_data is set, so its selection events do
                    // not refresh the zone controls; the actions control is then loaded once.
                    LoadVisualizationTreeViewFromStructure();

                    zonesActionsControl.InitData(themeManager);
                    zonesActionsControl.RefreshData();
                }
                if (themeManager.ThemeMode == WorkingMode.Basic)
                {
                    // Basic themes use the visualization named "Default", selected directly
                    // because no tree is built in this mode.
                    SelectVisualization("Default");
                    zoneControl.InitData(themeManager);
                    zoneControl.RefreshData();
                }

                SelectMode(themeManager.ThemeMode);
                string zoneName = "";
                if (themeManager.ThemeMode == WorkingMode.Advanced)
                    zoneName = zonesActionsControl.ActiveZone;
                else if (themeManager.ThemeMode == WorkingMode.Basic)
                    zoneName = zoneControl.ActiveZone;

                // The map loads the active zone of the mode's control once, after all selection
                // events have run.
                zoneLedMapControl.RefreshData(zoneName);
                
                UpdateEnable();

                isSuccess = true;
            }

            m_loading_data = false;

            return isSuccess;
        }

        private bool SaveTheme()
        {
            // Check if it is possible to save the file.
            if (editableState != EditableState.Editable)
            {
                // Show an informative error message and return
                string message = LocalizationManager.GetString("CanNotPerformOperationError", "This operation cannot be performed. \r\n [Cause: {0}]");
                // getEditableStatusString fills {0} with the reason; nothing is written.
                MsgBox.Show(String.Format(message, getEditableStatusString()));

                return false;
            }
            else
            {
                // Starts true: a theme with a file name and IsModified false is not rewritten and
                // still counts as saved.
                bool result = true;

                //Theme has been saved before, so it save the file without ask for the file name
                string filename = themeManager.ThemeFileName;

                // Check if the file has been saved before
                if (filename != "")
                {
                    // Check if the file could be saved correctly
                    if (themeManager.IsModified)
                        if (themeManager.SaveTheme(filename, GetNameFromFilename(filename)))
                        {
                            // Saving the file the registry names as active sets the named event;
                            // the message appears only when IsControllerRunning reports false.
                            if (themeManager.ThemeFileName == m_ActiveThemeFile)
                            {
                                SendEvent_ActiveThemeNotification();

                                if (!AlienLightsMainClass.IsControllerRunning())
                                {
                                    // Show a message indicating controller application is not running
                                    string message = LocalizationManager.GetString("SystemNotAffectedInfo", "Your changes will not affect your system’s lighting until you start Cyberel AlienFX Controller.");
                                    MsgBox.Show(message, MsgBoxButtons.Ok, MsgBoxIcon.Information);
                                }
                            }
                        }
                        else
                            result = false;
                }
                else
                {
                    // If the theme has never been save, ask for the save parameters
                    result = SaveThemeAs();
                }
                // A theme never saved (empty ThemeFileName) goes through SaveThemeAs, whose dialog
                // may be cancelled and return false.
                return result;
            }
        }

        /// <summary>
        /// Starts the Save As process.
        /// </summary>
        /// <returns></returns>
        private bool SaveThemeAs()
        {
            // Check if it is possible to save the file.
            if (editableState != EditableState.Editable)
            {
                // Show an informative error message and return
                string message = LocalizationManager.GetString("CanNotPerformOperationError", "This operation cannot be performed. \r\n [Cause: {0}]");
                MsgBox.Show(String.Format(message, getEditableStatusString()));

                return false;
            }
            else
            {
                //Prepare the save dialog
                bool functionReturnValue = false;
                SaveFileDialog frmSaveFileDialog = new SaveFileDialog();
                SetDialogExtension(frmSaveFileDialog, "ath");
                // The dialog is filled with the existing path, or with the theme name for a theme
                // never saved, and starts in the themes folder.
                frmSaveFileDialog.FileName = themeManager.ThemeFileName != "" ? themeManager.ThemeFileName : themeManager.ThemeName;

                CheckThemeDirectory(frmSaveFileDialog);

                //If the use click on ok, save the theme.
                if (frmSaveFileDialog.ShowDialog() == DialogResult.OK)
                {
                    //Get the name
                    string strFileName = frmSaveFileDialog.FileName;

                    // Check if the theme could be saved.
                    themeManager.ThemeFileName = strFileName;
                    // ThemeFileName is set before the save, so it holds the chosen path even if
                    // the save fails; the name passed is the file name without folder or
                    // extension, e.g. "...\Red.ath" gives "Red".
                    functionReturnValue = themeManager.SaveTheme(strFileName, GetNameFromFilename(strFileName));

                    if (functionReturnValue)
                    {
                        // Overwriting the active theme's file sets the named event, as in
                        // SaveTheme.
                        if (themeManager.ThemeFileName == m_ActiveThemeFile)
                            SendEvent_ActiveThemeNotification();

                        // The title is rebuilt with the theme name after the save, and
                        // UpdateEnable recomputes Apply against the new file name.
                        ChangeTitle(LocalizationManager.GetString("EditorName", "Cyberel AlienFX Editor") + " - " + themeManager.ThemeName);
                        UpdateEnable();
                    }
                }

                return functionReturnValue;
            }
        }

        private void AfterSelect(string visualizationName)
        {
            // An empty tag means there is nothing to select.
            if (visualizationName == String.Empty)
                return;

            Visualization visualizationSelected = SelectVisualization(visualizationName);

            // Remove Application is enabled only when the selected visualization is of the
            // application type.
            UpdateTreeButtonsEnabled(visualizationSelected);
        }

        private Visualization SelectVisualization(string visualizationName)
        {
            if (visualizationName == string.Empty)
                return null;

            Visualization visualizationSelected;
            // The theme's list is indexed by name; an unknown name gives null, which clears the
            // current visualization, the actions control and the map.
            visualizationSelected = themeManager.VisualizationList[visualizationName];

            if(visualizationSelected == null)
            {
                //Clearing the workspace
                themeManager.CurrentVisualization = null;
                zonesActionsControl.ClearVisualization();
                zoneLedMapControl.Clear();

                return null;
            }

            //If the zone definitions does not exist, create the rows with default rows
            if (!visualizationSelected.ZonesDefined())
            {
                //Fill the row with the default structure
                SystemLeds.ZoneRow[] zoneRows = ThemeManager.GetDefaultZones();
                visualizationSelected.ZoneList.LoadFromRows(zoneRows, themeManager.ThemeMode == WorkingMode.Basic);
            }

            //Set the current visualization
            themeManager.CurrentVisualization = visualizationSelected;

            // While OpenTheme is loading, the refresh is left to it so it runs once at the end.
            if (!m_loading_data)
            {
                zonesActionsControl.RefreshData();
                zoneLedMapControl.RefreshData(zonesActionsControl.ActiveZone);
            }

            return visualizationSelected;
        }

        /// <summary>
        /// Method in charge of load load the visualization in tre structure
        /// </summary>
        private void LoadVisualizationTreeViewFromStructure()
        {
            // The nodes are cleared and branchArray rebuilt on every call, so the tree always
            // reflects the theme now loaded.
            treeViewVisualizations.Nodes.Clear();
            CreateBranches();
            treeViewVisualizations.BeginUpdate();
            foreach (Branch branch in branchArray)
            {
                string branchName = branch.type.ToString();

                // Top-level text is localized by matching the enum name in lower case, while Tag
                // keeps the BranchType so GetBranchNode finds the node in any language.
                if (branchName.ToLower() == "system_state")
                    branchName = LocalizationManager.GetString("SystemState", "System State"); 
                else if (branchName.ToLower() == "system_events")
                    branchName = LocalizationManager.GetString("SysemEvents", "System Events"); 
                else if (branchName.ToLower() == "applications")
                    branchName = LocalizationManager.GetString("Applications", "Applications"); 

                TreeNode parentNode = new TreeNode(branchName);
                parentNode.Tag = branch.type;

                if (branch.type != BranchType.Applications)
                {
                    foreach (int typeIndex in branch.indexList)
                    {
                        // Each index picks a VisualizationType name by declared position, e.g. 0
                        // gives the first name. That name becomes the Tag and the key for
                        // VisualizationList, while the node shows its translation, or the name
                        // itself when the translation is empty.
                        string text = Enum.GetNames(typeof(Visualizations.VisualizationType))[typeIndex];
                        
                        string translation = LocalizationManager.GetString(text ,text);
                        branchName = translation != "" ? translation : text; 

                        // This name has its own localization key.
                        if (branchName.ToLower() == "new_email")
                            branchName = LocalizationManager.GetString("NewMail", "New Email"); 

                        TreeNode childNode = new TreeNode(branchName);
                        childNode.Tag = text ;

                        parentNode.Nodes.Add(childNode);
                    }
                }
                else
                {
                    // Application children come from the theme's application visualizations; the
                    // name is both the text and the Tag.
                    ArrayList applicationNames = themeManager.VisualizationList.ApplicationNames();
                    foreach (string name in applicationNames)
                    {
                        TreeNode childNode = new TreeNode(name);
                        childNode.Tag = name;
                        parentNode.Nodes.Add(childNode);
                    }
                }

                parentNode.ForeColor = Color.Orange;
                treeViewVisualizations.Nodes.Add(parentNode);
            }

            // This will invoke the SelectedNodeHandler which will cause the 
            // application to retrieve and show the selected visualization.
            treeViewVisualizations.SelectedNode = treeViewVisualizations.Nodes[0].FirstNode;

            // Make sure ths structure vissible
            treeViewVisualizations.ExpandAll();

            // EndUpdate ends the batch begun before the loop; the selection made above has already
            // loaded the first visualization under System State.
            treeViewVisualizations.EndUpdate();
        }

        private void CheckThemeDirectory(FileDialog dialog)
        {
            // The themes folder lies under the user's local application data and is created when
            // missing, so the dialog can start there.
            string themePath = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + "\\Cyberel\\Cyberel AlienFX\\Themes";

            // Checks if the directory exists
            if(!Directory.Exists(themePath))
            {
                Directory.CreateDirectory(themePath);
            }

            dialog.InitialDirectory = themePath;
        }

        private void SetDialogExtension(FileDialog dialog, string extension)
        {
            dialog.DefaultExt = extension;
            // For "ath" the filter becomes "ath(*.ath)|*.ath": the text before the bar is shown,
            // the pattern after it filters.
            dialog.Filter = extension + "(*." + extension + ")|*."+extension;
        }

        /// <summary>
        /// Returns the file name without its folder and extension. For example,
        /// "C:\Themes\Blue.ath" has its last '\' at 9 and its last '.' at 14, so Substring(10, 4)
        /// gives "Blue". The name must contain a '.' after its last backslash or slash; otherwise the length
        /// is negative and Substring throws.
        /// </summary>
        private string GetNameFromFilename(string filename)
        {
            // Get the theme filename from the theme path
            int lastBackSlashindex = filename.LastIndexOfAny(new char[] { '\\', '/' });
            int lastPointindex = filename.LastIndexOf('.');

            // Get the theme name from the theme filename
            return filename.Substring(lastBackSlashindex + 1, lastPointindex - lastBackSlashindex - 1);
        }

        /// <summary>
        /// Method in charge of run the form with the list of the applications
        /// and add the selected application to the visualizations list
        /// </summary>
        private void AddApplication()
        {
            // if the Applications node doesn't exist, it doesn´t allow the user to add new applications
            if (GetBranchNode(BranchType.Applications) == null)
                return;

            // The wait cursor is shown around creating and showing the browser dialog, and the
            // previous cursor is put back when it closes.
            Cursor cursorPrevious = this.Cursor;
            this.Cursor = Cursors.WaitCursor;
            ApplicationsBrowserForm appsBrwsForm = new ApplicationsBrowserForm();
            DialogResult dResult = appsBrwsForm.ShowDialog();
            this.Cursor = cursorPrevious;

            // if the user click ok in the form add the application
            if (dResult == DialogResult.OK)
            {
                // get the new application name
                string visualizationName = appsBrwsForm.ApplicationName;
                string fileName = appsBrwsForm.FileName;

                // check if the name is empty
                if (visualizationName == string.Empty)
                    return;

                // One executable name is refused when the OS version string contains the checked
                // NT version text; the name comparison is exact and case-sensitive.
                if (fileName == "iexplore.exe" && System.Environment.OSVersion.VersionString.IndexOf("Windows NT 6.0") > -1)
                {
                    string message = LocalizationManager.GetString("IEVistaError", "Internet Explorer does not allow to be monitored in this plataform.");
                    MsgBox.Show(message, MsgBoxButtons.Ok, MsgBoxIcon.Exclamation);
                }
                else
                {
                    // check if the names is already registered
                    if (themeManager.VisualizationList[visualizationName] == null)
                    {
                        // The visualization is keyed by the display name and keeps the
                        // executable's file name; a name already in the list is refused below.
                        Visualization newVisualization = new Visualization(visualizationName, TYPE_APPLICATION, fileName);
                        themeManager.VisualizationList.Add(newVisualization);

                        // add the application node to the tree
                        TreeNode childNode = new TreeNode(visualizationName);
                        // NODE_APPLICATION is 2, the Applications branch's position. Tag is set
                        // after the selection, so AfterSelect falls back to the node text, which
                        // is the same name, and the new visualization gets default zones there.
                        treeViewVisualizations.Nodes[NODE_APPLICATION].Nodes.Add(childNode);
                        treeViewVisualizations.Nodes[NODE_APPLICATION].Expand();
                        treeViewVisualizations.SelectedNode = childNode;

                        childNode.Tag = visualizationName;
                    }
                    else
                    {
                        string message = LocalizationManager.GetString("ApplicationExistError", "There is already an application named '{0}'.");
                        MsgBox.Show(String.Format(message, visualizationName));
                    }
                }
            }
        }

        /// <summary>
        /// Method in charge of remove the selected application (only via this is visible)
        /// </summary>
        private void RemoveApplication()
        {
            string message = "";
            // Check if it is possible to save the file.
            if (editableState != EditableState.Editable)
            {
                // Show an informative error message and return
                message = LocalizationManager.GetString("CanNotPerformOperationError", "This operation cannot be performed. \r\n [Cause: {0}]");
                MsgBox.Show(String.Format(message, getEditableStatusString()));
            }
            else
            {

                // get the current visualization name of the selected node in the tree view
                string currentTVName = (string)treeViewVisualizations.SelectedNode.Tag;

                message = LocalizationManager.GetString("RemoveItemQuestion", "Are you sure you want to remove '{0}'?");
                if (MsgBox.Show(String.Format(message, currentTVName), MsgBoxButtons.YesNo, MsgBoxIcon.Question) == DialogResult.Yes)
                {
                    Visualization askedVisualization = themeManager.VisualizationList[currentTVName];
                    // The visualization is removed from the theme before its node, only after a
                    // Yes answer.
                    themeManager.VisualizationList.Remove(askedVisualization);

                    treeViewVisualizations.SelectedNode.Remove();
                    // Selection moves to the Applications branch, whose Tag is a BranchType, so
                    // AfterSelect looks up its text; when no visualization has that name the
                    // workspace is cleared and Remove is disabled.
                    treeViewVisualizations.SelectedNode = treeViewVisualizations.Nodes[NODE_APPLICATION];
                }
            }
        }

        /// <summary>
        /// This method check if the zone name is correct and if there isn't a zone already with this name
        /// </summary>
        /// <param name="name">Zone Name</param>
        /// <param name="visualization">Visualization</param>
        /// <returns></returns>
        private bool CheckZoneName(string name, Visualization visualization)
        {
            // Returns true when the name is not valid. Both checks always run, so an empty name
            // that also fails ValidateZoneName shows two messages.
            bool nameNotValid = false;
            string message = "";

            // Check if the name is empty
            if (name.Equals(""))
            {
                message = LocalizationManager.GetString("EmptyZoneNameError", "The Zone Name can not be empty.");
                MsgBox.Show(message, MsgBoxButtons.Ok, MsgBoxIcon.Exclamation);
                nameNotValid = true;
            }

            //Check if the name is already in use.
            if (!visualization.ZoneList.ValidateZoneName(name))
            {
                message = LocalizationManager.GetString("ZoneExistError", "There is already a zone named '{0}'.");
                MsgBox.Show(String.Format(message, name));
                nameNotValid = true;
            }

            return nameNotValid;
        }

        /// <summary>
        /// Method in charge of getting the current text for the current status of the application
        /// </summary>
        /// <returns></returns>
        private string getEditableStatusString()
        {
            string functionReturnValue = "";

            // Editable gives an empty string, since no case sets one.
            switch (editableState)
            {
                case EditableState.AppReadOnly:
                    functionReturnValue = LocalizationManager.GetString("SystemLedsNotFoundError", "The SystemLeds file could not be found.");
                    break;
                case EditableState.ThemeReadOnly:
                    functionReturnValue = LocalizationManager.GetString("IncompatibleThemeError", "The theme model is not compatible with this computer.");
                    break;
            }
            return functionReturnValue;
        }


        /// <summary>
        /// Method in charge of close the current theme
        /// </summary>
        private bool CloseCurrentTheme()
        {
            bool canClose = false;

            string question = LocalizationManager.GetString("SaveChangesQuestion", "Save changes to the current theme?");
            // The && chain short-circuits. The save question appears only when the theme is
            // modified and has at least one visualization, and the theme is saved only when the
            // user answers Yes. A save that fails or is cancelled keeps the theme open with its
            // changes; in a read-only state SaveTheme always fails, so a Yes answer blocks the close.
            if (themeManager.IsModified && themeManager.VisualizationList.Count > 0 && MsgBox.Show(question, MsgBoxButtons.YesNo, MsgBoxIcon.Question) == DialogResult.Yes)
                canClose = SaveTheme();
            else
                canClose = true;

            if (canClose)
            {
                // The closed theme's model is read before Clear; the map is rebuilt only when that
                // model differs from this machine's.
                string prevModel = themeManager.ThemeModel;

                // Close the current theme
                themeManager.Clear();
                // Only the rows of the frame and LED tables are removed; their columns stay.
                datatableFrames.Rows.Clear();
                datatableLeds.Rows.Clear();

                if (prevModel != ApplicationSettings.Model)
                    zoneLedMapControl.RefreshData();

                zoneLedMapControl.Clear();

                // Both zone controls and the tree are emptied so none shows data from the closed
                // theme; ClearAllTree also disables Remove Application.
                zoneControl.RefreshData();
                zonesActionsControl.RefreshData();
                ClearAllTree();
            }
            
            return canClose;

        }

        /// <summary>
        /// Method in charge of handle the enable of the buttons and the commands
        /// </summary>
        private void UpdateEnable()
        {
            // showVis needs a current visualization; canEditVis needs that and the Editable state,
            // so a read-only theme can be viewed but not changed.
            bool showVis = themeManager.CurrentVisualization != null;
            bool canEdit = editableState == EditableState.Editable;
            bool canEditVis = canEdit && showVis;

            bool appIsReadOnly = editableState == EditableState.AppReadOnly;

            // Apply is enabled only when the loaded file differs from the registry's active theme.
            // A theme never saved has an empty file name, so Apply is enabled when an active theme
            // is set (and SetAsActiveTheme will save first), but disabled when both are empty.
            // GetActiveTheme reads the registry and runs UpgradeRegister on every call.
            bool enableApply = themeManager.ThemeFileName != GetActiveTheme() && canEditVis;

            // Update every basic components
            Basic_uiTabPage.Enabled = zoneLedMapControl.Enabled = canEditVis;
            // Chained assignments give several controls the same value in one statement.
            BasicApply_imageButtonCustom.Enabled = AdvanceApply_imageButtonControl.Enabled = enableApply;
            AdvanceBottom_panel.Enabled = zonesActionsControl.Enabled = 
                AddAplication_imageButtonControl.Enabled = canEditVis;

            // The menu receives visibility, edit rights, whether the app has its SystemLeds file,
            // and the Apply state.
            MenuControl.EnableCommands(showVis, canEdit, !appIsReadOnly, enableApply);
        }

        /// <summary>
        /// Sets the theme file to open when the form loads.
        /// </summary>
        /// <param name="theme"></param>
        public void SetThemeToOpen(string theme)
        {
            // Must be called before the Load event, since LoadData reads it there.
            m_ThemeToOpen = theme;
        }

        /// <summary>
        /// Gets the name ot the current theme that the logged user has as active
        /// in the scope of the application it is going to run in.
        /// </summary>
        /// <returns>Full name of the active theme, an empty string if the was an error.</returns>
        private string GetActiveTheme()
        {
            string themeFileName = "";

            try
            {
                // ensure the registry is consistent with the latest version
                UpgradeRegister();

                // The current user's key holds a "Theme" value with the full path of the active
                // theme file.
                string subKeyName = @"Software\Cyberel\Cyberel AlienFX\ActiveTheme";

                RegistryKey appKey = Registry.CurrentUser.OpenSubKey(subKeyName, false);

                // if the key exist, continue with the rest
                if(appKey == null)
                {
                    // There was an error while we are trying to retrieve the registry key.
                    // Try to fix the problem.
                    if(CreateUserDefaultActiveTheme())
                    {
                        appKey = Registry.CurrentUser.OpenSubKey(subKeyName, false);
                    }
                    else
                        return "";
                }


                // If the key exists but has no "Theme" value, the result is empty. Any exception
                // gives "".
                themeFileName = (string)appKey.GetValue("Theme", "");
            }
            catch
            {
                // Any exception, including opening the key or reading its value, gives an empty
                // result, which LoadData reports as an empty theme file name.
                themeFileName = "";
            }
            return themeFileName;
        }

        /// <summary>
        /// Gets the name of the default active theme of the machine.
        /// </summary>
        /// <returns>Full name of the default active theme, an empty string if the was an error.</returns>
        private string GetDefaultActiveTheme()
        {
            string themeFileName = "";

            try
            {
                // ensure the active theme registry key exists
                string subKeyName = @"Software\Cyberel\Cyberel AlienFX\ActiveTheme";
                // The machine key is only read here, so users without administrator rights can
                // read it too; it is opened for writing only to be created.
                RegistryKey appKey = Registry.LocalMachine.OpenSubKey(subKeyName);

                // The machine key is created only when the shipped default theme file is present
                // beside the executable.
                if (appKey == null)
                {
                    // check that the file exists in the new themes directory
                    string filename = Path.GetDirectoryName(Application.ExecutablePath) + @"\Themes\Cyberel.ath";
                    // The machine default is registered only if the shipped Cyberel.ath exists
                    // beside the executable.
                    if (!File.Exists(filename))
                        return "";

                    // Create key registry
                    appKey = Registry.LocalMachine.OpenSubKey("Software", true);
                    // Create the first part of the registry
                    appKey.CreateSubKey(subKeyName.Substring(@"Software\".Length));

                    appKey = Registry.LocalMachine.OpenSubKey(subKeyName, true);
                    if (appKey == null)
                        return "";

                    // Registers the shipped file as the machine default and returns its path.
                    appKey.SetValue("Theme", filename);
                    return filename;
                }
                else
                {
                    // An existing machine key returns its stored "Theme" value.
                    themeFileName = (string)appKey.GetValue("Theme");
                }
            }
            catch(System.Exception e)
            {
                // Errors, such as lacking rights to create the machine key, are shown and give an
                // empty result.
                MsgBox.Show(e.Message);
                themeFileName = "";
            }
            return themeFileName;
        }

        /// <summary>
        /// Copies the default theme to the user's themes directory and sets it as the user's active theme.
        /// </summary>
        /// <returns></returns>
        private bool CreateUserDefaultActiveTheme()
        {
            bool rValue = false;

            try
            {
                string filename = GetDefaultActiveTheme();

                // Without a default theme file on disk, nothing is copied or registered and false
                // is returned.
                if (filename.Length == 0 || !File.Exists(filename))
                    return rValue;

                string applyPath = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + "\\Cyberel\\Cyberel AlienFX\\Themes";
                
                // Checks if the directory exists
                if (!Directory.Exists(applyPath))
                    Directory.CreateDirectory(applyPath);
                
                // if the theme already exists in the user's directory, get rid of the read
                // only flag it may have.
                string filenameToOpen = Path.GetFileName(filename);
                // Example: a default at "<exe folder>\Themes\X.ath" is copied to "<local
                // application data>\...\Themes\X.ath", overwriting any copy there.
                filenameToOpen = applyPath + "\\" + filenameToOpen;
                if(File.Exists(filenameToOpen))
                    File.SetAttributes(filenameToOpen, FileAttributes.Normal);
                // copy the default theme to the user's directory overwriting
                // the existing one.
                File.Copy(filename, filenameToOpen, true);
                

                string subKeyName = @"Cyberel\Cyberel AlienFX\ActiveTheme";
                // Software is opened writable and the whole ActiveTheme path under it created,
                // then reopened to write the value.
                RegistryKey appKey = Registry.CurrentUser.OpenSubKey("Software", true);

                // Create the first part of the registry
                appKey.CreateSubKey(subKeyName);

                appKey = Registry.CurrentUser.OpenSubKey(@"Software\" + subKeyName, true);
                if (appKey == null)
                    return false;

                // The user's active theme now points at the copied file, so edits never touch the
                // shipped default.
                appKey.SetValue("Theme", filenameToOpen);
                rValue = true;
            }
            catch (System.Exception e)
            {
                // Any failure in copying or writing the registry is shown and false is returned.
                MsgBox.Show(e.Message);
                rValue = false;
            }

            return rValue;
        }

        /// <summary>
        /// Migrates the active theme registry keys of previous versions.
        /// </summary>
        private void UpgradeRegister()
        {
            // Migrate previous user's active theme
            // HKCU\Software\Cyberel\Cyberel AlienFX\ActiveTheme\[UserLogin] ( Valuetype key )
            // HKCU\Software\Cyberel\Cyberel AlienFX\ActiveTheme ( BinaryValue key )

            // HKCU\Software\Cyberel\Cyberel AlienFX\ActiveTheme\Default ( Valuetype key )
            string theme = "";
            // The old layout kept the user's theme in a subkey named after the login under
            // ActiveTheme; its "Theme" value is moved onto ActiveTheme itself and the subkey
            // deleted.
            string logon = System.Environment.UserName;

            RegistryKey key = Registry.CurrentUser.OpenSubKey(@"Software\Cyberel\Cyberel AlienFX\ActiveTheme\" + logon, true);
            if (key != null)
            {
                theme = (string)key.GetValue("Theme");

                // remove old key
                Registry.CurrentUser.DeleteSubKeyTree(@"Software\Cyberel\Cyberel AlienFX\ActiveTheme\" + logon);

                // create new key
                key = Registry.CurrentUser.OpenSubKey(@"Software\Cyberel\Cyberel AlienFX\ActiveTheme", true);
                // If ActiveTheme cannot be opened the method returns at once, which also skips the
                // machine migration and the value cleanup below.
                if (key == null)
                    return;

                key.SetValue("Theme", theme);
            }


            // migrate previous machine's active theme
            theme = "";
            // A "Default" subkey under the user's ActiveTheme is moved into the machine-wide
            // ActiveTheme key.
            key = Registry.CurrentUser.OpenSubKey(@"Software\Cyberel\Cyberel AlienFX\ActiveTheme\Default", true);
            if (key != null)
            {
                theme = (string)key.GetValue("Theme");

                // remove old key
                Registry.CurrentUser.DeleteSubKeyTree(@"Software\Cyberel\Cyberel AlienFX\ActiveTheme\Default");

                // create new key. Without administrator rights the machine key cannot be written,
                // and the old value is dropped as when the key cannot be opened.
                try
                {
                    key = Registry.LocalMachine.OpenSubKey(@"Software\Cyberel\Cyberel AlienFX\ActiveTheme", true);
                    if (key == null)
                    {
                        string subKeyName = @"Cyberel\Cyberel AlienFX\ActiveTheme";
                        RegistryKey appKey = Registry.LocalMachine.OpenSubKey("Software", true);

                        // Create the first part of the registry
                        appKey.CreateSubKey(subKeyName);

                        key = Registry.LocalMachine.OpenSubKey(@"Software\" + subKeyName, true);
                        if (key == null)
                            return;
                    }

                    // The old machine default replaces any value already in the machine key.
                    key.SetValue("Theme", theme);
                }
                catch (System.Security.SecurityException)
                {
                }
            }

            // Old per-user values Model, ProductCode and DefaultLanguage are removed; the false
            // argument avoids an error when a value is absent.
            key = Registry.CurrentUser.OpenSubKey(@"Software\Cyberel\Cyberel AlienFX", true);
            if(key != null)
            {
                key.DeleteValue("Model",false);
                key.DeleteValue("ProductCode", false);
                key.DeleteValue("DefaultLanguage", false);
            }
        }

        /// <summary>
        /// Saves the current theme if needed and sets it as the active theme.
        /// </summary>
        private void SetAsActiveTheme()
        {
            bool canContinue = true;
            // Unsaved changes and a theme never saved are saved first, so the registry never points
            // at an outdated or missing file. If the save fails or is cancelled, nothing is applied.
            if (themeManager.IsModified || themeManager.ThemeFileName == "")
                canContinue = SaveTheme();

            if (!canContinue)
                return;

            // A theme that is already active only has its buttons refreshed.
            if (m_ActiveThemeFile != themeManager.ThemeFileName)
            {
                // The registry is written and flushed before the named event is set, so the new
                // path is stored by the time the event fires.
                SetCurrentThemeAsActive();

                //Notify to the other application that the configuration had changed.
                m_ActiveThemeFile = themeManager.ThemeFileName;
                SendEvent_ActiveThemeNotification();

                // The user is told the change has no effect yet when IsControllerRunning reports
                // false.
                if (!AlienLightsMainClass.IsControllerRunning())
                {
                    string message = LocalizationManager.GetString("SystemNotAffectedInfo", "Your changes will not affect your system’s lighting until you start Cyberel AlienFX Controller.");
                    MsgBox.Show(message, MsgBoxButtons.Ok, MsgBoxIcon.Information);
                }
            }

            // Apply becomes disabled once the loaded file is the active one.
            UpdateEnable();
        }

        /// <summary>
        /// Writes the current theme file name as the user's active theme in the registry.
        /// </summary>
        private void SetCurrentThemeAsActive()
        {
            if (themeManager == null)
            {
                return;
            }

            try
            {
                string subKeyName = @"Cyberel\Cyberel AlienFX\ActiveTheme";
                // The user's ActiveTheme key is opened writable; when missing, the whole path is
                // created under Software.
                RegistryKey appKey = Registry.CurrentUser.OpenSubKey(@"Software\" + subKeyName, true);

                if (appKey == null)
                {
                    // Create key registry
                    appKey = Registry.CurrentUser.OpenSubKey("Software", true);
                    // Create the first part of the registry
                    appKey.CreateSubKey(subKeyName);

                    appKey = Registry.CurrentUser.OpenSubKey(@"Software\" + subKeyName, true);
                    if (appKey == null)
                        return;
                }

                appKey.SetValue("Theme", themeManager.ThemeFileName);
                // Written out at once: the controller reads it as soon as it is signalled.
                appKey.Flush();
            }
            catch (System.Exception e)
            {
                // Registry errors are shown here and not rethrown, so callers continue after the
                // message.
                MsgBox.Show(e.Message);
            }
        }

        /// <summary>
        /// Loads the given theme and sets it as the active theme.
        /// </summary>
        /// <param name="themeFileName"></param>
        /// <returns></returns>
        public bool SetThemeAsActive(string themeFileName)
        {
            // Loads a theme and makes it active without showing it: no title, tree or control
            // refresh happens, and editableState is not checked. Any load failure gets the
            // incompatibility message.
            bool isCorrect = false;

            ThemeDataset tsTheme = new ThemeDataset();
            themeManager.Clear();

            string message = "";

            if (themeManager.LoadTheme(themeFileName, tsTheme))
            {
                try
                {
                    SetCurrentThemeAsActive();
                    SendEvent_ActiveThemeNotification();
                    isCorrect = true;
                }
                catch (System.Exception e)
                {
                    message = LocalizationManager.GetString("ApplyingThemeError", "An error has occurred while the theme became active.");
                    MsgBox.Show(message + "\r\n" + e.Message);
                }
            }
            else
            {
                message = LocalizationManager.GetString("UnableApplyThemeError", "The theme you are opening is not compatible with this computer. \r\nYou will not be able to establish this theme as active.");
                MsgBox.Show(message, MsgBoxButtons.Ok, MsgBoxIcon.Exclamation);
            }

            return isCorrect;
        }

        /// <summary>
        /// Method in charge of create the branches
        /// </summary>
        private void CreateBranches()
        {
            //The tree is created using the enum.
            branchArray = new Branch[3];
            // Each branch gets one index into VisualizationType, equal to its position; the
            // Applications index is not read because that branch lists application visualizations
            // instead. This order fixes node positions, which NODE_APPLICATION relies on.
            branchArray.SetValue(new Branch(BranchType.System_State, new int[] { 0 }), 0);
            branchArray.SetValue(new Branch(BranchType.System_Events, new int[] { 1 }), 1);
            branchArray.SetValue(new Branch(BranchType.Applications, new int[] { 2 }), 2);
        }

        /// <summary>
        /// Method in charge of handle the changes in the form.
        /// </summary>
        private void FormDeactivated()
        {
            // Puts the cursor back to the default when the form loses activation.
            this.Cursor = Cursors.Default;
        }

        /// <summary>
        /// Sets the form title and appends the current mode.
        /// </summary>
        /// <param name="title"></param>
        private void ChangeTitle(string title)
        {
            this.Text = title;
            // The mode suffix is appended by UpdateTitleMode, so callers pass only the base title.
            UpdateTitleMode();
        }

        private void UpdateTitleMode()
        {
            string title = this.Text;

            if (themeManager != null)
            {
                // Any earlier suffix is cut at the first "  (", e.g. "Editor - Blue  (Basic)"
                // becomes "Editor - Blue", so the mode never appears twice.
                string initialTitle = title;
                int index  = title.IndexOf("  (");
                if( index != -1)
                    initialTitle = title.Substring(0, title.IndexOf("  ("));


                // The key is the stored mode plus "ModeMenu", with "Mode" as the fallback;
                // ampersands are stripped, e.g. a menu string "&Basic" gives "Basic".
                string text = LocalizationManager.GetString(ApplicationSettings.Mode.ToString() + "ModeMenu", "Mode").Replace("&", "");

                title = initialTitle + "  (" + text + ")";
            }

            this.Text = title;
        }

        /// <summary>
        /// Checks whether the point lies within the bounds of the control.
        /// </summary>
        /// <param name="control"></param>
        /// <param name="point"></param>
        /// <returns></returns>
        private bool IsPointIn(Control control, Point point)
        {
            if (control == null)
                return false;

            // The point is in the control's client coordinates and the edges count as inside: X
            // from 0 to Width and Y from 0 to Height inclusive both pass.
            if (point.X < 0 || point.X > control.Width ||
                point.Y < 0 || point.Y > control.Height)
                return false;

            return true;
        }

        private void SelectMode(WorkingMode mode)
        {
            // Example: WorkingMode.Basic maps to "Basic_uiTabPage"; a mode without such a page
            // changes nothing.
            string modeName = mode.ToString() + "_uiTabPage";

            foreach (TabPage tabPage in Mode_uiTab.TabPages)
            {
                if (tabPage.Name == modeName)
                {
                    // The setting is stored before UpdateTitleMode reads it for the title suffix.
                    ApplicationSettings.Mode = mode;
                    zoneLedMapControl.RefreshData();
                    Mode_uiTab.SelectedTab = Mode_uiTab.TabPages[modeName];
                    MenuControl.SelectViewCommand(mode);
                    UpdateTitleMode();
                }
            }
        }

        private void UpdateTreeButtonsEnabled(Visualization visualizationSelected)
        {
            bool nullselection = visualizationSelected == null;

            // The && keeps Type from being read on a null selection, which simply disables the
            // button.
            RemoveApplication_imageButtonControl.Enabled = !nullselection && visualizationSelected.Type == TYPE_APPLICATION;
        }
 
 
        /// <summary>
        /// Gets the parent node of the tree for the given branch type.
        /// </summary>
        /// <param name="branchType"></param>
        /// <returns></returns>
        private TreeNode GetBranchNode( BranchType branchType )
        {
            if (treeViewVisualizations == null || treeViewVisualizations.Nodes.Count == 0)
                return null;

            //Get the "Application" node.
            foreach (TreeNode node in treeViewVisualizations.Nodes)
            {
                // Branches are found by their BranchType tag, so localized node text does not
                // matter.
                if( node.Tag != null && node.Tag is BranchType && ((BranchType)node.Tag) == branchType)
                    return node;
            }

            return null;
        }

        private void ClearTree()
        {
            // Only the Applications children are removed; the branch nodes stay.
            TreeNode applicationNode = GetBranchNode(BranchType.Applications);

            if (applicationNode == null)
                return;

            //Clear the tree.
            applicationNode.Nodes.Clear();
            
        }

        private void ClearAllTree()
        {
            //Clear the tree.
            treeViewVisualizations.Nodes.Clear();
            // Passing null disables Remove Application along with the emptied tree.
            UpdateTreeButtonsEnabled(null);
        }

        protected GraphicsPath CalculateGraphicsPath(Bitmap bitmap, Point location)
        {
            // Builds a shape from fully opaque pixels: each row is scanned, and every run of
            // pixels whose alpha byte is 255 adds a rectangle one pixel high, offset by location.
            GraphicsPath resultPath = new GraphicsPath();

            int p1 = 0;
            // Only the alpha byte of the ARGB value is compared, so a pixel counts only when its
            // alpha is exactly 255.
            uint colormask = 0xff000000;

            int x1 = bitmap.Width;
            int y1 = bitmap.Height;

            for (int j = 0; j < bitmap.Height; j++)
            {
                p1 = 0;
                for (int i = 0; i < bitmap.Width; i++)
                {
                    uint argbpoint = ((uint)bitmap.GetPixel(i, j).ToArgb()) & colormask;

                    int x2;

                    if (argbpoint == colormask)
                    {

                        if (i < x1)
                            x1 = i;

                        if (j < y1)
                            y1 = j;

                        p1 = i;
                        x2 = i;
                        x2 = p1;

                        for (; x2 < bitmap.Width; x2++)
                        {
                            argbpoint = ((uint)bitmap.GetPixel(x2, j).ToArgb()) & colormask;
                            if (argbpoint != colormask) break;
                        }
                        // Example: in row 3 with opaque pixels at x 4 to 6, x2 stops at 7 and
                        // Rectangle(location.X + 4, location.Y + 3, 3, 1) is added.
                        resultPath.AddRectangle(new Rectangle(location.X + p1, location.Y + j, x2 - p1, 1));

                        // The scan resumes at x2, and the loop's increment then skips that pixel,
                        // which is already known to be not opaque.
                        i = x2;
                    }
                }
            }

            return resultPath;
        }

        protected GraphicsPath CalculateGraphicsPath(Point location, Size size)
        {
            GraphicsPath resultPath = new GraphicsPath();

            // The simple form: one rectangle covering location and size.
            resultPath.AddRectangle(new Rectangle(location.X, location.Y, size.Width, size.Height));

            return resultPath;
        }

        private void SetCorrectLanguage()
        {
            // Replaces the designer texts with localized ones, using the same English fallbacks.
            BasicSaveAs_imageButtonCustom.ButtonText = LocalizationManager.GetString("SaveAs", "Save As");
            BasicSave_imageButtonCustom.ButtonText = LocalizationManager.GetString("Save", "Save");
            BasicApply_imageButtonCustom.ButtonText = LocalizationManager.GetString("Apply", "Apply");
            AdvancePreview_imageButtonControl.ButtonText = LocalizationManager.GetString("Preview", "Preview");
            AdvanceSaveAs_imageButtonControl.ButtonText = LocalizationManager.GetString("SaveAs", "Save As");
            AdvanceSave_imageButtonControl.ButtonText = LocalizationManager.GetString("Save", "Save");
            AdvanceApply_imageButtonControl.ButtonText = LocalizationManager.GetString("Apply", "Apply");
            RemoveApplication_imageButtonControl.ButtonText = LocalizationManager.GetString("RemoveApplication", "- Remove Application");
            AddAplication_imageButtonControl.ButtonText = LocalizationManager.GetString("AddApplication", "+ Add Application");

        }

        private void ShowGettingStartedForm()
        {
            string tutorialExe = "";

            // Getting started is not showed in other language but english
            if (ApplicationSettings.Language != Languages.English)
                return;

            GettingStartedForm getStartedForm = new GettingStartedForm();
            DialogResult result = getStartedForm.ShowDialog(this);

            // The start-up checkbox is stored whatever the dialog result.
            ApplicationSettings.ShowGettingStartedDialog = getStartedForm.ShowAtStartUp;

            if (result == DialogResult.OK)
            {
                // Basic and Advanced map to their own tutorial executables, and any other choice
                // runs the switch tutorial.
                switch (getStartedForm.TutorialSelected)
                {
                    case GettingStartedForm.Tutorials.Basic:
                        tutorialExe = "AlienFx_basic.exe";
                        break;
                    case GettingStartedForm.Tutorials.Advanced:
                        tutorialExe = "AlienFx_advanced.exe";
                        break;
                    default:
                        tutorialExe = "AlienFx_switch.exe";
                        break;

                }

                
                // Use ProcessStartInfo class
                System.Diagnostics.Process proc = new System.Diagnostics.Process();
                // The tutorial is started directly, without the shell, by its bare file name.
                proc.StartInfo.UseShellExecute = false;
                proc.StartInfo.FileName = tutorialExe;
                proc.Start();
            }
        }
        #endregion
    }
}
