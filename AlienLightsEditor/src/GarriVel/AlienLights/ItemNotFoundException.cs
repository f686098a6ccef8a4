using System;

namespace GarriVel.AlienLights
{
	/// <summary>
	/// Thrown when a list is asked for an item it does not hold.
	/// </summary>
	public class ItemNotFoundException : Exception
	{
		public ItemNotFoundException(string message) : base(message)
		{
		}
	}
}
