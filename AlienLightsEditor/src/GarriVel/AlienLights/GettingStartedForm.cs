using System;
using System.Windows.Forms;

namespace GarriVel.AlienLights
{
	/// <summary>
	/// Offers the tutorials: the Basic mode, the Advanced mode, or switching between them; Ok
	/// starts the one chosen. Its box tells whether the dialog shows again at start-up.
	/// </summary>
	public class GettingStartedForm : BaseDialogForm
	{
		public enum Tutorials
		{
			Basic,
			Advanced,
			Switch
		}

		private System.ComponentModel.Container components = null;
		private System.Windows.Forms.GroupBox Tutorials_groupBox;
		private ImageRadioButton Basic_radioButton;
		private System.Windows.Forms.Label Basic_label;
		private ImageRadioButton Advanced_radioButton;
		private System.Windows.Forms.Label Advanced_label;
		private ImageRadioButton Switch_radioButton;
		private System.Windows.Forms.Label Switch_label;
		private ImageCheckBox ShowAtStartUp_imageCheckBox;
		private System.Windows.Forms.Label ShowAtStartUp_label;

		/// <summary>
		/// Must agree with the designer, which starts with Basic_radioButton checked. If the two
		/// differ, Ok before any click reports a tutorial that isn't the one shown.
		/// </summary>
		private Tutorials _TutorialSelected = Tutorials.Basic;

		public GettingStartedForm()
		{
			InitializeComponent();

			// The box starts from the saved setting but is never written back here. The caller
			// reads ShowAtStartUp after the dialog closes and decides what to store.
			this.ShowAtStartUp_imageCheckBox.Checked = ApplicationSettings.ShowGettingStartedDialog;
		}

		/// <summary>
		/// The tutorial chosen.
		/// </summary>
		public Tutorials TutorialSelected
		{
			get { return _TutorialSelected; }
		}

