/*
 * Loads a base bitmap and one bitmap per LED from a ResourceManager, then draws the base or a
 * single LED tinted with a chosen color. The static LedsQty must be set before any instance is
 * built, because the constructor uses it to decide how many LED images to look up. The draw method
 * rebuilds the two-digit key from the caller's LED name.
 */
using System;
using System.Drawing;
using System.Collections;
using System.Resources;

namespace GarriVel.AlienLights
{
	/// <summary>
	/// Summary description for BaseLedsView.
	/// </summary>
	public class BaseLedsView
	{		
		#region Properties
		/// <summary>
		/// Shared by all instances; zero means not set, and construction throws until it holds a
		/// positive count.
		/// </summary>
		public static int LedsQty = 0;

		public Bitmap BaseImage
		{
			get { return _BaseImage; }
		}
		#endregion

		#region Members
		protected Bitmap _BaseImage = null;
		protected Hashtable _LedImageList = new Hashtable();
		protected int _Id;
		#endregion
		
		#region Contructors
		public BaseLedsView(ResourceManager mngr)
		{
			LoadResources(mngr);
		}

		private void LoadResources(ResourceManager mngr)
		{
			if(LedsQty == 0)
			{
				string msg = LocalizationManager.GetString("LedsQtyError", "LedsQty is not initialized.");
				throw new Exception(msg);
			}
			
			_BaseImage = (Bitmap)mngr.GetObject("Base.png");

			for(int i=0; i< LedsQty; i++)
			{
				// Keys are zero-padded to two digits, so with LedsQty 12 the lookups run from
				// Led01.png to Led12.png; a missing resource is skipped, leaving a gap in the
				// table.
				string ledKey			= string.Format("{0:00}", i + 1);
				string name			= string.Format("Led{0}.png", ledKey);
				Bitmap bm			= (Bitmap)mngr.GetObject(name);

				if(bm != null)
					_LedImageList.Add(ledKey, bm);
			}
		}
		#endregion

		#region Methods
		public virtual bool DrawBaseImage(Graphics g)
		{
			// Returns false without drawing when Base.png was not found in the resources.
			bool bResult = _BaseImage != null;

			if(bResult)
				g.DrawImage(_BaseImage,new Rectangle(0,0,_BaseImage.Width,_BaseImage.Height),0,0,_BaseImage.Width,_BaseImage.Height,GraphicsUnit.Pixel);

			return bResult;
		}

		public virtual bool DrawLedsImageWMaskApplied(Graphics g, string Name, Color color)
		{
			if(_LedImageList == null)
				return false;

			// Reparsing the name makes "3" and "03" both find key "03"; a name that is not an
			// integer makes Convert.ToInt32 throw.
			string ledKey= string.Format("{0:00}", Convert.ToInt32(Name));
			Bitmap bm = (Bitmap)_LedImageList[ledKey];
			bool bResult = bm != null;

			if(bResult)
			{		
				System.Drawing.Imaging.ImageAttributes imageAttributes = new System.Drawing.Imaging.ImageAttributes();
			
				float r = color.R / 255.0f;
				float gr = color.G / 255.0f;
				float b = color.B / 255.0f;
				float a = color.A / 255.0f;

				// The diagonal matrix scales each channel by the chosen color: with color (255,
				// 128, 0, 255), a white LED pixel is drawn as (255, 128, 0) at full alpha.
				float[][] colorMatrixElements = { 	
					  new float[] {r,  0,  0,  0, 0},
					  new float[] {0,  gr, 0,  0, 0},
					  new float[] {0,  0,  b,  0, 0},
					  new float[] {0,  0,  0,  a, 0},
					  new float[] {0,  0,  0,  0, 1}
				 }; 
       
				System.Drawing.Imaging.ColorMatrix colorMatrix = new System.Drawing.Imaging.ColorMatrix(colorMatrixElements); 
       
				imageAttributes.SetColorMatrix(colorMatrix); 
				
				g.DrawImage(bm, new Rectangle(0,0,bm.Width, bm.Height), 0, 0, bm.Width, bm.Height, GraphicsUnit.Pixel, imageAttributes); 				
				imageAttributes.Dispose();
			}

			return bResult;
		}
		#endregion
	}
}
