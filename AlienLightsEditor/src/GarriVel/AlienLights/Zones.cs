/*
 * Keeps an ordered list of Zone objects that can be looked up or removed by position or by name.
 * The list is filled either from ThemeDataset zone rows for one visualization, where each zone
 * also loads its actions and leds, or from SystemLeds zone rows, which are numbered in input
 * order. CopyToDataset writes every zone back to a ThemeDataset. A nested enumerator lets foreach
 * walk the list by index.
 */
using System;
using System.Collections;
using GarriVel.AlienLights.Data;

namespace GarriVel.AlienLights
{
	/// <summary>
	/// A list of zones
	/// </summary>
	public class Zones
        {
                /// <summary>
                /// Get/Set a Zone in the collection
                /// </summary>
                public Zone this[int index]
                {
                        // An index outside 0..Count-1 makes ArrayList throw
                        // ArgumentOutOfRangeException.
                        get { return zoneList[index] as Zone; }
                        set { zoneList[index] = value; }
                }

                /// <summary>
                /// Get a named Zone in the collection
                /// </summary>
                public Zone this[string name]
                {
                        get
                        {
                                // Linear scan with an exact, case-sensitive match, so if two zones
                                // share a name the one added first is returned.
                                foreach (Zone zone in zoneList)
                                {
                                        if (zone.Name == name)
                                                return zone;
                                }
                                return null;
                        }
                }

                /// <summary>
                /// Count of zones
                /// </summary>
                public int Count
                {
                        get { return zoneList.Count; }
                }

                /// <summary>
                /// Add a zone to the list
                /// </summary>
                public void Add(Zone zone)
                {
                        zoneList.Add(zone);
                }

                /// <summary>
                /// Remove a zone from the list
                /// </summary>
                public void Remove(Zone zone)
                {
                        zoneList.Remove(zone);
                }

                /// <summary>
                /// Remove a zone from the list givent the Zone name string
                /// </summary>
                public void Remove(string name)
                {
                        // With no match this passes null, and ArrayList.Remove then changes
                        // nothing unless a null entry is stored.
                        Zone zone = this[name];
                        zoneList.Remove(zone);
                }

		/// <summary>
		/// Load zones from the dataset
		/// </summary>
		public void LoadFromDataset(ThemeDataset themeDataset, int visualizationId, ref bool modifiedOnLoad)
		{
			string filter = "Visualization_Id = " + visualizationId.ToString();
			string sort = "Id ASC";
			// Sorting by Id fixes load order, e.g. rows with Ids 3 and 1 are added as 1 then 3.
			ThemeDataset.ZoneRow[] zoneRows = (ThemeDataset.ZoneRow[])themeDataset.Zone.Select(filter, sort);
			foreach (ThemeDataset.ZoneRow row in zoneRows)
			{
				Zone zone = new Zone(row.Id, row.Name, row.Defined, row.Loop, row.Position);
				// modifiedOnLoad is passed by ref so the action list load can set the caller's
				// flag.
				zone.ActionList.LoadFromDataset(themeDataset, row.Id, ref modifiedOnLoad);
				zone.LedList.LoadFromDataset(themeDataset, row.Id);
				Add(zone);
			}
		}

		/// <summary>
		/// Load zones from the system led rows
		/// </summary>
		public void LoadFromRows(SystemLeds.ZoneRow[] zoneRows, bool loop)
		{
			// Positions follow array order from zero, so three rows get 0, 1 and 2, and every zone
			// is created with Defined false.
			int position = 0;
			foreach (SystemLeds.ZoneRow row in zoneRows)
			{
				Zone zone = new Zone(Convert.ToInt32(row.Zone_Id), row.ZoneName, false, loop, position++);
				// Each zone's leds come from its child rows through the ZoneZoneLed relation.
				zone.LedList.LoadFromRows((SystemLeds.ZoneLedRow[])row.GetChildRows("ZoneZoneLed"));
				Add(zone);
			}
		}

		public void LoadFromRows(SystemLeds.ZoneRow[] zoneRows)
		{
			LoadFromRows(zoneRows, false);
		}

		/// <summary>
		/// Copy the zones to the dataset
		/// </summary>
		public bool CopyToDataset(ThemeDataset themeDataset, int visualizationId)
		{
			// An exception stops the loop, so zones copied before the failing one remain in the
			// dataset.
			try
			{
				foreach (Zone zone in zoneList)
				{
					zone.CopyToDataset(themeDataset, visualizationId);
				}
				return true;
			}
			catch (Exception ex)
			{
				MsgBox.Show(ex.Message);
				return false;
			}
		}

		public bool ValidateZoneName(string name)
		{
			// True means the trimmed name is unused; because the lookup is case-sensitive, a name
			// differing only in case counts as free, and a null name throws.
			return this[name.Trim()] == null;
		}

		/// <summary>
		/// Return the zone containing an led by its name
		/// </summary>
		public Zone GetZoneContainingLed(string LedName)
		{
			// Stays null when no zone contains the led, otherwise holds the first zone in list
			// order that does.
			Zone zone = null;
			foreach (Zone foundZone in zoneList)
			{
				if (foundZone.IsLedContained(LedName))
				{
					zone = foundZone;
					break;
				}
			}
			return zone;
		}

                /// <summary>
                /// A public GetEnumerator returning a type with MoveNext and Current is enough for
                /// foreach over Zones.
                /// </summary>
                public ZoneEnumerator GetEnumerator()
                {
                        return new ZoneEnumerator(this);
                }

                public class ZoneEnumerator
                {
                        private int indexPosition;
                        private Zones zonesCollection;

                        public ZoneEnumerator(Zones z)
                        {
                                zonesCollection = z;
                                // Starting at -1 makes the first MoveNext land on index 0; reading
                                // Current before that throws.
                                indexPosition = -1;
                        }

                        public bool MoveNext()
                        {
                                indexPosition++;
                                // There is no change check, so adding or removing zones during
                                // enumeration shifts what later steps see.
                                return indexPosition < zonesCollection.zoneList.Count;
                        }

                        public Zone Current
                        {
                                get { return zonesCollection.zoneList[indexPosition] as Zone; }
                        }
                }
                #region Fields
                /// <summary>
                /// ArrayList stores object, so the getters cast each entry back with as Zone.
                /// </summary>
                private ArrayList zoneList = new ArrayList();
                #endregion
	}
}
