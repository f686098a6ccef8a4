namespace GarriVel.AlienLights
{
	/// <summary>
	/// Summary description for ButtonClickEventArg.
	/// </summary>
	public class ButtonClickEventArg
	{
		public bool Pressed
		{
			get { return _Pressed; }
		}
		private bool _Pressed = false;

		
		public ButtonClickEventArg(bool pressed)
		{
			_Pressed = pressed;		
		}

	}
}
