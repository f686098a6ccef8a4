extern alias Editor;

using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using Editor::GarriVel.AlienLights;
using Editor::GarriVel.AlienLights.CustomAutoScrollPanel;
using GarriVel.AlienLights.Data;
using Microsoft.Win32;
using Xunit;
using EditorAction = Editor::GarriVel.AlienLights.Action;

namespace AlienLights.Tests
{
    /// <summary>
    /// The Editor's editing jobs on the LED map, the actions, the colours and the preview, done
    /// through the controls as a user does them: clicks on the map, on the buttons and in the
    /// action dialog. Message boxes are answered Yes / Ok.
    /// </summary>
    public class EditorActionsTests : EditorWindowTests
    {
        // Centres of LED 01 (Keyboard) and LED 03 (Speakers) on the Predator map.
        private static readonly Point Led01 = new Point(139, 115), Led03 = new Point(299, 115);

        private readonly List<string> m_Messages = new List<string>();
        /// <summary>
        /// Each test sets this before the click that opens the action dialog; the default leaves
        /// the dialog untouched.
        /// </summary>
        private System.Action<ActionForm> m_ActionDialog = form => { };

        public EditorActionsTests()
        {
            // Every test starts with a fresh copy of the default theme in Basic mode as the active
            // theme.
            SetActiveTheme(Theme("Active.ath", false));
        }

        #region Helpers

        /// <summary>
        /// Action dialogs are driven by the current m_ActionDialog. Any other dialog has its
        /// control texts recorded and is then accepted, which answers Yes or Ok.
        /// </summary>
        protected override void Answer(Form form)
        {
            if (form is ActionForm)
                m_ActionDialog((ActionForm)form);
            else if (form is BaseDialogForm)
            {
                m_Messages.Add(string.Join(" ", form.Controls.Cast<Control>().Select(control => control.Text)));
                // AcceptButtonClick is non-public, so it is invoked by reflection rather than
                // through a button.
                typeof(BaseDialogForm).GetMethod("AcceptButtonClick", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(form, null);
            }
        }

        /// <summary>
        /// A copy of the default theme (five zones of two LEDs, each with a SetColor action), in
        /// Advanced mode when asked.
        /// </summary>
        private string Theme(string name, bool advanced)
        {
            string file = Path.Combine(m_Folder, name);
            string text = File.ReadAllText(Path.Combine(TestHelpers.BinFolder, "Themes", "Cyberel.ath"));
            // Only the mode tag changes; the zones, LEDs and actions stay as in the shipped theme.
            File.WriteAllText(file, advanced ? text.Replace("<Mode>Basic</Mode>", "<Mode>Advanced</Mode>") : text);
            return file;
        }

        private static MainForm ShowMainForm(string theme)
        {
            MainForm form = new MainForm();
            form.SetThemeToOpen(theme);
            form.Show();
            return form;
        }

        private static void Raise(Control control, string method, EventArgs e)
        {
            // The lookup uses the exact type of e, so the MouseEventArgs and EventArgs overloads
            // are told apart.
            typeof(Control).GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance, null, new[] { e.GetType() }, null).Invoke(control, new object[] { e });
        }

        /// <summary>
        /// A left click on the control at the point (its centre by default).
        /// </summary>
        private static void Click(Control control, Point? point = null)
        {
            Point p = point ?? new Point(control.Width / 2, control.Height / 2);
            // Move, down, up and click come in the order a real click raises them, so handlers
            // that read the position from the move or the press get it.
            Raise(control, "OnMouseMove", new MouseEventArgs(MouseButtons.None, 0, p.X, p.Y, 0));
            Raise(control, "OnMouseDown", new MouseEventArgs(MouseButtons.Left, 1, p.X, p.Y, 0));
            Raise(control, "OnMouseUp", new MouseEventArgs(MouseButtons.Left, 1, p.X, p.Y, 0));
            Raise(control, "OnClick", EventArgs.Empty);
        }

