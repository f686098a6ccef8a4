extern alias Editor;

using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Editor::GarriVel.AlienLights;
using GarriVel.AlienLights.Data;
using GarriVel.Utilities;
using Microsoft.Win32;
using Xunit;
using EditorAction = Editor::GarriVel.AlienLights.Action;

namespace AlienLights.Tests
{
    /// <summary>
    /// The Editor: its theme jobs through MainForm, its menu and ThemeManager, with the
    /// dialogs they show answered as a user would (Ok / Yes, or Cancel / No).
    /// </summary>
    public class EditorTests : EditorWindowTests
    {
        /// <summary>
        /// Each dialog is kept as "TypeName: its texts"; tests match either the part before ':' or
        /// text inside it.
        /// </summary>
        private readonly List<string> m_Dialogs = new List<string>();
        /// <summary>
        /// True answers Ok/Yes. A test sets it to false before a dialog to answer Cancel/No, and it
        /// stays false for every later dialog of that test.
        /// </summary>
        private bool m_Accept = true;
        /// <summary>
        /// Runs after the dialog's texts are kept and before its button is pressed, so it can set
        /// controls that the answer then reads.
        /// </summary>
        private System.Action<Form> m_BeforeAnswer = form => { };
        /// <summary>
        /// Gets the forms that are not BaseDialogForm, such as the file dialog. By default it does
        /// nothing with them.
        /// </summary>
        private System.Action<Form> m_FileDialog = form => { };

        public EditorTests()
        {
            // The active theme is a copy of the default theme.
            SetActiveTheme(CopyOfDefaultTheme("Active.ath"));
        }

        #region Helpers

        /// <summary>
        /// Answers each dialog with its own Ok/Yes (or Cancel/No) button and keeps its texts.
        /// </summary>
        protected override void Answer(Form form)
        {
            // These forms are never added to m_Dialogs, so Assert.Empty(m_Dialogs) counts only the
            // Editor's own dialogs.
            if (!(form is BaseDialogForm))
            {
                m_FileDialog(form);
                return;
            }
            m_Dialogs.Add(form.GetType().Name + ": " + string.Join(" ", Texts(form)));
            m_BeforeAnswer(form);
            string button = m_Accept ? "AcceptButtonClick" : "CancelButtonClick";
            // The buttons' handlers are non-public instance methods found by name. If one is
            // renamed, GetMethod returns null and every test here throws.
            typeof(BaseDialogForm).GetMethod(button, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(form, null);
        }

        /// <summary>
        /// Opens the Editor's window as Program does, on the theme given (/theme:) or the active one.
        /// </summary>
        private static MainForm ShowMainForm(string themeToOpen = null)
        {
            MainForm form = new MainForm();
            if (themeToOpen != null)
                form.SetThemeToOpen(themeToOpen);
            // Show, not ShowDialog, so the test goes on with the window open. The caller disposes
            // it.
            form.Show();
            return form;
        }

        private static object Call(MainForm form, string method, params object[] arguments)
        {
            // Overloads are chosen by the arguments' runtime types. No argument may be null, and
            // each must match the parameter type exactly. No arguments picks the parameterless
            // overload, as with Call(form, "SaveTheme").
            Type[] types = arguments.Select(argument => argument.GetType()).ToArray();
            return typeof(MainForm).GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance, null, types, null).Invoke(form, arguments);
        }

        private static ToolStripMenuItem Menu(MainForm form, string command)
        {
            // The menu's items are fields named as the commands, such as "NewTheme_Command".
            return Field<ToolStripMenuItem>(form.MenuControl, command);
        }

        private static string ActiveTheme()
        {
            return (string)Registry.CurrentUser.OpenSubKey(ActiveThemeKey).GetValue("Theme");
        }

        private static string Normalized(string path)
        {
            // Lets paths written with either separator compare equal: "C:\a/b" and "C:/a\b" both
            // give "C:/a/b". Letter case is kept.
            return path.Replace('\\', '/');
        }

        private static bool ConfigurationUpdated(NamedEvent configurationUpdated)
        {
            // Only a result of 0, the index of the one handle given, counts as signalled. The
            // bounded wait makes a missing signal fail the test instead of hanging it.
            return NamedEvent.WaitForMultipleObjects(new[] { configurationUpdated.EventHnd }, 1000, false) == 0;
        }

