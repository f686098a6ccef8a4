using System;
using System.Reflection;
using System.Windows.Forms;

namespace GarriVel.AlienLights
{
	/// <summary>
	/// Shows the Editor's name and version.
	/// </summary>
	public class AboutForm : BaseDialogForm
	{
		private System.ComponentModel.Container components = null;
		private System.Windows.Forms.Label Name_label;
		private System.Windows.Forms.Label Version_label;

		public AboutForm()
		{
			InitializeComponent();

			// Turned off before the form is shown, so the dialog opens without a Cancel button.
			ShowCancel = false;
			// The localized format must keep the {0} placeholder. Without it the version is
			// dropped, and a {1} or higher makes string.Format throw.
			Version_label.Text = string.Format(LocalizationManager.GetString("AboutVersion", "Version {0}"), Assembly.GetExecutingAssembly().GetName().Version);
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
			this.Name_label = new System.Windows.Forms.Label();
			this.Version_label = new System.Windows.Forms.Label();
			this.SuspendLayout();
			// 
			// Name_label
			// 
			this.Name_label.AutoSize = true;
			this.Name_label.Font = new System.Drawing.Font("Arial", 10F, System.Drawing.FontStyle.Bold);
			this.Name_label.Location = new System.Drawing.Point(20, 40);
			this.Name_label.Name = "Name_label";
			this.Name_label.TabIndex = 17;
			this.Name_label.Text = "Cyberel AlienFX Editor";
			// 
			// Version_label
			// 
			this.Version_label.AutoSize = true;
			this.Version_label.Location = new System.Drawing.Point(20, 68);
			this.Version_label.Name = "Version_label";
			this.Version_label.TabIndex = 18;
			this.Version_label.Text = "Version";
			// 
			// AboutForm
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(280, 140);
			this.Controls.Add(this.Version_label);
			this.Controls.Add(this.Name_label);
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "AboutForm";
			this.Text = "About";
			this.Controls.SetChildIndex(this.Name_label, 0);
			this.Controls.SetChildIndex(this.Version_label, 0);
			this.ResumeLayout(false);
			this.PerformLayout();
		}
		#endregion

		protected override void SetRegion()
		{
			this.Region = BaseForm.CreateFormRegion(this);
		}

		protected override void SetCorrectLanguage()
		{
			// The menu caption carries '&' to mark its access key, so it is stripped before the
			// text becomes the window title.
			this.Text = LocalizationManager.GetString("AboutMenu", "About").Replace("&", "");
			// This replaces the designer text whenever the language is applied.
			this.Name_label.Text = LocalizationManager.GetString("EditorName", "Cyberel AlienFX Editor");
		}
	}
}
