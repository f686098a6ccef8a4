/*
 * Shows an Action as a masked image button. The action's type name picks its state images and
 * masks from one ImageContainer shared by every instance, and its two colours go into the base
 * class's colour list. Assigning Action redraws the button.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace GarriVel.AlienLights
{
	/// <summary>
	/// Button that shows an action's images and colours.
	/// </summary>
	public class ImageButtonAction : MaskImageButton
	{
		private Action _Action;
		/// <summary>
		/// Static, so all buttons share one set of loaded images; the first constructor call
		/// creates it.
		/// </summary>
		private static ImageContainer _ImageContainer;

		public Action Action
		{
			get { return _Action; }
			set {_Action = value;RefreshAction();}
		}

		public static ImageContainer ImageContainer
		{
			get { return _ImageContainer; }
			set{ _ImageContainer = value;}
		}

		private System.ComponentModel.Container components = null;
		
		public ImageButtonAction(Action action , Control parent):base(parent)
		{
			InitializeComponent();

			// Must run before Action is assigned, because the setter's refresh reads images from
			// this container.
			if( ImageContainer == null )
			{
				ImageContainer = new ImageContainer();
			}
			this.Action = action;
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Component Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			// 
			// ImageButtonAction
			// 
			components = new System.ComponentModel.Container();
		}
		#endregion


		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint (e);
		}

		public void SetAction(string action)
		{			
			this.NormalImage = _ImageContainer.GetBaseImage(action);
			this.SelectedImage = _ImageContainer.GetSelectedImage(action);
			this.PressedImage =	_ImageContainer.GetPressedImage(action);
			this.HoverImage = _ImageContainer.GetHoverImage(action);
			this._MaskImageList = _ImageContainer.GetMaskImages(action);
		}

		public void RefreshAction()
		{
			// Clearing first keeps exactly two colours, Color1 then Color2, however often this
			// runs. Action must not be null here.
			this._ColorList.Clear();
			// The type name is the lookup key, so it must match a name ImageContainer registers,
			// such as Morph, Pulse or SetColor; any other name yields null images and a null mask
			// list.
			SetAction(_Action.Type.ToString());
						
			this._Color = Color.FromArgb(_Action.Color1);
			this._ColorList.Add(_Color);
			this._ColorList.Add(Color.FromArgb(_Action.Color2));

			this.Invalidate();
		}
		
	}
}