        /// <summary>
        /// A click on the hot spot of the LED map that has the key.
        /// </summary>
        private static void ClickHotSpot(MainForm form, string key)
        {
            ZoneLedMapControl map = Field<ZoneLedMapControl>(form, "zoneLedMapControl");
            HotSpotsMap hotSpots = Field<BaseLedsView_Zone>(map, "_BaseLedsViewZone").HotSpotList;
            // Single throws when no hot spot, or more than one, has the key, so a wrong key fails
            // here.
            HotSpot hotSpot = Field<ArrayList>(hotSpots, "_HotSpots").Cast<HotSpot>().Single(spot => spot.Key == key);
            Rectangle bounds = hotSpot.Bounds;
            // Clicks the centre of the bounds: bounds (100, 90, 40, 50) give the point (120, 115).
            Click(Field<PictureBox>(map, "pictureBoxZoneLedsMap"), new Point(bounds.X + bounds.Width / 2, bounds.Y + bounds.Height / 2));
        }

        private static Color MapPixel(MainForm form, Point point)
        {
            // This reads the rendered bitmap, so it checks what is drawn, not the theme data.
            return ((Bitmap)Field<PictureBox>(Field<ZoneLedMapControl>(form, "zoneLedMapControl"), "pictureBoxZoneLedsMap").Image).GetPixel(point.X, point.Y);
        }

        private static ZoneActions ZoneRow(MainForm form, string zone)
        {
            return Field<ArrayList>(Field<ZonesActionsControl>(form, "zonesActionsControl"), "_ZonesList").Cast<ZoneActions>().Single(row => row.ZoneName == zone);
        }

        private static void ClickZonesActionsButton(MainForm form, string button)
        {
            Click(Field<ImageButtonControl>(Field<ZonesActionsControl>(form, "zonesActionsControl"), button));
        }

        /// <summary>
        /// Picks the colour at the point of the picker's field (hue across, saturation down) and
        /// returns it.
        /// </summary>
        private static Color Pick(ActionForm form, int x)
        {
            ColorPicker picker = Field<ColorPicker>(form, "colorPicker");
            // x is added to the 10-pixel inset and y stays at 10, so picks differ only across the
            // field.
            Click(picker, new Point(10 + x, 10));
            return picker.SelectedColor;
        }

        private static Zone Zone(string name)
        {
            return ThemeManager.GetInstance().CurrentVisualization.ZoneList[name];
        }

        private static string Describe(EditorAction action)
        {
            return action.Type + " " + action.Motion + " " + action.Color1 + " " + action.Color2;
        }

        private static string ZoneOfLed(string led)
        {
            Zone zone = ThemeManager.GetInstance().CurrentVisualization.ZoneList.GetZoneContainingLed(led);
            // An empty string marks an LED in no zone, so the tests compare against "" rather than
            // null.
            return zone == null ? "" : zone.Name;
        }

        #endregion

        #region Jobs

