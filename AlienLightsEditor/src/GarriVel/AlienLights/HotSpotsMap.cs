using System.Collections;
using System.Drawing;

namespace GarriVel.AlienLights
{
	/// <summary>
	/// The hot spots of the LED map, kept by key ("01", "02", ...) in the order they were inserted.
	/// </summary>
	public class HotSpotsMap
	{
		private ArrayList _HotSpots = new ArrayList();

		public int Count
		{
			get { return _HotSpots.Count; }
		}

		public void Clear()
		{
			_HotSpots.Clear();
		}

		public void InsertHotSpot(HotSpot hotSpot)
		{
			_HotSpots.Add(hotSpot);
		}

		/// <summary>
		/// Returns the hot spot with the key; throws ItemNotFoundException when there is none.
		/// </summary>
		private HotSpot this[string key]
		{
			get
			{
				foreach (HotSpot hotSpot in _HotSpots)
					if (hotSpot.Key == key)
						return hotSpot;
				throw new ItemNotFoundException(string.Format("Hot spot '{0}' not found.", key));
			}
		}

		public void DrawHotSpot(string key, Graphics g)
		{
			this[key].Draw(g);
		}

		/// <summary>
		/// Makes active the hot spots whose caption is the zone name and inactive all others; an
		/// empty name makes every hot spot inactive.
		/// </summary>
		public void SetActiveHotSpots(string text)
		{
			foreach (HotSpot hotSpot in _HotSpots)
				hotSpot.Active = text != "" && hotSpot.Caption == text;
		}

		public void SetHotSpotText(string key, string text)
		{
			this[key].Caption = text;
		}

		/// <summary>
		/// Returns the hot spot under the point of the map, or null.
		/// </summary>
		public HotSpot GetHotSpot(Point point)
		{
			foreach (HotSpot hotSpot in _HotSpots)
				if (hotSpot.Contains(point))
					return hotSpot;
			return null;
		}
	}
}
