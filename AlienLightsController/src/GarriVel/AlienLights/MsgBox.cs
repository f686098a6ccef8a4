/*
 * Static Show overloads build a private dialog form, show it modally and return its DialogResult,
 * disposing it afterwards. The dialog's constructors chain from the fewest arguments up. The
 * parameterless one sets the culture, default texts and four embedded icons. The message
 * constructor sizes the form to the measured text. Later ones set the title, then button captions
 * and the icon. Accept and cancel clicks are mapped to a DialogResult according to the button set
 * chosen.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Reflection;
using System.ComponentModel;

namespace GarriVel.AlienLights
{
	public class MsgBox
	{
		private class MsgBoxDesigner : BaseDialogForm
		{
			#region Constants
			/// <summary>
			/// Measured text wraps at 360 pixels; a width over 210 sets the form to text width plus
			/// 72, so 300 gives 372.
			/// </summary>
			private const int MAX_LABEL_WITH = 360;
			private const int MIN_LABEL_WITH = 210;
			private const int DELTA = 72;
			#endregion

			#region Controls
			private System.Windows.Forms.PictureBox Icon_pictureBox;
			private System.Windows.Forms.Label Message_label;
			private System.ComponentModel.IContainer components = null;
			#endregion

			#region Private properties
			private MsgBoxButtons _Buttons = MsgBoxButtons.Ok;
			/// <summary>
			/// Slots hold Stop, Warning, Information and Question in that order; (int)icon indexes
			/// this array, so it must be 0–3. A slot stays null when its resource is missing.
			/// </summary>
			private System.Drawing.Image[] _IconsArray = new System.Drawing.Image[4];
			#endregion

			#region Public Methods
			public MsgBoxDesigner() : base()
			{
				InitializeComponent();

				// Culture must be set before any GetString call below returns localized text.
				LocalizationManager.SetCulture(ApplicationSettings.Language );

				Message_label.Text = LocalizationManager.GetString("UnknowError", "Unknow error");

				this.Text = LocalizationManager.GetString("EditorName", "Cyberel AlienFX Editor"); 

				ShowCancel = false;
 
				Assembly Assem = Assembly.GetExecutingAssembly();
				// A failure while loading leaves the remaining slots null, so the picture box
				// shows no image rather than the dialog failing.
				try
				{
					System.IO.Stream Resources = Assem.GetManifestResourceStream( this.GetType(), "Images.Stop.png" );
					if ( Resources != null )
						_IconsArray[0] = System.Drawing.Image.FromStream( Resources );

					Resources = Assem.GetManifestResourceStream( this.GetType(), "Images.Warning.png" );
					if ( Resources != null )
						_IconsArray[1] = System.Drawing.Image.FromStream( Resources );

					Resources = Assem.GetManifestResourceStream( this.GetType(), "Images.Information.png" );
					if ( Resources != null )
						_IconsArray[2] = System.Drawing.Image.FromStream( Resources );

					Resources = Assem.GetManifestResourceStream( this.GetType(), "Images.Question.png" );
					if ( Resources != null )
						_IconsArray[3] = System.Drawing.Image.FromStream( Resources );
				}
				catch{}            
 
				Icon_pictureBox.Image = _IconsArray[0];
                TopMost = true;
			}
			
			public MsgBoxDesigner( string message ) : this()
			{
				Graphics GFX = this.CreateGraphics();
				// A graphics object is needed only to measure, so it is disposed at once.
				SizeF MsgSize = GFX.MeasureString( message, Message_label.Font, MAX_LABEL_WITH );

				GFX.Dispose();
				Size MessageSize = new Size( (int)Math.Ceiling( MsgSize.Width ), (int)Math.Ceiling( MsgSize.Height ) );

				if ( MessageSize.Width > MIN_LABEL_WITH )
					this.Width = MessageSize.Width + DELTA;
				
				// The label is anchored on all four sides, so enlarging the form also stretches
				// the label to fit the taller text.
				if ( Message_label.Height < MessageSize.Height )
					this.Height = MessageSize.Height + DELTA;
				
				// Text is assigned after sizing; the label's default text has no effect on the
				// measurement.
				Message_label.Text = message;
			}

			public MsgBoxDesigner( string message, string title ) : this( message )
			{
				this.Text = title;
			}
			
			public MsgBoxDesigner( string message, string title, MsgBoxButtons buttons, MsgBoxIcon icon ) : this( message, title )
			{
				_Buttons = buttons;
				// Any value not listed keeps the single-button default.
				switch( _Buttons )
				{
					case MsgBoxButtons.Ok :
						ShowCancel = false;
						break;
					case MsgBoxButtons.OkCancel : 
						ShowCancel = true;
						break;
					case MsgBoxButtons.RetryCancel :
						// RetryCancel keeps the base cancel caption; only the accept caption
						// changes.
						Accept_imageButtonControl.ButtonText = LocalizationManager.GetString("Retry", "Retry");

						ShowCancel = true;
						break; 
					case MsgBoxButtons.YesNo :
						Accept_imageButtonControl.ButtonText = LocalizationManager.GetString("Yes", "Yes");
 						Cancel_imageButtonControl.ButtonText = LocalizationManager.GetString("No", "No");

						ShowCancel = true;
						break; 
				}

				Icon_pictureBox.Image = _IconsArray[(int)icon];
			}
			
			/// <summary>
			/// The empty title passed down is replaced here by the localized editor name.
			/// </summary>
			public MsgBoxDesigner( string message, MsgBoxButtons buttons, MsgBoxIcon icon ) : this(message, "", buttons, icon )
			{
				this.Text = LocalizationManager.GetString("EditorName", "Cyberel AlienFX Editor"); 
			}
			#endregion

			#region Dispose
			// Clean up any resources being used.
			protected override void Dispose(bool disposing)
			{
				if ( disposing )
				{
					if ( components != null )
					{
						components.Dispose();
					}
					// The form owns the loaded icons, so they are released with it; null slots are
					// skipped.
					foreach ( System.Drawing.Image IconImage in _IconsArray )
						IconImage?.Dispose();
				}
				base.Dispose(disposing);
			}
			#endregion

			#region Component Designer generated code
			private void InitializeComponent()
			{
				this.Icon_pictureBox = new System.Windows.Forms.PictureBox();
				this.Message_label = new System.Windows.Forms.Label();
				this.SuspendLayout();
				// 
				// Cancel_imageButtonControl
				// 
				this.Cancel_imageButtonControl.Location = new System.Drawing.Point( 201, 83 );
				this.Cancel_imageButtonControl.Name = "Cancel_imageButtonControl";
				// 
				// Accept_imageButtonControl
				// 
				this.Accept_imageButtonControl.Location = new System.Drawing.Point( 120, 83 );
				this.Accept_imageButtonControl.Name = "Accept_imageButtonControl";
				// 
				// LeftTopBar_pictureBox
				// 
				this.LeftTopBar_pictureBox.Name = "LeftTopBar_pictureBox";
				// 
				// RightTopBar_pictureBox
				// 
				this.RightTopBar_pictureBox.Location = new System.Drawing.Point( 271, 0 );
				this.RightTopBar_pictureBox.Name = "RightTopBar_pictureBox";
				// 
				// CenterTopBar_panel
				// 
				this.CenterTopBar_panel.Name = "CenterTopBar_panel";
				this.CenterTopBar_panel.Size = new System.Drawing.Size( 260, 22 );
				// 
				// Close_imageButtonControl
				// 
				this.Close_imageButtonControl.Location = new System.Drawing.Point( 264, 3 );
				this.Close_imageButtonControl.Name = "Close_imageButtonControl";
				// 
				// Icon_pictureBox
				// 
				this.Icon_pictureBox.Location = new System.Drawing.Point( 8, 32 );
				this.Icon_pictureBox.Name = "Icon_pictureBox";
				this.Icon_pictureBox.Size = new System.Drawing.Size( 48, 48 );
				this.Icon_pictureBox.TabIndex = 17;
				this.Icon_pictureBox.TabStop = false;
				// 
				// Message_label
				// 
				this.Message_label.Anchor = ( (System.Windows.Forms.AnchorStyles)( ( ( (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom )
						| System.Windows.Forms.AnchorStyles.Left )
						| System.Windows.Forms.AnchorStyles.Right ) ) );
				this.Message_label.Location = new System.Drawing.Point( 64, 32 );
				this.Message_label.Name = "Message_label";
				this.Message_label.Size = new System.Drawing.Size( MIN_LABEL_WITH, 48 );
				this.Message_label.TabIndex = 18;
				this.Message_label.Text = "Unknow error";
				this.Message_label.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
				// 
				// MsgBox
				// 
				this.AutoScaleBaseSize = new System.Drawing.Size( 5, 13 );
				this.ClientSize = new System.Drawing.Size( 282, 120 );
				this.Controls.Add( this.Message_label );
				this.Controls.Add( this.Icon_pictureBox );
				this.Name = "MsgBox";
				this.Text = "Cyberel AlienFX Editor";
				this.Controls.SetChildIndex( this.Icon_pictureBox, 0 );
				this.Controls.SetChildIndex( this.Message_label, 0 );
				this.Controls.SetChildIndex( this.LeftTopBar_pictureBox, 0 );
				this.Controls.SetChildIndex( this.RightTopBar_pictureBox, 0 );
				this.Controls.SetChildIndex( this.CenterTopBar_panel, 0 );
				this.Controls.SetChildIndex( this.Cancel_imageButtonControl, 0 );
				this.Controls.SetChildIndex( this.Accept_imageButtonControl, 0 );
				this.Controls.SetChildIndex( this.Close_imageButtonControl, 0 );
				this.ResumeLayout( false );
			}
			#endregion

			#region Override Display Class methods
			/// <summary>
			/// Ok and OkCancel use the base handling; Retry and Yes set their own result and mark
			/// the close as handled before closing.
			/// </summary>
			protected override void AcceptButtonClick()
			{
				switch( _Buttons )
				{
					case MsgBoxButtons.Ok :
					case MsgBoxButtons.OkCancel : 
						base.AcceptButtonClick();
						break;
					case MsgBoxButtons.RetryCancel :
						DialogResult = DialogResult.Retry;
						_CloseProcessed = true;
						this.Close();
						break; 
					case MsgBoxButtons.YesNo :
						DialogResult = DialogResult.Yes;
						_CloseProcessed = true;
						this.Close();
						break; 
				}
			}

			/// <summary>
			/// Ok is not matched, so a cancel click does nothing; that button is hidden in Ok mode
			/// anyway.
			/// </summary>
			protected override void CancelButtonClick()
			{
				switch( _Buttons )
				{
					case MsgBoxButtons.OkCancel : 
					case MsgBoxButtons.RetryCancel :
						base.CancelButtonClick();
						break; 
					case MsgBoxButtons.YesNo :
						DialogResult = DialogResult.No;
						_CloseProcessed = true;
						this.Close();
						break; 
				}
			}

			protected override void SetRegion()
			{
				this.Region = BaseForm.CreateFormRegion( this );
				
			}
			#endregion
		}

		/// <summary>
		/// The using declaration disposes the dialog, and its icons, once ShowDialog returns.
		/// </summary>
		public static DialogResult Show( string message )
		{
			using MsgBoxDesigner MsgBXDsgnr = new MsgBoxDesigner( message );
			return MsgBXDsgnr.ShowDialog();
		}

		public static DialogResult Show( string message, string title )
		{
			using MsgBoxDesigner MsgBXDsgnr = new MsgBoxDesigner( message, title);
			return MsgBXDsgnr.ShowDialog();
		}

		public static DialogResult Show( string message, string title, MsgBoxButtons buttons, MsgBoxIcon icon )
		{
			using MsgBoxDesigner MsgBXDsgnr = new MsgBoxDesigner( message, title, buttons, icon);
			return MsgBXDsgnr.ShowDialog();
		}

		public static DialogResult Show( string message, MsgBoxButtons buttons, MsgBoxIcon icon )
		{
			using MsgBoxDesigner MsgBXDsgnr = new MsgBoxDesigner( message, buttons, icon);
			return MsgBXDsgnr.ShowDialog();
		}
	}
}
