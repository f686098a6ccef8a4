/*
 * Exception type that keeps caller-supplied text in its public CustomMessage field.
 */
using System;

namespace GarriVel.AlienLights
{
	class LEDControlException: Exception
	{

		public string CustomMessage = string.Empty;

		public LEDControlException(string str)
		{
			CustomMessage = str;
		}
	}
}
