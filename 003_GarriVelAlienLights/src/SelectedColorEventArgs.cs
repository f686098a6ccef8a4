using System;

namespace GarriVel.AlienLights
{
	/// <summary>
	/// The colour a picker's user has just chosen, in RGB and HSV form.
	/// </summary>
	public class SelectedColorEventArgs : EventArgs
	{
		private ColorHandler.RGB _RGB;
		private ColorHandler.HSV _HSV;

		public SelectedColorEventArgs(ColorHandler.RGB rgb, ColorHandler.HSV hsv)
		{
			_RGB = rgb;
			_HSV = hsv;
		}

		public ColorHandler.RGB RGB
		{
			get { return _RGB; }
		}

		public ColorHandler.HSV HSV
		{
			get { return _HSV; }
		}
	}
}
