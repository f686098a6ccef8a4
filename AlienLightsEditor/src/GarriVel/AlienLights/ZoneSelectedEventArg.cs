namespace GarriVel.AlienLights
{
	/// <summary>
	/// Carries the selection state of a zone row and the state of its Loop box.
	/// </summary>
	public class ZoneSelectedEventArg
	{
		public bool Selected
		{
			get { return _Selected; }
		}
		private bool _Selected = false;

		public bool Loop
		{
			get { return _Loop; }
		}
		private bool _Loop = false;

		public ZoneSelectedEventArg(bool selected, bool loop)
		{
			_Selected = selected;
			_Loop = loop;
		}
	}
}
