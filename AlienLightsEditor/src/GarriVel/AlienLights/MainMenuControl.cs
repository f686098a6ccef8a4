/*
 * Builds a menu strip with Theme, View and Help menus, replaces the item captions with localized
 * text, and raises a public event for every command item that is clicked, passing on the original
 * sender and arguments. The control holds no theme state of its own. The hosting code pushes state
 * in through SelectViewCommand, EnableCommands, SetShowModeWindow and SetShowGettingStarted, which
 * check, enable or hide items. The only exception is the Show Choose Mode Dialog item, which flips
 * its own check mark before raising its event.
 */
namespace GarriVel.AlienLights
{
	using System;
	using System.Drawing;
	using System.Windows.Forms;
	using GarriVel.AlienLights;

	/// <summary>
	/// Manages Main menu
	/// </summary>
	public class MainMenuControl : UserControl
	{
		#region Controls of this editor
		/// <summary>
		/// The single strip holding the three top-level menus; it is the only child control added
		/// to this control.
		/// </summary>
		private MenuStrip MainMenu;
		private ToolStripMenuItem Theme_Command;
		private ToolStripMenuItem View_Command;
		private ToolStripMenuItem Help_Command;
		private ToolStripMenuItem NewTheme_Command;
		private ToolStripMenuItem OpenTheme_Command;
		private ToolStripMenuItem CloseTheme_Command;
		private ToolStripMenuItem SaveTheme_Command;
		private ToolStripMenuItem SaveThemeAs_Command;
		private ToolStripMenuItem Exit_Command;
		private ToolStripMenuItem BasicMode_Command;
		private ToolStripMenuItem AdvancedMode_Command;
		private ToolStripMenuItem Contents_Command;
		private ToolStripMenuItem About_Command;
		private ToolStripMenuItem Apply_Command;
		/// <summary>
		/// Its check mark is changed in two places: by the user through its click handler, and by
		/// the host through SetShowModeWindow.
		/// </summary>
		private ToolStripMenuItem ShowModeWindow_Commmand;
		private ToolStripMenuItem CheckForUpdate_Command;
		private ToolStripSeparator Separator1;
		private ToolStripSeparator Separator2;
		private ToolStripSeparator Separator4;
		private ToolStripSeparator Separator3;
		private ToolStripSeparator Separator5;
		/// <summary>
		/// A separator in the Theme menu, placed between Apply and Getting Started.
		/// </summary>
		private ToolStripSeparator toolStripMenuItem1;
		private ToolStripMenuItem GettingStarted_Command;
		/// <summary>
		/// Only disposed when not null; the designer code shown never assigns it.
		/// </summary>
		private System.ComponentModel.IContainer components;
		#endregion

		#region Events
		/// <summary>
		/// 'New Theme'  command has been clicked
		/// </summary>
		public event EventHandler NewTheme_Click = null;

		/// <summary>
		/// 'Open Theme'  command has been clicked
		/// </summary>
		public event EventHandler OpenTheme_Click = null;

		/// <summary>
		/// 'Close Theme'  command has been clicked
		/// </summary>
		public event EventHandler CloseTheme_Click = null;

		/// <summary>
		/// 'Save Theme'  command has been clicked
		/// </summary>
		public event EventHandler SaveTheme_Click = null;

		/// <summary>
		/// 'Save Theme As'  command has been clicked
		/// </summary>
		public event EventHandler SaveThemeAs_Click = null;

		/// <summary>
		/// 'Set as Theme'  command has been clicked
		/// </summary>
		public event EventHandler Apply_Click = null;

		/// <summary>
		/// 'Getting Started'  command has been clicked
		/// </summary>
		public event EventHandler GettingStarted_Click = null;
		
		/// <summary>
		/// 'Exit'  command has been clicked
		/// </summary>
		public event EventHandler Exit_Click = null;

		/// <summary>
		/// 'Basic Mode'  command has been clicked
		/// </summary>
		public event EventHandler BasicMode_Click = null;

		/// <summary>
		/// 'Advanced Mode'  command has been clicked
		/// </summary>
		public event EventHandler AdvancedMode_Click = null;

		/// <summary>
		/// 'Show Mode window at startup'  command has been clicked
		/// </summary>
		public event EventHandler ShowModeWindow_Click = null;

		/// <summary>
		/// 'Contents'  command has been clicked
		/// </summary>
		public event EventHandler Contents_Click = null;
		
