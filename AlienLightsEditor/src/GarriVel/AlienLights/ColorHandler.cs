using System;
using System.Drawing;

namespace GarriVel.AlienLights
{
	/// <summary>
	/// Colour in RGB and HSV form and the conversions between them. Every component runs from 0 to
	/// 255; the hue goes round the colour wheel in 256 steps.
	/// </summary>
	public class ColorHandler
	{
		public struct RGB
		{
			public int Red;
			public int Green;
			public int Blue;

			public RGB(int r, int g, int b)
			{
				Red = r;
				Green = g;
				Blue = b;
			}

			public Color ToColor()
			{
				return Color.FromArgb(Red, Green, Blue);
			}
		}

		public struct HSV
		{
			public int Hue;
			public int Saturation;
			public int Value;

			public HSV(int h, int s, int v)
			{
				Hue = h;
				Saturation = s;
				Value = v;
			}
		}

		public static HSV RGBtoHSV(RGB rgb)
		{
			int max = Math.Max(rgb.Red, Math.Max(rgb.Green, rgb.Blue));
			int min = Math.Min(rgb.Red, Math.Min(rgb.Green, rgb.Blue));
			int delta = max - min;
			if (delta == 0)
				return new HSV(0, 0, max);

			// The hue in sixths of the wheel: red at 0, green at 2, blue at 4.
			double sixths;
			if (max == rgb.Red)
				sixths = (double)(rgb.Green - rgb.Blue) / delta;
			else if (max == rgb.Green)
				sixths = 2 + (double)(rgb.Blue - rgb.Red) / delta;
			else
				sixths = 4 + (double)(rgb.Red - rgb.Green) / delta;
			if (sixths < 0)
				sixths += 6;

			return new HSV((int)Math.Round(sixths * 256 / 6) % 256, (int)Math.Round(255.0 * delta / max), max);
		}

		public static RGB HSVtoRGB(HSV hsv)
		{
			double v = hsv.Value;
			if (hsv.Saturation == 0)
				return new RGB(hsv.Value, hsv.Value, hsv.Value);

			double sixths = hsv.Hue * 6.0 / 256;
			int sector = (int)Math.Floor(sixths);
			double fraction = sixths - sector;
			double s = hsv.Saturation / 255.0;
			int p = (int)Math.Round(v * (1 - s));
			int q = (int)Math.Round(v * (1 - s * fraction));
			int t = (int)Math.Round(v * (1 - s * (1 - fraction)));
			int value = hsv.Value;

			switch (sector)
			{
				case 0: return new RGB(value, t, p);
				case 1: return new RGB(q, value, p);
				case 2: return new RGB(p, value, t);
				case 3: return new RGB(p, q, value);
				case 4: return new RGB(t, p, value);
				default: return new RGB(value, p, q);
			}
		}
	}
}