        /// <summary>
        /// The theme as text: each visualization with its zones, their LEDs and their actions.
        /// </summary>
        private static string Describe(ThemeManager theme)
        {
            List<string> lines = new List<string> { theme.ThemeName + " " + theme.ThemeModel + " " + theme.ThemeMode };
            foreach (Visualization visualization in theme.VisualizationList)
            {
                lines.Add(visualization.Name + " " + visualization.Type + " " + visualization.FileName);
                foreach (Zone zone in visualization.ZoneList)
                {
                    // Each LED name is followed by a space, so a zone line ends as "leds 01 02 05
                    // ". The assertions on the saved text rely on that trailing space.
                    string leds = "";
                    foreach (Editor::GarriVel.AlienLights.Led led in zone.LedList)
                        leds += led.Name + " ";
                    lines.Add("  " + zone.Name + " " + zone.Loop + " " + zone.Position + " leds " + leds);
                    foreach (EditorAction action in zone.ActionList)
                        lines.Add("    " + action.Type + " " + action.Motion + " " + action.Color1 + " " + action.Color2);
                }
            }
            // Joined with "\n", so a zone line followed by "\n" in an assertion must have a next
            // line after it.
            return string.Join("\n", lines);
        }

        #endregion

        #region Jobs

        [Fact]
        public void FirstStartOpensTheUsersCopyOfTheDefaultThemeOnTheLedMap()
        {
            // With false, an absent key is no error. Together with the deleted copy, this is the
            // state of a first start.
            Registry.CurrentUser.DeleteSubKeyTree(ActiveThemeKey, false);
            // The user's copy of the default theme, under LocalApplicationData.
            string copy = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Cyberel", "Cyberel AlienFX", "Themes", "Cyberel.ath");
            File.Delete(copy);

            using (MainForm form = ShowMainForm())
            {
                ThemeManager theme = ThemeManager.GetInstance();
                Assert.True(File.Exists(copy));
                // Both sides are normalized because the registry value and ThemeFileName may use
                // different separators.
                Assert.Equal(Normalized(copy), Normalized(ActiveTheme()));
                Assert.Equal(Normalized(copy), Normalized(theme.ThemeFileName));
                Assert.Equal("Cyberel Predator Basic", theme.ThemeName + " " + theme.ThemeModel + " " + theme.ThemeMode);
                Assert.Equal(5, theme.CurrentVisualization.ZoneList.Count);
                Assert.NotNull(Field<PictureBox>(Field<ZoneLedMapControl>(form, "zoneLedMapControl"), "pictureBoxZoneLedsMap").Image);
            }
            Assert.Empty(m_Dialogs);
        }

        [Fact]
        public void NewThemeSavedClosedAndOpenedAgainKeepsItsVisualizationsZonesLedsAndActions()
        {
            string file = Path.Combine(m_Folder, "Saved.ath");
            // Advanced is picked before ChooseModeForm is accepted, so New Theme makes an Advanced
            // theme.
            m_BeforeAnswer = form => { if (form is ChooseModeForm) Field<RadioButton>(form, "Advanced_radioButton").Checked = true; };
            string saved;
            using (MainForm form = ShowMainForm())
            {
                ThemeManager theme = ThemeManager.GetInstance();
                Menu(form, "NewTheme_Command").PerformClick();
                // A new theme has no file name, so the text has a double space: "New Theme" + " "
                // + "" + " " + "Advanced".
                Assert.Equal("New Theme  Advanced", theme.ThemeName + " " + theme.ThemeFileName + " " + theme.ThemeMode);

                // What the Advanced mode's controls do: an application, an action, a LED moved.
                theme.VisualizationList.Add(new Visualization("Notepad", 3, "notepad.exe"));
                // Non-public, called by name. It makes New_Email current, so the zone edits below
                // go to it.
                Call(form, "SelectVisualization", "New_Email");
                theme.CurrentVisualization.AddNewAction("Logo", EditorAction.ActionType.Morph, Color.Red, Color.Blue, EditorAction.MotionType.Fast);
                // The LED is taken out of every zone of New_Email and then added to Keyboard, so
                // it moves rather than appearing twice.
                theme.DeleteLedFromAllZones("New_Email", "05");
                theme.AddLedToZoneInCurrentVisualization("Keyboard", "05");

                // Gives Save a path to write to.
                theme.ThemeFileName = file;
                Menu(form, "SaveTheme_Command").PerformClick();
                Assert.False(theme.IsModified);
                // Taken before closing, then compared with the reopened theme, so every part of
                // Describe must survive the file.
                saved = Describe(theme);

                Menu(form, "CloseTheme_Command").PerformClick();
                Assert.True(theme.Empty);
                Assert.True((bool)Call(form, "OpenTheme", file));
                Assert.Equal(saved, Describe(theme));
            }
            // Exactly one dialog: an unchanged theme closes without a save prompt.
            Assert.Equal(new[] { "ChooseModeForm" }, m_Dialogs.Select(dialog => dialog.Split(':')[0]));
            Assert.Contains("  Keyboard False 0 leds 01 02 05 \n", saved);
            // The Morph line must follow Logo's zone line directly. Its colours are ARGB ints: Red
            // is -65536 and Blue is -16776961.
            Assert.Contains("  Logo False 2 leds 06 \n    Morph Fast " + Color.Red.ToArgb() + " " + Color.Blue.ToArgb(), saved);

            // The Controller reads the visualizations by type and file name and the LEDs' registers.
            ThemeDataset dataset = new ThemeDataset();
            dataset.ReadXml(file);
            // Single: exactly one row has type 3, the Notepad visualization added above.
            Assert.Equal("notepad.exe", dataset.Visualization.Rows.Cast<ThemeDataset.VisualizationRow>().Single(row => row.Type == 3).FileName);
            // LED rows come in order with ids 1..10 and names from ToString("00"), so 7 is stored
            // as "07".
            Assert.Equal(Enumerable.Range(1, 10), dataset.Led.Rows.Cast<ThemeDataset.LedRow>().Select(row => row.Led_Id));
            Assert.Equal(Enumerable.Range(1, 10).Select(i => i.ToString("00")), dataset.Led.Rows.Cast<ThemeDataset.LedRow>().Select(row => row.Name));
        }

