namespace GarriVel.AlienLights
{
	/// <summary>
	/// The image that follows the mouse while an image button is dragged. No code starts such a drag,
	/// so g_ImageListDrag stays null and ImageButtonControl never moves it.
	/// </summary>
	public class ImageListDrag
	{
		public static ImageListDrag g_ImageListDrag = null;

		public void DragDrop()
		{
		}
	}
}
