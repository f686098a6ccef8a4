extern alias Editor;
extern alias ElroBex;

using System;
using System.Drawing;
using System.IO;
using GarriVel.AlienLights;
using GarriVel.AlienLights.Data;
using Xunit;
using EditorLEDcontrol = Editor::GarriVel.AlienLights.LEDcontrol;
using TesterLEDcontrol = ElroBex::GarriVel.AlienLights.LEDcontrol;

namespace AlienLights.Tests
{
    /// <summary>
    /// The shared library: LED groups and their packets, and its LEDcontrol with the Editor's
    /// and the tester's copies of it, against the device stand-in.
    /// </summary>
    public class LibraryTests
    {
        private static ThemeDataset.ActionRow Action(ThemeDataset theme, string type, string motion, Color color1, Color color2)
        {
            ThemeDataset.ActionRow row = theme.Action.NewActionRow();
            row.Zone_Id = 5;
            row.Type = type;
            row.Motion = motion;
            row.Color1 = color1.ToArgb();
            row.Color2 = color2.ToArgb();
            theme.Action.Rows.Add(row);
            return row;
        }

        /// <summary>
        /// Builds the LEDs from the theme's Led rows and groups two of them, as the Controller does.
        /// </summary>
        private static LedsGroup GroupOfLeds1And9(ThemeDataset theme)
        {
            // Ids 1, 9 and 12 are named "01", "09" and "12". LED 12 stays outside the group.
            foreach (int id in new[] { 1, 9, 12 })
                theme.Led.Rows.Add(id, id.ToString("00"));
            LedsArray leds = new LedsArray();
            leds.LoadLedInfo(theme.Led);
            LedsGroupList groups = new LedsGroupList(leds);
            groups.Add(new LedsGroup("zone"));
            groups.AddLedToGroup(leds["01"], "zone");
            groups.AddLedToGroup(leds["09"], "zone");
            return groups["zone"];
        }

        [Fact]
        public void GroupPacketBytesFollowTheActions()
        {
            ThemeDataset theme = new ThemeDataset();
            LedsGroup group = GroupOfLeds1And9(theme);
            group.SetActions(new[] {
                Action(theme, "Morph", "Fast", Color.FromArgb(0xF0, 0x10, 0x20), Color.FromArgb(0x30, 0x40, 0xA0)),
                Action(theme, "Pulse", "Slow", Color.Red, Color.Black),
                Action(theme, "SetColor", "NoMotion", Color.FromArgb(0, 0, 0xFF), Color.Black) }, true);

            var commands = new GroupPacket(group).GroupActionsInfoCommands;

            // Three actions give three reports, numbered 01 to 03, then the same report as the
            // tester's Loop.
            Assert.Equal(4, commands.Count);
            // The last three bytes hold the top four bits of each channel of Color1, then of
            // Color2. So F0,10,20 and 30,40,A0 give F1-23-4A, and Red with Black gives F0-00-00.
            Assert.Equal("00-01-85-00-01-01-F1-23-4A", BitConverter.ToString((byte[])commands[0]));
            Assert.Equal("00-02-05-00-01-01-F0-00-00", BitConverter.ToString((byte[])commands[1]));
            Assert.Equal("00-03-05-00-01-01-00-F0-00", BitConverter.ToString((byte[])commands[2]));
            Assert.Equal("00-04-00-00-00-00-00-00-00", BitConverter.ToString((byte[])commands[3]));
        }

        [Fact]
        public void GroupPacketRefusesAGroupWithoutLedsOrActions()
        {
            LedsGroup empty = new LedsGroup("empty");
            // No LEDs.
            Assert.Throws<GroupPacketException>(() => new GroupPacket(empty));

            ThemeDataset theme = new ThemeDataset();
            LedsGroup noActions = GroupOfLeds1And9(theme);
            // LEDs, but no actions.
            Assert.Throws<GroupPacketException>(() => new GroupPacket(noActions));
        }

        [Fact]
        public void AddLedToGroupMovesTheLedAndDropsTheEmptiedGroup()
        {
            LedsArray leds = new LedsArray { new Led("01", 1), new Led("02", 2) };
            LedsGroupList groups = new LedsGroupList(leds);
            groups.Add(new LedsGroup("A"));
            groups.Add(new LedsGroup("B"));
            groups.AddLedToGroup(leds["01"], "A");
            groups.AddLedToGroup(leds["02"], "A");

            // Moving 01 leaves 02 alone in A.
            groups.AddLedToGroup(leds["01"], "B");
            Assert.Same(leds["02"], groups["A"].Leds[0]);
            Assert.Single(groups["A"].Leds);
            Assert.Equal("B", leds["01"].GroupName);

            groups.AddLedToGroup(leds["02"], "B");
            // The emptied group is removed, and the indexer gives null for a name it does not
            // hold.
            Assert.Null(groups["A"]);
            Assert.Equal(2, groups["B"].Leds.Count);
        }

        [Fact]
        public void SendModelSendsOnlyANameThatModelsXmlLists()
        {
            // The library and both copies must agree.
            foreach (Func<string, bool> sendModel in new Func<string, bool>[] { new LEDcontrol().SendModel, new EditorLEDcontrol().SendModel, new TesterLEDcontrol().SendModel })
            {
                Assert.True(sendModel("Hunter"));
                Assert.False(sendModel("Nobody"));
            }
        }

        [Fact]
        public void EEpromWriteFailsWhenABlockIsNotSent()
        {
            string unplugged = Path.Combine(Path.GetTempPath(), "LibraryTests.unplugged");
            // Each copy writes 16 bytes in two blocks and reports progress after each one. The
            // test acts between blocks through that callback.
            Func<Action<decimal>, bool>[] writes = {
                progress => new LEDcontrol().EEpromWrite(5, 0x100, 16, new byte[16], p => progress(p)),
                progress => new EditorLEDcontrol().EEpromWrite(5, 0x100, 16, new byte[16], p => progress(p)),
                progress => new TesterLEDcontrol().EEpromWrite(5, 0x100, 16, new byte[16], p => progress(p)) };
            Environment.SetEnvironmentVariable("USBDEVICE_FAIL", unplugged);
            try
            {
                // Every write must return false even though its second block goes through. One
                // failed block fails the whole write.
                foreach (Func<Action<decimal>, bool> write in writes)
                {
                    // The device answers again once the first of the two blocks is done.
                    File.WriteAllText(unplugged, "");
                    Assert.False(write(progress => File.Delete(unplugged)));
                }
            }
            finally
            {
                File.Delete(unplugged);
                Environment.SetEnvironmentVariable("USBDEVICE_FAIL", null);
            }
        }

        [Fact]
        public void LEDcontrolLooksForTheProductIdItIsGiven()
        {
            // The device stand-in is product 0x0511.
            Assert.True(new EditorLEDcontrol(0x187C, 0x0511).OpenDeviceIfNeeded());
            Assert.False(new EditorLEDcontrol(0x187C, 0x0600).OpenDeviceIfNeeded());
            // The tester's copy must likewise find nothing under another product id.
            Assert.False(new TesterLEDcontrol(0x187C, 0x0600).OpenDeviceIfNeeded());
        }
    }
}