        [Fact]
        public void ExitAsksToSaveAChangedThemeAndSavesIt()
        {
            string file = CopyOfDefaultTheme("Changed.ath");
            // No using block: Exit disposes the window itself, as checked below.
            MainForm form = ShowMainForm(file);
            ThemeManager.GetInstance().CurrentVisualization.SetZoneActionColor("Lid", 0, EditorAction.ActionType.SetColor, Color.White, Color.Empty);

            // The save prompt is accepted (m_Accept is true), so the change is written before the
            // window goes.
            Menu(form, "Exit_Command").PerformClick();

            Assert.True(form.IsDisposed);
            Assert.Contains(m_Dialogs, dialog => dialog.Contains("Save changes to the current theme?"));
            ThemeDataset dataset = new ThemeDataset();
            dataset.ReadXml(file);
            // White's ARGB value is -1.
            Assert.Contains(dataset.Action.Rows.Cast<ThemeDataset.ActionRow>(), row => row.Color1 == Color.White.ToArgb());
        }

        [Fact]
        public void ApplyMakesTheThemeActiveAndSignalsTheController()
        {
            string file = CopyOfDefaultTheme("Applied.ath");
            NamedEvent configurationUpdated = new NamedEvent("CONFIGURATION_UPDATED", false, true);
            // A zero wait before Apply takes any signal already pending, so the wait after Apply
            // counts only this test's signal.
            NamedEvent.WaitForMultipleObjects(new[] { configurationUpdated.EventHnd }, 0, false);

            using (MainForm form = ShowMainForm(file))
                Menu(form, "Apply_Command").PerformClick();

            // Compared exactly: the active theme is stored as the path given.
            Assert.Equal(file, ActiveTheme());
            Assert.True(ConfigurationUpdated(configurationUpdated));
            // Apply also shows a dialog about the Controller. SetThemeAsActive below shows none.
            Assert.Contains(m_Dialogs, dialog => dialog.Contains("until you start Cyberel AlienFX Controller"));
        }

        [Fact]
        public void ApplyOfAChangeThatCannotBeSavedLeavesTheActiveThemeAsItWas()
        {
            string file = CopyOfDefaultTheme("Unwritable.ath");
            string active = ActiveTheme();

            using (MainForm form = ShowMainForm(file))
            {
                ThemeManager.GetInstance().CurrentVisualization.SetZoneActionColor("Lid", 0, EditorAction.ActionType.SetColor, Color.White, Color.Empty);
                // The theme's file is now a folder, which cannot be written.
                File.Delete(file);
                // A folder of the same name makes saving fail, and with it the Apply.
                Directory.CreateDirectory(file);
                Menu(form, "Apply_Command").PerformClick();
                Assert.True(ThemeManager.GetInstance().IsModified);
                // Cleared so the change that could not be saved is not carried into closing the
                // window.
                ThemeManager.GetInstance().IsModified = false;
            }
            Assert.Equal(active, ActiveTheme());
        }

