/*
 * A dialog that edits one lighting action as a morph between two colours, a pulse or a static
 * colour. Each type has a mask button showing its colour, and one of them is active and takes
 * every colour applied in the picker. The constructor stores the mode, then the Action setter
 * loads the stored type and colours (Edit mode only), and only then subscribes to the picker. Once
 * the user applies a colour, m_bModified switches type changes from reloading stored colours to
 * carrying the picker colour over. Ok checks the colours are not black and writes the type,
 * colours and motion back to the caller's action.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Text;
using System.Windows.Forms;
using GarriVel.AlienLights.Properties;

namespace GarriVel.AlienLights
{
	/// <summary>
	/// Dialog that edits one lighting action in place; the caller's Action object is written to
	/// only when Ok passes the non-black check.
	/// </summary>
	public class ActionForm : BaseForm
	{
		/// <summary>
		/// In Edit mode the action's stored type and colours are loaded; in New mode the designer
		/// defaults stay: morph checked and every colour button white.
		/// </summary>
		public enum EditMode
		{
			New,
			Edit
		}

		/// <summary>
		/// All loads both stored morph colours at once and is used only by SetAction; First and
		/// Second come from clicks on the morph radio or morph buttons.
		/// </summary>
		private enum ColorToAffect
		{
			All,
			First,
			Second
		}

		/// <summary>
		/// Set only by SetActiveButtonColor and never cleared, so after the first applied colour
		/// the stored action colours are no longer read.
		/// </summary>
		bool m_bModified = false;

		/// <summary>
		/// The caller's object, held by reference; it is changed only inside AcceptButtonClick.
		/// </summary>
		Action action;
		/// <summary>
		/// Setting this in New mode just selects the first morph button, so the morph colours keep
		/// the designer default of white until the user edits them.
		/// </summary>
		public Action Action
		{
			get { return action; }
			set
			{
				action = value;
				// set stuff up only here
				if (mode == EditMode.Edit)
					SetAction();
				else
					SetButtonActive(firstMorphColor);
			}
		}

		EditMode mode;
		/// <summary>
		/// The button that picker colours are written into; it stays null if SetAction meets a type
		/// outside its three cases.
		/// </summary>
		private MaskImageButton activeButton;

		public ActionForm(Action action, EditMode mode)
		{
			InitializeComponent();
			this.mode = mode;
			// The mode must be stored before this assignment, because the Action setter branches
			// on it.
			this.Action = action;
			if (mode == EditMode.Edit)
			{
				// Runs after the setter has already synced the picker, so in Edit mode the picker
				// always ends on Color1, even for a morph whose active button is the first one.
				colorPicker.SelectedColor = Color.FromArgb(action.Color1);
			}

			string name = "ActionsRadioButtons";

			// A localized image is preferred; the embedded PNG is only a fallback, and the
			// designer background stays if both are missing.
			Image image = LocalizationManager.GetImage(name);
			if (image == null)
			{
				name = string.Format("Images.{0}.png", name);
				// This overload scopes the name by the type's namespace, so the lookup is for the
				// PNG under that namespace's Images folder.
				Stream stream = GetType().Assembly.GetManifestResourceStream(GetType(), name);
				if (stream != null)
					image = Image.FromStream(stream);
			}

			if (image != null)
				actionPanel.BackgroundImage = image;

			// Default Text
			if (mode == EditMode.New)
				this.Text = LocalizationManager.GetString("NewAction", "New Action");
			else
				this.Text = LocalizationManager.GetString("EditAction", "Edit Action");

			// Subscribed last, so picker changes made while the form is being set up never mark it
			// as modified.
			colorPicker.ApplySelectedColor += SetActiveButtonColor;
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		#region Designer
		private IContainer components;
		private Panel actionPanel;
		private ImageRadioButton morphRadioButton;
		private ImageRadioButton pulseRadioButton;
		private ImageRadioButton setClrRadioButton;
		private MaskImageButton firstMorphColor;
		private MaskImageButton secondMorphColor;
		private MaskImageButton pulseColor;
		private MaskImageButton staticColor;
		private PictureBox pictureBox1;
		private ColorPicker colorPicker;
		private ImageButtonControl Accept_imageButtonControl;
		private ImageButtonControl Cancel_imageButtonControl1;


		/// <summary>
		/// The checked morph radio and the white colour buttons set here are the starting state
		/// that New mode relies on.
		/// </summary>
		private void InitializeComponent()
		{
			ComponentResourceManager resources = new ComponentResourceManager(typeof(ActionForm));
			this.actionPanel = new System.Windows.Forms.Panel();
			this.staticColor = new GarriVel.AlienLights.MaskImageButton();
			this.pulseColor = new GarriVel.AlienLights.MaskImageButton();
			this.secondMorphColor = new GarriVel.AlienLights.MaskImageButton();
			this.firstMorphColor = new GarriVel.AlienLights.MaskImageButton();
			this.setClrRadioButton = new GarriVel.AlienLights.ImageRadioButton();
			this.pulseRadioButton = new GarriVel.AlienLights.ImageRadioButton();
			this.morphRadioButton = new GarriVel.AlienLights.ImageRadioButton();
			this.pictureBox1 = new System.Windows.Forms.PictureBox();
			this.colorPicker = new GarriVel.AlienLights.ColorPicker();
			this.Accept_imageButtonControl = new GarriVel.AlienLights.ImageButtonControl();
			this.Cancel_imageButtonControl1 = new GarriVel.AlienLights.ImageButtonControl();
			((System.ComponentModel.ISupportInitialize)(this.LeftTopBar_pictureBox)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.RightTopBar_pictureBox)).BeginInit();
			this.actionPanel.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
			this.SuspendLayout();
			// 
			// RightTopBar_pictureBox
			// 
			this.RightTopBar_pictureBox.Location = new System.Drawing.Point(377, 0);
			// 
			// CenterTopBar_panel
			// 
			this.CenterTopBar_panel.Size = new System.Drawing.Size(366, 22);
			// 
			// Close_imageButtonControl
			// 
			this.Close_imageButtonControl.Location = new System.Drawing.Point(370, 3);
			// 
			// actionPanel
			// 
			this.actionPanel.BackColor = System.Drawing.Color.Transparent;
			this.actionPanel.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("actionPanel.BackgroundImage")));
			this.actionPanel.Controls.Add(this.staticColor);
			this.actionPanel.Controls.Add(this.pulseColor);
			this.actionPanel.Controls.Add(this.secondMorphColor);
			this.actionPanel.Controls.Add(this.firstMorphColor);
			this.actionPanel.Controls.Add(this.setClrRadioButton);
			this.actionPanel.Controls.Add(this.pulseRadioButton);
			this.actionPanel.Controls.Add(this.morphRadioButton);
			this.actionPanel.Location = new System.Drawing.Point(11, 32);
			this.actionPanel.Name = "actionPanel";
			this.actionPanel.Size = new System.Drawing.Size(192, 217);
			this.actionPanel.TabIndex = 1;
			// 
			// staticColor
			// 
			this.staticColor.BackColor = System.Drawing.Color.Transparent;
			this.staticColor.Color = System.Drawing.Color.White;
			this.staticColor.DisabledColor = System.Drawing.Color.Gray;
			this.staticColor.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Bold);
			this.staticColor.Location = new System.Drawing.Point(80, 167);
			this.staticColor.MaskImage = ((System.Drawing.Image)(resources.GetObject("staticColor.MaskImage")));
			this.staticColor.Name = "staticColor";
			this.staticColor.NormalImage = ((System.Drawing.Image)(resources.GetObject("staticColor.NormalImage")));
			this.staticColor.SelectedImage = ((System.Drawing.Image)(resources.GetObject("staticColor.SelectedImage")));
			this.staticColor.Size = new System.Drawing.Size(92, 38);
			this.staticColor.TabIndex = 13;
			this.staticColor.Click += new System.EventHandler(this.staticColor_Click);
			// 
			// pulseColor
			// 
			this.pulseColor.BackColor = System.Drawing.Color.Transparent;
			this.pulseColor.Color = System.Drawing.Color.White;
			this.pulseColor.DisabledColor = System.Drawing.Color.Gray;
			this.pulseColor.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Bold);
			this.pulseColor.Location = new System.Drawing.Point(131, 93);
			this.pulseColor.MaskImage = ((System.Drawing.Image)(resources.GetObject("pulseColor.MaskImage")));
			this.pulseColor.Name = "pulseColor";
			this.pulseColor.NormalImage = ((System.Drawing.Image)(resources.GetObject("pulseColor.NormalImage")));
			this.pulseColor.SelectedImage = ((System.Drawing.Image)(resources.GetObject("pulseColor.SelectedImage")));
			this.pulseColor.Size = new System.Drawing.Size(42, 26);
			this.pulseColor.TabIndex = 12;
			this.pulseColor.Click += new System.EventHandler(this.pulseColor_Click);
			// 
			// secondMorphColor
			// 
			this.secondMorphColor.BackColor = System.Drawing.Color.Transparent;
			this.secondMorphColor.Color = System.Drawing.Color.White;
			this.secondMorphColor.DisabledColor = System.Drawing.Color.Gray;
			this.secondMorphColor.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Bold);
			this.secondMorphColor.Location = new System.Drawing.Point(131, 12);
			this.secondMorphColor.MaskImage = ((System.Drawing.Image)(resources.GetObject("secondMorphColor.MaskImage")));
			this.secondMorphColor.Name = "secondMorphColor";
			this.secondMorphColor.NormalImage = ((System.Drawing.Image)(resources.GetObject("secondMorphColor.NormalImage")));
			this.secondMorphColor.SelectedImage = ((System.Drawing.Image)(resources.GetObject("secondMorphColor.SelectedImage")));
			this.secondMorphColor.Size = new System.Drawing.Size(42, 26);
			this.secondMorphColor.TabIndex = 11;
			this.secondMorphColor.Click += new System.EventHandler(this.secondMorphColor_Click);
			// 
			// firstMorphColor
			// 
			this.firstMorphColor.BackColor = System.Drawing.Color.Transparent;
			this.firstMorphColor.Color = System.Drawing.Color.White;
			this.firstMorphColor.DisabledColor = System.Drawing.Color.Gray;
			this.firstMorphColor.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Bold);
			this.firstMorphColor.Location = new System.Drawing.Point(82, 12);
			this.firstMorphColor.MaskImage = ((System.Drawing.Image)(resources.GetObject("firstMorphColor.MaskImage")));
			this.firstMorphColor.Name = "firstMorphColor";
			this.firstMorphColor.NormalImage = ((System.Drawing.Image)(resources.GetObject("firstMorphColor.NormalImage")));
			this.firstMorphColor.SelectedImage = ((System.Drawing.Image)(resources.GetObject("firstMorphColor.SelectedImage")));
			this.firstMorphColor.Size = new System.Drawing.Size(42, 26);
			this.firstMorphColor.TabIndex = 10;
			this.firstMorphColor.Click += new System.EventHandler(this.firstMorphColor_Click);
			// 
			// setClrRadioButton
			// 
			this.setClrRadioButton.CheckedImage = ((System.Drawing.Image)(resources.GetObject("setClrRadioButton.CheckedImage")));
			this.setClrRadioButton.Location = new System.Drawing.Point(12, 178);
			this.setClrRadioButton.Name = "setClrRadioButton";
			this.setClrRadioButton.NormalImage = ((System.Drawing.Image)(resources.GetObject("setClrRadioButton.NormalImage")));
			this.setClrRadioButton.Size = new System.Drawing.Size(15, 15);
			this.setClrRadioButton.TabIndex = 9;
			this.setClrRadioButton.Text = "imageRadioButton7";
			this.setClrRadioButton.Click += new System.EventHandler(this.setClrRadioButton_Click);
			// 
			// pulseRadioButton
			// 
			this.pulseRadioButton.CheckedImage = ((System.Drawing.Image)(resources.GetObject("pulseRadioButton.CheckedImage")));
			this.pulseRadioButton.Location = new System.Drawing.Point(12, 97);
			this.pulseRadioButton.Name = "pulseRadioButton";
			this.pulseRadioButton.NormalImage = ((System.Drawing.Image)(resources.GetObject("pulseRadioButton.NormalImage")));
			this.pulseRadioButton.Size = new System.Drawing.Size(15, 15);
			this.pulseRadioButton.TabIndex = 8;
			this.pulseRadioButton.Text = "imageRadioButton4";
			this.pulseRadioButton.Click += new System.EventHandler(this.pulseRadioButton_Click);
			// 
			// morphRadioButton
			// 
			this.morphRadioButton.Checked = true;
			this.morphRadioButton.CheckedImage = ((System.Drawing.Image)(resources.GetObject("morphRadioButton.CheckedImage")));
			this.morphRadioButton.Location = new System.Drawing.Point(12, 17);
			this.morphRadioButton.Name = "morphRadioButton";
			this.morphRadioButton.NormalImage = ((System.Drawing.Image)(resources.GetObject("morphRadioButton.NormalImage")));
			this.morphRadioButton.Size = new System.Drawing.Size(15, 15);
			this.morphRadioButton.TabIndex = 7;
			this.morphRadioButton.TabStop = true;
			this.morphRadioButton.Text = "imageRadioButton1";
			this.morphRadioButton.Click += new System.EventHandler(this.morphRadioButton_Click);
			// 
			// pictureBox1
			// 
			this.pictureBox1.Location = new System.Drawing.Point(0, 0);
			this.pictureBox1.Name = "pictureBox1";
			this.pictureBox1.Size = new System.Drawing.Size(918, 22);
			this.pictureBox1.TabIndex = 8;
			this.pictureBox1.TabStop = false;
			// 
			// colorPicker
			// 
			this.colorPicker.BackColor = System.Drawing.Color.Transparent;
			this.colorPicker.Location = new System.Drawing.Point(208, 32);
			this.colorPicker.Name = "colorPicker";
			this.colorPicker.SelectedColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(255)))), ((int)(((byte)(255)))));
			this.colorPicker.Size = new System.Drawing.Size(175, 264);
			this.colorPicker.TabIndex = 9;
			// 
			// Accept_imageButtonControl
			// 
			this.Accept_imageButtonControl.BackColor = System.Drawing.Color.Transparent;
			this.Accept_imageButtonControl.ButtonText = "Ok";
			this.Accept_imageButtonControl.DisabledColor = System.Drawing.Color.Gray;
			this.Accept_imageButtonControl.Font = new System.Drawing.Font("Myriad Web Pro", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.Accept_imageButtonControl.HoverImage = global::GarriVel.AlienLights.Properties.Resources.Gray_Button_MO;
			this.Accept_imageButtonControl.Location = new System.Drawing.Point(11, 254);
			this.Accept_imageButtonControl.Name = "Accept_imageButtonControl";
			this.Accept_imageButtonControl.NormalImage = global::GarriVel.AlienLights.Properties.Resources.Gray_Button_Up;
			this.Accept_imageButtonControl.PressedImage = global::GarriVel.AlienLights.Properties.Resources.Gray_Button_Down;
			this.Accept_imageButtonControl.Size = new System.Drawing.Size(101, 35);
			this.Accept_imageButtonControl.TabIndex = 10;
			this.Accept_imageButtonControl.Click += new System.EventHandler(this.Accept_imageButtonControl_Click);
			// 
			// Cancel_imageButtonControl1
			// 
			this.Cancel_imageButtonControl1.BackColor = System.Drawing.Color.Transparent;
			this.Cancel_imageButtonControl1.ButtonText = "Cancel";
			this.Cancel_imageButtonControl1.DisabledColor = System.Drawing.Color.Gray;
			this.Cancel_imageButtonControl1.Font = new System.Drawing.Font("Myriad Web Pro", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.Cancel_imageButtonControl1.HoverImage = global::GarriVel.AlienLights.Properties.Resources.Gray_Button_MO;
			this.Cancel_imageButtonControl1.Location = new System.Drawing.Point(112, 254);
			this.Cancel_imageButtonControl1.Name = "Cancel_imageButtonControl1";
			this.Cancel_imageButtonControl1.NormalImage = global::GarriVel.AlienLights.Properties.Resources.Gray_Button_Up;
			this.Cancel_imageButtonControl1.PressedImage = global::GarriVel.AlienLights.Properties.Resources.Gray_Button_Down;
			this.Cancel_imageButtonControl1.Size = new System.Drawing.Size(101, 35);
			this.Cancel_imageButtonControl1.TabIndex = 11;
			this.Cancel_imageButtonControl1.Click += new System.EventHandler(this.Cancel_imageButtonControl1_Click);
			// 
			// ActionForm
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("$this.BackgroundImage")));
			this.ClientSize = new System.Drawing.Size(388, 300);
			this.Controls.Add(this.Cancel_imageButtonControl1);
			this.Controls.Add(this.colorPicker);
			this.Controls.Add(this.pictureBox1);
			this.Controls.Add(this.actionPanel);
			this.Controls.Add(this.Accept_imageButtonControl);
			this.KeyPreview = true;
			this.Name = "ActionForm";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "ActionForm";
			this.KeyUp += new System.Windows.Forms.KeyEventHandler(this.ActionForm_KeyUp);
			this.Controls.SetChildIndex(this.Accept_imageButtonControl, 0);
			this.Controls.SetChildIndex(this.actionPanel, 0);
			this.Controls.SetChildIndex(this.pictureBox1, 0);
			this.Controls.SetChildIndex(this.colorPicker, 0);
			this.Controls.SetChildIndex(this.Cancel_imageButtonControl1, 0);
			this.Controls.SetChildIndex(this.LeftTopBar_pictureBox, 0);
			this.Controls.SetChildIndex(this.RightTopBar_pictureBox, 0);
			this.Controls.SetChildIndex(this.CenterTopBar_panel, 0);
			this.Controls.SetChildIndex(this.Close_imageButtonControl, 0);
			((System.ComponentModel.ISupportInitialize)(this.LeftTopBar_pictureBox)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.RightTopBar_pictureBox)).EndInit();
			this.actionPanel.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion



		/// <summary>
		/// Handle the Ok button
		/// </summary>
		void Accept_imageButtonControl_Click(object sender, EventArgs e)
		{
			AcceptButtonClick();
		}

		/// <summary>
		/// Handle the Cancel button
		/// </summary>
		void Cancel_imageButtonControl1_Click(object sender, EventArgs e)
		{
			CancelButtonClick();
		}

		/// <summary>
		/// Handle the imageRadioButton1
		/// </summary>
		void morphRadioButton_Click(object sender, EventArgs e)
		{
			// Same as clicking the first morph colour: from another type it takes the picker
			// colour, and within morph it keeps the first button's colour.
			SetMorphRadionButton(ColorToAffect.First);
		}

		/// <summary>
		/// Handle the imageRadioButton4
		/// </summary>
		void pulseRadioButton_Click(object sender, EventArgs e)
		{
			SetPulseRadionButton();
		}

		/// <summary>
		/// Handle the imageRadioButton7
		/// </summary>
		void setClrRadioButton_Click(object sender, EventArgs e)
		{
			SetColorRadionButton();
		}

		/// <summary>
		/// Handle first morph color
		/// </summary>
		void firstMorphColor_Click(object sender, EventArgs e)
		{
			SetMorphRadionButton(ColorToAffect.First);
		}

		/// <summary>
		/// Handle second morph color
		/// </summary>
		void secondMorphColor_Click(object sender, EventArgs e)
		{
			SetMorphRadionButton(ColorToAffect.Second);
		}

		/// <summary>
		/// Handle pulse color
		/// </summary>
		void pulseColor_Click(object sender, EventArgs e)
		{
			SetPulseRadionButton();
		}

		/// <summary>
		/// Handle static color
		/// </summary>
		void staticColor_Click(object sender, EventArgs e)
		{
			SetColorRadionButton();
		}

		/// <summary>
		/// Event handler on select color under the color picker
		/// </summary>
		void SetActiveButtonColor(object sender, SelectedColorEventArgs e)
		{
			// Guards the case where SetAction selected no button because the stored type matched
			// none of its cases.
			if (activeButton != null)
			{
				activeButton.Color = e.RGB.ToColor();
				activeButton.Invalidate();
				// From here on, switching action type carries the picker colour over instead of
				// reloading the stored colours.
				m_bModified = true;
			}
		}

		void ActionForm_KeyUp(object sender, KeyEventArgs e)
		{
			ProcessKeyUp(e.KeyCode);
		}

		protected override void SetRegion()
		{
			this.Region = CreateFormRegion(this);
		}

		protected override void SetCorrectLanguage()
		{
			Accept_imageButtonControl.ButtonText = LocalizationManager.GetString("Ok", "Ok");
			Cancel_imageButtonControl1.ButtonText = LocalizationManager.GetString("Cancel", "Cancel");
		}


		void SetButtonActive(MaskImageButton button)
		{
			// Only one colour button is selected at a time; the previous one is cleared first.
			if (activeButton != null)
				activeButton.Selected = false;
			activeButton = button;
			activeButton.Selected = true;
			activeButton.Invalidate();
		}

		/// <summary>
		/// Set the action type
		/// </summary>
		void SetAction()
		{
			// There is no default case, so an unknown type leaves the designer defaults and no
			// active button.
			switch (action.Type)
			{
				case Action.ActionType.Morph:
					SetMorphRadionButton(ColorToAffect.All);
					break;
				case Action.ActionType.Pulse:
					SetPulseRadionButton();
					break;
				case Action.ActionType.SetColor:
					SetColorRadionButton();
					break;
			}
		}

		/// <summary>
		/// Set the first or second color to display
		/// </summary>
		void SetMorphRadionButton(ColorToAffect colorToSet)
		{
			// Before any edit, a stored colour whose RGB is zero (alpha ignored by the 0x00FFFFFF
			// mask) is shown as white, because black is refused on Ok. After an edit, the current
			// picker colour is carried over from another action type, and a morph colour keeps its own.
			Color color = Color.White;
			switch (colorToSet)
			{
				case ColorToAffect.All:
					color = Color.FromArgb(action.Color1);
					// Example: Color1 = 0xFF000000 is taken as black and shows white; 0xFF102030
					// is kept.
					color = (m_bModified == false) ? ((action.Color1 & 0x00FFFFFF) == 0) ? Color.White : color : colorPicker.SelectedColor;
					firstMorphColor.Color = color;
					color = Color.FromArgb(action.Color2);
					color = (m_bModified == false) ? ((action.Color2 & 0x00FFFFFF) == 0) ? Color.White : color : colorPicker.SelectedColor;
					secondMorphColor.Color = color;
					// Whole-morph setup ends with the first colour active in the picker.
					colorPicker.SelectedColor = firstMorphColor.Color;
					SetButtonActive(firstMorphColor);
					break;
				case ColorToAffect.First:
					color = Color.FromArgb(action.Color1);
					// When modified, the morph radio's current state tells a switch from another
					// type apart from moving between the two morph buttons. Example: edit pulse to
					// red, then click the first morph button, and the first morph colour becomes
					// red. Click the second morph button, and it keeps its own colour.
					color = (m_bModified == false) ? ((action.Color1 & 0x00FFFFFF) == 0) ? Color.White : color : morphRadioButton.Checked ? firstMorphColor.Color : colorPicker.SelectedColor;
					firstMorphColor.Color = color;
					colorPicker.SelectedColor = firstMorphColor.Color;
					SetButtonActive(firstMorphColor);
					break;
				case ColorToAffect.Second:
					color = Color.FromArgb(action.Color2);
					color = (m_bModified == false) ? ((action.Color2 & 0x00FFFFFF) == 0) ? Color.White : color : morphRadioButton.Checked ? secondMorphColor.Color : colorPicker.SelectedColor;
					secondMorphColor.Color = color;
					colorPicker.SelectedColor = secondMorphColor.Color;
					SetButtonActive(secondMorphColor);
					break;
			}
			// Checked only after the colours are chosen, because the First and Second branches
			// read its old value; setting it earlier would make them always keep the button's
			// colour.
			morphRadioButton.Checked = true;
		}

		/// <summary>
		/// set the pulse button
		/// </summary>
		void SetPulseRadionButton()
		{
			// Pulse keeps its colour in Color1, so a morph's first colour is what appears here
			// when the type is switched before any edit.
			Color color = Color.FromArgb(action.Color1);
			color = (m_bModified == false) ? ((action.Color1 & 0x00FFFFFF) == 0) ? Color.White : color : colorPicker.SelectedColor;

			pulseColor.Color = color;
			colorPicker.SelectedColor = color;
			SetButtonActive(pulseColor);
			pulseRadioButton.Checked = true;
		}

		/// <summary>
		/// Handle static color
		/// </summary>
		void SetColorRadionButton()
		{
			// Static colour also reads Color1, with the same rule: white for a zero RGB, or the
			// picker colour after an edit.
			Color color = Color.FromArgb(action.Color1);
			color = (m_bModified == false) ? ((action.Color1 & 0x00FFFFFF) == 0) ? Color.White : color : colorPicker.SelectedColor;
			staticColor.Color = color;
			colorPicker.SelectedColor = color;
			SetButtonActive(staticColor);
			setClrRadioButton.Checked = true;
		}

		void AcceptButtonClick()
		{
			// Black is compared on the full ARGB value, so only opaque black is refused.
			bool validAction = false;
			if (morphRadioButton.Checked)
			{
				// Both colours must pass. Example: a first colour of opaque black, ARGB
				// 0xFF000000, fails the check even if the second colour is fine.
				if (firstMorphColor.Color.ToArgb() != Color.Black.ToArgb() && secondMorphColor.Color.ToArgb() != Color.Black.ToArgb())
				{
					action.Type = Action.ActionType.Morph;
					action.Color1 = firstMorphColor.Color.ToArgb();
					action.Color2 = secondMorphColor.Color.ToArgb();
					// Every accepted morph or pulse is saved with Fast motion, whatever was stored
					// before.
					action.Motion = Action.MotionType.Fast;
					validAction = true;
				}
			}
			else if (pulseRadioButton.Checked)
			{
				if (pulseColor.Color.ToArgb() != Color.Black.ToArgb())
				{
					action.Type = Action.ActionType.Pulse;
					action.Color1 = pulseColor.Color.ToArgb();
					// Pulse and static colour store black as the unused second colour.
					action.Color2 = Color.Black.ToArgb();
					action.Motion = Action.MotionType.Fast;
					validAction = true;
				}
			}
			else if (setClrRadioButton.Checked)
			{
				if (staticColor.Color.ToArgb() != Color.Black.ToArgb())
				{
					action.Type = Action.ActionType.SetColor;
					// Static colour is the only type saved with NoMotion; morph and pulse get
					// Fast.
					action.Motion = Action.MotionType.NoMotion;
					action.Color1 = staticColor.Color.ToArgb();
					action.Color2 = Color.Black.ToArgb();
					validAction = true;
				}
			}
			// Every write to the action happens inside a branch that passed its check, so a
			// refused Ok leaves the caller's action unchanged and the dialog open.
			if (validAction)
			{
				DialogResult = DialogResult.OK;
				Close();
			}
			else
				MsgBox.Show("The color selected for the defined action cannot be black.\r\nPlease check that brightness value is greater than 1.");
		}

		void CancelButtonClick()
		{
			// DialogResult is set before Close so a modal caller sees Cancel; the action was never
			// written to.
			DialogResult = DialogResult.Cancel;
			Close();
		}

		void ProcessKeyUp(Keys key)
		{
			// Handled on KeyUp through KeyPreview, so Enter and Escape reach the form even when a
			// child control has focus.
			if (key == Keys.Escape || key == Keys.Return)
			{
				// Return goes through the same black check as the Ok button; Escape is the same as
				// Cancel.
				if (key == Keys.Return)
					AcceptButtonClick();
				else
					CancelButtonClick();
			}
		}

	}
}
