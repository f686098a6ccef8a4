using System;
using System.Collections;
using System.Drawing;

using GarriVel.AlienLights.Data;

namespace GarriVel.AlienLights
{
	/// <summary>
	/// Turns one LedsGroup into a list of fixed-length 9-byte command reports, one for each action.
	/// </summary>
	public class GroupPacket
	{
		private uint REPORT_LENGTH = 9;														// FOR FILLING IN THE BYTES
		/// <summary>
		/// The order is the group's action order, followed by the loop command when the group
		/// loops.
		/// </summary>
		private ArrayList _GroupActionsInfoCommands = new ArrayList();						// ARRAYLIST OF BYTE ARRAYS

		public enum ActionEnum : byte
		{
			Morph		= 0x01,
			Pulse		= 0x02,
			SetColor	= 0x03,
			Loop		= 0x04,
		}

		public enum SpeedEnum : byte
		{
			NoMotion	= 0x00,
			Slow		= 0x01,
			Fast		= 0x02,
		}

		/***
		 * 
		 * @brief				Creates a packet of groups information
		 * @param				ledsGroup
		 * @note				Builds one byte array per action of the group on the specified LEDs,
		 *							plus a loop command if the group loops.
		 * 
		 ***/
		public GroupPacket(LedsGroup ledsGroup)
		{	
			// An empty or null group, or a group with no actions, produces no packet and throws
			// instead.
			if((ledsGroup == null) || (ledsGroup.IsEmpty()))
			{
				// THE GROUP ISN'T VALID
				string str = LocalizationManager.GetString("InvalidGroupError", "The packet wasn't created, the LedsGroup is not valid.");
				throw new GroupPacketException(str);
			}

			if((ledsGroup.Actions == null) || (ledsGroup.Actions.Length == 0))
			{
				// THERE ARE NO ACTIONS IN THIS GROUP
				string str = LocalizationManager.GetString("MissingActionsError", "There are no Actions for this group.");
				throw new GroupPacketException(str);
			}

			// The LED mask takes three bytes, holding 20 bits, one for each register id 1 to 20.
			byte[] leds = new byte[3];
			FillLedsBytes(leds, ledsGroup);

			// CREATE A BYTE[] REPRESENTING AN INFORM_COMMAND FOR EACH ACTION
			foreach(ThemeDataset.ActionRow actionRow in ledsGroup.Actions)
			{
				byte[] InfoCommand = new byte[REPORT_LENGTH];
				InfoCommand[0] = 0;
				// Every command takes its zone from the first action, even when later actions name
				// other zones.
				InfoCommand[2] = (byte) ledsGroup.Actions[0].Zone_Id;
				InfoCommand[3] = leds[0];
				InfoCommand[4] = leds[1];
				InfoCommand[5] = leds[2];
				FillActionsBytes(InfoCommand, actionRow);

				_GroupActionsInfoCommands.Add(InfoCommand);
			}

			if(ledsGroup.Loop == true) // USER WANTS TO LOOP
			{
				// CREATE LAST INF_COMMAND TO SPECIFY LOOP
				byte[] LoopInfoCommand = CreateLoopInfoCommand();
				// The loop command carries no zone and no LEDs; only its action byte is set.
				LoopInfoCommand[2] = 0;
				_GroupActionsInfoCommands.Add(LoopInfoCommand);
			}

		} // end GroupPacket constructor

	
		/***
		 * 
		 * @brief				Converts a LedsGroup into a byte[3], every LED is represented by a bit.
		 * @param				ledsInfo
		 * @param				ledsGroup
		 * @retval		none
		 * 
		 ***/
		private void FillLedsBytes(byte[] ledsInfo, LedsGroup ledsGroup)
		{
			int ledsMask = 0;

			if((ledsGroup == null) || (ledsGroup.IsEmpty()))
			{
				// GROUP IS EMPTY
				string str = LocalizationManager.GetString("MissingLedsError", "There are no LEDs for this group.");
				throw new GroupPacketException(str);
			}

			// SET THE BIT OF EACH LED
			foreach(Led led in ledsGroup.Leds)
			{
				// Register id n sets bit n-1, e.g. ids 1 and 10 give 0x201.
				ledsMask = ledsMask | (1 << (led.RegisterId - 1));
			}

			// SPLIT THE BITS INTO THE BYTE ARRAY
			ledsInfo[0] = (byte) ((ledsMask & 0xF0000) >> 16);
			ledsInfo[1] = (byte) ((ledsMask & 0x0FF00) >> 8);
			ledsInfo[2] = (byte) ((ledsMask & 0x000FF));
		} // end FillLedsBytes

		
		/***
		 * 
		 * @brief				This function is used to fill in the given InfoCommand's bytes.
		 *							It takes a LedsGroup's action element
		 * @param				byte[] InfoCommand
		 * @param				ThemeDataset.ActionRow actionRow
		 * 
		 ***/
		private void FillActionsBytes(byte[] InfoCommand, ThemeDataset.ActionRow actionRow)
		{
			if(actionRow == null) // THE ACTION IS NULL
				return;

			// Enum.Parse throws when Type is not an ActionEnum name. The enum value becomes the
			// command code.
			InfoCommand[1] = (byte) Enum.Parse(typeof(ActionEnum), actionRow.Type);
			
			// Fast motion sets bit 7 of the zone byte. The zone id has to be written before this
			// line, because it is ORed in here.
			InfoCommand[2] |= ((SpeedEnum)Enum.Parse(typeof(SpeedEnum), actionRow.Motion) == SpeedEnum.Fast) ? (byte)0x80 : (byte)0x00;
			
			Color color1 = Color.FromArgb(actionRow.Color1);

			Color color2 = Color.FromArgb(actionRow.Color2);
			
			// Only the high nibble of each channel is kept, packing two channels into each byte,
			// e.g. R=0xAB and G=0xCD give 0xAC.
			InfoCommand[6] = (byte)(color1.R & 0xF0);
			InfoCommand[6] |= (byte)((color1.G & 0xF0) >> 4);
			InfoCommand[7] = (byte)(color1.B & 0xF0);
			InfoCommand[7] |= (byte)((color2.R & 0xF0) >> 4);
			InfoCommand[8] = (byte)(color2.G & 0xF0);
			InfoCommand[8] |= (byte)((color2.B & 0xF0) >> 4);

		} // end FillActionsBytes

		/// <summary>
		/// Builds a report that is all zero apart from the Loop action code.
		/// </summary>
		private byte[] CreateLoopInfoCommand()
		{
			byte[] LoopInfoCommand = new byte[REPORT_LENGTH];
			LoopInfoCommand[0] = 0x00;
			LoopInfoCommand[1] = (byte) ActionEnum.Loop;
			for(int i = 2; i < REPORT_LENGTH; i++)
			{
				LoopInfoCommand[i] = 0;
			}

			return LoopInfoCommand;
		}

		public ArrayList GroupActionsInfoCommands
		{
			get
			{
				return _GroupActionsInfoCommands;
			}
		}

	}// end GroupPacket class definition


	internal class GroupPacketException : Exception
	{
		public string CustomMessage = string.Empty;

		public GroupPacketException(string str)
		{
			CustomMessage = str;
		}
	};

} // end GarriVel.AlienLights namespace definition