        [Fact]
        public void ThemeSwitchOpensTheThemeAndOpenSwitchMakesItActive()
        {
            string file = CopyOfDefaultTheme("Switch.ath");
            NamedEvent configurationUpdated = new NamedEvent("CONFIGURATION_UPDATED", false, true);
            NamedEvent.WaitForMultipleObjects(new[] { configurationUpdated.EventHnd }, 0, false);

            using (MainForm form = ShowMainForm(file))
                Assert.Equal(file, ThemeManager.GetInstance().ThemeFileName);
            // Opening a theme in the window does not make it active.
            Assert.NotEqual(file, ActiveTheme());

            // /open applies the theme before the window shows.
            using (MainForm form = new MainForm())
                Assert.True(form.SetThemeAsActive(file));
            Assert.Equal(file, ActiveTheme());
            Assert.True(ConfigurationUpdated(configurationUpdated));
            Assert.Empty(m_Dialogs);
        }

        [Fact]
        public void ViewMenuSwitchesTheModeAndTheModeDialogSetting()
        {
            using (MainForm form = ShowMainForm())
            {
                TabControl tabs = Field<TabControl>(form, "Mode_uiTab");
                // With the theme closed, the mode switches below show no dialog (see the last
                // assertion).
                Menu(form, "CloseTheme_Command").PerformClick();

                Menu(form, "AdvancedMode_Command").PerformClick();
                Assert.Equal(WorkingMode.Advanced, ApplicationSettings.Mode);
                Assert.Equal("Advanced_uiTabPage", tabs.SelectedTab.Name);
                Menu(form, "BasicMode_Command").PerformClick();
                Assert.Equal(WorkingMode.Basic, ApplicationSettings.Mode);
                Assert.Equal("Basic_uiTabPage", tabs.SelectedTab.Name);

                bool showDialog = ApplicationSettings.ShowWorkingModeDialog;
                Menu(form, "ShowModeWindow_Commmand").PerformClick();
                Assert.Equal(!showDialog, ApplicationSettings.ShowWorkingModeDialog);
                // Each click toggles the setting, so two clicks leave it as the test found it.
                Menu(form, "ShowModeWindow_Commmand").PerformClick();
                Assert.Equal(showDialog, ApplicationSettings.ShowWorkingModeDialog);
            }
            Assert.Empty(m_Dialogs);
        }

        [Fact]
        public void HelpOpensAboutAndGettingStarted()
        {
            using (MainForm form = ShowMainForm())
            {
                Menu(form, "About_Command").PerformClick();
                // Only Getting Started is cancelled. Answered that way, it leaves
                // ShowGettingStartedDialog false.
                m_Accept = false;
                Menu(form, "GettingStarted_Command").PerformClick();
            }
            Assert.Equal(new[] { "AboutForm", "GettingStartedForm" }, m_Dialogs.Select(dialog => dialog.Split(':')[0]));
            Assert.Contains("Version", m_Dialogs[0]);
            Assert.False(ApplicationSettings.ShowGettingStartedDialog);
        }

        #endregion

        #region Rules

