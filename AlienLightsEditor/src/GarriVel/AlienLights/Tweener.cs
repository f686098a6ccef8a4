/*
 * Produces count ARGB values spaced along a horizontal gradient between two colors by painting the
 * gradient onto a bitmap and sampling it.
 */
using System.Drawing;
using System.Drawing.Drawing2D;

namespace GarriVel.AlienLights
{
	public class Tweener 
	{
      public Tweener() {}

      public static int[] CreateTweener(Color firstColor, Color lastColor, int count)
      {
         // Each color gets a 10-pixel cell; for count 3 the bitmap is 30x10 and pixels are read at
         // x = 5, 15, 25 on row 5.
         int W = count * 10;
         int H = 10;
         int [] colors = new int[count];

         // The gradient is drawn when the colors differ, or when the first color is all zero, for
         // at least one light.
         if (count > 0 && (firstColor.ToArgb() == 0 || firstColor != lastColor))
         {
            Bitmap bmp = new Bitmap(W, H);
            Rectangle rectangle = new Rectangle(0, 0, W, H);
            Graphics graphics = Graphics.FromImage(bmp);
            LinearGradientBrush brush = new LinearGradientBrush(rectangle, firstColor, lastColor, LinearGradientMode.Horizontal);
            graphics.FillRectangle(brush, rectangle);

            for (int i = 5, j = 0; j < count; i += 10, ++j)
            {
               colors[j] = bmp.GetPixel(i, 5).ToArgb();
            }
            brush.Dispose();
            graphics.Dispose();
            bmp.Dispose();
         }
         else 
         {
            // Otherwise every entry is lastColor; a count of 0 returns an empty array.
            for (int i = 0; i < count; ++i)
            {
               colors[i] = lastColor.ToArgb();
            }
         }
         return colors;
      }
   }
}
