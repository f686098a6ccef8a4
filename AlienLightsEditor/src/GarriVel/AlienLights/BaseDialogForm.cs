/*
 * Base for dialogs whose OK and Cancel clicks, Return and Escape keys, and any other window close
 * all end in AcceptButtonClick or CancelButtonClick, which set DialogResult and close the form.
 * The shared _CloseProcessed flag makes the first of these win: Close raises Closing, whose
 * handler would otherwise route the close again. Form resizes and ShowCancel changes both
 * reposition the buttons through ReLocateButtons.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace GarriVel.AlienLights
{
	/// <summary>
	/// Dialog with localized OK and Cancel buttons; Return accepts and Escape cancels, or accepts
	/// when Cancel is hidden.
	/// </summary>
	public class BaseDialogForm : BaseForm
	{
		protected ImageButtonControl Cancel_imageButtonControl;
		protected ImageButtonControl Accept_imageButtonControl;
		private System.ComponentModel.IContainer components = null;

		/// <summary>
		/// Besides hiding Cancel, false turns Escape and the window close into acceptance.
		/// </summary>
		protected bool _ShowCancel = true;
		/// <summary>
		/// Set before Close so the Closing handler does not route the close a second time.
		/// </summary>
		protected bool _CloseProcessed = false;

		public BaseDialogForm()
		{
			InitializeComponent();
			// The culture must be set before the button texts are looked up, or they keep the
			// designer defaults.
			LocalizationManager.SetCulture(ApplicationSettings.Language);
			Accept_imageButtonControl.ButtonText = LocalizationManager.GetString("Ok", "Ok");
			Cancel_imageButtonControl.ButtonText = LocalizationManager.GetString("Cancel", "Cancel");
		}
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null)                     
					components.Dispose();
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
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(BaseDialogForm));
			this.Cancel_imageButtonControl = new ImageButtonControl();
			this.Accept_imageButtonControl = new ImageButtonControl();
			this.SuspendLayout();
			// 
			// LeftTopBar_pictureBox
			// 
			this.LeftTopBar_pictureBox.Name = "LeftTopBar_pictureBox";
			// 
			// RightTopBar_pictureBox
			// 
			this.RightTopBar_pictureBox.Name = "RightTopBar_pictureBox";
			// 
			// CenterTopBar_panel
			// 
			this.CenterTopBar_panel.Name = "CenterTopBar_panel";
			// 
			// Close_imageButtonControl
			// 
			this.Close_imageButtonControl.Name = "Close_imageButtonControl";
			// 
			// Cancel_imageButtonControl
			//
			this.Cancel_imageButtonControl.BackColor = System.Drawing.Color.Transparent;
			this.Cancel_imageButtonControl.ButtonText = "Cancel";
			this.Cancel_imageButtonControl.DisabledColor = System.Drawing.Color.Gray;
			this.Cancel_imageButtonControl.DisabledImage = ((System.Drawing.Image)(resources.GetObject("Cancel_imageButtonControl.DisabledImage")));
			this.Cancel_imageButtonControl.Font = new System.Drawing.Font("Myriad Web Pro", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.Cancel_imageButtonControl.HoverImage = ((System.Drawing.Image)(resources.GetObject("Cancel_imageButtonControl.HoverImage")));
			this.Cancel_imageButtonControl.Location = new System.Drawing.Point(303, 243);
			this.Cancel_imageButtonControl.Name = "Cancel_imageButtonControl";
			this.Cancel_imageButtonControl.NormalImage = ((System.Drawing.Image)(resources.GetObject("Cancel_imageButtonControl.NormalImage")));
			this.Cancel_imageButtonControl.OffsetY = 2;
			this.Cancel_imageButtonControl.PressedImage = ((System.Drawing.Image)(resources.GetObject("Cancel_imageButtonControl.PressedImage")));
			this.Cancel_imageButtonControl.Size = new System.Drawing.Size(81, 37);
			this.Cancel_imageButtonControl.TabIndex = 15;
			this.Cancel_imageButtonControl.ButtonClick += new ImageButtonControl.ButtonClickHandler(this.Cancel_imageButtonControl_ButtonClick);
			// 
			// Accept_imageButtonControl
			//
			this.Accept_imageButtonControl.BackColor = System.Drawing.Color.Transparent;
			this.Accept_imageButtonControl.ButtonText = "OK";
			this.Accept_imageButtonControl.DisabledColor = System.Drawing.Color.Gray;
			this.Accept_imageButtonControl.DisabledImage = ((System.Drawing.Image)(resources.GetObject("Accept_imageButtonControl.DisabledImage")));
			this.Accept_imageButtonControl.Font = new System.Drawing.Font("Myriad Web Pro", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.Accept_imageButtonControl.HoverImage = ((System.Drawing.Image)(resources.GetObject("Accept_imageButtonControl.HoverImage")));
			this.Accept_imageButtonControl.Location = new System.Drawing.Point(222, 243);
			this.Accept_imageButtonControl.Name = "Accept_imageButtonControl";
			this.Accept_imageButtonControl.NormalImage = ((System.Drawing.Image)(resources.GetObject("Accept_imageButtonControl.NormalImage")));
			this.Accept_imageButtonControl.OffsetY = 2;
			this.Accept_imageButtonControl.PressedImage = ((System.Drawing.Image)(resources.GetObject("Accept_imageButtonControl.PressedImage")));
			this.Accept_imageButtonControl.Size = new System.Drawing.Size(81, 37);
			this.Accept_imageButtonControl.TabIndex = 16;
			this.Accept_imageButtonControl.ButtonClick += new ImageButtonControl.ButtonClickHandler(this.Accept_imageButtonControl_ButtonClick);
			// 
			// BaseDialogForm
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(384, 280);
			this.Controls.Add(this.Accept_imageButtonControl);
			this.Controls.Add(this.Cancel_imageButtonControl);
			this.KeyPreview = true;
			this.Name = "BaseDialogForm";
			this.Resize += new System.EventHandler(this.BaseDialogForm_Resize);
			this.Closing += new System.ComponentModel.CancelEventHandler(this.BaseDialogForm_Closing);
			this.KeyUp += new System.Windows.Forms.KeyEventHandler(this.BaseDialogForm_KeyUp);
			this.Controls.SetChildIndex(this.LeftTopBar_pictureBox, 0);
			this.Controls.SetChildIndex(this.RightTopBar_pictureBox, 0);
			this.Controls.SetChildIndex(this.CenterTopBar_panel, 0);
			this.Controls.SetChildIndex(this.Close_imageButtonControl, 0);
			this.Controls.SetChildIndex(this.Cancel_imageButtonControl, 0);
			this.Controls.SetChildIndex(this.Accept_imageButtonControl, 0);
			this.ResumeLayout(false);

		}
		#endregion
		#region ShowCancel property
		[Category("Appearance"), Description("Get or set if you want to show the cancel button.")]
		public bool ShowCancel
		{
			get			{ return _ShowCancel; }
			set
			{
				// An unchanged value skips the relayout and repaint.
				if (value == _ShowCancel) return;
				_ShowCancel = value;
				ReLocateButtons();
				this.Invalidate();
			}
		}
		#endregion
		#region Event Handling
		private void Accept_imageButtonControl_ButtonClick(object sender, ButtonClickEventArg arg)
		{
			AcceptButtonClick();
		}
		private void Cancel_imageButtonControl_ButtonClick(object sender, ButtonClickEventArg arg)
		{
			CancelButtonClick();
		}
		private void BaseDialogForm_Resize(object sender, System.EventArgs e)
		{
			ReLocateButtons();
		}
		private void BaseDialogForm_KeyUp(object sender, System.Windows.Forms.KeyEventArgs e)
		{
			ProcessKeyUp(e.KeyCode);
		}
		private void BaseDialogForm_Closing(object sender, System.ComponentModel.CancelEventArgs e)
		{
			// A close not started by a button, such as the close button or the system, is routed
			// through CloseButtonClick to set a DialogResult.
			if (_CloseProcessed) return;
			CloseButtonClick();
		}
		#endregion
		protected virtual void AcceptButtonClick()
		{
			// Without this check, a second click or key press after closing began would overwrite
			// the DialogResult already chosen.
			if (_CloseProcessed) return;
			_CloseProcessed = true;
			this.DialogResult = DialogResult.OK;
			Close();
		}
		protected virtual void CancelButtonClick()
		{
			if (_CloseProcessed) return;
			_CloseProcessed = true;
			this.DialogResult = DialogResult.Cancel;
			Close();
		}
		/// <summary>
		/// With Cancel hidden, the close button and system closes give DialogResult.OK instead of
		/// Cancel.
		/// </summary>
		protected override void CloseButtonClick()
		{
			if (_ShowCancel)
				CancelButtonClick();
			else
				AcceptButtonClick();
		}
		protected virtual void ReLocateButtons()
		{
			// Cancel sits in the bottom right corner; OK takes that spot when Cancel is hidden,
			// otherwise it sits just left of Cancel.
			int Left = this.Width - Cancel_imageButtonControl.Width;
			// Example: on the 384x280 borderless form with 81x37 buttons, Cancel goes to (303,
			// 243) and OK to (303 - 81, 243) = (222, 243), matching the designer layout.
			int Top = this.Height - Cancel_imageButtonControl.Height;
			Cancel_imageButtonControl.Location = new Point(Left, Top);
			Cancel_imageButtonControl.Visible = _ShowCancel;
			if (!_ShowCancel)
				Accept_imageButtonControl.Location = Cancel_imageButtonControl.Location;
			else
			{
				Left = Cancel_imageButtonControl.Left - Accept_imageButtonControl.Width;
				Top = Cancel_imageButtonControl.Top;
				Accept_imageButtonControl.Location = new Point(Left, Top);
			}
		}
		private void ProcessKeyUp(Keys key)
		{
			// KeyPreview is on, so these keys are seen even when a child control has focus.
			if (key != Keys.Escape && key != Keys.Return) return;
			// Return accepts even while Cancel is shown.
			if (key == Keys.Return)
				AcceptButtonClick();
			else
			{
				if (_ShowCancel)
					CancelButtonClick();
				else
					AcceptButtonClick();
			}
		}
	}
}
