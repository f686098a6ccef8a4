using System;

namespace GarriVel.AlienLights
{
	/// <summary>
	/// This little guy is thrown whenever a mouse hovering thingy happens with a HotSpot object.
	/// </summary>
	public class MouseOverHotSpotEventArgs : EventArgs
	{
		
		/// <summary>
		/// This is used to house the name of the zone that the mouse is hovering over.
		/// </summary>
		private string _ZoneName;				
		
		/// <summary>
		/// This guy is the consturctor, which when instantiated needs the name 
		/// of the zone being moused over.
		/// </summary>
		/// <param name="zoneName">The name of the zone being moused over</param>
		public MouseOverHotSpotEventArgs( string zoneName ) 
		{
			//Store the zone name.
			_ZoneName = zoneName;
		}
		
		/// <summary>
		/// The name of the zone being moused over.
		/// </summary>
		public string ZoneName
		{
			// The name is returned exactly as given to the constructor, so it may be null and its
			// case is not normalised.
			get { return _ZoneName; }
		}
		
	}
}