		/// <summary>
		/// 'Check For Update'  command has been clicked
		/// </summary>
		public event EventHandler CheckForUpdate_Click = null;
		
		/// <summary>
		/// 'About'  command has been clicked
		/// </summary>
		public event EventHandler About_Click = null;

		#endregion

		#region Constructor and destructor
		/// <summary>
		/// Initialize instance of MainMenuControl class
		/// </summary>
		public MainMenuControl()
		{		
			// This call is required by the Win Form Designer.
			this.InitializeComponent();

			// Must follow InitializeComponent, because MainMenu is created there and would still
			// be null before.
			this.SetFontColor();
			
			// Runs last so the localized captions replace the Text values the designer just
			// assigned; Getting Started is not in the list and keeps its designer text.
			this.SetCorrectLanguage();
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// Contained components are released only on an explicit Dispose, not from the
			// finalizer path.
			if (disposing) 
			{
				if(components != null) 
				{
					components.Dispose();
				}
			}
			// The base class is called in both paths so the child controls are disposed as well.
			base.Dispose( disposing );
		}
		#endregion

		#region Windows Form Designer generated code
		/// <summary />
		private void InitializeComponent()
		{
			this.MainMenu = new System.Windows.Forms.MenuStrip();
			this.Theme_Command = new System.Windows.Forms.ToolStripMenuItem();
			this.NewTheme_Command = new System.Windows.Forms.ToolStripMenuItem();
			this.OpenTheme_Command = new System.Windows.Forms.ToolStripMenuItem();
			this.CloseTheme_Command = new System.Windows.Forms.ToolStripMenuItem();
			this.Separator1 = new System.Windows.Forms.ToolStripSeparator();
			this.SaveTheme_Command = new System.Windows.Forms.ToolStripMenuItem();
			this.SaveThemeAs_Command = new System.Windows.Forms.ToolStripMenuItem();
			this.Apply_Command = new System.Windows.Forms.ToolStripMenuItem();
			this.Separator2 = new System.Windows.Forms.ToolStripSeparator();
			this.Exit_Command = new System.Windows.Forms.ToolStripMenuItem();
			this.View_Command = new System.Windows.Forms.ToolStripMenuItem();
			this.BasicMode_Command = new System.Windows.Forms.ToolStripMenuItem();
			this.AdvancedMode_Command = new System.Windows.Forms.ToolStripMenuItem();
			this.Separator4 = new System.Windows.Forms.ToolStripSeparator();
			this.ShowModeWindow_Commmand = new System.Windows.Forms.ToolStripMenuItem();
			this.Help_Command = new System.Windows.Forms.ToolStripMenuItem();
			this.Contents_Command = new System.Windows.Forms.ToolStripMenuItem();
			this.Separator3 = new System.Windows.Forms.ToolStripSeparator();
			this.CheckForUpdate_Command = new System.Windows.Forms.ToolStripMenuItem();
			this.Separator5 = new System.Windows.Forms.ToolStripSeparator();
			this.About_Command = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripMenuItem1 = new System.Windows.Forms.ToolStripSeparator();
			this.GettingStarted_Command = new System.Windows.Forms.ToolStripMenuItem();
			this.MainMenu.SuspendLayout();
			this.SuspendLayout();
			// 
			// MainMenu
			// 
			this.MainMenu.BackColor = System.Drawing.Color.Transparent;
			this.MainMenu.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
									this.Theme_Command,
									this.View_Command,
									this.Help_Command});
			this.MainMenu.Location = new System.Drawing.Point(0, 0);
			this.MainMenu.Name = "MainMenu";
			this.MainMenu.Size = new System.Drawing.Size(320, 24);
			this.MainMenu.TabIndex = 0;
			this.MainMenu.Text = "MainMenu";
			// 
			// Theme_Command
			// 
			this.Theme_Command.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
									this.NewTheme_Command,
									this.OpenTheme_Command,
									this.CloseTheme_Command,
									this.Separator1,
									this.SaveTheme_Command,
									this.SaveThemeAs_Command,
									this.Apply_Command,
									this.toolStripMenuItem1,
									this.GettingStarted_Command,
									this.Separator2,
									this.Exit_Command});
			this.Theme_Command.Name = "Theme_Command";
			this.Theme_Command.Size = new System.Drawing.Size(51, 20);
			this.Theme_Command.Text = "&Theme";
			// 
			// NewTheme_Command
			// 
			this.NewTheme_Command.Image = global::GarriVel.AlienLights.Properties.Resources.document_plain;
			this.NewTheme_Command.Name = "NewTheme_Command";
			this.NewTheme_Command.Size = new System.Drawing.Size(171, 22);
			this.NewTheme_Command.Text = "&New Theme";
			this.NewTheme_Command.Click += new System.EventHandler(this.NewTheme_Command_Click);
			// 
			// OpenTheme_Command
			// 
			this.OpenTheme_Command.Image = global::GarriVel.AlienLights.Properties.Resources.folder_out;
			this.OpenTheme_Command.Name = "OpenTheme_Command";
			this.OpenTheme_Command.Size = new System.Drawing.Size(171, 22);
			this.OpenTheme_Command.Text = "&Open Theme";
			this.OpenTheme_Command.Click += new System.EventHandler(this.OpenTheme_Command_Click);
			// 
			// CloseTheme_Command
			// 
			this.CloseTheme_Command.Image = global::GarriVel.AlienLights.Properties.Resources.folder_closed;
			this.CloseTheme_Command.Name = "CloseTheme_Command";
			this.CloseTheme_Command.Size = new System.Drawing.Size(171, 22);
			this.CloseTheme_Command.Text = "&Close Theme";
			this.CloseTheme_Command.Click += new System.EventHandler(this.CloseTheme_Command_Click);
			// 
			// Separator1
			// 
			this.Separator1.Name = "Separator1";
			this.Separator1.Size = new System.Drawing.Size(168, 6);
			// 
			// SaveTheme_Command
			// 
			this.SaveTheme_Command.Image = global::GarriVel.AlienLights.Properties.Resources.disk_blue;
			this.SaveTheme_Command.Name = "SaveTheme_Command";
			this.SaveTheme_Command.Size = new System.Drawing.Size(171, 22);
			this.SaveTheme_Command.Text = "&Save Theme";
			this.SaveTheme_Command.Click += new System.EventHandler(this.SaveTheme_Command_Click);
			// 
			// SaveThemeAs_Command
			// 
			this.SaveThemeAs_Command.Image = global::GarriVel.AlienLights.Properties.Resources.disks;
			this.SaveThemeAs_Command.Name = "SaveThemeAs_Command";
			this.SaveThemeAs_Command.Size = new System.Drawing.Size(171, 22);
			this.SaveThemeAs_Command.Text = "Save Theme &As...";
			this.SaveThemeAs_Command.Click += new System.EventHandler(this.SaveThemeAs_Command_Click);
			// 
			// Apply_Command
			// 
			this.Apply_Command.Name = "Apply_Command";
			this.Apply_Command.Size = new System.Drawing.Size(171, 22);
			this.Apply_Command.Text = "Apply";
			this.Apply_Command.Click += new System.EventHandler(this.SetAsActiveTheme_Command_Click);
			// 
			// Separator2
			// 
			this.Separator2.Name = "Separator2";
			this.Separator2.Size = new System.Drawing.Size(168, 6);
			// 
			// Exit_Command
			// 
			this.Exit_Command.Image = global::GarriVel.AlienLights.Properties.Resources.exit;
			this.Exit_Command.Name = "Exit_Command";
			this.Exit_Command.Size = new System.Drawing.Size(171, 22);
			this.Exit_Command.Text = "E&xit";
			this.Exit_Command.Click += new System.EventHandler(this.Exit_Command_Click);
			// 
			// View_Command
			// 
			this.View_Command.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
									this.BasicMode_Command,
									this.AdvancedMode_Command,
									this.Separator4,
									this.ShowModeWindow_Commmand});
			this.View_Command.Name = "View_Command";
			this.View_Command.Size = new System.Drawing.Size(41, 20);
			this.View_Command.Text = "&View";
			// 
			// BasicMode_Command
			// 
			this.BasicMode_Command.Name = "BasicMode_Command";
			this.BasicMode_Command.Size = new System.Drawing.Size(211, 22);
			this.BasicMode_Command.Text = "Basic Mode";
			this.BasicMode_Command.Click += new System.EventHandler(this.BasicMode_Command_Click);
			// 
			// AdvancedMode_Command
			// 
			this.AdvancedMode_Command.Name = "AdvancedMode_Command";
			this.AdvancedMode_Command.Size = new System.Drawing.Size(211, 22);
			this.AdvancedMode_Command.Text = "Advanced Mode";
			this.AdvancedMode_Command.Click += new System.EventHandler(this.AdvancedMode_Command_Click);
			// 
			// Separator4
			// 
			this.Separator4.Name = "Separator4";
			this.Separator4.Size = new System.Drawing.Size(208, 6);
			// 
			// ShowModeWindow_Commmand
			// 
			this.ShowModeWindow_Commmand.Name = "ShowModeWindow_Commmand";
			this.ShowModeWindow_Commmand.Size = new System.Drawing.Size(211, 22);
			this.ShowModeWindow_Commmand.Text = "Show Choose Mode Dialog";
			this.ShowModeWindow_Commmand.Click += new System.EventHandler(this.ShowModeWindow_Commmand_Click);
			// 
			// Help_Command
			// 
			this.Help_Command.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
									this.Contents_Command,
									this.Separator3,
									this.CheckForUpdate_Command,
									this.Separator5,
									this.About_Command});
			this.Help_Command.Name = "Help_Command";
			this.Help_Command.Size = new System.Drawing.Size(40, 20);
			this.Help_Command.Text = "&Help";
			// 
			// Contents_Command
			// 
			this.Contents_Command.Image = global::GarriVel.AlienLights.Properties.Resources.help2;
			this.Contents_Command.Name = "Contents_Command";
			this.Contents_Command.Size = new System.Drawing.Size(169, 22);
			this.Contents_Command.Text = "&Contents";
			this.Contents_Command.Click += new System.EventHandler(this.Contents_Command_Click);
			// 
			// Separator3
			// 
			this.Separator3.Name = "Separator3";
			this.Separator3.Size = new System.Drawing.Size(166, 6);
			// 
			// CheckForUpdate_Command
			// 
			this.CheckForUpdate_Command.Image = global::GarriVel.AlienLights.Properties.Resources.download;
			this.CheckForUpdate_Command.Name = "CheckForUpdate_Command";
			this.CheckForUpdate_Command.Size = new System.Drawing.Size(169, 22);
			this.CheckForUpdate_Command.Text = "Check for Update";
			this.CheckForUpdate_Command.Click += new System.EventHandler(this.CheckForUpdate_Command_Click);
			// 
			// Separator5
			// 
			this.Separator5.Name = "Separator5";
			this.Separator5.Size = new System.Drawing.Size(166, 6);
			// 
			// About_Command
			// 
			this.About_Command.Name = "About_Command";
			this.About_Command.Size = new System.Drawing.Size(169, 22);
			this.About_Command.Text = "&About";
			this.About_Command.Click += new System.EventHandler(this.About_Command_Click);
			// 
			// toolStripMenuItem1
			// 
			this.toolStripMenuItem1.Name = "toolStripMenuItem1";
			this.toolStripMenuItem1.Size = new System.Drawing.Size(168, 6);
			// 
			// GettingStarted_Command
			// 
			this.GettingStarted_Command.Name = "GettingStarted_Command";
			this.GettingStarted_Command.Size = new System.Drawing.Size(171, 22);
			this.GettingStarted_Command.Text = "Getting Started";
			this.GettingStarted_Command.Click += new System.EventHandler(this.GettingStarted_Command_Click);
			// 
			// MainMenuControl
			// 
			this.BackColor = System.Drawing.Color.Transparent;
			this.Controls.Add(this.MainMenu);
			this.Name = "MainMenuControl";
			this.Size = new System.Drawing.Size(320, 22);
			this.MainMenu.ResumeLayout(false);
			this.MainMenu.PerformLayout();
			this.ResumeLayout(false);
			this.PerformLayout();
		}
		#endregion

		#region Command handlers
		/// <summary>
		/// This method handles the "New Theme..." command click
		/// </summary>
		private void NewTheme_Command_Click(object sender, EventArgs e)
		{
			// An event with no subscribers is null, so it is checked before being raised. The
			// sender passed on is the clicked menu item, not this control. Every handler below
			// follows this same pattern.
			if(this.NewTheme_Click != null)
			{
				this.NewTheme_Click(sender, e);
			}
		}
		/// <summary>
		/// This method handles the "Open Theme..." command click
		/// </summary>
		private void OpenTheme_Command_Click(object sender, EventArgs e)
		{
			if(this.OpenTheme_Click != null)
			{
				this.OpenTheme_Click(sender, e);
			}
		}

		/// <summary>
		/// This method handles the "Close Theme" command click
		/// </summary>
		private void CloseTheme_Command_Click(object sender, EventArgs e)
		{
			if(this.CloseTheme_Click != null)
			{
				this.CloseTheme_Click(sender, e);
			}
		}

		/// <summary>
		/// This method handles the "Save Theme" command click
		/// </summary>
		private void SaveTheme_Command_Click(object sender, EventArgs e)
		{
			if(this.SaveTheme_Click != null)
			{
				this.SaveTheme_Click(sender, e);
			}
		}

		/// <summary>
		/// This method handles the "Save Theme As..." command click
		/// </summary>
		private void SaveThemeAs_Command_Click(object sender, EventArgs e)
		{
			if(this.SaveThemeAs_Click != null)
			{
				this.SaveThemeAs_Click(sender, e);
			}
		}

		/// <summary>
		/// This method handles the setting of active theme
		/// </summary>
		private void SetAsActiveTheme_Command_Click(object sender, EventArgs e)
		{
			// The Apply item is wired to this handler, which raises Apply_Click.
			if(this.Apply_Click != null)
			{
				this.Apply_Click(sender, e);
			}
		}

		/// <summary>
		/// This method handles the getting started command click
		/// </summary>
		private void GettingStarted_Command_Click(object sender, EventArgs e)
		{
			if(this.GettingStarted_Click != null)
			{
				this.GettingStarted_Click(sender, e);
			}
		}

		/// <summary>
		/// This method handles the "Exit" command click
		/// </summary>
		private void Exit_Command_Click(object sender, EventArgs e)
		{
			if(this.Exit_Click != null)
			{
				this.Exit_Click(sender, e);
			}
		}

		/// <summary>
		/// This method handles the "Basic Mode" command click
		/// </summary>
		private void BasicMode_Command_Click(object sender, EventArgs e)
		{
			if(this.BasicMode_Click != null)
			{
				this.BasicMode_Click(sender, e);
			}
		}

		/// <summary>
		/// This method handles the "Advanced Mode" command click
		/// </summary>
		private void AdvancedMode_Command_Click(object sender, EventArgs e)
		{
			if(this.AdvancedMode_Click != null)
			{
				this.AdvancedMode_Click(sender, e);
			}
		}

		/// <summary>
		/// This method handles the "Show Mode Window" command click
		/// </summary>
		private void ShowModeWindow_Commmand_Click(object sender, EventArgs e)
		{
			(sender as ToolStripMenuItem).Checked = !(sender as ToolStripMenuItem).Checked;
		    
			// The check mark was flipped just above, before the event is raised, so subscribers
			// that read Checked from sender see the new value. For example, a checked item becomes
			// unchecked and handlers read false.
			if(this.ShowModeWindow_Click != null)
			{
				this.ShowModeWindow_Click(sender, e);
			}
		}

		/// <summary>
		/// This method handles the "Contents..." command click
		/// </summary>
		private void Contents_Command_Click(object sender, EventArgs e)
		{
			if(this.Contents_Click != null)
			{
				this.Contents_Click(sender, e);
			}
		}
		
		/// <summary>
		/// This method handles the "Check For Update..." command click
		/// </summary>
		private void CheckForUpdate_Command_Click(object sender, EventArgs e)
		{
			if(this.CheckForUpdate_Click != null)
			{
				this.CheckForUpdate_Click(sender, e);
			}
		}
		
		/// <summary>
		/// This method handles the "About" command click
		/// </summary>
		private void About_Command_Click(object sender, EventArgs e)
		{
			if(this.About_Click != null)
			{
				this.About_Click(sender, e);
			}
		}
		#endregion
		
		#region Private methods
		/// <summary>
		/// sets the localized texts of the menu commands
		/// </summary>
		private void SetCorrectLanguage()
		{
			// Each call pairs a lookup key with the same caption the designer set, including the
			// ampersand that marks the keyboard access key.
			this.MainMenu.Text						= LocalizationManager.GetString ("MainMenu", "Main Menu");
			this.Theme_Command.Text					= LocalizationManager.GetString ("ThemeMenu", "&Theme");
			this.View_Command.Text					= LocalizationManager.GetString ("ViewMenu", "&View");
			this.Help_Command.Text					= LocalizationManager.GetString ("HelpMenu", "&Help");
			this.NewTheme_Command.Text				= LocalizationManager.GetString ("NewThemeMenu", "&New Theme");
			this.OpenTheme_Command.Text				= LocalizationManager.GetString ("OpenThemeMenu", "&Open Theme");
			this.CloseTheme_Command.Text			= LocalizationManager.GetString ("CloseThemeMenu", "&Close Theme");
			this.SaveTheme_Command.Text				= LocalizationManager.GetString ("SaveThemeMenu", "&Save Theme");
			this.SaveThemeAs_Command.Text			= LocalizationManager.GetString ("SaveThemeAsMenu", "Save Theme &As...");
			this.Apply_Command.Text					= LocalizationManager.GetString ("Apply", "Apply");
			this.Exit_Command.Text					= LocalizationManager.GetString ("ExitMenu", "E&xit");
			this.BasicMode_Command.Text				= LocalizationManager.GetString ("BasicModeMenu", "Basic Mode");
			this.AdvancedMode_Command.Text			= LocalizationManager.GetString ("AdvancedModeMenu", "Advanced Mode");
			this.Contents_Command.Text				= LocalizationManager.GetString ("ContentsMenu", "&Contents");
			this.About_Command.Text					= LocalizationManager.GetString ("AboutMenu", "&About");
			this.ShowModeWindow_Commmand.Text		= LocalizationManager.GetString ("ShowChooseModeDialog", "Show Choose Mode Dialog");
			this.CheckForUpdate_Command.Text		= LocalizationManager.GetString ("CheckForUpdate", "Check for Update");			
		}

		/// <summary>
		/// This method sets the Font color of the main menu
		/// </summary>
		private void SetFontColor()
		{
			// Red, green and blue are each 26, giving a near-black gray with full opacity, since
			// this overload sets alpha to 255.
			Color fontColor = Color.FromArgb(26, 26, 26);
			
			// Only the strip's ForeColor is set here; the items are not assigned a color one by
			// one.
			this.MainMenu.ForeColor = fontColor;
		}
		#endregion

		#region Helper Methods
		/// <summary>
		/// The check marks follow the mode exactly: Basic checks only Basic Mode and Advanced
		/// checks only Advanced Mode. Any other value unchecks both items.
		/// </summary>
		public void SelectViewCommand(WorkingMode mode)
		{
			this.BasicMode_Command.Checked    = (mode == WorkingMode.Basic);
			this.AdvancedMode_Command.Checked = (mode == WorkingMode.Advanced);
		}

		/// <summary>
		/// Recomputes the enabled and visible state of the theme and mode items from the caller's
		/// flags. It must be called again whenever those flags change. Open, Exit and the Help
		/// items are never touched here.
		/// </summary>
		public void EnableCommands(bool hasVisualization, bool isEditable, bool canCreateTheme, bool isApplyActive)
		{
			// The chained assignment gives both save items one value. For example,
			// hasVisualization true with isEditable false disables both save items, while Close
			// Theme stays enabled.
			this.SaveTheme_Command.Enabled	 = this.SaveThemeAs_Command.Enabled = (hasVisualization && isEditable);
			this.NewTheme_Command.Enabled	 = canCreateTheme;
			this.CloseTheme_Command.Enabled  = hasVisualization;

			// The two mode items and their separator are shown only while hasVisualization is
			// false, and are hidden again as soon as it becomes true.
			this.BasicMode_Command.Visible	 = !hasVisualization;
			this.AdvancedMode_Command.Visible= !hasVisualization;
			this.Separator4.Visible			 = !hasVisualization;

			// Apply is controlled only by its own flag and is independent of the other three.
			this.Apply_Command.Enabled		 = isApplyActive;
		}

		/// <summary>
		/// Setting Checked from code does not raise Click, so ShowModeWindow_Click is not fired for
		/// changes made here.
		/// </summary>
		public void SetShowModeWindow(bool showWindow)
		{
			this.ShowModeWindow_Commmand.Checked = showWindow;
		}

		/// <summary>
		/// Shows or hides Getting Started together with Separator2, which follows it just before
		/// Exit. The separator above Getting Started is left as it is.
		/// </summary>
		public void SetShowGettingStarted(bool visible)
		{
			this.GettingStarted_Command.Visible = visible;
			this.Separator2.Visible = visible;
		}
		#endregion
	}
}
