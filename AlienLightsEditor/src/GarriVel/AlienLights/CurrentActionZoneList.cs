using System;
using System.Collections;

namespace GarriVel.AlienLights
{
	/// <summary>
	/// List of current action zone items
	/// </summary>
	internal class CurrentActionZoneList : CollectionBase 
	{
		#region List methods
		public int Add(CurrentActionZone item)
		{
			return List.Add(item);
		}

		public void Insert(int index, CurrentActionZone item)
		{
			List.Insert(index, item);
		}

		public void Remove(CurrentActionZone item)
		{
			List.Remove(item);
		}

		public bool Contains(CurrentActionZone item)
		{
			return List.Contains(item);
		}

		public int IndexOf(CurrentActionZone item)
		{
			return List.IndexOf(item);
		}

		public void CopyTo(CurrentActionZone[] array, int index)
		{
			List.CopyTo(array, index);
		}
		#endregion
		#region Item properties
		public CurrentActionZone this[int index]
		{
			get {return (CurrentActionZone) List[index];}
			set {List[index] = value;}
		}

		public CurrentActionZone this[string name]
		{
			get 
			{
				// An unknown name throws ItemNotFoundException for both get and set instead of
				// returning null or adding an entry.
				int index = IndexOf(name);
				if (index > -1) 
				{
					return (CurrentActionZone) List[index];
				}
				else
				{
					string itemNotFoundError = LocalizationManager.GetString("ItemNotFoundError", "The item '{0}' does not exist in the list.");
					throw new ItemNotFoundException(String.Format(itemNotFoundError, name));
				}
			}

			set 
			{
				int index = IndexOf(name);
				if (index > -1) 
				{
					List[index] = value;
				}
				else 
				{
					string itemNotFoundError = LocalizationManager.GetString("ItemNotFoundError", "The item '{0}' does not exist in the list.");
					throw new ItemNotFoundException(String.Format(itemNotFoundError, name));
				}
			}
		}

		private int IndexOf(string name) 
		{
			int retVal = -1;

			bool found = false;
			for (int i=0; i<List.Count && !found; i++) 
			{
				// Names are compared without regard to case. The first match wins, so duplicate
				// names hide later entries. A null ZoneName or name throws.
				found = ((CurrentActionZone) List[i]).ZoneName.ToLower() == name.ToLower();

				if (found) retVal = i;
			}
			return retVal;
		}
		#endregion
	}
}
