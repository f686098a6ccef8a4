using System;

namespace GarriVel.AlienLights
{
	/// <summary>
	/// The colour a picker's user has just chosen.
	/// </summary>
	public class SelectedColorEventArgs : EventArgs
	{
		private ColorHandler.RGB _RGB;

		public SelectedColorEventArgs(ColorHandler.RGB rgb, ColorHandler.HSV hsv)
		{
			_RGB = rgb;
		}

		public ColorHandler.RGB RGB
		{
			get { return _RGB; }
		}
	}
}
