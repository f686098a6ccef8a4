using System.Drawing;

namespace GarriVel.AlienLights
{
	/// <summary>
	/// The hot spot of one LED (Advanced mode). Its key is the LED name ("01", "02", ...), and its
	/// caption the name of the zone that holds the LED, empty when no zone does.
	/// </summary>
	public class HotSpotLed : HotSpot
	{
		public HotSpotLed(Point location, string caption, string key, HotSpotAlignment alignment, Font font, Color activeColor, Color inactiveColor)
			: base(location, caption, key, alignment, font, activeColor, inactiveColor)
		{
		}

		/// <summary>
		/// The LED name.
		/// </summary>
		public string LedName
		{
			get { return _Key; }
		}
	}
}
