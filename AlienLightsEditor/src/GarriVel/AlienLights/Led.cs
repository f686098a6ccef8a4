using GarriVel.AlienLights.Data;

namespace GarriVel.AlienLights
{
	// Represents a single AlienLight LED.
	public class Led
	{
		private string name;
		public string Name
		{
			get
			{
				return this.name;
			}
			set
			{
				this.name = value;
			}
		}
		
		
		// Constructor - creates a new Led with the specified name
		
		public Led(string _name)
		{
			this.name = _name;
		}
		
		// Copies the Led to the specified theme dataset for serialization
		public void CopyToDataset(ThemeDataset themeDataset, int zoneId)
		{
			// NewRow returns a detached row; it joins the table only when added below.
			ThemeDataset.ZoneLedRow zoneLedRow = (ThemeDataset.ZoneLedRow) themeDataset.ZoneLed.NewRow();
			zoneLedRow.Zone_Id = zoneId;
			zoneLedRow.Led_Name = name;
			// Each call adds another row, so copying the same Led twice gives duplicate rows.
			themeDataset.ZoneLed.Rows.Add (zoneLedRow);
		}
	}
}
