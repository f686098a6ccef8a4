namespace GarriVel.AlienLights
{
	/// <summary>
	/// Carries the new Selected state of an ImageButtonControl.
	/// </summary>
	public class ButtonSelectedEventArg
	{
		public bool Selected
		{
			get { return _Selected; }
		}
		private bool _Selected = false;

		public ButtonSelectedEventArg(bool selected)
		{
			_Selected = selected;
		}
	}
}