        [Fact]
        public void ClicksOnTheLedMapMoveAnAdvancedLedAndSelectABasicZone()
        {
            // An Advanced theme without the Keyboard zone: its zones no longer carry the model's
            // zone numbers, and LEDs 01 and 02 are in no zone.
            string file = Theme("Advanced.ath", true);
            // Removes the whole Zone element with Id 1. Singleline lets .*? span lines, and the
            // lazy match stops at the first closing tag.
            File.WriteAllText(file, Regex.Replace(File.ReadAllText(file), @"<Zone>\s*<Id>1</Id>.*?</Zone>", "", RegexOptions.Singleline));
            using (MainForm form = ShowMainForm(file))
            {
                Assert.Equal("Speakers", Field<ZonesActionsControl>(form, "zonesActionsControl").ActiveZone);
                // The first click moves LED 10 into the active zone and the second moves 01 there.
                // Clicking 10 again takes it out of every zone.
                ClickHotSpot(form, "10");
                Assert.Equal("Speakers", ZoneOfLed("10"));
                ClickHotSpot(form, "01");
                Assert.Equal("Speakers", ZoneOfLed("01"));
                ClickHotSpot(form, "10");
                Assert.Equal("", ZoneOfLed("10"));
                Assert.Equal(Color.Red.ToArgb(), MapPixel(form, Led01).ToArgb());
                Assert.True(ThemeManager.GetInstance().IsModified);
                // Cleared so that no save question is asked for edits the test does not mean to
                // keep.
                ThemeManager.GetInstance().IsModified = false;

                // In Basic mode the map shows a hot spot per zone.
                Assert.True((bool)typeof(MainForm).GetMethod("OpenTheme", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(form, new object[] { Theme("Basic.ath", false) }));
                // In Basic mode a click selects the zone of the hot spot instead of moving an LED.
                ClickHotSpot(form, "03");
                Assert.Equal("Logo", Field<ZoneControl>(form, "zoneControl").ActiveZone);
            }
        }

        [Fact]
        public void ActionDialogAddsEditsAndRemovesActionsAndTheLoopBoxSetsItsOwnZone()
        {
            string file = Theme("Actions.ath", true);
            using (MainForm form = ShowMainForm(file))
            {
                Click(ZoneRow(form, "Logo")._ZoneButton);
                // Index 0 holds the theme's own SetColor, so the added actions sit at 1 and up.
                Func<int, string> actions = index => Describe((EditorAction)Zone("Logo").ActionList[index]);

                // A morph: red first, blue second, then the first colour shown again.
                Color red = Color.Empty, blue = Color.Empty, green = Color.Empty, yellow = Color.Empty;
                // The handler runs when the dialog opens, so it must be set before the button that
                // opens it.
                m_ActionDialog = dialog =>
                {
                    Click(Field<Control>(dialog, "morphRadioButton"));
                    red = Pick(dialog, 0);
                    Click(Field<Control>(dialog, "secondMorphColor"));
                    blue = Pick(dialog, 103);
                    // The first colour is shown again before accepting, and the stored order must
                    // still be red then blue.
                    Click(Field<Control>(dialog, "firstMorphColor"));
                    Click(Field<Control>(dialog, "Accept_imageButtonControl"));
                };
                ClickZonesActionsButton(form, "AddAction_imageButtonControl");
                Assert.Equal("Morph Fast " + red.ToArgb() + " " + blue.ToArgb(), actions(1));
                Assert.NotEqual(red, blue);

                m_ActionDialog = dialog =>
                {
                    Click(Field<Control>(dialog, "pulseRadioButton"));
                    green = Pick(dialog, 51);
                    Click(Field<Control>(dialog, "Accept_imageButtonControl"));
                };
                ClickZonesActionsButton(form, "AddAction_imageButtonControl");
                // A pulse keeps black as its second colour, since only one colour was picked.
                Assert.Equal("Pulse Fast " + green.ToArgb() + " " + Color.Black.ToArgb(), actions(2));

                // A double click edits the morph into a SetColor.
                m_ActionDialog = dialog =>
                {
                    Click(Field<Control>(dialog, "setClrRadioButton"));
                    yellow = Pick(dialog, 25);
                    Click(Field<Control>(dialog, "Accept_imageButtonControl"));
                };
                // Button 1 is the morph, because button 0 is the original SetColor.
                Raise(Field<ArrayList>(ZoneRow(form, "Logo"), "_ActionButtons").Cast<Control>().ElementAt(1), "OnDoubleClick", EventArgs.Empty);
                Assert.Equal("SetColor NoMotion " + yellow.ToArgb() + " " + Color.Black.ToArgb(), actions(1));

                // Another zone is chosen, then the pulse of Logo is clicked and removed, with the
                // panels scrolled down: the rows stay where they were.
                Click(ZoneRow(form, "Keyboard")._ZoneButton);
                // The pulse is clicked while Keyboard is the chosen zone, so Remove acts on the
                // clicked action and not on the chosen zone.
                Click(Field<ArrayList>(ZoneRow(form, "Logo"), "_ActionButtons").Cast<Control>().ElementAt(2));
                ZonesActionsControl panels = Field<ZonesActionsControl>(form, "zonesActionsControl");
                // ScrollEventType.Last scrolls the actions panel to its end, so the positions
                // below are taken while scrolled.
                Field<ScrollablePanel>(panels, "Actions_panel").performScrollVertical(new ScrollEventArgs(ScrollEventType.Last, 0));
                // Each row gives the top of its zone button and of its first action button. Equal
                // strings after the removal mean no row moved.
                Func<string> rows = () => string.Join(" ", Field<ArrayList>(panels, "_ZonesList").Cast<ZoneActions>().Select(row => row._ZoneButton.Top + "/" + Field<ArrayList>(row, "_ActionButtons").Cast<Control>().First().Top));
                string scrolled = rows();
                ClickZonesActionsButton(form, "RemoveAction_imageButtonControl");
                Assert.Equal(2, Zone("Logo").ActionList.Count);
                Assert.Single(Zone("Keyboard").ActionList);
                Assert.Equal(scrolled, rows());
                // Only the actions panel was scrolled, so the zones panel must have followed it.
                Assert.True(Field<ScrollablePanel>(panels, "Zones_panel").AutoScrollVPos > 0);

                // The Loop box of Lid changes Lid only.
                Click(Field<Control>(ZoneRow(form, "Lid"), "_LoopCheckBox"));
                Assert.False(Zone("Lid").Loop);
                Assert.True(Zone("Logo").Loop);

                // The edits are unsaved: closing asks, Yes saves them.
                Assert.True(ThemeManager.GetInstance().IsModified);
                // Closing goes through Answer, which accepts the save question, so the file is
                // written before the form is disposed.
                Field<ToolStripMenuItem>(form.MenuControl, "CloseTheme_Command").PerformClick();
            }
            Assert.Contains(m_Messages, message => message.Contains("Save changes to the current theme?"));
            ThemeDataset dataset = new ThemeDataset();
            dataset.ReadXml(file);
            // After the removal, Logo keeps its original action and the edited one, both SetColor.
            Assert.Equal(new[] { "SetColor", "SetColor" }, dataset.Action.Rows.Cast<ThemeDataset.ActionRow>().Where(row => row.Zone_Id == 3).Select(row => row.Type));
            Assert.False(dataset.Zone.Rows.Cast<ThemeDataset.ZoneRow>().Single(row => row.Name == "Lid").Loop);
        }

        [Fact]
        public void BasicPaletteColoursTheActiveZoneOrAllZones()
        {
            using (MainForm form = ShowMainForm(Theme("Palette.ath", false)))
            {
                ZoneControl zones = Field<ZoneControl>(form, "zoneControl");
                BasicColorPicker picker = Field<BasicColorPicker>(form, "BasicColorPickerControl");
                ColorPanel[,] palette = Field<ColorPanel[,]>(picker, "_colorPanels");
                zones.SetActiveZone("Speakers");

                // The colour is read back from the panel rather than assumed.
                Click(palette[0, 3]);
                Color yellow = palette[0, 3].ColorAssociated;
                Assert.Equal(yellow.ToArgb(), ((EditorAction)Zone("Speakers").ActionList[0]).Color1);
                Assert.Equal(yellow.ToArgb(), MapPixel(form, Led03).ToArgb());
                Assert.NotEqual(yellow.ToArgb(), ((EditorAction)Zone("Keyboard").ActionList[0]).Color1);
                Assert.True(ThemeManager.GetInstance().IsModified);

                // With this box checked, a palette click colours every zone at once.
                Click(Field<Control>(zones, "checkBoxSelect"));
                Click(palette[1, 0]);
                foreach (Zone zone in ThemeManager.GetInstance().CurrentVisualization.ZoneList)
                    Assert.Equal(palette[1, 0].ColorAssociated.ToArgb(), ((EditorAction)zone.ActionList[0]).Color1);

                // A click on the selector frame applies its colour once.
                int applied = 0;
                // Counting starts here, so the earlier palette clicks are not included.
                picker.ApplySelectedColor += (sender, e) => applied++;
                Click(Field<Panel>(picker, "Selector_panel"));
                Assert.Equal(1, applied);
                ThemeManager.GetInstance().IsModified = false;
            }
        }

        [Fact]
        public void PreviewAnimatesTheActionsOnTheMap()
        {
            using (MainForm form = ShowMainForm(Theme("Preview.ath", true)))
            {
                // One known action per zone makes the sampled map colours predictable.
                Zone("Keyboard").ActionList.Clear();
                Zone("Keyboard").ActionList.Add(new EditorAction(-1, EditorAction.ActionType.Morph, Color.Red, Color.Blue, EditorAction.MotionType.Fast));
                Zone("Speakers").ActionList.Clear();
                Zone("Speakers").ActionList.Add(new EditorAction(-1, EditorAction.ActionType.Pulse, Color.Lime, Color.Black, EditorAction.MotionType.Fast));

                List<Color> keyboard = new List<Color>(), speakers = new List<Color>();
                PictureBox map = Field<PictureBox>(Field<ZoneLedMapControl>(form, "zoneLedMapControl"), "pictureBoxZoneLedsMap");
                // The map is sampled on each invalidation, one entry per drawn frame.
                map.Invalidated += (sender, e) => { keyboard.Add(MapPixel(form, Led01)); speakers.Add(MapPixel(form, Led03)); };
                Click(Field<Control>(form, "AdvancePreview_imageButtonControl"));

                // Six morph frames from red towards blue, then red again.
                Assert.Equal(6, keyboard.Select(color => color.ToArgb()).Distinct().Count());
                Assert.Contains(keyboard, color => color.B > 200 && color.R < 50);
                Assert.Equal(new[] { Color.Lime.ToArgb(), Color.Black.ToArgb() }, speakers.Select(color => color.ToArgb()).Distinct().Take(2));
                // After the run the map is back to the morph's first colour.
                Assert.Equal(Color.Red.ToArgb(), MapPixel(form, Led01).ToArgb());
                ThemeManager.GetInstance().IsModified = false;
            }
        }

        #endregion

        #region Rules

        [Fact]
        public void ZoneButtonsAreBuiltForAnyColumnCountAndAColourWithoutZonesColoursNothing()
        {
            // The LED layout is loaded directly, since no MainForm is shown in this test.
            ThemeManager.DSSystemLeds.ReadXml(Path.Combine(TestHelpers.BinFolder, "Predator", "SystemLeds.xml"), System.Data.XmlReadMode.InferSchema);
            ThemeManager theme = ThemeManager.GetInstance();
            theme.CreateNewTheme(WorkingMode.Basic);
            using (ZoneControl zones = new ZoneControl(0))
            {
                zones.InitData(theme);
                zones.RefreshData();
                Assert.Equal("Keyboard", zones.ActiveZone);

                // A new visualization has no zones, so setting a colour changes nothing and no
                // zone is active.
                theme.CurrentVisualization = new Visualization("Notepad", 3, "notepad.exe");
                zones.RefreshData();
                zones.SetColorToCurrentZone(Color.Red);
                Assert.Equal("", zones.ActiveZone);
            }
        }

        [Fact]
        public void PreviewFramesBlendAMorphAndAlternateAPulse()
        {
            EditorAction morph = new EditorAction(-1, EditorAction.ActionType.Morph, Color.FromArgb(0, 0, 0), Color.FromArgb(120, 60, 240), EditorAction.MotionType.Fast);
            Assert.Equal(6, morph.PreviewFrames);
            Assert.Equal(Color.FromArgb(0, 0, 0), morph.GetColorInCurrentTime(0));
            // Frame 3 of 6 is halfway, so each channel is half of (120, 60, 240), giving (60, 30,
            // 120).
            Assert.Equal(Color.FromArgb(60, 30, 120), morph.GetColorInCurrentTime(3));
            morph.Motion = EditorAction.MotionType.Slow;
            // Slow motion gives one frame fewer than Fast.
            Assert.Equal(5, morph.PreviewFrames);

            EditorAction pulse = new EditorAction(-1, EditorAction.ActionType.Pulse, Color.Red, Color.Black, EditorAction.MotionType.Fast);
            // A pulse alternates its two colours frame by frame, starting with the first.
            Assert.Equal(new[] { Color.Red, Color.Black, Color.Red, Color.Black, Color.Red, Color.Black },
                Enumerable.Range(0, pulse.PreviewFrames).Select(pulse.GetColorInCurrentTime));
            EditorAction setColor = new EditorAction(-1, EditorAction.ActionType.SetColor, Color.Red, Color.Black, EditorAction.MotionType.NoMotion);
            // SetColor shows only its first colour, whatever the frame count.
            Assert.Equal(new[] { Color.Red }, Enumerable.Range(0, setColor.PreviewFrames).Select(setColor.GetColorInCurrentTime).Distinct());
        }

        #endregion
    }
}
