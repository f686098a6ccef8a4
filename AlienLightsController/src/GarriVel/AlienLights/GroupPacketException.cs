/*
 * Exception whose text is kept only in CustomMessage, not the base Message.
 */
using System;

namespace GarriVel.AlienLights
{
	class GroupPacketException : Exception
	{
		public string CustomMessage = string.Empty;

		public GroupPacketException(string str)
		{
			CustomMessage = str;
		}
	}
}
