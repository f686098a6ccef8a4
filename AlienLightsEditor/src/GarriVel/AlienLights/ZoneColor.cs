using System.Drawing;

namespace GarriVel.AlienLights
{
	/// <summary>
	/// This class is used to hold the hot spot zone name to apply the 
	/// corresponding selected color to.
	/// </summary>
	public class ZoneColor 
	{
		/// <summary>
		/// This is the name of the zone.
		/// </summary>
		public string ZoneName 
		{
			get
			{
				// This stays null only when null was passed in, and ZoneColorList lookups by name
				// call ToLower on it, so a null name fails there.
				return _ZoneName;
			}
		}
		
		/// <summary>
		/// This is the color to apply.
		/// </summary>
		public Color ColorToApply 
		{
			get
			{
				// This is Color.Empty only when that was passed in, and nothing here stops an
				// empty colour from being stored.
				return _ColorToApply;
			}
		}
		
		/// <summary>
		/// This is the stored zone name.
		/// </summary>
		private string _ZoneName = null;
		
		/// <summary>
		/// This is the stored color to apply.
		/// </summary>
		private Color _ColorToApply = Color.Empty;
		
		/// <summary>
		/// This is the constructor to use.
		/// </summary>
		/// <param name="zoneName">The name of the zone to set to 
		/// the specified color.</param>
		/// <param name="colorToApply">The color to set the zone to.</param>
		public ZoneColor( string zoneName, Color colorToApply )
		{
			//Store the passed zone name.
			_ZoneName = zoneName;
			
			//Store the color to apply.
			_ColorToApply = colorToApply;
		}
		
	}
}
