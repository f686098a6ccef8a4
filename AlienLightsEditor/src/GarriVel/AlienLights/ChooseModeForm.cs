/*
 * Lets the user pick a Basic or Advanced working mode and optionally choose not to see the dialog
 * again. Both choices are read afterwards through the read-only Mode and DontShowAgain properties.
 * The constructor preselects a radio button from the requested default and seeds the opt-out box
 * from ApplicationSettings.ShowWorkingModeDialog. After that, the CheckedChanged handlers copy
 * each control's state into the backing fields, and clicks on the text labels are passed on to
 * their controls.
 */
using System;
using System.Windows.Forms;
using System.Drawing;

namespace GarriVel.AlienLights
{
	/// <summary>
	/// Dialog for choosing the basic or advanced working mode.
	/// </summary>
	public class ChooseModeForm : BaseDialogForm
	{
		private System.Windows.Forms.GroupBox uiGroupBox1;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;
		private ImageCheckBox DontShowAgain_imageCheckBox;
		private System.Windows.Forms.Label DontShowAgain_label;
		private ImageRadioButton Basic_radioButton;
		private System.Windows.Forms.Label Basic_label;
		private System.Windows.Forms.Label Advanced_label;
		private ImageRadioButton Advanced_radioButton;

		/// <summary>
		/// Backing field for Mode; only the two radio-button handlers write it after construction.
		/// </summary>
		private WorkingMode _Mode = WorkingMode.Basic;
		private bool _DontShowAgain = false;
		public WorkingMode Mode
		{
			get{ return _Mode; }
		}
		public bool DontShowAgain
		{
			get { return _DontShowAgain; }
		}

		public ChooseModeForm( WorkingMode defaultMode, bool showCancel , bool showInTaskBar )
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			this.ShowInTaskbar = showInTaskBar;

			ShowCancel = showCancel;

			// Any value other than Basic or Advanced leaves the designer's Basic selection in
			// place.
			if( defaultMode == WorkingMode.Basic )
				Basic_radioButton.Checked = true;
			else if( defaultMode == WorkingMode.Advanced )
				Advanced_radioButton.Checked = true;


			// When Cancel is offered, the opt-out row is hidden and the form shrinks to close the
			// gap. With the designer's label height of 13, the form loses 23 pixels.
			if( showCancel )
			{
				this.DontShowAgain_imageCheckBox.Visible = false;
				this.DontShowAgain_label.Visible = false;
				this.Height -= this.DontShowAgain_label.Height + 10;
			}

