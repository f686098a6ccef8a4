using System;
using System.Collections;
using System.Drawing;
using System.IO;
using GarriVel.AlienLights.Data;

namespace GarriVel.AlienLights
{
	/// <summary>
	/// Holds the theme being edited, shared by the main form and its controls: its header (name,
	/// model, mode, file), its visualizations and the one being edited. It loads and saves the theme
	/// file (.ath), which is the XML of a ThemeDataset as the Controller reads it, and it holds the
	/// model's LEDs and default zones (SystemLeds). IsModified turns true on any edit and false on
	/// load and save.
	/// </summary>
	public class ThemeManager
	{
		#region Members
		private static ThemeManager m_Instance = null;
		private static SystemLeds m_DSSystemLeds = new SystemLeds();

		private Visualizations m_VisualizationList = new Visualizations();
		private Visualization m_CurrentVisualization = null;
		private WorkingMode m_ThemeMode = WorkingMode.Basic;
		private string m_ThemeModel = "";
		private string m_ThemeName = "";
		private string m_ThemeFileName = "";
		private bool m_IsModified = false;
		private bool m_Empty = true;
		#endregion

		private ThemeManager()
		{
		}

		/// <summary>
		/// The one theme manager of the application.
		/// </summary>
		public static ThemeManager GetInstance()
		{
			if (m_Instance == null)
				m_Instance = new ThemeManager();
			return m_Instance;
		}

		#region Properties
		/// <summary>
		/// The LEDs and default zones of the computer's model, read from Model\SystemLeds.xml.
		/// </summary>
		public static SystemLeds DSSystemLeds
		{
			get { return m_DSSystemLeds; }
		}

		public Visualizations VisualizationList
		{
			get { return m_VisualizationList; }
		}

		/// <summary>
		/// The visualization being edited, or null.
		/// </summary>
		public Visualization CurrentVisualization
		{
			get { return m_CurrentVisualization; }
			set { m_CurrentVisualization = value; }
		}

		public WorkingMode ThemeMode
		{
			get { return m_ThemeMode; }
		}

		/// <summary>
		/// The computer model the theme was made for.
		/// </summary>
		public string ThemeModel
		{
			get { return m_ThemeModel; }
		}

		public string ThemeName
		{
			get { return m_ThemeName; }
		}

		/// <summary>
		/// Full name of the theme file; "" until the theme is saved.
		/// </summary>
		public string ThemeFileName
		{
			get { return m_ThemeFileName; }
			set { m_ThemeFileName = value; }
		}

		public bool IsModified
		{
			get { return m_IsModified; }
			set { m_IsModified = value; }
		}

		/// <summary>
		/// True while no theme is open.
		/// </summary>
		public bool Empty
		{
			get { return m_Empty; }
		}
		#endregion

		#region Theme
		/// <summary>
		/// The model's default zones, in the order of the SystemLeds file.
		/// </summary>
		public static SystemLeds.ZoneRow[] GetDefaultZones()
		{
			return (SystemLeds.ZoneRow[])m_DSSystemLeds.Zone.Select();
		}

		/// <summary>
		/// Closes the theme: nothing is open afterwards.
		/// </summary>
		public void Clear()
		{
			m_CurrentVisualization = null;
			m_VisualizationList = new Visualizations();
			m_ThemeModel = "";
			m_ThemeName = "";
			m_ThemeFileName = "";
			m_IsModified = false;
			m_Empty = true;
		}

		/// <summary>
		/// Opens a new theme for the computer's model. A Basic theme has the Default visualization;
		/// an Advanced one also has those of the system events. The Default visualization becomes
		/// the current one, with the model's default zones.
		/// </summary>
		public void CreateNewTheme(WorkingMode mode)
		{
			Clear();
			m_ThemeMode = mode;
			m_ThemeModel = ApplicationSettings.Model;
			m_ThemeName = LocalizationManager.GetString("NewThemeName", "New Theme");

			Visualization defaultVisualization = new Visualization(Visualizations.VisualizationType.Default.ToString(), (int)Visualizations.VisualizationType.Default, "");
			m_VisualizationList.Add(defaultVisualization);
			if (mode == WorkingMode.Advanced)
				m_VisualizationList.Add(new Visualization(Visualizations.VisualizationType.New_Email.ToString(), (int)Visualizations.VisualizationType.New_Email, ""));

			defaultVisualization.ZoneList.LoadFromRows(GetDefaultZones(), mode == WorkingMode.Basic);
			m_CurrentVisualization = defaultVisualization;

			m_Empty = false;
			m_IsModified = false;
		}

