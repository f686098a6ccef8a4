/*
 * Shows a modal message dialog through static Show overloads, each of which builds a nested dialog
 * form, runs ShowDialog and disposes the form on return. The form's constructors chain from the
 * parameterless one, which loads localized default text and four embedded icons. The message
 * constructor sizes the window to the text, the title constructor sets the caption, and the
 * buttons-and-icon constructor relabels the buttons and picks an icon. The accept and cancel
 * overrides turn those button layouts into Retry, Yes or No results, or defer to the base dialog.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Reflection;
using System.IO;
using System.Windows.Forms;


namespace GarriVel.AlienLights
{
	/// <summary>
	/// Summary description for MessageBox.
	/// </summary>
	public class MsgBox
	{

        private class MsgBoxDesigner : BaseDialogForm
        {
            #region Constants

            /// <summary>
            /// The maximum is the wrap width used to measure the message; DELTA is the margin added
            /// to the measured size when the window grows.
            /// </summary>
            private const int MAX_LABEL_WITH = 360;
            private const int MIN_LABEL_WITH = 210;
            private const int DELTA = 72;

            #endregion

            private System.Windows.Forms.PictureBox Icon_pictureBox;
            private System.Windows.Forms.Label Message_label;

            private System.ComponentModel.IContainer components = null;

            private MsgBoxButtons _Buttons = MsgBoxButtons.Ok;
            /// <summary>
            /// Indexed by the integer value of MsgBoxIcon, filled in load order: stop, warning,
            /// information, question. A slot stays null when its resource is absent.
            /// </summary>
            private Image[] _IconsArray = new Image[ 4];

            #region Constructor & Destructor

            public MsgBoxDesigner()
            {
                InitializeComponent();

				LocalizationManager.SetCulture(ApplicationSettings.Language);
				this.Message_label.Text = LocalizationManager.GetString("UnknowError", "Unknow error");
				this.Text = LocalizationManager.GetString("EditorName", "Cyberel AlienFX Editor");
        
                this.ShowCancel = false;

                Assembly assembly = Assembly.GetExecutingAssembly();
                // Any failure while reading the icons is swallowed and leaves the remaining slots
                // null, so the dialog still opens, just without an image.
                try
                {
                    Stream stream = assembly.GetManifestResourceStream(this.GetType(), "Images.Stop.png");
                    if (stream != null)
                        _IconsArray[0] = Image.FromStream(stream);
                    
                    stream = assembly.GetManifestResourceStream(this.GetType(), "Images.Warning.png");
                    if (stream != null)
                        _IconsArray[1] = Image.FromStream(stream);
                    
                    stream = assembly.GetManifestResourceStream(this.GetType(), "Images.Information.png");
                    if (stream != null)
                        _IconsArray[2] = Image.FromStream(stream);
                    
                    stream = assembly.GetManifestResourceStream(this.GetType(), "Images.Question.png");
                    if (stream != null)
                        _IconsArray[3] = Image.FromStream(stream);
                }
                catch
                {}
        
                // Defaults to the first icon until the buttons-and-icon constructor replaces it.
                Icon_pictureBox.Image = _IconsArray[0];
                this.TopMost = true;
            }

            public MsgBoxDesigner( string message) : this()
            {
                // Measures the message on a temporary Graphics that is disposed at once, wrapping
                // at MAX_LABEL_WITH.
                Graphics gr = this.CreateGraphics();

                SizeF size = gr.MeasureString(message, Message_label.Font, MAX_LABEL_WITH);
                gr.Dispose();

                Size messageSize = new Size((int)Math.Ceiling( size.Width), (int)Math.Ceiling(size.Height));

                // The width grows only for text wider than 210. A 300×30 measurement gives a width
                // of 300+72=372 and keeps the height, since 30 is below the label's designer
                // height of 48. A 100×60 measurement keeps the width and sets the height to
                // 60+72=132.
                if (messageSize.Width > MIN_LABEL_WITH)
                    this.Width = messageSize.Width + DELTA;
                
                if (Message_label.Height < messageSize.Height)
                    this.Height = messageSize.Height + DELTA;

                // The text is set after sizing; the label is anchored on all sides, so it
                // stretches with the form.
                Message_label.Text = message;
            }

            public MsgBoxDesigner( string message, string title) : this(message)
            {
                this.Text = title;
            }

            public MsgBoxDesigner( string message, string title, MsgBoxButtons buttons, MsgBoxIcon icon) : this(message, title)
            {
                // Stored for the click overrides below, which switch on it.
                _Buttons = buttons;
                switch( _Buttons)
                {
                    case MsgBoxButtons.Ok:
                        this.ShowCancel = false;
                        break;

                    case MsgBoxButtons.OkCancel:
                        this.ShowCancel = true;
                        break;

                    // Only the accept caption changes here; the cancel button keeps its base
                    // label.
                    case MsgBoxButtons.RetryCancel:
                        Accept_imageButtonControl.ButtonText = LocalizationManager.GetString("Retry", "Retry");
                        this.ShowCancel = true;
                        break;

                    case MsgBoxButtons.YesNo:
                        Accept_imageButtonControl.ButtonText = LocalizationManager.GetString("Yes", "Yes");
                        Cancel_imageButtonControl.ButtonText = LocalizationManager.GetString("No", "No");
                        this.ShowCancel = true;
                        break;
                }
                // The integer value of icon must lie in 0–3, the array's range; any other value
                // throws.
                Icon_pictureBox.Image = _IconsArray[(int)icon];
            }

            /// <summary>
            /// Passes an empty title to the chained constructor, then overwrites it with the
            /// localized editor name.
            /// </summary>
            public MsgBoxDesigner( string message, MsgBoxButtons buttons, MsgBoxIcon icon) : this( message, "", buttons, icon)
            {
				this.Text = LocalizationManager.GetString("EditorName", "Cyberel AlienFX Editor");
            }

            protected override void Dispose( bool disposing )
            {
                if( disposing )
                {
                    if (components != null) 
                    {
                        components.Dispose();
                    }
                    // The icons loaded in the constructor belong to this form and are released
                    // with it; null slots are skipped.
                    foreach (Image icon in _IconsArray)
                        icon?.Dispose();
                }
                base.Dispose(disposing);
            }
        
            #endregion

            #region Designer generated code

            /// <summary>
            /// Required method for Designer support - do not modify 
            /// the contents of this method with the code editor.
            /// </summary>
            private void InitializeComponent()
            {
                this.Icon_pictureBox = new System.Windows.Forms.PictureBox();
                this.Message_label = new System.Windows.Forms.Label();
                this.SuspendLayout();
                // 
                // Cancel_imageButtonControl
                // 
                this.Cancel_imageButtonControl.Location = new System.Drawing.Point(201, 83);
                this.Cancel_imageButtonControl.Name = "Cancel_imageButtonControl";
                // 
                // Accept_imageButtonControl
                // 
                this.Accept_imageButtonControl.Location = new System.Drawing.Point(120, 83);
                this.Accept_imageButtonControl.Name = "Accept_imageButtonControl";
                // 
                // LeftTopBar_pictureBox
                // 
                this.LeftTopBar_pictureBox.Name = "LeftTopBar_pictureBox";
                // 
                // RightTopBar_pictureBox
                // 
                this.RightTopBar_pictureBox.Location = new System.Drawing.Point(271, 0);
                this.RightTopBar_pictureBox.Name = "RightTopBar_pictureBox";
                // 
                // CenterTopBar_panel
                // 
                this.CenterTopBar_panel.Name = "CenterTopBar_panel";
                this.CenterTopBar_panel.Size = new System.Drawing.Size(260, 22);
                // 
                // Close_imageButtonControl
                // 
                this.Close_imageButtonControl.Location = new System.Drawing.Point(264, 3);
                this.Close_imageButtonControl.Name = "Close_imageButtonControl";
                // 
                // Icon_pictureBox  
                // 
                this.Icon_pictureBox.Location = new System.Drawing.Point(8, 32);
                this.Icon_pictureBox.Name = "Icon_pictureBox";
                this.Icon_pictureBox.Size = new System.Drawing.Size(48, 48);
                this.Icon_pictureBox.TabIndex = 17;
                this.Icon_pictureBox.TabStop = false;
                // 
                // Message_label
                // 
                this.Message_label.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
                    | System.Windows.Forms.AnchorStyles.Left) 
                    | System.Windows.Forms.AnchorStyles.Right));
                this.Message_label.Location = new System.Drawing.Point(64, 32);
                this.Message_label.Name = "Message_label";
                this.Message_label.Size = new System.Drawing.Size(210, 48);
                this.Message_label.TabIndex = 18;
                this.Message_label.Text = "Unknow error";
                this.Message_label.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
                // 
                // MsgBox
                // 
                this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
                this.ClientSize = new System.Drawing.Size(282, 120);
                this.Controls.Add(this.Message_label);
                this.Controls.Add(this.Icon_pictureBox);
                this.Name = "MsgBox";
                this.Text = "Cyberel AlienFX Editor";
                this.Controls.SetChildIndex(this.Icon_pictureBox, 0);
                this.Controls.SetChildIndex(this.Message_label, 0);
                this.Controls.SetChildIndex(this.LeftTopBar_pictureBox, 0);
                this.Controls.SetChildIndex(this.RightTopBar_pictureBox, 0);
                this.Controls.SetChildIndex(this.CenterTopBar_panel, 0);
                this.Controls.SetChildIndex(this.Cancel_imageButtonControl, 0);
                this.Controls.SetChildIndex(this.Accept_imageButtonControl, 0);
                this.Controls.SetChildIndex(this.Close_imageButtonControl, 0);
                this.ResumeLayout(false);

            }
            #endregion

            #region Private Methods

            /// <summary>
            /// For Retry and Yes, _CloseProcessed and the result are set before Close, so
            /// ShowDialog returns that result. Ok and OkCancel keep the base accept behaviour.
            /// </summary>
            protected override void AcceptButtonClick()
            {
                switch( _Buttons)
                {
                    case MsgBoxButtons.Ok:
                    case MsgBoxButtons.OkCancel:
                        base.AcceptButtonClick();
                        break;

                    case MsgBoxButtons.RetryCancel:
                        _CloseProcessed = true;
                        this.DialogResult = DialogResult.Retry;
                        Close();
                        break;
                    
                    case MsgBoxButtons.YesNo:
                        _CloseProcessed = true;
                        this.DialogResult = DialogResult.Yes;
                        Close();
                        break;
                }
            }
            
            /// <summary>
            /// There is no case for Ok alone, so a cancel click then does nothing; the cancel
            /// button is hidden in that layout anyway.
            /// </summary>
            protected override void CancelButtonClick()
            {
                switch( _Buttons)
                {
                    case MsgBoxButtons.OkCancel:
                    case MsgBoxButtons.RetryCancel:
                        base.CancelButtonClick();
                        break;
                                                
                    case MsgBoxButtons.YesNo:
                        _CloseProcessed = true;
                        this.DialogResult = DialogResult.No;
                        Close();
                        break;
                }
            }
            #endregion

            #region Protected Methods

            /// <summary>
            /// Shapes the window with the shared BaseForm region helper.
            /// </summary>
            protected override void SetRegion()
            {
                this.Region = BaseForm.CreateFormRegion( this);
            }
            #endregion
        }


        #region Member Methods

		/// <summary>
		/// The using declaration disposes the form, and with it the icons, after ShowDialog
		/// returns.
		/// </summary>
		public static DialogResult Show( string message)
		{
            using MsgBoxDesigner msg = new MsgBoxDesigner(message);
			return msg.ShowDialog();
		}
		
        public static DialogResult Show( string message, string title)
        {
            using MsgBoxDesigner msg = new MsgBoxDesigner( message, title);
            return msg.ShowDialog();
        }

        public static DialogResult Show( string message, string title, MsgBoxButtons buttons, MsgBoxIcon icon)
        {
            using MsgBoxDesigner msg = new MsgBoxDesigner( message, title, buttons, icon);
            return msg.ShowDialog();
        } 

        /// <summary>
        /// Uses the localized editor name as the caption.
        /// </summary>
        public static DialogResult Show( string message, MsgBoxButtons buttons, MsgBoxIcon icon)
        {
            using MsgBoxDesigner msg = new MsgBoxDesigner( message, buttons, icon);
            return msg.ShowDialog();
        }
        #endregion
    }
}