			// The box starts ticked when the setting already says not to show this dialog, so
			// reopening the dialog keeps the earlier choice.
			this.DontShowAgain_imageCheckBox.Checked = !ApplicationSettings.ShowWorkingModeDialog;
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if( components != null )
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
            this.uiGroupBox1 = new System.Windows.Forms.GroupBox();
            this.DontShowAgain_imageCheckBox = new GarriVel.AlienLights.ImageCheckBox();
            this.DontShowAgain_label = new System.Windows.Forms.Label();
            this.Basic_radioButton = new GarriVel.AlienLights.ImageRadioButton();
            this.Basic_label = new System.Windows.Forms.Label();
            this.Advanced_label = new System.Windows.Forms.Label();
            this.Advanced_radioButton = new GarriVel.AlienLights.ImageRadioButton();
            ((System.ComponentModel.ISupportInitialize)(this.LeftTopBar_pictureBox)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.RightTopBar_pictureBox)).BeginInit();
            this.uiGroupBox1.SuspendLayout();
            this.SuspendLayout();
            // 
            // Cancel_imageButtonControl
            // 
            this.Cancel_imageButtonControl.Location = new System.Drawing.Point(127, 155);
            // 
            // Accept_imageButtonControl
            // 
            this.Accept_imageButtonControl.Location = new System.Drawing.Point(46, 155);
            // 
            // RightTopBar_pictureBox
            // 
            this.RightTopBar_pictureBox.Location = new System.Drawing.Point(197, 0);
            // 
            // CenterTopBar_panel
            // 
            this.CenterTopBar_panel.Size = new System.Drawing.Size(186, 22);
            // 
            // Close_imageButtonControl
            // 
            this.Close_imageButtonControl.Location = new System.Drawing.Point(190, 3);
            // 
            // uiGroupBox1
            // 
            this.uiGroupBox1.Controls.Add(this.Advanced_label);
            this.uiGroupBox1.Controls.Add(this.Advanced_radioButton);
            this.uiGroupBox1.Controls.Add(this.Basic_label);
            this.uiGroupBox1.Controls.Add(this.Basic_radioButton);
            this.uiGroupBox1.Location = new System.Drawing.Point(23, 32);
            this.uiGroupBox1.Name = "uiGroupBox1";
            this.uiGroupBox1.Size = new System.Drawing.Size(163, 88);
            this.uiGroupBox1.TabIndex = 2;
            this.uiGroupBox1.TabStop = false;
            this.uiGroupBox1.Text = "Choose mode";
            // 
            // DontShowAgain_imageCheckBox
            // 
            this.DontShowAgain_imageCheckBox.CheckedImage = global::GarriVel.AlienLights.Properties.Resources.sqrCheckbox_On;
            this.DontShowAgain_imageCheckBox.Location = new System.Drawing.Point(24, 131);
            this.DontShowAgain_imageCheckBox.Name = "DontShowAgain_imageCheckBox";
            this.DontShowAgain_imageCheckBox.NormalImage = global::GarriVel.AlienLights.Properties.Resources.sqrCheckbox_Off;
            this.DontShowAgain_imageCheckBox.Size = new System.Drawing.Size(12, 12);
            this.DontShowAgain_imageCheckBox.TabIndex = 17;
            this.DontShowAgain_imageCheckBox.CheckedChanged += new System.EventHandler(this.DontShowAgain_imageCheckBox_CheckedChanged);
            // 
            // DontShowAgain_label
            // 
            this.DontShowAgain_label.AutoSize = true;
            this.DontShowAgain_label.Location = new System.Drawing.Point(41, 131);
            this.DontShowAgain_label.Name = "DontShowAgain_label";
            this.DontShowAgain_label.Size = new System.Drawing.Size(146, 13);
            this.DontShowAgain_label.TabIndex = 18;
            this.DontShowAgain_label.Text = "Do not show this dialog again";
            this.DontShowAgain_label.Click += new System.EventHandler(this.DontShowAgain_label_Click);
            // 
            // Basic_radioButton
            // 
            this.Basic_radioButton.Checked = true;
            this.Basic_radioButton.CheckedImage = global::GarriVel.AlienLights.Properties.Resources.Radio_Button_Small_On;
            this.Basic_radioButton.Location = new System.Drawing.Point(20, 27);
            this.Basic_radioButton.Name = "Basic_radioButton";
            this.Basic_radioButton.NormalImage = global::GarriVel.AlienLights.Properties.Resources.Radio_Button_Small_Off;
            this.Basic_radioButton.Size = new System.Drawing.Size(13, 13);
            this.Basic_radioButton.TabIndex = 2;
            this.Basic_radioButton.TabStop = true;
            this.Basic_radioButton.Text = "imageRadioButton1";
            this.Basic_radioButton.UseVisualStyleBackColor = true;
            this.Basic_radioButton.CheckedChanged += new System.EventHandler(this.Basic_radioButton_CheckedChanged);
            // 
            // Basic_label
            // 
            this.Basic_label.AutoSize = true;
            this.Basic_label.Location = new System.Drawing.Point(39, 27);
            this.Basic_label.Name = "Basic_label";
            this.Basic_label.Size = new System.Drawing.Size(33, 13);
            this.Basic_label.TabIndex = 3;
            this.Basic_label.Text = "Basic";
            this.Basic_label.Click += new System.EventHandler(this.Basic_label_Click);
            // 
            // Advanced_label
            // 
            this.Advanced_label.AutoSize = true;
            this.Advanced_label.Location = new System.Drawing.Point(39, 57);
            this.Advanced_label.Name = "Advanced_label";
            this.Advanced_label.Size = new System.Drawing.Size(56, 13);
            this.Advanced_label.TabIndex = 5;
            this.Advanced_label.Text = "Advanced";
            this.Advanced_label.Click += new System.EventHandler(this.Advanced_label_Click);
            // 
            // Advanced_radioButton
            // 
            this.Advanced_radioButton.CheckedImage = global::GarriVel.AlienLights.Properties.Resources.Radio_Button_Small_On;
            this.Advanced_radioButton.Location = new System.Drawing.Point(20, 57);
            this.Advanced_radioButton.Name = "Advanced_radioButton";
            this.Advanced_radioButton.NormalImage = global::GarriVel.AlienLights.Properties.Resources.Radio_Button_Small_Off;
            this.Advanced_radioButton.Size = new System.Drawing.Size(13, 13);
            this.Advanced_radioButton.TabIndex = 4;
            this.Advanced_radioButton.Text = "imageRadioButton1";
            this.Advanced_radioButton.UseVisualStyleBackColor = true;
            this.Advanced_radioButton.CheckedChanged += new System.EventHandler(this.Advanced_radioButton_CheckedChanged);
            // 
            // ChooseModeForm
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.ClientSize = new System.Drawing.Size(208, 192);
            this.Controls.Add(this.DontShowAgain_label);
            this.Controls.Add(this.DontShowAgain_imageCheckBox);
            this.Controls.Add(this.uiGroupBox1);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ChooseModeForm";
            this.Text = "Cyberel AlienFX Editor";
            this.Controls.SetChildIndex(this.uiGroupBox1, 0);
            this.Controls.SetChildIndex(this.DontShowAgain_imageCheckBox, 0);
            this.Controls.SetChildIndex(this.DontShowAgain_label, 0);
            this.Controls.SetChildIndex(this.LeftTopBar_pictureBox, 0);
            this.Controls.SetChildIndex(this.RightTopBar_pictureBox, 0);
            this.Controls.SetChildIndex(this.CenterTopBar_panel, 0);
            this.Controls.SetChildIndex(this.Cancel_imageButtonControl, 0);
            this.Controls.SetChildIndex(this.Accept_imageButtonControl, 0);
            this.Controls.SetChildIndex(this.Close_imageButtonControl, 0);
            ((System.ComponentModel.ISupportInitialize)(this.LeftTopBar_pictureBox)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.RightTopBar_pictureBox)).EndInit();
            this.uiGroupBox1.ResumeLayout(false);
            this.uiGroupBox1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

		}
		#endregion

		private void Basic_radioButton_CheckedChanged(object sender, System.EventArgs e)
		{
			_Mode = WorkingMode.Basic;
		}

		private void Advanced_radioButton_CheckedChanged(object sender, System.EventArgs e)
		{
			_Mode= WorkingMode.Advanced;
		}

		/// <summary>
		/// Clicking the text toggles the box, so the label acts as part of the checkbox.
		/// </summary>
		private void DontShowAgain_label_Click(object sender, System.EventArgs e)
		{
			this.DontShowAgain_imageCheckBox.Checked = !DontShowAgain_imageCheckBox.Checked;
		}

		private void DontShowAgain_imageCheckBox_CheckedChanged(object sender, System.EventArgs e)
		{
			_DontShowAgain = this.DontShowAgain_imageCheckBox.Checked;
		}

		/// <summary>
		/// Selecting a mode by its label has the same effect as clicking its radio button.
		/// </summary>
		private void Basic_label_Click(object sender, System.EventArgs e)
		{
			this.Basic_radioButton.Checked = true;
		}

		private void Advanced_label_Click(object sender, System.EventArgs e)
		{
			this.Advanced_radioButton.Checked = true;
		}

		protected override void SetRegion()
		{
			this.Region = BaseForm.CreateFormRegion(this);
		}

		protected override void SetCorrectLanguage()
		{
			// Each key is paired with the same English text the designer assigns, so these lines
			// replace the designer strings with localized ones.
			this.Text = LocalizationManager.GetString("EditorName", "Cyberel AlienFX Editor");
			this.uiGroupBox1.Text = LocalizationManager.GetString("ChooseMode", "Choose mode");
			this.Advanced_label.Text = LocalizationManager.GetString("Advanced", "Advanced");
			this.Basic_label.Text = LocalizationManager.GetString("Basic", "Basic");
			this.DontShowAgain_label.Text = LocalizationManager.GetString("DoNotShowAgain", "Do not show this dialog again");
		}
	}
}