        [Fact]
        public void IsModifiedTurnsTrueOnEachEditAndFalseOnLoadAndSave()
        {
            // No window is shown here, so the system LEDs are read directly before the theme is
            // loaded.
            ThemeManager.DSSystemLeds.ReadXml(Path.Combine(TestHelpers.BinFolder, "Predator", "SystemLeds.xml"), XmlReadMode.InferSchema);
            ThemeManager theme = ThemeManager.GetInstance();
            string file = CopyOfDefaultTheme("Modified.ath");
            theme.Clear();
            Assert.True(theme.LoadTheme(file, new ThemeDataset()));
            Assert.False(theme.IsModified);

            Visualization visualization = theme.CurrentVisualization = theme.VisualizationList["Default"];
            // The order matters. Index 1 in RemoveAction is the Pulse added by the edit before it,
            // and Notepad is removed only after it is added.
            System.Action[] edits = {
                () => theme.DeleteLedFromAllZones("Default", "01"),
                () => theme.AddLedToZoneInCurrentVisualization("Lid", "01"),
                () => visualization.SetZoneActionColor("Logo", 0, EditorAction.ActionType.SetColor, Color.Red, Color.Empty),
                () => visualization.AddNewAction("Logo", EditorAction.ActionType.Pulse, Color.Red, Color.Black, EditorAction.MotionType.Fast),
                () => visualization.RemoveAction("Logo", (EditorAction)visualization.ZoneList["Logo"].ActionList[1]),
                () => theme.VisualizationList.Add(new Visualization("Notepad", 3, "notepad.exe")),
                () => theme.VisualizationList.Remove(theme.VisualizationList["Notepad"]) };
            foreach (System.Action edit in edits)
            {
                // Cleared before each edit, so each edit must set the flag by itself.
                theme.IsModified = false;
                edit();
                Assert.True(theme.IsModified);
            }

            Assert.True(theme.SaveTheme(file, "Modified"));
            Assert.False(theme.IsModified);

            // A file that is not a theme does not open, and leaves the flag as it was.
            string other = Path.Combine(m_Folder, "Other.xml");
            File.WriteAllText(other, "<Other><Name>x</Name></Other>");
            theme.Clear();
            // The XML is well formed but is not a theme.
            Assert.False(theme.LoadTheme(other, new ThemeDataset()));
            Assert.True(theme.Empty);
            Assert.False(theme.IsModified);
        }

        [Fact]
        public void FramesKeepTheirBlackGapsThroughTheThemeAndATweenOfNoFramesIsEmpty()
        {
            int red = Color.Red.ToArgb(), black = Color.Black.ToArgb();
            Frames frames = new Frames();
            foreach (int color in new[] { red, black, red, red })
                frames.Add(new Frame(frames.Count + 1, color));
            ThemeDataset dataset = new ThemeDataset();
            Assert.True(frames.CopyToDataset(dataset, 1));

            Frames loaded = new Frames();
            loaded.LoadFromDataset(dataset, 1);
            Assert.Equal(new[] { red, black, red, red }, Enumerable.Range(0, loaded.Count).Select(i => loaded[i].Color));
            // A tween of 0 frames gives no colours.
            Assert.Empty(Tweener.CreateTweener(Color.Red, Color.Blue, 0));
        }

        [Fact]
        public void ThemeOfAnotherModelOpensReadOnly()
        {
            string file = Path.Combine(m_Folder, "OtherModel.ath");
            // The default theme with only its model changed.
            File.WriteAllText(file, File.ReadAllText(CopyOfDefaultTheme("Predator.ath")).Replace("<Model>Predator</Model>", "<Model>Other</Model>"));
            string before = File.ReadAllText(file);

            using (MainForm form = ShowMainForm())
            {
                Assert.True((bool)Call(form, "OpenTheme", file));
                // Forced so that Save has something to write. Save must refuse, and the file stays
                // as read (see below).
                ThemeManager.GetInstance().IsModified = true;
                Assert.False((bool)Call(form, "SaveTheme"));
                ThemeManager.GetInstance().IsModified = false;
            }

            Assert.Equal(before, File.ReadAllText(file));
            Assert.Contains(m_Dialogs, dialog => dialog.Contains("You will not be able to edit the theme."));
            Assert.Contains(m_Dialogs, dialog => dialog.Contains("The theme model is not compatible with this computer."));
        }

        [Fact]
        public void OpeningAFileThatIsNotAThemeLeavesTheWindowAsClosingDoes()
        {
            string file = Path.Combine(m_Folder, "Notes.ath");
            File.WriteAllText(file, "not a theme");
            // The file dialog: its file name box takes the path, then Open.
            m_FileDialog = dialog =>
            {
                // The file dialog's name box is the one ComboBox with empty text. Single throws if
                // there is none, or more than one.
                dialog.Controls.OfType<ComboBox>().Single(box => box.Text == "").Text = file;
                dialog.Controls.OfType<Button>().Single(button => button.Text == "Open").PerformClick();
            };

            using (MainForm form = ShowMainForm())
            {
                // The title with " - ThemeName" removed: "App - Theme" becomes "App", as a closed
                // theme shows it.
                string closedTitle = form.Text.Replace(" - " + ThemeManager.GetInstance().ThemeName, "");
                Menu(form, "OpenTheme_Command").PerformClick();

                Assert.True(ThemeManager.GetInstance().Empty);
                Assert.Equal(closedTitle, form.Text);
                Assert.False(Menu(form, "SaveTheme_Command").Enabled);
                Assert.False(Menu(form, "Apply_Command").Enabled);
            }
        }

        #endregion
    }
}
