/*
 * Loads the images for the Morph, Pulse and SetColor actions and serves them by action name. For
 * each action, four button-state images are looked up first through LocalizationManager and
 * otherwise read from embedded resources, and each state is stored in its own Hashtable. Mask
 * images come only from embedded resources and are kept as a list per action. Lookups return null
 * for a name that was never added or whose resource could not be found.
 */
using System.Collections;
using System.Drawing;
using System.Reflection;
using System.IO;

namespace GarriVel.AlienLights
{
	/// <summary>
	/// Holds the button and mask images of each action.
	/// </summary>
	public class ImageContainer
	{
		private System.Collections.Hashtable _ActionBaseImage;
		private System.Collections.Hashtable _ActionMaskImage;
		private System.Collections.Hashtable _ActionSelectedImage;
		private System.Collections.Hashtable _ActionPressedImage;
		private System.Collections.Hashtable _ActionHoverImage;

		public ImageContainer()
		{
			_ActionBaseImage = new System.Collections.Hashtable();
			_ActionMaskImage = new System.Collections.Hashtable();
			_ActionSelectedImage = new System.Collections.Hashtable();
			_ActionPressedImage = new System.Collections.Hashtable();
			_ActionHoverImage = new System.Collections.Hashtable();

			// Action names are the keys every getter is called with; registering the same name
			// twice makes Hashtable.Add throw.
			AddAction("Morph","Morph_Button","Morph_Button_Glow","Morph_Button_Down","Morph_Button_MO");
			AddAction("Pulse","Pulse_Button","Pulse_Button_Glow","Pulse_Button_Down","Pulse_Button_MO");
			AddAction("SetColor","Set_Color_Button","Set_Color_Button_Glow","Set_Color_Button_Down","Set_Color_Button_MO");
			
			// One name list is reused and cleared between actions; this works because
			// AddMaskToAction stores a fresh list of loaded images, not the names themselves.
			ArrayList maskImgNames = new ArrayList();
			maskImgNames.Add("Images.Morph_color1.png");
			maskImgNames.Add("Images.Morph_color2.png");
			AddMaskToAction("Morph",maskImgNames);
			maskImgNames.Clear();
			maskImgNames.Add("Images.Pulse_color.png");
			AddMaskToAction("Pulse",maskImgNames);
			maskImgNames.Clear();
			maskImgNames.Add("Images.Set_Color_color.png");
			AddMaskToAction("SetColor",maskImgNames);
		}

		private void AddAction(string mode
			,string normImgName,string selectImgName,string pressImgName,string hoverImgName)
		{
			Assembly _assembly = GetType().Assembly;
			Stream _Stream;

			// A localized image takes priority. Without one, it falls back to the embedded
			// resource "Image.<name>.png", scoped by this type's namespace. For example,
			// Morph_Button becomes GarriVel.AlienLights.Image.Morph_Button.png.
			System.Drawing.Image _img = LocalizationManager.GetImage(normImgName);

			if(_img == null)
			{
				// A missing resource gives a null stream, and then no entry is added, so
				// GetBaseImage later returns null for this action.
				_Stream = _assembly.GetManifestResourceStream(this.GetType(), "Image." + normImgName + ".png");
				if(_Stream != null)
					_ActionBaseImage.Add(mode,System.Drawing.Image.FromStream(_Stream));
			}
			else
			{
				_ActionBaseImage.Add(mode,_img);
				_img = null;
			}
			

			_img = LocalizationManager.GetImage(selectImgName);

			if(_img == null )
			{
				_Stream = _assembly.GetManifestResourceStream(this.GetType(), "Image." + selectImgName + ".png");
				if(_Stream != null)
					_ActionSelectedImage.Add(mode,System.Drawing.Image.FromStream(_Stream));
			}
			else
			{
				_ActionSelectedImage.Add(mode,_img);
				_img = null;
			}

			_img = LocalizationManager.GetImage(pressImgName);
			if(_img == null)
			{
				_Stream = _assembly.GetManifestResourceStream(this.GetType(), "Image." + pressImgName + ".png");
				if(_Stream != null)
					_ActionPressedImage.Add(mode,System.Drawing.Image.FromStream(_Stream));
			}
			else
			{
				_ActionPressedImage.Add(mode,_img);
				_img = null;
			}

			_img = LocalizationManager.GetImage(hoverImgName);
			if(_img == null)
			{
				_Stream = _assembly.GetManifestResourceStream(this.GetType(), "Image." + hoverImgName + ".png");
				if(_Stream != null)
					_ActionHoverImage.Add(mode,System.Drawing.Image.FromStream(_Stream));
			}
			else
			{
				_ActionHoverImage.Add(mode,_img);
				_img = null;
			}
		}

		/// <summary>
		/// These are full resource names relative to this type's namespace, so
		/// Images.Pulse_color.png resolves to GarriVel.AlienLights.Images.Pulse_color.png. Unlike
		/// AddAction, nothing is tried through LocalizationManager.
		/// </summary>
		private void AddMaskToAction(string mode,ArrayList maskImgNames)
		{
			Assembly _assembly = GetType().Assembly;
			Stream _Stream;
			ArrayList _imgList = new ArrayList();

			foreach(string imgName in maskImgNames)
			{
				_Stream = _assembly.GetManifestResourceStream(this.GetType(), imgName);

				// Names whose resource is not found are skipped, so the stored list can be shorter
				// than the names given, or empty, but the action always gets a list.
				if(_Stream != null)
					_imgList.Add(System.Drawing.Image.FromStream(_Stream));					
			}

			_ActionMaskImage.Add(mode,_imgList);
		}

		public System.Drawing.Image GetBaseImage(string action)
		{
			// The Hashtable indexer returns null for an absent key, and these getters pass that
			// null straight through to the caller.
			return (System.Drawing.Image)_ActionBaseImage[action];
		}

		public System.Drawing.Image GetSelectedImage(string action)
		{
			return (System.Drawing.Image)_ActionSelectedImage[action];
		}

		public System.Drawing.Image GetPressedImage(string action)
		{
			return (System.Drawing.Image)_ActionPressedImage[action];
		}

		public System.Drawing.Image GetHoverImage(string action)
		{
			return (System.Drawing.Image)_ActionHoverImage[action];
		}

		public ArrayList GetMaskImages(string action)
		{
			return (ArrayList)_ActionMaskImage[action];
		}

	}
}
