using System;

namespace GarriVel.AlienLights
{
	/// <summary>
	/// This little class is thrown whenever a HotSpot object has the mouse 
	/// clicked on it.
	/// </summary>
	public class HotSpotClickEventArgs : EventArgs
	{
		/// <summary>
		/// This has the name of the HotSpot being clicked on.
		/// </summary>
		private string _Name;
		
		/// <summary>
		/// This stores the type of the HotSpot.
		/// </summary>
		private HotSpot.HotSpotType _Type = HotSpot.HotSpotType.Led;
		
		/// <summary>
		/// This guy is the consturctor, which when instantiated needs the type 
		/// and the name of the item being clicked on.
		/// </summary>
		/// <param name="hotSpotType">The type of the item that was clicked on</param>
		/// <param name="name">The name of the item that was clicked on</param>
		public HotSpotClickEventArgs( HotSpot.HotSpotType hotSpotType, string name ) 
		{
			//Store the type and the name.
			_Type = hotSpotType;
			// Both values are fixed here, since the class has no setters, so every handler of one
			// click event sees the same type and name.
			_Name = name;
		}
		
		/// <summary>
		/// This is the type of the HotSpot object being clicked.
		/// </summary>
		public HotSpot.HotSpotType Type
		{
			// The field starts out as HotSpotType.Led, but the constructor always overwrites it,
			// so that default never reaches this getter.
			get { return _Type; }
		}
		
		/// <summary>
		/// This is the name of the HotSpot object being clicked.
		/// </summary>
		public string Name
		{
			get { return _Name; }
		}
		
	}
}
