/*
 * Runs an operator through testing an LED controller board: an optional firmware upgrade from the
 * highest-numbered *.ROM file next to the executable, then a chain of colour checks (red, green,
 * blue, white, then a pulsing animation), plus a separate connection check. Load calls
 * ResetTester, which replaces the device controller, picks the ROM file and reads the board's
 * version and serial number. NeedToUpgrade compares that version with the ROM file's version, and
 * UpgradeEEPROM uses the answer before it writes, verifies, reboots and reopens the board. Each
 * colour check resets the board, builds a 20-LED group packet, waits for the board to be ready,
 * starts it and asks the operator a yes/no question, with one retry; a pass enables the next
 * button. The public flags, set by the caller, decide whether the upgrade starts on first
 * activation and whether the dialog closes itself afterwards, while _workingOnFirmware and
 * _testing block resets, closing and connection checks during an upgrade.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;

using GarriVel.AlienLights;

using GarriVel.AlienLights.Data;

namespace ElroBex
{
	/// <summary>
	/// The caller must set EnableUpgrade, FactoryInstallation, AutoStartUpgrade and ModelName
	/// before the form is shown, because Load and the first Activated event read them.
	/// </summary>
	public class MainTesterDlg : System.Windows.Forms.Form
	{
		/// <summary>
		/// Win32 values passed to the token and shutdown calls in DoExitWin; they must keep the
		/// numeric values the Windows headers define.
		/// </summary>
		internal const int SE_PRIVILEGE_ENABLED = 2;
		internal const int TOKEN_QUERY = 8;
		internal const int TOKEN_ADJUST_PRIVILEGES = 32;
		internal const string SE_SHUTDOWN_NAME = "SeShutdownPrivilege";
		/// <summary>
		/// ExitWindowsEx flag bits, which a caller of DoExitWin can OR together, for example
		/// EWX_REBOOT | EWX_FORCE gives 6.
		/// </summary>
		internal const int EWX_LOGOFF = 0;
		internal const int EWX_SHUTDOWN = 1;
		internal const int EWX_REBOOT = 2;
		internal const int EWX_FORCE = 4;
		internal const int EWX_POWEROFF = 8;
		internal const int EWX_FORCEIFHUNG = 0x10;

		#region Local members
		private System.Windows.Forms.Button ELCBoard_button;
		private System.Windows.Forms.Button LedsInRed_button;
		private System.Windows.Forms.Button LedsInBlue_button;
		private System.Windows.Forms.Button LedsInGreen_button;
		private System.Windows.Forms.Button LedsAnimation_button;
		private System.Windows.Forms.Button Close_button;
		private System.Windows.Forms.Label ELCBoardResult_label;
		private System.Windows.Forms.Label RedResult_label;
		private System.Windows.Forms.Label BlueResult_label;
		private System.Windows.Forms.Label GreenResult_label;
		private System.Windows.Forms.Label AnimationResult_label;
		private System.Windows.Forms.Button ResetTester_button;
		private System.Windows.Forms.Label WhiteResult_label;
		private System.Windows.Forms.Button LedsInWhite_button;
		private System.Windows.Forms.Label FirmwareResult_label;
		private System.Windows.Forms.ProgressBar Reading_progressBar;
		private System.Windows.Forms.StatusBar statusBar;
		private System.Windows.Forms.Button FirmwareUpdate_button;
		private System.Windows.Forms.GroupBox Aditional_groupBox;
		private System.Windows.Forms.Label Version_label;
		private System.Windows.Forms.Label SerialNumber_label;
		private System.Windows.Forms.GroupBox groupBox1;
		private System.Windows.Forms.Label Action_label;
		private System.Windows.Forms.Label Status_label;
		private System.Windows.Forms.Label FWVersion_label;
		private System.Windows.Forms.Label Serial_label;

		/// <summary>
		/// Created anew by every ResetTester and set to null by the Closing handler; every device
		/// method here dereferences it, so none of them may run before Load.
		/// </summary>
		private GarriVel.AlienLights.LEDcontrol ledControl;
		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		/// <summary>
		/// Set just before WriteFirmware and cleared after the upgrade finishes; while it is true,
		/// ResetTester returns at once, UpgradeEEPROM refuses to re-enter and closing the form is
		/// cancelled.
		/// </summary>
		private bool _workingOnFirmware = false;
		// Trying to detect testing percentage (kind of a status bar value)
		private bool _testing = false;
		/// <summary>
		/// Lets the automatic upgrade in the Activated handler run only once, because Activated
		/// fires every time the form regains focus.
		/// </summary>
		private bool _first = true;
		/// <summary>
		/// Full path picked by DetectFirmwareFile, or empty when no usable ROM file exists;
		/// NeedToUpgrade treats empty as nothing to upgrade.
		/// </summary>
		private string romFileName = "";
		// AlienFX board's firmware
		private int _version = 0;
		// Allows to wait for LEDS to charge their color
		private AutoResetEvent _wait = new AutoResetEvent( false );

		/// <summary>
		/// When true, the first activation runs UpgradeEEPROM without a click.
		/// </summary>
		public bool AutoStartUpgrade = false;
		/// <summary>
		/// Switches to the compact upgrade-only layout, suppresses the same-version and
		/// older-version prompts (an older ROM is accepted as if answered Yes), and makes the first
		/// activation close the dialog after upgrading.
		/// </summary>
		public bool FactoryInstallation = false;
		/// <summary>
		/// Decides whether the upgrade button or the red check starts enabled; when false,
		/// UpgradeEEPROM marks the firmware row Skipped instead of writing.
		/// </summary>
		public bool EnableUpgrade = false;
		/// <summary>
		/// Copied into ApplicationSettings.Model only after a successful upgrade.
		/// </summary>
		public string ModelName = "";
		// General error signal. Indicates that there was a great error when trying to access AlienFX' board
		private bool _ThereWasError = false;

		/// <summary>
		/// Read-only view of the flag SendActionsAndGetResults sets when the board fails to take a
		/// test packet; nothing in this class clears it again.
		/// </summary>
		public bool ThereWasError
		{
			get { return _ThereWasError; }
		}
		#endregion

		/// <summary>
		/// Controls must exist before SetCorrectLanguage relabels them; the board is not touched
		/// until Load.
		/// </summary>
		public MainTesterDlg()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			// Translate the dialog to the correct Language
			SetCorrectLanguage();
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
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
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MainTesterDlg));
			this.ELCBoard_button = new System.Windows.Forms.Button();
			this.ELCBoardResult_label = new System.Windows.Forms.Label();
			this.RedResult_label = new System.Windows.Forms.Label();
			this.LedsInRed_button = new System.Windows.Forms.Button();
			this.BlueResult_label = new System.Windows.Forms.Label();
			this.LedsInBlue_button = new System.Windows.Forms.Button();
			this.GreenResult_label = new System.Windows.Forms.Label();
			this.LedsInGreen_button = new System.Windows.Forms.Button();
			this.AnimationResult_label = new System.Windows.Forms.Label();
			this.LedsAnimation_button = new System.Windows.Forms.Button();
			this.Close_button = new System.Windows.Forms.Button();
			this.Action_label = new System.Windows.Forms.Label();
			this.ResetTester_button = new System.Windows.Forms.Button();
			this.WhiteResult_label = new System.Windows.Forms.Label();
			this.LedsInWhite_button = new System.Windows.Forms.Button();
			this.FirmwareResult_label = new System.Windows.Forms.Label();
			this.FirmwareUpdate_button = new System.Windows.Forms.Button();
			this.Reading_progressBar = new System.Windows.Forms.ProgressBar();
			this.statusBar = new System.Windows.Forms.StatusBar();
			this.Status_label = new System.Windows.Forms.Label();
			this.Aditional_groupBox = new System.Windows.Forms.GroupBox();
			this.FWVersion_label = new System.Windows.Forms.Label();
			this.Version_label = new System.Windows.Forms.Label();
			this.SerialNumber_label = new System.Windows.Forms.Label();
			this.Serial_label = new System.Windows.Forms.Label();
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.Aditional_groupBox.SuspendLayout();
			this.groupBox1.SuspendLayout();
			this.SuspendLayout();
			// 
			// ELCBoard_button
			// 
			this.ELCBoard_button.Font = new System.Drawing.Font("Arial Narrow", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.ELCBoard_button.ForeColor = System.Drawing.SystemColors.WindowText;
			this.ELCBoard_button.Location = new System.Drawing.Point(5, 16);
			this.ELCBoard_button.Name = "ELCBoard_button";
			this.ELCBoard_button.Size = new System.Drawing.Size(138, 23);
			this.ELCBoard_button.TabIndex = 19;
			this.ELCBoard_button.TabStop = false;
			this.ELCBoard_button.Text = "Test USB Connection";
			this.ELCBoard_button.Click += new System.EventHandler(this.ELCBoard_button_Click);
			// 
			// ELCBoardResult_label
			// 
			this.ELCBoardResult_label.Font = new System.Drawing.Font("Arial Narrow", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.ELCBoardResult_label.ForeColor = System.Drawing.Color.Red;
			this.ELCBoardResult_label.Location = new System.Drawing.Point(148, 16);
			this.ELCBoardResult_label.Name = "ELCBoardResult_label";
			this.ELCBoardResult_label.Size = new System.Drawing.Size(104, 23);
			this.ELCBoardResult_label.TabIndex = 20;
			this.ELCBoardResult_label.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// RedResult_label
			// 
			this.RedResult_label.Font = new System.Drawing.Font("Arial Narrow", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.RedResult_label.ForeColor = System.Drawing.Color.Red;
			this.RedResult_label.Location = new System.Drawing.Point(152, 80);
			this.RedResult_label.Name = "RedResult_label";
			this.RedResult_label.Size = new System.Drawing.Size(104, 23);
			this.RedResult_label.TabIndex = 7;
			this.RedResult_label.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// LedsInRed_button
			// 
			this.LedsInRed_button.Enabled = false;
			this.LedsInRed_button.Font = new System.Drawing.Font("Arial Narrow", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.LedsInRed_button.ForeColor = System.Drawing.SystemColors.WindowText;
			this.LedsInRed_button.Location = new System.Drawing.Point(8, 80);
			this.LedsInRed_button.Name = "LedsInRed_button";
			this.LedsInRed_button.Size = new System.Drawing.Size(138, 23);
			this.LedsInRed_button.TabIndex = 6;
			this.LedsInRed_button.Text = "Set LEDs RED";
			this.LedsInRed_button.Click += new System.EventHandler(this.LedsInRed_button_Click);
			// 
			// BlueResult_label
			// 
			this.BlueResult_label.Font = new System.Drawing.Font("Arial Narrow", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.BlueResult_label.ForeColor = System.Drawing.Color.Red;
			this.BlueResult_label.Location = new System.Drawing.Point(152, 160);
			this.BlueResult_label.Name = "BlueResult_label";
			this.BlueResult_label.Size = new System.Drawing.Size(104, 23);
			this.BlueResult_label.TabIndex = 11;
			this.BlueResult_label.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// LedsInBlue_button
			// 
			this.LedsInBlue_button.Enabled = false;
			this.LedsInBlue_button.Font = new System.Drawing.Font("Arial Narrow", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.LedsInBlue_button.ForeColor = System.Drawing.SystemColors.WindowText;
			this.LedsInBlue_button.Location = new System.Drawing.Point(8, 160);
			this.LedsInBlue_button.Name = "LedsInBlue_button";
			this.LedsInBlue_button.Size = new System.Drawing.Size(138, 23);
			this.LedsInBlue_button.TabIndex = 10;
			this.LedsInBlue_button.Text = "Set LEDs BLUE";
			this.LedsInBlue_button.Click += new System.EventHandler(this.LedsInBlue_button_Click);
			// 
			// GreenResult_label
			// 
			this.GreenResult_label.Font = new System.Drawing.Font("Arial Narrow", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.GreenResult_label.ForeColor = System.Drawing.Color.Red;
			this.GreenResult_label.Location = new System.Drawing.Point(152, 120);
			this.GreenResult_label.Name = "GreenResult_label";
			this.GreenResult_label.Size = new System.Drawing.Size(104, 23);
			this.GreenResult_label.TabIndex = 9;
			this.GreenResult_label.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// LedsInGreen_button
			// 
			this.LedsInGreen_button.Enabled = false;
			this.LedsInGreen_button.Font = new System.Drawing.Font("Arial Narrow", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.LedsInGreen_button.ForeColor = System.Drawing.SystemColors.WindowText;
			this.LedsInGreen_button.Location = new System.Drawing.Point(8, 120);
			this.LedsInGreen_button.Name = "LedsInGreen_button";
			this.LedsInGreen_button.Size = new System.Drawing.Size(138, 23);
			this.LedsInGreen_button.TabIndex = 8;
			this.LedsInGreen_button.Text = "Set LEDs GREEN";
			this.LedsInGreen_button.Click += new System.EventHandler(this.LedsInGreen_button_Click);
			// 
			// AnimationResult_label
			// 
			this.AnimationResult_label.Font = new System.Drawing.Font("Arial Narrow", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.AnimationResult_label.ForeColor = System.Drawing.Color.Red;
			this.AnimationResult_label.Location = new System.Drawing.Point(152, 240);
			this.AnimationResult_label.Name = "AnimationResult_label";
			this.AnimationResult_label.Size = new System.Drawing.Size(104, 23);
			this.AnimationResult_label.TabIndex = 15;
			this.AnimationResult_label.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// LedsAnimation_button
			// 
			this.LedsAnimation_button.Enabled = false;
			this.LedsAnimation_button.Font = new System.Drawing.Font("Arial Narrow", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.LedsAnimation_button.ForeColor = System.Drawing.SystemColors.WindowText;
			this.LedsAnimation_button.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.LedsAnimation_button.Location = new System.Drawing.Point(8, 240);
			this.LedsAnimation_button.Name = "LedsAnimation_button";
			this.LedsAnimation_button.Size = new System.Drawing.Size(138, 23);
			this.LedsAnimation_button.TabIndex = 14;
			this.LedsAnimation_button.Text = "Set LEDs Animation";
			this.LedsAnimation_button.Click += new System.EventHandler(this.LedsAnimation_button_Click);
			// 
			// Close_button
			// 
			this.Close_button.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.Close_button.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.Close_button.Font = new System.Drawing.Font("Arial Narrow", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.Close_button.ForeColor = System.Drawing.SystemColors.WindowText;
			this.Close_button.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.Close_button.Location = new System.Drawing.Point(165, 393);
			this.Close_button.Name = "Close_button";
			this.Close_button.Size = new System.Drawing.Size(64, 23);
			this.Close_button.TabIndex = 18;
			this.Close_button.Text = "Close";
			this.Close_button.Click += new System.EventHandler(this.Close_button_Click);
			// 
			// Action_label
			// 
			this.Action_label.AutoSize = true;
			this.Action_label.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.Action_label.ForeColor = System.Drawing.SystemColors.WindowText;
			this.Action_label.Location = new System.Drawing.Point(16, 8);
			this.Action_label.Name = "Action_label";
			this.Action_label.Size = new System.Drawing.Size(43, 13);
			this.Action_label.TabIndex = 1;
			this.Action_label.Text = "Action";
			// 
			// ResetTester_button
			// 
			this.ResetTester_button.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.ResetTester_button.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.ResetTester_button.Font = new System.Drawing.Font("Arial Narrow", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.ResetTester_button.ForeColor = System.Drawing.SystemColors.WindowText;
			this.ResetTester_button.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.ResetTester_button.Location = new System.Drawing.Point(37, 393);
			this.ResetTester_button.Name = "ResetTester_button";
			this.ResetTester_button.Size = new System.Drawing.Size(104, 23);
			this.ResetTester_button.TabIndex = 17;
			this.ResetTester_button.Text = "Reset Tester";
			this.ResetTester_button.Click += new System.EventHandler(this.ResetTester_button_Click);
			// 
			// WhiteResult_label
			// 
			this.WhiteResult_label.Font = new System.Drawing.Font("Arial Narrow", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.WhiteResult_label.ForeColor = System.Drawing.Color.Red;
			this.WhiteResult_label.Location = new System.Drawing.Point(152, 200);
			this.WhiteResult_label.Name = "WhiteResult_label";
			this.WhiteResult_label.Size = new System.Drawing.Size(104, 23);
			this.WhiteResult_label.TabIndex = 13;
			this.WhiteResult_label.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// LedsInWhite_button
			// 
			this.LedsInWhite_button.Enabled = false;
			this.LedsInWhite_button.Font = new System.Drawing.Font("Arial Narrow", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.LedsInWhite_button.ForeColor = System.Drawing.SystemColors.WindowText;
			this.LedsInWhite_button.Location = new System.Drawing.Point(8, 200);
			this.LedsInWhite_button.Name = "LedsInWhite_button";
			this.LedsInWhite_button.Size = new System.Drawing.Size(138, 23);
			this.LedsInWhite_button.TabIndex = 12;
			this.LedsInWhite_button.Text = "Set LEDs WHITE";
			this.LedsInWhite_button.Click += new System.EventHandler(this.LedsInWhite_button_Click);
			// 
			// FirmwareResult_label
			// 
			this.FirmwareResult_label.Font = new System.Drawing.Font("Arial Narrow", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.FirmwareResult_label.ForeColor = System.Drawing.Color.Red;
			this.FirmwareResult_label.Location = new System.Drawing.Point(152, 40);
			this.FirmwareResult_label.Name = "FirmwareResult_label";
			this.FirmwareResult_label.Size = new System.Drawing.Size(104, 23);
			this.FirmwareResult_label.TabIndex = 5;
			this.FirmwareResult_label.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// FirmwareUpdate_button
			// 
			this.FirmwareUpdate_button.Enabled = false;
			this.FirmwareUpdate_button.Font = new System.Drawing.Font("Arial Narrow", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.FirmwareUpdate_button.ForeColor = System.Drawing.SystemColors.WindowText;
			this.FirmwareUpdate_button.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.FirmwareUpdate_button.Location = new System.Drawing.Point(8, 40);
			this.FirmwareUpdate_button.Name = "FirmwareUpdate_button";
			this.FirmwareUpdate_button.Size = new System.Drawing.Size(138, 23);
			this.FirmwareUpdate_button.TabIndex = 3;
			this.FirmwareUpdate_button.Text = "Firmware Upgrade";
			this.FirmwareUpdate_button.Click += new System.EventHandler(this.FirmwareUpdate_button_Click);
			// 
			// Reading_progressBar
			// 
			this.Reading_progressBar.Location = new System.Drawing.Point(152, 40);
			this.Reading_progressBar.Name = "Reading_progressBar";
			this.Reading_progressBar.Size = new System.Drawing.Size(104, 23);
			this.Reading_progressBar.Step = 1;
			this.Reading_progressBar.TabIndex = 4;
			// 
			// statusBar
			// 
			this.statusBar.Font = new System.Drawing.Font("Arial Narrow", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.statusBar.Location = new System.Drawing.Point(0, 419);
			this.statusBar.Name = "statusBar";
			this.statusBar.Size = new System.Drawing.Size(266, 22);
			this.statusBar.SizingGrip = false;
			this.statusBar.TabIndex = 16;
			// 
			// Status_label
			// 
			this.Status_label.AutoSize = true;
			this.Status_label.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.Status_label.ForeColor = System.Drawing.SystemColors.WindowText;
			this.Status_label.Location = new System.Drawing.Point(183, 8);
			this.Status_label.Name = "Status_label";
			this.Status_label.Size = new System.Drawing.Size(43, 13);
			this.Status_label.TabIndex = 2;
			this.Status_label.Text = "Status";
			// 
			// Aditional_groupBox
			// 
			this.Aditional_groupBox.Controls.Add(this.ELCBoardResult_label);
			this.Aditional_groupBox.Controls.Add(this.ELCBoard_button);
			this.Aditional_groupBox.Location = new System.Drawing.Point(4, 280);
			this.Aditional_groupBox.Name = "Aditional_groupBox";
			this.Aditional_groupBox.Size = new System.Drawing.Size(258, 48);
			this.Aditional_groupBox.TabIndex = 21;
			this.Aditional_groupBox.TabStop = false;
			this.Aditional_groupBox.Text = "Additional";
			// 
			// FWVersion_label
			// 
			this.FWVersion_label.AutoSize = true;
			this.FWVersion_label.Font = new System.Drawing.Font("Arial Narrow", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.FWVersion_label.Location = new System.Drawing.Point(13, 17);
			this.FWVersion_label.Name = "FWVersion_label";
			this.FWVersion_label.Size = new System.Drawing.Size(84, 15);
			this.FWVersion_label.TabIndex = 21;
			this.FWVersion_label.Text = "Firmware version:";
			// 
			// Version_label
			// 
			this.Version_label.Font = new System.Drawing.Font("Arial Narrow", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.Version_label.Location = new System.Drawing.Point(109, 16);
			this.Version_label.Name = "Version_label";
			this.Version_label.Size = new System.Drawing.Size(136, 16);
			this.Version_label.TabIndex = 20;
			this.Version_label.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// SerialNumber_label
			// 
			this.SerialNumber_label.Font = new System.Drawing.Font("Arial Narrow", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.SerialNumber_label.Location = new System.Drawing.Point(109, 38);
			this.SerialNumber_label.Name = "SerialNumber_label";
			this.SerialNumber_label.Size = new System.Drawing.Size(136, 16);
			this.SerialNumber_label.TabIndex = 20;
			this.SerialNumber_label.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// Serial_label
			// 
			this.Serial_label.AutoSize = true;
			this.Serial_label.Font = new System.Drawing.Font("Arial Narrow", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.Serial_label.Location = new System.Drawing.Point(29, 39);
			this.Serial_label.Name = "Serial_label";
			this.Serial_label.Size = new System.Drawing.Size(67, 15);
			this.Serial_label.TabIndex = 21;
			this.Serial_label.Text = "Serial number:";
			// 
			// groupBox1
			// 
			this.groupBox1.Controls.Add(this.Serial_label);
			this.groupBox1.Controls.Add(this.FWVersion_label);
			this.groupBox1.Controls.Add(this.Version_label);
			this.groupBox1.Controls.Add(this.SerialNumber_label);
			this.groupBox1.Location = new System.Drawing.Point(4, 328);
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.Size = new System.Drawing.Size(258, 60);
			this.groupBox1.TabIndex = 21;
			this.groupBox1.TabStop = false;
			// 
			// MainTesterDlg
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.CancelButton = this.Close_button;
			this.ClientSize = new System.Drawing.Size(266, 441);
			this.Controls.Add(this.Aditional_groupBox);
			this.Controls.Add(this.Status_label);
			this.Controls.Add(this.Action_label);
			this.Controls.Add(this.statusBar);
			this.Controls.Add(this.ResetTester_button);
			this.Controls.Add(this.Close_button);
			this.Controls.Add(this.AnimationResult_label);
			this.Controls.Add(this.LedsAnimation_button);
			this.Controls.Add(this.GreenResult_label);
			this.Controls.Add(this.LedsInGreen_button);
			this.Controls.Add(this.BlueResult_label);
			this.Controls.Add(this.LedsInBlue_button);
			this.Controls.Add(this.RedResult_label);
			this.Controls.Add(this.LedsInRed_button);
			this.Controls.Add(this.WhiteResult_label);
			this.Controls.Add(this.LedsInWhite_button);
			this.Controls.Add(this.FirmwareUpdate_button);
			this.Controls.Add(this.FirmwareResult_label);
			this.Controls.Add(this.Reading_progressBar);
			this.Controls.Add(this.groupBox1);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "MainTesterDlg";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "Cyberel AlienFX Tester";
			this.Activated += new System.EventHandler(this.MainTesterDlg_Activated);
			this.Closing += new System.ComponentModel.CancelEventHandler(this.MainTesterDlg_Closing);
			this.Load += new System.EventHandler(this.MainTesterDlg_Load);
			this.Aditional_groupBox.ResumeLayout(false);
			this.groupBox1.ResumeLayout(false);
			this.groupBox1.PerformLayout();
			this.ResumeLayout(false);
			this.PerformLayout();
		}
		#endregion

		/// <summary>
		/// Sets the end user document to the correct language
		/// </summary>
		private void SetCorrectLanguage()
		{
			// Each call passes a resource key and the English text the designer uses, so the
			// window reads the same when the key is not translated.
			this.Text = LocalizationManager.GetString( "TesterName", "Cyberel AlienFX Tester" );
			Action_label.Text = LocalizationManager.GetString( "Action", "Action" );
			Status_label.Text = LocalizationManager.GetString( "Status", "Status" );
			FirmwareUpdate_button.Text = LocalizationManager.GetString( "FirmwareUpgrade", "Firmware Upgrade" );
			LedsInRed_button.Text = LocalizationManager.GetString( "SetRed", "Set LEDs RED" );
			LedsInGreen_button.Text = LocalizationManager.GetString( "SetGreen", "Set LEDs GREEN" );
			LedsInBlue_button.Text = LocalizationManager.GetString( "SetBlue", "Set LEDs BLUE" );
			LedsInWhite_button.Text = LocalizationManager.GetString( "SetWhite", "Set LEDs WHITE" );
			LedsAnimation_button.Text = LocalizationManager.GetString( "SetAnimation", "Set LEDs Animation" );
			ELCBoard_button.Text = LocalizationManager.GetString( "TestUSBConnection", "Test USB Connection" );
			Aditional_groupBox.Text = LocalizationManager.GetString( "Additional", "Additional" );
			FWVersion_label.Text = LocalizationManager.GetString( "FirmwareVersion", "Firmware Version:" );
			Serial_label.Text = LocalizationManager.GetString( "SerialNumber", "Serial number:" );
			ResetTester_button.Text = LocalizationManager.GetString( "ResetTester", "Reset Tester" );
			Close_button.Text = LocalizationManager.GetString( "Close", "Close" );
		}

		/// <summary>
		/// The three steps short-circuit: open the device if needed, send a reset, then wait for
		/// ready; the first failing step makes the result false.
		/// </summary>
		private bool OpenAndResetDevice()
		{
			// Connect to Alienfx board
			bool go;
			go = ledControl.OpenDeviceIfNeeded( true );
			if( go )
			{
				go = ledControl.SendReset();
				if( go )
					go = WaitForReady();
			}
			return go;
		}

		/// <summary>
		/// Puts the dialog back to its start state for a new board and rereads the firmware file
		/// and the board's identity.
		/// </summary>
		private void ResetTester()
		{
			// Don't reset when firmware is being downloaded!!
			if( _workingOnFirmware == true )
				return;

			// Close connection with the device.
			if( ledControl != null )
			{
				// The old controller is reset and waited on so the board is idle before a fresh
				// LEDcontrol replaces it.
				if( ledControl.SendReset() )
				{
					WaitForReady();
				}
			}
			ledControl = new LEDcontrol();

			// Upgrade phase is skipped when the same Tester is being run.
			if( FactoryInstallation ) 
				SetFactoryLayout();
			else
			{
				// With upgrading enabled only the upgrade button is usable; otherwise the chain
				// starts at red. Green through animation are enabled one at a time later by
				// ProcessAction.
				FirmwareUpdate_button.Enabled = EnableUpgrade;
				LedsInRed_button.Enabled = !EnableUpgrade;
				LedsInGreen_button.Enabled = false;
				LedsInBlue_button.Enabled = false;
				LedsInWhite_button.Enabled = false;
				LedsAnimation_button.Enabled = false;

				// Clears the buttons text and progress bar
				ELCBoardResult_label.Text = "";
				RedResult_label.Text = "";
				GreenResult_label.Text = "";
				BlueResult_label.Text = "";
				WhiteResult_label.Text = "";
				AnimationResult_label.Text = "";
				FirmwareResult_label.Text = "";
				FirmwareUpdate_button.Select();
				if( !EnableUpgrade ) 
				{
					statusBar.Text = "Upgrade phase skipped.";
					FirmwareResult_label.Text = "Skipped";
					// The firmware result label and the progress bar share the same rectangle
					// (152,40, 104×23), so BringToFront decides which of the two is visible.
					FirmwareResult_label.BringToFront();
					FirmwareUpdate_button.Enabled = false;
					LedsInRed_button.Enabled = true;
					LedsInRed_button.Select();
				}
			}

			Reading_progressBar.Value = 0;
			Reading_progressBar.BringToFront();
			statusBar.Text = "";

			// We need this status to validate that no operation is in process (typically downloading)
			_testing = false;

			// Detect firmware ROM file name
			DetectFirmwareFile();

			// Read version and serial number
			ReadVersionAndSerialNumber();
		}

		/// <summary>
		/// Yes/no question box titled with the localized tester name; NeedToUpgrade uses it to
		/// confirm a downgrade.
		/// </summary>
		private DialogResult Getfeedback( string msg )
		{
			string title = LocalizationManager.GetString( "TesterName", "Cyberel AlienFX Tester" );
			return MessageBox.Show( msg, title, MessageBoxButtons.YesNo, MessageBoxIcon.Question );
		}

		/// <summary>
		/// Tests a desired action.
		/// </summary>
		enum TestingAction
		{
			/// <summary>
			/// Four solid-colour checks followed by the animation; ProcessButtonAction chains them
			/// in this order.
			/// </summary>
			AllInRed,
			AllInGreen,
			AllInBlue,
			AllInWhite,
			Animated
		}
		/// <summary>
		/// creates the actions, group and packets that will be sent to the board.
		/// </summary>
		/// <param name="action">action to test</param>
		/// <returns>boolean</returns>
		private bool TestAction( TestingAction action )
		{
			// A No answer leads to one more attempt after a notice. A board error also returns No,
			// so it is retried too, and only an operator Yes counts as a pass.
			DialogResult result = SendActionsAndGetResults( action );
			if( result == DialogResult.No )
			{
				// Try twice
				string msg = LocalizationManager.GetString( "TryAgainInfo", "Let's try one more time ..." );
				string title = LocalizationManager.GetString( "SecondTry", "Second Try" );
				MessageBox.Show( msg, title );
				result = SendActionsAndGetResults( action );
			}

			// We can't leave the board animating, it would take battery power somewhere else
			if( ledControl.SendReset() )
			{
				// The board is reset and waited on whatever the answer was, so no colour or
				// animation stays running.
				WaitForReady();
			}

			return result == DialogResult.Yes;
		}
		/// <summary>
		/// Builds a one-group packet for the chosen test, sends it and returns the operator's
		/// answer. The result starts as No, so any send failure counts as a failed test.
		/// </summary>
		private DialogResult SendActionsAndGetResults( TestingAction action )
		{
			DialogResult result = DialogResult.No;
			string msg = "";

			LedsGroup group = new LedsGroup( "1" );
			// The result of this reset is ignored; the WaitForReady call further down gives the
			// board time to finish it before the packet is sent.
			ledControl.SendReset();
			// LEDs 1 to 20 inclusive, each using its number both as its name and as its index.
			for( int i = 1; i <= 20; i++ )
			{
				group.AddLed( new Led( i.ToString(), i ) );
			}

			switch( action )
			{
				case TestingAction.AllInRed:
					msg = LocalizationManager.GetString( "RedQuestion", "Are all the Leds in red?" );
					// Colours travel as packed ARGB integers from Color.ToArgb, and the speed and
					// action enum members are passed to CreateAction by name as strings.
					group.SetActions( new ThemeDataset.ActionRow[]{ CreateAction( Color.Red.ToArgb(), 0, GroupPacket.SpeedEnum.NoMotion.ToString(), GroupPacket.ActionEnum.SetColor.ToString() ) }, true );
					break;
				case TestingAction.AllInGreen:
					msg = LocalizationManager.GetString( "GreenQuestion", "Are all the Leds in Green?" );
					group.SetActions( new ThemeDataset.ActionRow[]{ CreateAction( Color.Green.ToArgb(), 0, GroupPacket.SpeedEnum.NoMotion.ToString(), GroupPacket.ActionEnum.SetColor.ToString() ) }, true );
					break;
				case TestingAction.AllInBlue:
					msg = LocalizationManager.GetString( "BlueQuestion", "Are all the Leds in Blue?" );
					group.SetActions( new ThemeDataset.ActionRow[]{ CreateAction( Color.Blue.ToArgb(), 0, GroupPacket.SpeedEnum.NoMotion.ToString(), GroupPacket.ActionEnum.SetColor.ToString() ) }, true );
					break;
				case TestingAction.AllInWhite:
					msg = LocalizationManager.GetString( "WhiteQuestion", "Are all the Leds in White?" );
					group.SetActions( new ThemeDataset.ActionRow[]{ CreateAction( Color.White.ToArgb(), 0, GroupPacket.SpeedEnum.NoMotion.ToString(), GroupPacket.ActionEnum.SetColor.ToString() ) }, true );
					break;
				case TestingAction.Animated:
					msg = LocalizationManager.GetString( "AnimationQuestion", "Was the animation Succesfully completed?" );
					// The animation is four Pulse actions at Fast speed, in the order red, green,
					// blue, white, and unlike the solid colours passes false to SetActions.
					group.SetActions( 
						new ThemeDataset.ActionRow[]{ CreateAction( Color.Red.ToArgb(), 0, GroupPacket.SpeedEnum.Fast.ToString(), GroupPacket.ActionEnum.Pulse.ToString() ),
														CreateAction( Color.Green.ToArgb(), 0, GroupPacket.SpeedEnum.Fast.ToString(), GroupPacket.ActionEnum.Pulse.ToString() ),
														CreateAction( Color.Blue.ToArgb(), 0, GroupPacket.SpeedEnum.Fast.ToString(), GroupPacket.ActionEnum.Pulse.ToString() ),
														CreateAction( Color.White.ToArgb(), 0, GroupPacket.SpeedEnum.Fast.ToString(), GroupPacket.ActionEnum.Pulse.ToString() )
													}, 
						false );
					break;
			}

			// Create two commands, one for reset and another one for start
			GroupPacket packet = new GroupPacket( group );

			string title = LocalizationManager.GetString( "TesterName", "Cyberel AlienFX Tester" );
			// Short-circuit order matters: the packet is sent only once the board is ready, and
			// start is sent only after every command was accepted. An empty msg (no case matched)
			// also fails. Any failure sets _ThereWasError and leaves the result No.
			if( WaitForReady() && SendPacket( packet ) && msg.Length > 0 ) 
			{
				ledControl.SendStart();
				result = MessageBox.Show( msg, title, MessageBoxButtons.YesNo, MessageBoxIcon.Question );
			}
			else
			{
				string tstr = LocalizationManager.GetString( "BoardError", "It seems there is some problem with the AlienFX board" );
				_ThereWasError = true;
				MessageBox.Show( tstr, title );
			}

			return result;
		}

		/// <summary>
		/// Delays DEFAULT milliseconds, this is used to make sure the product is ready for receiving commands.
		/// </summary>
		/// <param name="milliseconds">Number of milliseconds to wait</param>
		private void Delay( int milliseconds )
		{
			// Resetting the event first makes WaitOne block for the full time, and _wait is
			// signalled nowhere in this class. It runs on the UI thread, so the window freezes for
			// the duration.
			_wait.Reset();
			_wait.WaitOne( milliseconds, false );
		}

		/// <summary>
		/// Waits until AlienFX board is ready after an action has been sent.
		/// </summary>
		private bool WaitForReady()
		{
			// The default form waits before the first status poll.
			return WaitForReady( true );
		}
		private bool WaitForReady( bool delayBeforeBegin )
		{
			if( delayBeforeBegin )
			{
				// The settle time depends on the product id: 200 ms for id 1297, 1500 ms for every
				// other id.
				if( ledControl.ProductId == 1297 )
					Delay( 200 );
				else
					Delay( 1500 );
			}

			// WaitForReady.
			LEDcontrol.Status status = ledControl.GetStatus();
			int counter = 0;
			// Polls up to 50 times with 100 ms pauses, about 5 s beyond the initial delay. If the
			// board is ready at the 10th poll, counter is 9 and the call succeeds.
			if( status != LEDcontrol.Status.Ready )
			{
				while( ledControl.GetStatus() != LEDcontrol.Status.Ready && counter < 50 )
				{
					counter++;
					Delay( 100 );
				}
			}

			// Timeout => close connection
			if( counter == 50 )
			{
				string title = LocalizationManager.GetString( "TesterName", "Cyberel AlienFX Tester" );
				string msg = LocalizationManager.GetString( "Timeout", "Wait for Ready timeout." );
				MessageBox.Show( msg, title, MessageBoxButtons.OK, MessageBoxIcon.Hand );

				return false;
			}
			else
				return true;
		}

		/// <summary>
		/// Creates action using the parameters received.
		/// </summary>
		/// <param name="Color1">Color1</param>
		/// <param name="Color2">Color2</param>
		/// <param name="Motion">Motion type to apply</param>
		/// <param name="Type">Type of the action.</param>
		/// <returns></returns>
		private ThemeDataset.ActionRow CreateAction( int Color1, int Color2, string Motion, string Type )
		{
			// The row comes from a new, throwaway typed table and is not added to it; only its
			// field values are used by SetActions.
			ThemeDataset.ActionDataTable actionTable = new ThemeDataset.ActionDataTable();
			ThemeDataset.ActionRow actionRow = actionTable.NewActionRow();			

			actionRow.Zone_Id = 1;	// Useless in here really
			actionRow.Color1 = Color1;
			actionRow.Color2 = Color2;
			actionRow.Motion = Motion;
			actionRow.Type = Type;

			return actionRow;
		}
		private bool SendPacket( GroupPacket packet )
		{
			// A null packet or a null or empty command list returns false. Commands go out in list
			// order, and the first rejected one ends the loop, so the rest are never sent.
			if( packet == null || packet.GroupActionsInfoCommands == null || packet.GroupActionsInfoCommands.Count <= 0 )
				return false;

			foreach( byte[] command in packet.GroupActionsInfoCommands )
			{
				if( ledControl.SendCommand( command ) == false )
					return false;
			}

			return true;
		}

		/// <summary>
		/// Reads the ROM file and compares it with the firmware of the electronic board.
		/// if an error occurs a message is displayed, the comparison is stopped and false is returned
		/// </summary>
		/// <returns>string</returns>
		private string CompareFirmware()
		{
			// Reads the whole ROM file, reads the same number of bytes from the board at slave
			// address 0x05 from offset 0 with progress reporting, and compares them byte by byte.
			// The result is returned as localized text, not a bool, and a missing file yields
			// Failed after a message box.
			bool go = true;
			byte slaveAddress = 0x05;
			go = File.Exists( romFileName );
			// If file exists the compare just keep going
			if( go )
			{
				FileInfo rom = new FileInfo( romFileName );
				int fileSize = (int)rom.Length;
				byte[] romFile = new byte[ fileSize ];
				byte[] boardRom = new byte[ fileSize ];

				FileStream fstreamRead = new FileStream( romFileName, FileMode.Open, FileAccess.Read );
				BinaryReader readBinary = new BinaryReader( fstreamRead );
				int bytesRead = readBinary.Read( romFile, 0, fileSize );

				// Retrieve data
				go = ledControl.EEpromRead( slaveAddress, 0, (uint)bytesRead, boardRom, new SetPercentValueDelegate( SetReadingProgress ) );
				
				int index = 0;
				// The loop stops at the first differing byte, and it does not run at all if the
				// board read failed.
				while( index < fileSize && go )
				{
					go = romFile[ index ] == boardRom[ index ];
					index++;
				}

				readBinary.Close();
				fstreamRead.Close();
			}
			else
			{
				string title = LocalizationManager.GetString( "TesterName", "Cyberel AlienFX Tester" );
				string msg = string.Format( LocalizationManager.GetString( "MissingFileError", "The file {0} can't be found." ), romFileName );
				MessageBox.Show( msg, title, MessageBoxButtons.OK, MessageBoxIcon.Hand );
			}
			// return results
			return ( go ) ? LocalizationManager.GetString( "Succesful", "Succesful" ) : LocalizationManager.GetString( "Failed", "Failed" );
		}
		/// <summary>
		/// Reads the ROM file and writes it to the electronic board's firmware.
		/// if an error occurs a message is displayed, the write is stopped and false is returned
		/// </summary>
		/// <returns>string</returns>
		private string WriteFirmware()
		{
			// Uses slave address 0 for writing, unlike the 0x05 used by CompareFirmware. The file
			// is read fully and closed before writing, and EEpromWriteFinished is called only
			// after a successful write.
			bool go = true;
			byte slaveAddress = 0x0;
			go = File.Exists( romFileName );
			// If file exists the compare just keep going
			if( go )
			{
				FileInfo rom = new FileInfo( romFileName );
				int fileSize = (int)rom.Length;
				byte[] romFile = new byte[ fileSize ];

				FileStream fstreamRead = new FileStream( romFileName, FileMode.Open, FileAccess.Read );
				BinaryReader readBinary = new BinaryReader( fstreamRead );
				int bytesRead = readBinary.Read( romFile, 0, fileSize );
				readBinary.Close();
				fstreamRead.Close();

				// Write to flash
				go = ledControl.EEpromWrite( slaveAddress, 0, bytesRead, romFile, new SetPercentValueDelegate( SetReadingProgress ) );

				// Finish execution
				if( go )
					go = ledControl.EEpromWriteFinished();
			}
			else
			{
				string title = LocalizationManager.GetString( "TesterName", "Cyberel AlienFX Tester" );
				string msg = string.Format( LocalizationManager.GetString( "MissingFileError", "The file {0} can't be found." ), romFileName );
				MessageBox.Show( msg, title, MessageBoxButtons.OK, MessageBoxIcon.Hand );
			}
			// return results
			return ( go ) ? LocalizationManager.GetString( "Succesful", "Succesful" ) : LocalizationManager.GetString( "Failed", "Failed" );
		}

		/// <summary>
		/// Updates the progress bar and refreshes the interface.
		/// </summary>
		/// <param name="percent">Current percent</param>
		private void SetReadingProgress( decimal percent )
		{
			// percent is a fraction, so 0.5 gives 50 on the bar's 0–100 range. DoEvents repaints
			// the form during the blocking transfer but also processes clicks, which is why the
			// busy flags guard re-entry.
			Reading_progressBar.Value = (int)(percent*100);
			Application.DoEvents();
		}

		/// <summary>
		/// Calls functions to read the EEPROM on the board and compare it too the ROM file.
		/// If an error occurs on writing or comparing a message is sent to the tester.
		/// Reading is already handled in the functions when an error occurs (in case any thing goes really wrong).
		/// </summary>
		private bool UpgradeEEPROM()
		{
			// Returns true when nothing needs upgrading. Returns false when busy, skipped, or when
			// open, write, compare or reboot fails. The full path is open and reset, write,
			// compare, reboot, reopen up to five times, reread identity, wait 5 s, then re-enable
			// the controls.
			bool success = false;
			// Having nothing to upgrade counts as success. This check runs before the
			// EnableUpgrade test, so the same-version message can appear even with upgrading
			// disabled. The colour tests are enabled, so the tests can go on.
			if( NeedToUpgrade() == false )
			{
				LedsInRed_button.Enabled = true;
				return true;
			}

			//similar to a semaphore
			if( _workingOnFirmware )
				return success;

			if( EnableUpgrade == false)
			{
				statusBar.Text = LocalizationManager.GetString( "SkipUpgradeInfo", "Upgrade phase skipped." );
				FirmwareResult_label.Text = LocalizationManager.GetString( "Skipped", "Skipped" );
				FirmwareResult_label.BringToFront();
				FirmwareUpdate_button.Enabled = false;
				LedsInRed_button.Enabled = true;
				LedsInRed_button.Select();
				return success;
			}
			else
			{
				// _testing blocks the connection-check button for the whole upgrade.
				_testing = true;
				ELCBoardResult_label.Text = "";
				if( OpenAndResetDevice() == false ) 
				{
					FirmwareResult_label.Text = LocalizationManager.GetString( "Failed", "Failed" );
					_testing = false;
					return success;
				}

				// Write to EEPROM
				statusBar.Text = LocalizationManager.GetString( "UpgradingFirmware", "Upgrading the firmware" );
				// Reset, Close and the connection check are disabled before writing so nothing
				// else can reach the board mid-transfer.
				Reading_progressBar.BringToFront();
				ResetTester_button.Enabled = false;
				Close_button.Enabled = false;
				ELCBoard_button.Enabled = false;
				_workingOnFirmware = true;
				FirmwareResult_label.Text = WriteFirmware();

				// Verify integrity on written data.
				if( FirmwareResult_label.Text == LocalizationManager.GetString( "Succesful", "Succesful" ) ) 
				{
					// Success is judged by comparing label text with the same localized success
					// string that WriteFirmware and CompareFirmware return.
					statusBar.Text = LocalizationManager.GetString( "ComparingFirmware", "Reading and comparing the firmware" );
					FirmwareResult_label.Text = CompareFirmware();
					_workingOnFirmware = false;
					if( FirmwareResult_label.Text == LocalizationManager.GetString( "Succesful", "Succesful" ) ) 
					{
						statusBar.Text = LocalizationManager.GetString( "UpgradeSuccesful", "The EEPROM upgrade has been Succesful" );

						// Reboot EEPROM
						success = ledControl.RebootRom();

						if( success )
						{
							// We give it five tries
							success = false;
							// success is reset so that it reflects the reopen, not the reboot
							// call. Each of up to five tries waits 5 s first, so reopening can
							// take up to 25 s.
							for( int i = 0; i < 5 && !success; i++ )
							{
								Delay( 5000 );				// We wait to let the device reset itself @ boot time.
								success = ledControl.OpenDeviceIfNeeded( true );
								if( success )
								{
									statusBar.Text = LocalizationManager.GetString( "RebootSuccesful", "The EEPROM has been rebooted Succesfully" );
									if( ledControl.SendReset() )
										WaitForReady();
								}
							}
						}

						// The final status and label are set from success alone, overwriting the
						// reboot message set inside the loop.
						string failMsg = LocalizationManager.GetString( "RebootingError", "There was an error rebooting the EEPROM" );
						statusBar.Text = ( success ) ? LocalizationManager.GetString( "RebootSuccesful", "The EEPROM has been rebooted Succesfully" ) : failMsg;
						FirmwareResult_label.Text = ( success ) ? LocalizationManager.GetString( "Succesful", "Succesful" ) : LocalizationManager.GetString( "Failed", "Failed" );
					}
					else
						statusBar.Text = LocalizationManager.GetString( "UpgradeFailed", "The EEPROM upgrade has failed" );
				}
				else
					statusBar.Text = LocalizationManager.GetString( "UpgradeFailed", "The EEPROM upgrade has failed" );

				// success is true here only if the write, compare, reboot and reopen all passed.
				if( success )	// Read Version. If it succeded.
					ReadVersionAndSerialNumber();

				Delay( 5000 );		// Wait 5 seconds
				_workingOnFirmware = false;
				_testing = false;

				//Cyberel board firmware was successfully upgraded
				if( success )
				{
					// Only on success is the model stored and, outside factory mode, are the test
					// and window buttons enabled again; after a failure Reset, Close and the
					// connection check stay disabled.
					ApplicationSettings.Model = ModelName;
					FirmwareUpdate_button.Enabled = false;
					if( !FactoryInstallation )
					{
						LedsInRed_button.Enabled = true;
						LedsInRed_button.Select();
						ResetTester_button.Enabled = true;
						Close_button.Enabled = true;
						ELCBoard_button.Enabled = true;
					}
				}
				FirmwareResult_label.BringToFront();
				return success;
			}
		}

		/// <summary>
		/// Enables the shutdown privilege on this process's token, then calls ExitWindowsEx with
		/// the given EWX flags. Each step runs only if the previous one succeeded, so the result is
		/// false at the first failure.
		/// </summary>
		private bool DoExitWin( int flags )
		{
			bool ok;
			TokPriv1Luid tp;
			// One privilege entry; LookupPrivilegeValue fills Luid below.
			tp.Count			= 1;
			tp.Luid				= 0L;
			tp.Attr				= SE_PRIVILEGE_ENABLED;

			IntPtr htok		= System.IntPtr.Zero;
            ok					= OpenProcessToken( GetCurrentProcess(), (TOKEN_ADJUST_PRIVILEGES|TOKEN_QUERY), ref htok );
			if( ok )
			{
				ok				= LookupPrivilegeValue( null, SE_SHUTDOWN_NAME, ref tp.Luid );
				if( ok )
				{
					ok			= AdjustTokenPrivileges( htok, false, ref tp, 0, System.IntPtr.Zero, System.IntPtr.Zero);
					if( ok )
						ok		= ExitWindowsEx( flags, 0 );
				}
			}
			return ok;
		}

		/// <summary>
		/// Process the action and then sets the result buttons.
		/// Some values may be null when calling this function, that is handled.
		/// </summary>
		/// <param name="action">action</param>
		/// <param name="currentLabel">current label</param>
		/// <param name="currentButton">current button</param>
		/// <param name="nextButton">next button</param>
		/// <param name="statusText">status text</param>
		private void ProcessAction( TestingAction action, Label currentLabel, Button currentButton, Button nextButton, string statusText )
		{
			// The current button is disabled after a pass so a passed check is not rerun. After a
			// failure it stays enabled and the next button stays disabled. nextButton is null only
			// for the animation, the last step.
			statusBar.Text = statusText;
			bool result = TestAction( action );
			currentLabel.Text = ( result ) ? LocalizationManager.GetString( "Succesful", "Succesful" ) : LocalizationManager.GetString( "Failed", "Failed" );
			currentButton.Enabled = !result;
			if( nextButton != null )
			{
				nextButton.Enabled = result;
				if( nextButton.Enabled ) nextButton.Select();
			}
		}

		/// <summary>
		/// Sets the text in the buttons depending on the action performed, so as the status text
		/// </summary>
		/// <param name="action">action</param>
		private void ProcessButtonAction( TestingAction action )
		{
			// Clear the ELC board result
			ELCBoardResult_label.Text = "";

			// Maps each action to its result label, its own button and the next button in the
			// chain.
			string statustext = "";
			switch( action )
			{
				case TestingAction.AllInRed:
					statustext = LocalizationManager.GetString( "RedInfo", "Setting all leds in red" );
					ProcessAction( TestingAction.AllInRed, RedResult_label, LedsInRed_button, LedsInGreen_button, statustext );
					break;
				case TestingAction.AllInGreen:
					statustext = LocalizationManager.GetString( "GreenInfo", "Setting all leds in green" );
					ProcessAction( TestingAction.AllInGreen, GreenResult_label, LedsInGreen_button, LedsInBlue_button, statustext );
					break;
				case TestingAction.AllInBlue:
					statustext = LocalizationManager.GetString( "BlueInfo", "Setting all leds in blue" );
					ProcessAction( TestingAction.AllInBlue, BlueResult_label, LedsInBlue_button, LedsInWhite_button, statustext );
					break;
				case TestingAction.AllInWhite:
					statustext = LocalizationManager.GetString( "WhiteInfo", "Setting all leds in white" );
					ProcessAction( TestingAction.AllInWhite, WhiteResult_label, LedsInWhite_button, LedsAnimation_button, statustext );
					break;
				case TestingAction.Animated:
					statustext = LocalizationManager.GetString( "AnimatedInfo", "Animating leds: PULSE in Red, Green, Blue and White" );
					ProcessAction( TestingAction.Animated, AnimationResult_label, LedsAnimation_button, null, statustext );
					break;
			}
			// Cleared only after TestAction returns, which happens after the operator has answered
			// the question box.
			statusBar.Text = "";
		}

		/// <summary>
		/// Reads the firmware version. 
		/// </summary>
		private void ReadVersionAndSerialNumber()
		{
			// Each read is preceded by a reset, a wait and 100 ms more; if the first reset fails,
			// neither label nor _version changes.
			string value = "";
			// Reset the board
			bool go = ledControl.SendReset();
			if( go )
			{
				WaitForReady();
				Delay( 100 );
				// Read version
				ledControl.GetFirmwareVersion( out value );
				// The version string must have at least three characters. Its first character is
				// dropped and the last two become the fraction, so a value like "V1234" shows as
				// "012.34".
				Version_label.Text = string.Format( "0{0}.{1}", value.Substring( 1, value.Length - 3 ), value.Substring( value.Length - 2 ) );
				// Get version as integer
				try
				{
					// For the same "V1234" this gives 1234. A non-numeric string gives 0, which
					// makes any numbered ROM file look newer in NeedToUpgrade.
					_version = Convert.ToInt32( value.Substring( 1 ) );
				}
				catch
				{
					// Version as INTEGER = 0 when number cannot be obtained from version string.
					_version = 0;
				}

				// Extract and convert serial number
				value = "";

				// Reset the board
				go = ledControl.SendReset();
				if( go )
				{
					WaitForReady();
					Delay( 100 );
					ledControl.GetSerialNumber( out value );
					// value is a string, which does not take format specifiers, so X has no effect
					// and the text is shown as returned.
					SerialNumber_label.Text =  string.Format( "{0:X}", value );

					// Reset device
					ledControl.SendReset();
					WaitForReady();
				}
			}
		}

		/// <summary>
		/// Detects the latest firmware ROM file in the application root folder
		/// </summary>
		private void DetectFirmwareFile()
		{
			// Get all the firmware ROM files in the current directory; selects the latest firmware file.
			string[] filesF = Directory.GetFiles( Path.GetDirectoryName( Application.ExecutablePath ), "*.ROM" );
			// No ROM files leaves romFileName empty, which NeedToUpgrade reads as no upgrade.
			if( filesF.Length == 0 )
			{
				romFileName = "";
				return;
			}

			int highestVersion = 0;
			string fileName = "";
			foreach( string file in filesF )
			{
				try
				{
					string nameRom = Path.GetFileNameWithoutExtension( file );
					int index = nameRom.IndexOf( '_' );
					// The text after the first underscore is the version: "board_105.ROM" gives
					// 105 and wins over "board_98.ROM". Without an underscore, IndexOf gives -1
					// and the whole name is parsed, so "120.ROM" gives 120. Names that fail to
					// parse are skipped by the catch.
					int version = Convert.ToInt32( nameRom.Substring( index + 1 ) );
					// Only versions above zero can be picked, because highestVersion starts at 0. On a
					// tie the file listed first stays.
					if( version > highestVersion )
					{
						highestVersion = version;
						fileName = file;
					}
				}
				catch
				{
					// Error really doesn't matter all that much.
				}
			}
			// Stays empty if no file name yielded a version above zero.
			romFileName = fileName;
		}

		/// <summary>
		/// Determines if the Tester needs to upgrade its EEPROM firmware to a new version
		/// </summary>
		/// <returns>true if needs to upgrade, else otherwise</returns>
		private bool NeedToUpgrade()
		{
			// Don't upgrade if no firmware ROM image is available
			if( romFileName == "" )
				return false;

			// Parse ROM Firmware file version
			string nameRom = Path.GetFileNameWithoutExtension( romFileName );
			// Same parsing as DetectFirmwareFile, which only keeps names that parsed, so this
			// conversion succeeds for any name it picked.
			int index = nameRom.IndexOf( '_' );
			int fileVersion =	Convert.ToInt32( nameRom.Substring( index + 1 ) );

			// ROM version is newer than the one in the board's firmware
			if( fileVersion > _version )
				return true;

			// The versions are the same, let user choose to downgrade or skip upgrade
			if( fileVersion == _version )
			{
				// Equal versions need nothing, for example file 105 against board 105; the notice
				// appears only outside factory mode.
				if( FactoryInstallation == false )
					MessageBox.Show( "The AlienFX board already has the firmware version you are trying to download.", "Cyberel AlienFX Tester", MessageBoxButtons.OK, MessageBoxIcon.Information );
				return false;
			}

			// The ROM file version is older than the one in Cyberel AlienFX board;
			//			allow the user to overwrite the new version
			DialogResult result = DialogResult.Yes;
			// An older file, for example 98 against board 105, is written only if the operator
			// agrees, or without asking in factory mode.
			if( FactoryInstallation == false )
				result = Getfeedback( "The firmware version this package is downloading is older than the one AlienFX board has. Do you want to continue?" );
			return ( result == DialogResult.Yes );
		}

		/// <summary>
		/// Sets the tester into the upgrade layout (reduces its size, makes it look better).
		/// </summary>
		private void SetFactoryLayout()
		{
			// Layout is suspended so all visibility, size and position changes apply together.
			Aditional_groupBox.SuspendLayout();
			groupBox1.SuspendLayout();
			SuspendLayout();

			// Everything except the progress bar and the version/serial group is hidden; the bar
			// moves to the top and the group below it.
			RedResult_label.Visible = false;
			LedsInRed_button.Visible = false;
			BlueResult_label.Visible = false;
			LedsInBlue_button.Visible = false;
			GreenResult_label.Visible = false;
			LedsInGreen_button.Visible = false;
			AnimationResult_label.Visible = false;
			LedsAnimation_button.Visible = false;
			Close_button.Visible = false;
			Action_label.Visible = false;
			ResetTester_button.Visible = false;
			WhiteResult_label.Visible = false;
			LedsInWhite_button.Visible = false;
			FirmwareResult_label.Visible = false;
			FirmwareUpdate_button.Visible = false;
			Status_label.Visible = false;
			Aditional_groupBox.Visible = false;
			Reading_progressBar.Location = new System.Drawing.Point( 12, 8 );
			Reading_progressBar.Size = new System.Drawing.Size( 243, 23 );
			groupBox1.Location = new System.Drawing.Point( 4, 32 );

			// After shrinking, the window is recentred on the primary screen, because CenterScreen
			// placed it at its larger size. With a 1080-pixel screen and a 150-pixel window, Top
			// is 540 − 75 = 465.
			ClientSize = new System.Drawing.Size( 266, 117 );
			Text = "Upgrading firmware";
			Top = System.Windows.Forms.Screen.PrimaryScreen.Bounds.Height / 2 - Height/2;
			Left = System.Windows.Forms.Screen.PrimaryScreen.Bounds.Width / 2 - Width/2;

			Aditional_groupBox.ResumeLayout( false );
			groupBox1.ResumeLayout( false );
			ResumeLayout( false );
		}

		// Begin component events
		private void MainTesterDlg_Load( object sender, System.EventArgs e )
		{
			// Load fires before the first Activated, so the ROM file and board version are known
			// before any automatic upgrade starts.
			ResetTester();
		}
		private void FirmwareUpdate_button_Click( object sender, System.EventArgs e )
		{
			// The return value is not needed; the outcome is shown in the labels and status bar.
			UpgradeEEPROM();
		}
		private void LedsInRed_button_Click( object sender, System.EventArgs e )
		{
			ProcessButtonAction( TestingAction.AllInRed );
		}
		private void LedsInGreen_button_Click( object sender, System.EventArgs e )
		{
			ProcessButtonAction( TestingAction.AllInGreen );
		}
		private void LedsInBlue_button_Click( object sender, System.EventArgs e )
		{
			ProcessButtonAction( TestingAction.AllInBlue );
		}
		private void LedsInWhite_button_Click( object sender, System.EventArgs e )
		{
			ProcessButtonAction( TestingAction.AllInWhite );
		}
		private void LedsAnimation_button_Click( object sender, System.EventArgs e )
		{
			ProcessButtonAction( TestingAction.Animated );
		}
		private void ELCBoard_button_Click( object sender, System.EventArgs e )
		{
			// Ignored while an upgrade has _testing set.
			if( _testing == false )
			{
				bool success = OpenAndResetDevice();
				ELCBoardResult_label.Text =( success == true )? LocalizationManager.GetString( "Succesful", "Succesful" ) : LocalizationManager.GetString( "Failed", "Failed" );
				statusBar.Text = ( success == true )? LocalizationManager.GetString( "ConnectionEstablished", "Connection with the board has been established" ) : LocalizationManager.GetString( "ConnectionRefused", "Connection with the board has been refused" );
			}
		}
		private void MainTesterDlg_Closing( object sender, System.ComponentModel.CancelEventArgs e )
		{
			// Don't reset when firmware is being downloaded!!
			if( _workingOnFirmware == true )
			{
				// Closing is refused while firmware is being written or verified.
				e.Cancel = true;
				return;
			}

			// Close connection with the device.
			if( ledControl != null )
			{
				// The board is reset and left ready before the controller is dropped.
				if( ledControl.SendReset() )
				{
					WaitForReady();
				}
				ledControl = null;
			}
		}
		private void Close_button_Click( object sender, System.EventArgs e )
		{
			// Close raises the Closing handler above, which may cancel.
			Close();
		}
		private void ResetTester_button_Click( object sender, System.EventArgs e )
		{
			ResetTester();
		}
		private void MainTesterDlg_Activated( object sender, System.EventArgs e )
		{
			// Runs only on the first activation. In factory mode the test buttons are disabled and
			// the dialog closes whether or not the upgrade succeeded.
			if( _first == true && ( AutoStartUpgrade == true || FactoryInstallation == true ) )
			{
				_first = false;
				bool success = UpgradeEEPROM();
				if( FactoryInstallation == true )
				{
					FirmwareUpdate_button.Enabled = false;
					LedsInRed_button.Enabled = false;
					LedsInGreen_button.Enabled = false;
					LedsInBlue_button.Enabled = false;
					LedsInWhite_button.Enabled = false;
					LedsAnimation_button.Enabled = false;
					Close();
				}
			}
		}

		// DLL's to unfreeze windows shutdown
		[StructLayout(LayoutKind.Sequential, Pack = 1)]
		internal struct TokPriv1Luid
		{
			/// <summary>
			/// Matches a TOKEN_PRIVILEGES with a single LUID_AND_ATTRIBUTES entry. Pack = 1 keeps
			/// the fields at offsets 0, 4 and 12 (16 bytes) without padding before the 8-byte Luid.
			/// </summary>
			public int Count;
			public long Luid;
			public int Attr;
		}

		/// <summary>
		/// Returns a pseudo-handle for the current process, used to open its token.
		/// </summary>
		[DllImport("kernel32.dll", ExactSpelling = true)]
		internal static extern IntPtr GetCurrentProcess();
		
		/// <summary>
		/// Opens the process token with the adjust-privileges and query rights OR-ed together (32 |
		/// 8 = 40).
		/// </summary>
		[DllImport("advapi32.dll", ExactSpelling = true, SetLastError = true)]
		internal static extern bool OpenProcessToken( IntPtr h, int acc, ref IntPtr phtok );

		/// <summary>
		/// A null host looks the privilege up on the local system.
		/// </summary>
		[DllImport("advapi32.dll", SetLastError = true)]
		internal static extern bool LookupPrivilegeValue( string host, string name, ref long pluid );

		/// <summary>
		/// disall is false so only the listed privilege changes; a zero length and null pointers
		/// mean the previous state is not returned.
		/// </summary>
		[DllImport("advapi32.dll", ExactSpelling = true, SetLastError = true)]
		internal static extern bool AdjustTokenPrivileges( IntPtr htok, bool disall, ref TokPriv1Luid newst, int len, IntPtr prev, IntPtr relen );

		/// <summary>
		/// flg takes the EWX_ bits defined above; rea is the shutdown reason code, passed as 0 by
		/// DoExitWin.
		/// </summary>
		[DllImport("user32.dll", ExactSpelling = true, SetLastError = true)]
		internal static extern bool ExitWindowsEx(int flg, int rea);
	}
}
