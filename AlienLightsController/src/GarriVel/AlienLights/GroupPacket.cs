/*
 * Turns a LedsGroup into a list of 9-byte commands: one for each action, plus an optional loop
 * command at the end. The constructor first checks the group. It then packs the group's LED
 * register ids into a 3-byte bit mask once. For each action it copies the zone and mask into a new
 * buffer and lets FillActionsBytes add the action type, speed flag and packed colors. The buffers
 * build up in GroupActionsInfoCommands in action order.
 */
using System;
using System.Collections;
using System.Text;
using System.Drawing;
namespace GarriVel.AlienLights
{
    public class GroupPacket
    {
        public ArrayList GroupActionsInfoCommands
        {
            get { return _GroupActionsInfoCommands; }
        }

        #region Protected variables
        /// <summary>
        /// Every command buffer has this length, and byte 0 always stays 0x00.
        /// </summary>
        uint REPORT_LENGTH = 9;
        ArrayList _GroupActionsInfoCommands = new ArrayList();
        #endregion

        public GroupPacket(LedsGroup ledsGroup)
        {
            // A null or empty group, or a group without actions, throws GroupPacketException with
            // a localized message, so no partly built packet is returned.
            if (ledsGroup == null || ledsGroup.IsEmpty())
            {
                string message = LocalizationManager.GetString("InvalidGroupError", "The packet wasn't created, the LedsGroup is not valid.");
                throw new GroupPacketException(message);
            }
            else if (ledsGroup.Actions == null || ledsGroup.Actions.Length <= 0)
            {
                string message = LocalizationManager.GetString("MissingActionsError", "There are no Actions for this group.");
                throw new GroupPacketException(message);   
            }

            // Computed once and shared by all action commands, since the mask depends only on the
            // group's LEDs.
            byte[] ledsInfo = new byte[3]; //the bytes that represent the leds to Light up
            FillLedsBytes(ledsInfo, ledsGroup);
            foreach (Data.ThemeDataset.ActionRow action in ledsGroup.Actions)
            {
                byte[] InfoCommand = new byte[REPORT_LENGTH];

                InfoCommand[0] = 0x00;
                // The zone is taken from the group's first action for every command.
                // FillActionsBytes later ORs the speed flag into this same byte, so this
                // assignment must come first.
                InfoCommand[2] = (byte) ledsGroup.Actions[0].Zone_Id;
                InfoCommand[3] = ledsInfo[0];
                InfoCommand[4] = ledsInfo[1];
                InfoCommand[5] = ledsInfo[2];

                FillActionsBytes(InfoCommand, action);
                GroupActionsInfoCommands.Add(InfoCommand);
            }

            if (ledsGroup.Loop)
            {
                // Added after all action commands. Only byte 1 (the loop code 0x04) is set; bytes
                // 2 to 8 stay zero.
                byte[] InfoCommand = CreateLoopInfoCommand();
                InfoCommand[2] = 0x00;
                GroupActionsInfoCommands.Add(InfoCommand);
            }
        }

        public enum ActionEnum : byte
        {
            Morph = 0x01,
            Pulse = 0x02,
            SetColor = 0x03,
            Loop = 0x04
        }
        
        public enum SpeedEnum : byte
        {
            NoMotion = 0x00,
            Slow = 0x01,
            Fast = 0x02
        }

        #region Private methods

        void FillLedsBytes(byte[] ledsInfo, LedsGroup ledsGroup)
        {
            int packedNum = 0;

            if (ledsGroup == null || ledsGroup.IsEmpty())
            {
                string message = LocalizationManager.GetString("MissingLedsError", "There are no LEDs for this group.");
                throw new GroupPacketException(message);
            }

            foreach (Led led in ledsGroup.Leds)
            {
                // Register id n sets bit n-1, so ids 1 and 10 give 0x201, which is split below
                // into 0x00, 0x02, 0x01. Duplicate ids set the same bit again.
                packedNum |= 1 << (led.RegisterId - 1);
            }

            // The mask keeps only bits 16-19 in the high byte, so ids above 20 are left out.
            ledsInfo[0] = (byte)((packedNum & 0xf0000) >> 16);
            ledsInfo[1] = (byte)((packedNum & 0x0ff00) >> 8);
            ledsInfo[2] = (byte)(packedNum & 0x000ff);
        }

        void FillActionsBytes(byte[] InfoCommand, Data.ThemeDataset.ActionRow actionRow)
        {
            if (actionRow == null) return;

            // Type and Motion must match an enum member name, otherwise Enum.Parse throws
            // ArgumentException. A null row leaves bytes 1 and 6-8 at zero.
            InfoCommand[1] = (byte)Enum.Parse(typeof(ActionEnum), actionRow.Type);

            // Fast sets the high bit of byte 2 on top of the zone id; Slow and NoMotion leave that
            // byte unchanged.
            InfoCommand[2] |= ((SpeedEnum)Enum.Parse(typeof(SpeedEnum), actionRow.Motion) == SpeedEnum.Fast) ? (byte)0x80 : (byte)0x00;

            // Alpha is ignored, and each of the six channels keeps only its high nibble, packed
            // two per byte. For example, color1 R 0xAB and G 0xCD give byte 6 = 0xAC.
            Color color1 = System.Drawing.Color.FromArgb(actionRow.Color1);
            Color color2 = System.Drawing.Color.FromArgb(actionRow.Color2);

            //6, 7, 8 bytes
            InfoCommand[6] = (byte)(color1.R & 0xF0);
            InfoCommand[6] |= (byte)((color1.G & 0xF0) >> 4);
            InfoCommand[7] = (byte)(color1.B & 0xF0);
            InfoCommand[7] |= (byte)((color2.R & 0xF0) >> 4);
            InfoCommand[8] = (byte)(color2.G & 0xF0);
            InfoCommand[8] |= (byte)((color2.B & 0xF0) >> 4);
        }

        byte[] CreateLoopInfoCommand()
        {
            byte[] InfoCommand = new byte[REPORT_LENGTH];

            InfoCommand[0] = 0x00;
            InfoCommand[1] = (byte)ActionEnum.Loop;

            return InfoCommand;
        }
        #endregion
    }
}
