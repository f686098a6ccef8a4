/*
 * Holds an ordered list of Led objects, found by position or by name, plus an enumerator so
 * foreach yields Led directly. A zone's leds are loaded from ThemeDataset rows or SystemLeds rows.
 * They are written back by asking each Led to copy itself into a ThemeDataset.
 */
using System;
using System.Collections;
using GarriVel.AlienLights;
using GarriVel.AlienLights.Data;

namespace GarriVel.AlienLights
{
	public class Leds
	{
		/// <summary>
		/// Keeps insertion order; Add does not reject duplicates or null.
		/// </summary>
		ArrayList ledList = new ArrayList();

		//Indexers
		public Led this[int index]
		{
			get{return (Led)ledList[index];}
			set{ledList[index] = value;}
		}
		/// <summary>
		/// Returns the first Led with a matching name, or null when none matches.
		/// </summary>
		public Led this[string name]
		{
			get
			{
				foreach(Led led in ledList)
					if (led.Name == name) return led;
				return null;
			}
		}
		//Properties
		public int Count
		{
			get{return ledList.Count;}
		}

		//Methods
		public void Add(Led led)
		{
			ledList.Add(led);
		}
		public void Remove(Led led)
		{
			ledList.Remove(led);
		}
		public int IndexOf(string ledName)
		{
			int index = -1;
			int i=0;
			foreach(Led led in ledList)
			{
				if (led.Name == ledName) break;
				i++;
			}
			// With no match, i ends equal to Count. For three leds i is 3, which fails this check,
			// so -1 is returned.
			if (i<=ledList.Count-1) index=i;
			return index;
		}
		public int IndexOf(Led led)
		{
			int index = -1;
			if (ledList.Contains(led))
			{
				int i=0;
				foreach(Led L in ledList)
				{
					if (L == led) break;
					i++;
				}
				if (i<=ledList.Count-1) index=i;
			}
			return index;
		}
		public void LoadFromDataset(ThemeDataset themeDataset, int zoneId)
		{
			// Loading appends to the list without clearing it; rows are added in Led_Name order.
			string filter = "Zone_Id = " + zoneId.ToString();
			string sort = "Led_Name ASC";
			foreach(ThemeDataset.ZoneLedRow zoneLedRow in themeDataset.ZoneLed.Select(filter, sort))
				this.Add(new Led(zoneLedRow.Led_Name));
		}
		public void LoadFromRows(SystemLeds.ZoneLedRow[] zoneLedRows)
		{
			foreach(SystemLeds.ZoneLedRow ledRow in zoneLedRows)
				this.Add(new Led(ledRow.Led_Name));
		}
		public bool CopyToDataset(ThemeDataset themeDataset, int zoneId)
		{
			// On the first failure the message is shown and false returned; Leds already copied
			// stay in the dataset.
			try
			{
				foreach(Led led in ledList)
					led.CopyToDataset(themeDataset, zoneId);
				return true;
			} 
			catch (Exception ex)
			{
				MsgBox.Show(ex.Message);
				return false;
			}
		}

		// return an enumertor for foreach
		public LedEnumerator GetEnumerator() 
		{
			return new LedEnumerator(this);
		}
		
		//nested enumerator
		public class LedEnumerator 
		{
			int indexPosition;
			Leds ledsCollection;
			
			public LedEnumerator(Leds l) 
			{
				ledsCollection = l;
				indexPosition = -1;
			}

			/// <summary>
			/// Reads the live list count on each call, so changes to the list during a foreach are
			/// seen by the enumeration.
			/// </summary>
			public bool MoveNext() 
			{
				indexPosition++;
				return indexPosition < ledsCollection.ledList.Count;
			}

			public Led Current 
			{
				get 
				{
					return(Led)ledsCollection.ledList[indexPosition];
				}
			}
		}
	}
}