		/// <summary>
		/// Whether the dialog is to be shown when the Editor starts.
		/// </summary>
		public bool ShowAtStartUp
		{
			get { return ShowAtStartUp_imageCheckBox.Checked; }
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
			this.Tutorials_groupBox = new System.Windows.Forms.GroupBox();
			this.Basic_radioButton = new GarriVel.AlienLights.ImageRadioButton();
			this.Basic_label = new System.Windows.Forms.Label();
			this.Advanced_radioButton = new GarriVel.AlienLights.ImageRadioButton();
			this.Advanced_label = new System.Windows.Forms.Label();
			this.Switch_radioButton = new GarriVel.AlienLights.ImageRadioButton();
			this.Switch_label = new System.Windows.Forms.Label();
			this.ShowAtStartUp_imageCheckBox = new GarriVel.AlienLights.ImageCheckBox();
			this.ShowAtStartUp_label = new System.Windows.Forms.Label();
			this.Tutorials_groupBox.SuspendLayout();
			this.SuspendLayout();
			// 
			// Tutorials_groupBox
			// 
			this.Tutorials_groupBox.Controls.Add(this.Basic_radioButton);
			this.Tutorials_groupBox.Controls.Add(this.Basic_label);
			this.Tutorials_groupBox.Controls.Add(this.Advanced_radioButton);
			this.Tutorials_groupBox.Controls.Add(this.Advanced_label);
			this.Tutorials_groupBox.Controls.Add(this.Switch_radioButton);
			this.Tutorials_groupBox.Controls.Add(this.Switch_label);
			this.Tutorials_groupBox.Location = new System.Drawing.Point(23, 32);
			this.Tutorials_groupBox.Name = "Tutorials_groupBox";
			this.Tutorials_groupBox.Size = new System.Drawing.Size(254, 112);
			this.Tutorials_groupBox.TabIndex = 2;
			this.Tutorials_groupBox.TabStop = false;
			this.Tutorials_groupBox.Text = "Getting Started";
			// 
			// Basic_radioButton
			// 
			this.Basic_radioButton.Checked = true;
			this.Basic_radioButton.CheckedImage = global::GarriVel.AlienLights.Properties.Resources.Radio_Button_Small_On;
			this.Basic_radioButton.Location = new System.Drawing.Point(20, 27);
			this.Basic_radioButton.Name = "Basic_radioButton";
			this.Basic_radioButton.NormalImage = global::GarriVel.AlienLights.Properties.Resources.Radio_Button_Small_Off;
			this.Basic_radioButton.TabIndex = 3;
			this.Basic_radioButton.TabStop = true;
			this.Basic_radioButton.CheckedChanged += new System.EventHandler(this.Basic_radioButton_CheckedChanged);
			// 
			// Basic_label
			// 
			this.Basic_label.AutoSize = true;
			this.Basic_label.Location = new System.Drawing.Point(39, 27);
			this.Basic_label.Name = "Basic_label";
			this.Basic_label.TabIndex = 4;
			this.Basic_label.Text = "Basic mode tutorial";
			this.Basic_label.Click += new System.EventHandler(this.Basic_label_Click);
			// 
			// Advanced_radioButton
			// 
			this.Advanced_radioButton.CheckedImage = global::GarriVel.AlienLights.Properties.Resources.Radio_Button_Small_On;
			this.Advanced_radioButton.Location = new System.Drawing.Point(20, 54);
			this.Advanced_radioButton.Name = "Advanced_radioButton";
			this.Advanced_radioButton.NormalImage = global::GarriVel.AlienLights.Properties.Resources.Radio_Button_Small_Off;
			this.Advanced_radioButton.TabIndex = 5;
			this.Advanced_radioButton.CheckedChanged += new System.EventHandler(this.Advanced_radioButton_CheckedChanged);
			// 
			// Advanced_label
			// 
			this.Advanced_label.AutoSize = true;
			this.Advanced_label.Location = new System.Drawing.Point(39, 54);
			this.Advanced_label.Name = "Advanced_label";
			this.Advanced_label.TabIndex = 6;
			this.Advanced_label.Text = "Advanced mode tutorial";
			this.Advanced_label.Click += new System.EventHandler(this.Advanced_label_Click);
			// 
			// Switch_radioButton
			// 
			this.Switch_radioButton.CheckedImage = global::GarriVel.AlienLights.Properties.Resources.Radio_Button_Small_On;
			this.Switch_radioButton.Location = new System.Drawing.Point(20, 81);
			this.Switch_radioButton.Name = "Switch_radioButton";
			this.Switch_radioButton.NormalImage = global::GarriVel.AlienLights.Properties.Resources.Radio_Button_Small_Off;
			this.Switch_radioButton.TabIndex = 7;
			this.Switch_radioButton.CheckedChanged += new System.EventHandler(this.Switch_radioButton_CheckedChanged);
			// 
			// Switch_label
			// 
			this.Switch_label.AutoSize = true;
			this.Switch_label.Location = new System.Drawing.Point(39, 81);
			this.Switch_label.Name = "Switch_label";
			this.Switch_label.TabIndex = 8;
			this.Switch_label.Text = "Switching between modes";
			this.Switch_label.Click += new System.EventHandler(this.Switch_label_Click);
			// 
			// ShowAtStartUp_imageCheckBox
			// 
			this.ShowAtStartUp_imageCheckBox.CheckedImage = global::GarriVel.AlienLights.Properties.Resources.sqrCheckbox_On;
			this.ShowAtStartUp_imageCheckBox.Location = new System.Drawing.Point(24, 156);
			this.ShowAtStartUp_imageCheckBox.Name = "ShowAtStartUp_imageCheckBox";
			this.ShowAtStartUp_imageCheckBox.NormalImage = global::GarriVel.AlienLights.Properties.Resources.sqrCheckbox_Off;
			this.ShowAtStartUp_imageCheckBox.TabIndex = 9;
			// 
			// ShowAtStartUp_label
			// 
			this.ShowAtStartUp_label.AutoSize = true;
			this.ShowAtStartUp_label.Location = new System.Drawing.Point(41, 156);
			this.ShowAtStartUp_label.Name = "ShowAtStartUp_label";
			this.ShowAtStartUp_label.TabIndex = 10;
			this.ShowAtStartUp_label.Text = "Show this dialog at start-up";
			this.ShowAtStartUp_label.Click += new System.EventHandler(this.ShowAtStartUp_label_Click);
			// 
			// GettingStartedForm
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(300, 222);
			this.Controls.Add(this.ShowAtStartUp_label);
			this.Controls.Add(this.ShowAtStartUp_imageCheckBox);
			this.Controls.Add(this.Tutorials_groupBox);
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "GettingStartedForm";
			this.Text = "Getting Started";
			this.Controls.SetChildIndex(this.Tutorials_groupBox, 0);
			this.Controls.SetChildIndex(this.ShowAtStartUp_imageCheckBox, 0);
			this.Controls.SetChildIndex(this.ShowAtStartUp_label, 0);
			this.Tutorials_groupBox.ResumeLayout(false);
			this.Tutorials_groupBox.PerformLayout();
			this.ResumeLayout(false);
			this.PerformLayout();
		}
		#endregion

