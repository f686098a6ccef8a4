using System.Collections;
using System.Drawing;
using GarriVel.AlienLights.Data;

namespace GarriVel.AlienLights
{
    /// <summary>
    /// Specialized packet class that only contains the information needed by commands for groups, for example, set color, morph and loop commands.
    /// </summary>
    public class GroupPacket
    {
        /// <summary>
        /// The bytes available for each command block.
        /// </summary>
        private uint REPORT_LENGTH = 9;

        #region LED.

        /// <summary>
        /// Creates the bytes that contains the information about the leds that should be controlled, the length of this array is always 3 bytes.
        /// </summary>
        /// <param name="ledsInfo">The bytes that contains lights information, the length of this array is always 3 bytes.</param>
        /// <param name="ledsGroup">The group of zones and LEDs.</param>
        private void FillLedsBytes(byte[] ledsInfo, LedsGroup ledsGroup)
        {
            // Each register id sets bit (id - 1), so ids must start at 1.
            int ledsMask = 0;

            if (ledsGroup == null || ledsGroup.IsEmpty()) throw new GroupPacketException("There are no LEDs for this group.");

            //Creates the bits that controls the leds, one bit for each register.
            foreach (Led led in ledsGroup.Leds)
                ledsMask |= 1 << (led.RegisterId - 1);

            // Only the low 20 bits of the mask are sent: bits 16-19 go into the first byte, so
            // register ids above 20 are dropped. Example: register ids 1 and 9 give mask 0x000101,
            // bytes 00 01 01.
            ledsInfo[0] = (byte)((ledsMask & 0x0F0000) >> 16);
            ledsInfo[1] = (byte)((ledsMask & 0x00FF00) >> 8);
            ledsInfo[2] = (byte)((ledsMask & 0x0000FF));
        }

        #endregion

        #region Actions.

        /// <summary>
        /// Fills the information bytes using the action data row.
        /// </summary>
        /// <param name="InfoCommand">The current information command structure.</param>
        /// <param name="actionRow">The action row to transfer the data.</param>
        private void FillActionsBytes(byte[] InfoCommand, Data.ThemeDataset.ActionRow actionRow)
        {
            // A null row leaves the action type and colour bytes at zero.
            if (actionRow == null) return;

            //Starts the action type and the motion speed.
            InfoCommand[1] = (byte)System.Enum.Parse(typeof(ActionEnum), actionRow.Type);
            // This ORs into byte 2, which the constructor has already set to the zone, so the zone
            // must stay below 0x80. Only Fast sets the top bit; Slow and NoMotion leave it clear.
            // Parse throws if Motion is not a SpeedEnum name.
            InfoCommand[2] |= (byte)(((SpeedEnum)System.Enum.Parse(typeof(SpeedEnum), actionRow.Motion) == SpeedEnum.Fast) ? 0x80 : 0);

            Color color1 = Color.FromArgb(actionRow.Color1);
            Color color2 = Color.FromArgb(actionRow.Color2);

            //Fills the Color bytes.
            InfoCommand[6] = (byte)(color1.R & 0xF0);
            // Each colour channel keeps only its high nibble, so two channels share one byte.
            // Example: R=0xAB and G=0xCD give 0xAC.
            InfoCommand[6] |= (byte)((color1.G & 0xF0) >> 4);

            InfoCommand[7] = (byte)(color1.B & 0xF0);
            InfoCommand[7] |= (byte)((color2.R & 0xF0) >> 4);

            InfoCommand[8] = (byte)(color2.G & 0xF0);
            InfoCommand[8] |= (byte)((color2.B & 0xF0) >> 4);
        }

        #endregion

        #region Loop. 

        /// <summary>
        /// Creates a command used to controls the loop between actions.
        /// </summary>
        /// <returns>The command bytes.</returns>
        private byte[] CreateLoopInfoCommand()
        {
            // The array is always REPORT_LENGTH bytes, so the fields at indexes 0 to 8 fit.
            byte[] InfoCommand = new byte[REPORT_LENGTH];

            //Controll a group.
            InfoCommand[0] = 0;
            InfoCommand[1] = (byte)ActionEnum.Loop;
            return InfoCommand;
        }

        /// <summary>
        /// Returns the bytes that should be send to the controller to set the group.
        /// </summary>
        public ArrayList GroupActionsInfoCommands
        {
            get { return _GroupActionsInfoCommands; }
        }
        private ArrayList _GroupActionsInfoCommands = new ArrayList();

        #endregion

        /// <summary>
        /// Creates all the informations bytes using the values fields and the controller zone.
        /// </summary>
        /// <param name="ledsGroup">The Leds group that this packet should control..</param>
        public GroupPacket(LedsGroup ledsGroup)
        {
            //Throws an exception if there are no LEDs or there are no actions to run.
            if (ledsGroup == null || ledsGroup.IsEmpty()) throw new GroupPacketException("The packet wasn't created, the LedsGroup is not valid.");
            // Without at least one action, no commands would be produced, and Actions[0] is read
            // in the loop below.
            if (ledsGroup.Actions == null || ledsGroup.Actions.Length <= 0) throw new GroupPacketException("There are no Actions for this group.");

            byte[] ledsBytes = new byte[3];

            FillLedsBytes(ledsBytes, ledsGroup);

            // One command is built for each action, all sharing the same LED mask, in the order of
            // the Actions array.
            foreach (Data.ThemeDataset.ActionRow actionRow in ledsGroup.Actions)
            {
                //All the informations in one group packet.
                byte[] InfoCommand = new byte[REPORT_LENGTH];

                //Controll Index Group.
                InfoCommand[0] = 0;

                //Set the zone.
                InfoCommand[2] = (byte)ledsGroup.Actions[0].Zone_Id;

                //Set the lights as a single byte array, when adding to the controller it will be unpacked in 3 bytes with the positions of the lights.
                InfoCommand[3] = ledsBytes[0];
                InfoCommand[4] = ledsBytes[1];
                InfoCommand[5] = ledsBytes[2];

                //Set the action, motion speed and colors.
                FillActionsBytes(InfoCommand, actionRow);

                //Add the information structure to the group info commands.
                _GroupActionsInfoCommands.Add(InfoCommand);
            }

            //Add the Loop command if the group loops.
            if (ledsGroup.Loop)
            {
                //Add the Looping command.
                byte[] newCommand = CreateLoopInfoCommand();
                // The loop command carries no zone or LEDs; apart from the action type, all of its
                // bytes stay zero.
                newCommand[2] = 0;
                // The loop command is added after every action, so the actions come before it in
                // the list.
                _GroupActionsInfoCommands.Add(newCommand);
            }
        }

        /// <summary>
        /// These values are written directly into byte 1 of each command.
        /// </summary>
        public enum ActionEnum : byte
        {
            Morph = 1,
            Pulse = 2,
            SetColor = 3,
            Loop = 4
        }

        public enum SpeedEnum : byte
        {
            NoMotion = 0,
            Slow = 1,
            Fast = 2
        }
    }

    /// <summary>
    /// The text is kept in CustomMessage and not passed to the base class, so Message does not
    /// carry it.
    /// </summary>
    class GroupPacketException : System.Exception
    {
        public string CustomMessage = string.Empty;
        public GroupPacketException(string str) { CustomMessage = str; }
    }
}
