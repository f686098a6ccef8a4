/*
 * Models the LEDs of a lighting theme. LedsArray builds Led objects from theme rows and sorts them
 * by register id. Each Led turns its command rows into a frame-by-frame colour list, and
 * GetNextFrameColor steps through that list. LedsGroupList moves LEDs between named LedsGroup
 * objects. USBaccess copies the device ids and a status read from a new LEDcontrol.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using GarriVel.AlienLights.Data;

namespace GarriVel.AlienLights {
    internal class LEDControlException : Exception
    {
        public string CustomMessage = string.Empty;
        public LEDControlException(string str)
        {
            CustomMessage = str;
        }
    }

   
    public class USBaccess
    {
        public bool status;
        public byte[] buf;
        public int vid, pid;

        public void PollInput()
        {
            LEDcontrol ctrl = new LEDcontrol();
            buf = new byte[9];
            vid = ctrl.VendorId;
            pid = ctrl.ProductId;
            status = ctrl.ReadUSBStatus(out buf);
        }
    }

	public class Led : IComparable
	{
		public string Name;
		public string GroupName;
		public int RegisterId;
		public bool Loop;
		public ArrayList ColorFrames;

		private int currentFrame = 0;

		public bool IsDefined() { return ColorFrames.Count > 0; }
		

		public Led(string name, int registerId)
		{
			Name = name;
			RegisterId = registerId;
			ColorFrames = new ArrayList();
		}

		public Color GetNextFrameColor()
		{
			return GetNextFrameColor(false);
			
		}

		public Color GetNextFrameColor(bool IgnoreLoop)
		{
			int count = ColorFrames.Count;
			// Once the index passes the end, a looping LED rewinds to 0 unless IgnoreLoop is set.
			// Otherwise -1 marks the sequence as finished, and since -1 never reaches Count, black
			// is returned from then on.
			if(currentFrame >= ColorFrames.Count)
				currentFrame = !IgnoreLoop && Loop ? 0 : -1;

			if(count == 0 || currentFrame == -1)
				return Color.Black;

			return (Color)ColorFrames[currentFrame++];
		}
		
		internal void SetCommands(ThemeDataset.CommandRow[] commands, bool loop)
		{
			Clear();
			if(commands == null)
				return;
			
			Loop = loop;
			// Frames are numbered from 1. Gaps before a command's Frame_Id are padded with black,
			// then Duration frames of its colour follow. For example, Frame_Id 3 with Duration 2
			// gives Black, Black, C, C. Because cf never moves back, a command overlapping an
			// earlier one is cut short.
			int cf = 1;
			currentFrame = 0;
			foreach(ThemeDataset.CommandRow cmd in commands)
			{
				for(; cf<cmd.Frame_Id; cf++)
					ColorFrames.Add(Color.Black);
				
				for(; cf<cmd.Frame_Id+cmd.Duration; cf++)
					ColorFrames.Add(System.Drawing.Color.FromArgb(cmd.Color));
			}
		}

		public int CompareTo(object obj)
		{
			if (obj is Led)
			{
				Led l = (Led)obj;
				return RegisterId.CompareTo(l.RegisterId);
			}
			else
				throw new ArgumentException("Object is not an LED.");
		}

		internal void Clear()
		{
			Loop = false;
			GroupName = "";
			ColorFrames.Clear();
		}
	}

	#region LEDsArray
	public class LedsArray : ArrayList
	{
		public Led this[string Name] 
		{
			get
			{
				foreach(Led led in this)
					if(led.Name == Name)
						return led;
				return null;
			}
		}

		public void ClearSettings()
		{
			foreach(Led led in this)
				led.Clear();
		}
	
		internal void LoadLedInfo(ThemeDataset.LedDataTable ledInfoTable)
		{
			if(ledInfoTable == null)
				return;

			Clear();
			foreach(ThemeDataset.LedRow ledInfoRow in ledInfoTable.Rows)
			{
				this.Add(new Led(ledInfoRow.Name, ledInfoRow.Led_Id));
			}
			// Sorting relies on CompareTo, so the list ends up ordered by RegisterId.
			this.Sort();
		}


	}
	#endregion

	#region LEDsGroup
	public class LedsGroup
	{
		public string GroupName;
		public LedsArray Leds;
		public ThemeDataset.ActionRow[] Actions;
		public bool Loop = false;

		public LedsGroup(string Name)
		{
			GroupName = Name;
			Leds = new LedsArray();
		}

		public void AddLed(Led led)
		{
			// Led does not override Equals, so this checks for the same object, not the same name.
			if(Leds.IndexOf(led) == -1)
			{
				Leds.Add(led);
				led.GroupName = GroupName;
			}
		}

		public void RemoveLed(Led led)
		{
			Leds.Remove(led);
		}

		public bool IsEmpty()
		{
			return Leds.Count == 0;
		}

		public void SetActions(ThemeDataset.ActionRow[] actions, bool loop)
		{
			Actions = actions;
			Loop = loop;
		}
	}

	public class LedsGroupList : ArrayList
	{
		private LedsArray ledsArray;

		public LedsGroupList(LedsArray leds)
		{
			ledsArray = leds;
		}

		public LedsGroup this[string Name] 
		{
			get
			{
				foreach(LedsGroup ledsGroup in this)
					if(ledsGroup.GroupName == Name)
						return ledsGroup;
				return null;
			}
		}

		public void AddLedToGroup(Led led, string groupName)
		{
			LedsGroup newGroup = this[groupName];
			if (newGroup == null || led == null)
				return;

			// The call ends here when an LED with the same name is already in the target group.
			if (newGroup.Leds[led.Name] != null)
				return;

			// i ends as the index of the group that held the LED, or Count if none did. The check
			// below can therefore remove only a source group that has been left empty.
			int i = 0;
			foreach (LedsGroup grp in this)
			{
				if (grp.Leds[led.Name] != null)
				{
					grp.RemoveLed(led);
					break;
				}
				i++;
			}

			if (i < Count && ((LedsGroup)this[i]).IsEmpty())
				RemoveAt(i);
			newGroup.AddLed(led);
		}
	}
	#endregion
}