		#region Event handling
		/// <summary>
		/// Only the button that becomes checked updates the choice. A button's event on being
		/// unchecked leaves it alone, so the order in which the two events arrive does not matter.
		/// </summary>
		private void Basic_radioButton_CheckedChanged(object sender, System.EventArgs e)
		{
			if (Basic_radioButton.Checked)
				_TutorialSelected = Tutorials.Basic;
		}

		private void Advanced_radioButton_CheckedChanged(object sender, System.EventArgs e)
		{
			if (Advanced_radioButton.Checked)
				_TutorialSelected = Tutorials.Advanced;
		}

		private void Switch_radioButton_CheckedChanged(object sender, System.EventArgs e)
		{
			if (Switch_radioButton.Checked)
				_TutorialSelected = Tutorials.Switch;
		}

		/// <summary>
		/// Clicking a label checks its button. The choice then changes only through that button's
		/// CheckedChanged handler, not here.
		/// </summary>
		private void Basic_label_Click(object sender, System.EventArgs e)
		{
			this.Basic_radioButton.Checked = true;
		}

		private void Advanced_label_Click(object sender, System.EventArgs e)
		{
			this.Advanced_radioButton.Checked = true;
		}

		private void Switch_label_Click(object sender, System.EventArgs e)
		{
			this.Switch_radioButton.Checked = true;
		}

		/// <summary>
		/// The label toggles the box, so clicking the text twice leaves it as it was.
		/// </summary>
		private void ShowAtStartUp_label_Click(object sender, System.EventArgs e)
		{
			this.ShowAtStartUp_imageCheckBox.Checked = !ShowAtStartUp_imageCheckBox.Checked;
		}
		#endregion

		protected override void SetRegion()
		{
			this.Region = BaseForm.CreateFormRegion(this);
		}

		protected override void SetCorrectLanguage()
		{
			this.Text = LocalizationManager.GetString("GettingStarted", "Getting Started");
			// The localized group title uses the "Tutorials" key, while the designer text is
			// "Getting Started".
			this.Tutorials_groupBox.Text = LocalizationManager.GetString("Tutorials", "Tutorials");
			this.Basic_label.Text = LocalizationManager.GetString("BasicTutorial", "Basic mode tutorial");
			this.Advanced_label.Text = LocalizationManager.GetString("AdvancedTutorial", "Advanced mode tutorial");
			this.Switch_label.Text = LocalizationManager.GetString("SwitchTutorial", "Switching between modes");
			this.ShowAtStartUp_label.Text = LocalizationManager.GetString("ShowAtStartUp", "Show this dialog at start-up");
		}
	}
}
