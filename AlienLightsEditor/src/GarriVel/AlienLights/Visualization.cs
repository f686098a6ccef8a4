using System.Drawing;

namespace GarriVel.AlienLights
{
	/// <summary>
	/// What the lights show for one state or event of the computer: the Default state, a new
	/// e-mail, the stand-by state, or an application gaining the focus. It holds the zones with
	/// their LEDs and actions. Every change made through it marks the theme as modified.
	/// </summary>
	public class Visualization
	{
		private string name;
		private int type;
		private string fileName;
		private Zones zones = new Zones();

		/// <summary>
		/// Creates an empty visualization.
		/// </summary>
		/// <param name="_name">The VisualizationType name of a system visualization, or the
		/// display name of an application</param>
		/// <param name="_type">The VisualizationType value</param>
		/// <param name="_fileName">The executable file name of an application (for example
		/// "notepad.exe"), empty for the system visualizations</param>
		public Visualization(string _name, int _type, string _fileName)
		{
			name = _name;
			type = _type;
			fileName = _fileName;
		}

		public string Name
		{
			get { return name; }
		}

		public int Type
		{
			get { return type; }
		}

		public string FileName
		{
			get { return fileName; }
		}

		public Zones ZoneList
		{
			get { return zones; }
		}

		/// <summary>
		/// False until the visualization has zones.
		/// </summary>
		public bool ZonesDefined()
		{
			return zones.Count > 0;
		}

		/// <summary>
		/// Gives the name of the zone holding the LED, or "" when no zone holds it.
		/// </summary>
		public void GetLedZoneInformation(string ledName, out string zoneName)
		{
			Zone zone = zones.GetZoneContainingLed(ledName);
			zoneName = zone == null ? "" : zone.Name;
		}

		/// <summary>
		/// Gives the zone's action at the index the type and colours, adding the action when the
		/// zone has fewer actions.
		/// </summary>
		public void SetZoneActionColor(string zoneName, int actionIndex, Action.ActionType type, Color color1, Color color2)
		{
			Zone zone = zones[zoneName];
			if (zone == null)
				return;

			if (actionIndex < zone.ActionList.Count)
			{
				Action action = (Action)zone.ActionList[actionIndex];
				action.Type = type;
				action.SetColors(color1, color2);
			}
			else
				zone.ActionList.Add(new Action(-1, type, color1, color2, type == Action.ActionType.SetColor ? Action.MotionType.NoMotion : Action.MotionType.Fast));

			ThemeManager.GetInstance().IsModified = true;
		}

		/// <summary>
		/// Adds a new action at the end of the zone's actions and returns it.
		/// </summary>
		public Action AddNewAction(string zoneName, Action.ActionType type, Color color1, Color color2, Action.MotionType motion)
		{
			Action action = new Action(-1, type, color1, color2, motion);
			zones[zoneName].ActionList.Add(action);
			ThemeManager.GetInstance().IsModified = true;
			return action;
		}

		public void RemoveAction(string zoneName, Action action)
		{
			zones[zoneName].RemoveAction(action);
			ThemeManager.GetInstance().IsModified = true;
		}
	}
}
