namespace GarriVel.AlienLights
{
	/// <summary>
	/// The drag image of a button being dragged. No drag is ever started, so the shared instance
	/// stays null.
	/// </summary>
	public class ImageListDrag
	{
		/// <summary>
		/// The drag image in progress, or null when nothing is dragged.
		/// </summary>
		public static ImageListDrag g_ImageListDrag = null;

		/// <summary>
		/// Moves the drag image to the mouse position.
		/// </summary>
		public void DragDrop()
		{
		}
	}
}