		/// <summary>
		/// Reads a theme file into the data set and opens it. Returns false, leaving the manager
		/// as it was, when the file cannot be read as a theme.
		/// </summary>
		public bool LoadTheme(string fileName, ThemeDataset themeDataset)
		{
			bool wasModified = m_IsModified;
			try
			{
				themeDataset.ReadXml(fileName);
				if (themeDataset.Theme.Rows.Count == 0)
					return false;
				ThemeDataset.ThemeRow header = (ThemeDataset.ThemeRow)themeDataset.Theme.Rows[0];
				WorkingMode mode = (WorkingMode)Enum.Parse(typeof(WorkingMode), header.Mode);

				bool modifiedOnLoad = false;
				Visualizations visualizations = new Visualizations();
				foreach (ThemeDataset.VisualizationRow row in themeDataset.Visualization.Rows)
				{
					Visualization visualization = new Visualization(row.Name, row.Type, row.FileName ?? "");
					visualization.ZoneList.LoadFromDataset(themeDataset, row.Id, ref modifiedOnLoad);
					visualizations.Add(visualization);
				}

				m_VisualizationList = visualizations;
				m_CurrentVisualization = null;
				m_ThemeMode = mode;
				m_ThemeModel = header.Model ?? "";
				m_ThemeName = string.IsNullOrEmpty(header.Name) ? Path.GetFileNameWithoutExtension(fileName) : header.Name;
				m_ThemeFileName = fileName;
				m_IsModified = modifiedOnLoad;
				m_Empty = false;
				return true;
			}
			catch
			{
				m_IsModified = wasModified;
				return false;
			}
		}

		/// <summary>
		/// Writes the theme to the file under the name given: its header, its visualizations with
		/// their zones, LEDs and actions, and the model's LEDs with their registers (LED "03" is
		/// register 3).
		/// </summary>
		public bool SaveTheme(string fileName, string themeName)
		{
			try
			{
				ThemeDataset themeDataset = new ThemeDataset();
				themeDataset.Theme.Rows.Add(themeName, m_ThemeModel, m_ThemeMode.ToString());

				foreach (Visualization visualization in m_VisualizationList)
				{
					ThemeDataset.VisualizationRow row = (ThemeDataset.VisualizationRow)themeDataset.Visualization.NewRow();
					row.Name = visualization.Name;
					row.Type = visualization.Type;
					row.FileName = visualization.FileName;
					themeDataset.Visualization.Rows.Add(row);
					if (!visualization.ZoneList.CopyToDataset(themeDataset, row.Id))
						return false;
				}

				ArrayList ledNames = new ArrayList();
				foreach (SystemLeds.ZoneLedRow ledRow in m_DSSystemLeds.ZoneLed.Rows)
					if (!ledNames.Contains(ledRow.Led_Name))
						ledNames.Add(ledRow.Led_Name);
				ledNames.Sort();
				foreach (string ledName in ledNames)
					themeDataset.Led.Rows.Add(int.Parse(ledName), ledName);

				themeDataset.WriteXml(fileName);

				m_ThemeName = themeName;
				m_ThemeFileName = fileName;
				m_IsModified = false;
				return true;
			}
			catch (Exception ex)
			{
				MsgBox.Show(ex.Message);
				return false;
			}
		}
		#endregion

		#region LEDs, zones and colours of the current visualization
		/// <summary>
		/// Takes the LED out of every zone of the visualization.
		/// </summary>
		public void DeleteLedFromAllZones(string visualizationName, string ledName)
		{
			Visualization visualization = m_VisualizationList[visualizationName];
			if (visualization == null)
				return;
			foreach (Zone zone in visualization.ZoneList)
				zone.RemoveLed(ledName);
			m_IsModified = true;
		}

		/// <summary>
		/// Puts the LED in the zone of the current visualization.
		/// </summary>
		public void AddLedToZoneInCurrentVisualization(string zoneName, string ledName)
		{
			if (m_CurrentVisualization == null || m_CurrentVisualization.ZoneList[zoneName] == null)
				return;
			m_CurrentVisualization.ZoneList[zoneName].AddLed(new Led(ledName));
			m_IsModified = true;
		}

		/// <summary>
		/// Gives the zone of the current visualization a steady colour.
		/// </summary>
		public void AddColorToZoneInCurrentVisualization(string zoneName, int color)
		{
			if (m_CurrentVisualization != null)
				m_CurrentVisualization.SetZoneActionColor(zoneName, 0, Action.ActionType.SetColor, Color.FromArgb(color), Color.Empty);
		}

		/// <summary>
		/// Gives the zone of the current visualization that holds the LED, and the colours of that
		/// zone's action at the index; "" and Color.Empty (drawn as off) when there are none.
		/// </summary>
		public void GetLedInfoForActionFromCurrentVisualization(string ledName, out string zoneName, int actionIndex, out Color color1, out Color color2)
		{
			zoneName = "";
			color1 = Color.Empty;
			color2 = Color.Empty;
			if (m_CurrentVisualization == null)
				return;

			Zone zone = m_CurrentVisualization.ZoneList.GetZoneContainingLed(ledName);
			if (zone == null)
				return;
			zoneName = zone.Name;
			if (actionIndex < zone.ActionList.Count)
			{
				Action action = (Action)zone.ActionList[actionIndex];
				color1 = Color.FromArgb(action.Color1);
				color2 = Color.FromArgb(action.Color2);
			}
		}
		#endregion
	}
}
