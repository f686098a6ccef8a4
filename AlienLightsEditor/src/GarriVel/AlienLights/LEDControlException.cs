using System;

namespace GarriVel.AlienLights 
{
	/// <summary>
	/// Wrapper for any exception related to the USBDevice
	/// </summary>
	class LEDControlException: Exception
	{
		/// <summary>
		/// The text is kept in CustomMessage; the base Exception message is not set.
		/// </summary>
		public string CustomMessage = string.Empty;
		public LEDControlException(string str) { CustomMessage = str; }
	}
}
