extern alias Controller;
extern alias Editor;

using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Windows.Forms;
using Editor::GarriVel.AlienLights;
using GarriVel.AlienLights.Data;
using Microsoft.Win32;
using Xunit;
using ControllerThemeManager = Controller::GarriVel.AlienLights.ThemeManager;
using EventType = Controller::GarriVel.AlienLights.EventType;

namespace AlienLights.Tests
{
    /// <summary>
    /// The Editor's Advanced mode: the tree of visualizations, the applications and the zones,
    /// worked through the window's own buttons, with the dialogs they show answered as a user would.
    /// </summary>
    public class EditorTreeZonesTests : EditorWindowTests
    {
        private readonly List<string> m_Dialogs = new List<string>();
        /// <summary>
        /// Accepts by default. A test replaces it before pressing the button whose dialog needs
        /// another answer.
        /// </summary>
        private Action<Form> m_Answer = Accept;

        public EditorTreeZonesTests()
        {
            SetActiveTheme(CopyOfDefaultTheme("Active.ath"));
        }

        #region Helpers

        protected override void Answer(Form form)
        {
            // Other forms are neither kept nor answered.
            if (!(form is BaseDialogForm))
                return;
            m_Dialogs.Add(form.GetType().Name + ": " + string.Join(" ", Texts(form)));
            if (form is ChooseModeForm)
                Field<RadioButton>(form, "Advanced_radioButton").Checked = true;
            m_Answer(form);
        }

        private static void Accept(Form form)
        {
            Invoke(form, typeof(BaseDialogForm), "AcceptButtonClick");
        }

        /// <summary>
        /// Types each name in the zone dialog and accepts it, then closes it (Done / Cancel) if it
        /// is still open.
        /// </summary>
        private static Action<Form> TypeZoneNames(params string[] names)
        {
            return form =>
            {
                if (!(form is AddZoneForm))
                {
                    Accept(form);
                    return;
                }
                foreach (string name in names)
                {
                    Field<TextBox>(form, "edtName").Text = name;
                    Accept(form);
                }
                // The form may close itself after the last name, at the maximum number of zones.
                // It is cancelled only if it is still open.
                if (form.Visible)
                    Invoke(form, typeof(BaseDialogForm), "CancelButtonClick");
            };
        }

        private static object Invoke(object owner, Type type, string method, params object[] arguments)
        {
            return type.GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(owner, arguments);
        }

        /// <summary>
        /// A left click on an image button: mouse up (ButtonClick) and Click.
        /// </summary>
        private static void Press(object owner, string button)
        {
            ImageButtonControl control = Field<ImageButtonControl>(owner, button);
            // A disabled button fails here, with its field name as the message.
            Assert.True(control.Enabled, button);
            // Left button, one click, at (1, 1), no wheel delta.
            Invoke(control, typeof(ImageButtonControl), "OnMouseUp", new MouseEventArgs(MouseButtons.Left, 1, 1, 1, 0));
            Invoke(control, typeof(Control), "OnClick", EventArgs.Empty);
        }

        /// <summary>
        /// The Editor's window with a new Advanced theme, that is saved to the file given.
        /// </summary>
        private static MainForm ShowNewAdvancedTheme(string file)
        {
            MainForm form = new MainForm();
            form.Show();
            Field<ToolStripMenuItem>(form.MenuControl, "NewTheme_Command").PerformClick();
            // Set after New, so a later Save or a save prompt on Close writes to this file.
            ThemeManager.GetInstance().ThemeFileName = file;
            return form;
        }

        private static string TreeText(TreeView tree)
        {
            // Text such as "System State: Default | Applications: ". A root without children ends
            // in ": ".
            return string.Join(" | ", tree.Nodes.Cast<TreeNode>().Select(root => root.Text + ": " + string.Join(", ", root.Nodes.Cast<TreeNode>().Select(node => node.Text))));
        }

        private static string ZoneNames(Visualization visualization)
        {
            List<string> names = new List<string>();
            foreach (Zone zone in visualization.ZoneList)
                names.Add(zone.Name);
            return string.Join(" ", names);
        }

        /// <summary>
        /// A shortcut (.lnk) whose link information points to the target file.
        /// </summary>
        private static void WriteShortcut(string link, string target)
        {
            // Written with Encoding.Default, so the target path must be representable in that code
            // page.
            byte[] path = Encoding.Default.GetBytes(target + "\0\0");
            List<byte> data = new List<byte>(BitConverter.GetBytes(0x4C));
            data.AddRange(new byte[16]);
            data.AddRange(BitConverter.GetBytes(0x02));
            data.AddRange(new byte[0x4C - 0x18]);
            foreach (int value in new[] { 0x1C + path.Length, 0x1C, 1, 0, 0x1C, 0, 0x1C + path.Length - 1 })
                data.AddRange(BitConverter.GetBytes(value));
            data.AddRange(path);
            // Creates the link's folders, which may be nested several deep.
            Directory.CreateDirectory(Path.GetDirectoryName(link));
            File.WriteAllBytes(link, data.ToArray());
        }

        #endregion

        #region Jobs

        [Fact]
        public void TheTreeShowsTheSystemStatesEventsAndApplicationsAndAVisualizationWithoutZonesGetsTheDefaultOnes()
        {
            using (MainForm form = ShowNewAdvancedTheme(Path.Combine(m_Folder, "Tree.ath")))
            {
                ThemeManager theme = ThemeManager.GetInstance();
                TreeView tree = Field<TreeView>(form, "treeViewVisualizations");
                Assert.Equal("System State: Default | System Events: New Email | Applications: ", TreeText(tree));
                Assert.Equal("Default", theme.CurrentVisualization.Name);

                // New_Email has no zones of its own until it is selected.
                Assert.False(theme.VisualizationList["New_Email"].ZonesDefined());
                tree.SelectedNode = tree.Nodes[1].Nodes[0];
                Assert.Equal("New_Email", theme.CurrentVisualization.Name);
                Assert.Equal("Keyboard Speakers Logo Touchpad Lid", ZoneNames(theme.CurrentVisualization));
                ZonesActionsControl zonesActions = Field<ZonesActionsControl>(form, "zonesActionsControl");
                Assert.Equal(5, Field<ArrayList>(zonesActions, "_ZonesList").Count);
                // Keyboard, the first zone, becomes the active one.
                Assert.Equal("Keyboard", zonesActions.ActiveZone);

                // The Applications root has no visualization, so nothing is current and no zone
                // rows remain.
                tree.SelectedNode = tree.Nodes[2];
                Assert.Null(theme.CurrentVisualization);
                Assert.Empty(Field<ArrayList>(zonesActions, "_ZonesList"));
            }
        }

        [Fact]
        public void AStartWithoutAnActiveThemeNameSaysSoAndTheTreeOfANewThemeRefreshesTheZones()
        {
            // CreateSubKey opens the key or makes it, so only the "Theme" value goes missing.
            Registry.CurrentUser.CreateSubKey(ActiveThemeKey).DeleteValue("Theme", false);
            // As at a program's start, no theme is loaded.
            ThemeManager.GetInstance().Clear();
            using (MainForm form = ShowNewAdvancedTheme(Path.Combine(m_Folder, "New.ath")))
            {
                TreeView tree = Field<TreeView>(form, "treeViewVisualizations");
                tree.SelectedNode = tree.Nodes[1].Nodes[0];
                Assert.Equal(5, Field<ArrayList>(Field<ZonesActionsControl>(form, "zonesActionsControl"), "_ZonesList").Count);
            }
            // The start without a theme name shows this dialog. The new theme still works after
            // it.
            Assert.Contains(m_Dialogs, dialog => dialog.Contains("The theme file name is empty."));
        }

        [Fact]
        public void AnApplicationPickedFromTheStartMenuIsSavedForTheControllerAndRemoved()
        {
            string programs = Path.Combine(m_Folder, "ProgramData", "Microsoft", "Windows", "Start Menu", "Programs");
            string exe = Path.Combine(m_Folder, "notepad.exe");
            File.WriteAllText(exe, "");
            WriteShortcut(Path.Combine(programs, "Accessories", "Notepad.lnk"), exe);
            // Each folder holds a subfolder named as the other: each stays in its own place.
            WriteShortcut(Path.Combine(programs, "Accessories", "Games", "Chess.lnk"), exe);
            WriteShortcut(Path.Combine(programs, "Games", "Accessories", "Solitaire.lnk"), exe);
            // The applications browser reads the Start Menu under ProgramData, so it sees only
            // these shortcuts.
            Environment.SetEnvironmentVariable("ProgramData", Path.Combine(m_Folder, "ProgramData"));
            m_Answer = form =>
            {
                if (form is ApplicationsBrowserForm)
                {
                    TreeView applications = Field<TreeView>(form, "Applications_treeView");
                    Assert.Equal("Accessories: Games, Notepad | Games: Accessories", TreeText(applications));
                    // Nodes[0].Nodes[1] is Notepad under Accessories.
                    applications.SelectedNode = applications.Nodes[0].Nodes[1];
                }
                Accept(form);
            };
            string file = Path.Combine(m_Folder, "Applications.ath");

            try
            {
                using (MainForm form = ShowNewAdvancedTheme(file))
                {
                    ThemeManager theme = ThemeManager.GetInstance();
                    TreeView tree = Field<TreeView>(form, "treeViewVisualizations");
                    Press(form, "AddAplication_imageButtonControl");
                    Assert.Equal("System State: Default | System Events: New Email | Applications: Notepad", TreeText(tree));
                    Assert.Equal("Notepad", theme.CurrentVisualization.Name);
                    Assert.Equal(5, theme.CurrentVisualization.ZoneList.Count);
                    Assert.True(theme.IsModified);

                    Field<ToolStripMenuItem>(form.MenuControl, "SaveTheme_Command").PerformClick();
                    SetActiveTheme(file);
                    // A lookup by "NOTEPAD.EXE" finds "notepad.exe", so the Controller matches
                    // application names regardless of case.
                    Assert.Equal("notepad.exe", new ControllerThemeManager().LookUpVisualization(EventType.Application, "NOTEPAD.EXE").ApplicationName);

                    Assert.False(theme.IsModified);
                    Press(form, "RemoveApplication_imageButtonControl");
                    Assert.Equal("System State: Default | System Events: New Email | Applications: ", TreeText(tree));
                    Assert.Null(theme.VisualizationList["Notepad"]);
                    Assert.True(theme.IsModified);
                    // With no application left, Remove is disabled.
                    Assert.False(Field<ImageButtonControl>(form, "RemoveApplication_imageButtonControl").Enabled);
                    // The theme was changed after the save, so Close prompts and the accepted
                    // prompt writes the file checked below.
                    Field<ToolStripMenuItem>(form.MenuControl, "CloseTheme_Command").PerformClick();
                }
            }
            finally
            {
                // Removes the variable for the rest of the process, so later tests do not read the
                // fake folder.
                Environment.SetEnvironmentVariable("ProgramData", null);
            }
            Assert.Contains(m_Dialogs, dialog => dialog.Contains("Are you sure you want to remove 'Notepad'?"));
            Assert.Contains(m_Dialogs, dialog => dialog.Contains("Save changes to the current theme?"));
            ThemeDataset dataset = new ThemeDataset();
            dataset.ReadXml(file);
            Assert.DoesNotContain(dataset.Visualization.Rows.Cast<ThemeDataset.VisualizationRow>(), row => row.Type == 3);
        }

        [Fact]
        public void ZonesAreAddedRenamedAndRemovedAndTheChangedThemeIsSavedOnClose()
        {
            string file = Path.Combine(m_Folder, "Zones.ath");
            // A closed window's zones no longer answer double clicks.
            new MainForm().Dispose();
            using (MainForm form = ShowNewAdvancedTheme(file))
            {
                ThemeManager theme = ThemeManager.GetInstance();
                ZonesActionsControl zonesActions = Field<ZonesActionsControl>(form, "zonesActionsControl");
                ArrayList zoneRows = Field<ArrayList>(zonesActions, "_ZonesList");

                // Speakers is selected and removed; its neighbour Keyboard is selected.
                ((ZoneActions)zoneRows[1]).Selected = true;
                Press(zonesActions, "RemoveZone_imageButtonControl");
                Assert.Equal("Keyboard Logo Touchpad Lid", ZoneNames(theme.CurrentVisualization));
                Assert.Equal("Keyboard", zonesActions.ActiveZone);

                theme.IsModified = false;
                // The trailing space is trimmed: the zone is stored as "Fans".
                m_Answer = TypeZoneNames("Fans ");
                Press(zonesActions, "AddZone_imageButtonControl");
                Assert.True(theme.IsModified);
                Assert.Equal("Keyboard Logo Touchpad Lid Fans", ZoneNames(theme.CurrentVisualization));
                // Five zones is the maximum here, so Add is disabled.
                Assert.False(Field<ImageButtonControl>(zonesActions, "AddZone_imageButtonControl").Enabled);

                // The new zone is scrolled into the zones panel's view (above its scroll bar).
                ZoneActions fans = (ZoneActions)zoneRows[4];
                Panel zonesPanel = Field<Panel>(zonesActions, "Zones_panel");
                Assert.InRange(fans._ZoneButton.Bottom, 0, zonesPanel.Height - SystemInformation.HorizontalScrollBarHeight);

                // A double click on its button renames it.
                theme.IsModified = false;
                fans.Selected = true;
                m_Answer = TypeZoneNames("Vents");
                // OnDoubleClick is non-public and is called on the zone's button.
                Invoke(fans._ZoneButton, typeof(Control), "OnDoubleClick", EventArgs.Empty);
                Assert.True(theme.IsModified);
                // One dialog for the add and one for the rename.
                Assert.Equal(2, m_Dialogs.Count(dialog => dialog.StartsWith("AddZoneForm")));
                Assert.Equal("Vents", fans._ZoneButton.ButtonText);

                Field<ToolStripMenuItem>(form.MenuControl, "CloseTheme_Command").PerformClick();
                Assert.True(theme.Empty);
            }
            Assert.Contains(m_Dialogs, dialog => dialog.Contains("Are you sure you want to remove 'Speakers'?"));
            Assert.Contains(m_Dialogs, dialog => dialog.Contains("Save changes to the current theme?"));
            ThemeDataset dataset = new ThemeDataset();
            dataset.ReadXml(file);
            // The zones are saved in their list order, with the renamed zone last.
            Assert.Equal(new[] { "Keyboard", "Logo", "Touchpad", "Lid", "Vents" }, dataset.Zone.Rows.Cast<ThemeDataset.ZoneRow>().Select(row => row.Name));
        }

        #endregion

        #region Rules

        [Fact]
        public void AZoneNameMustBeNewAndIsStoredTrimmedAndTheDialogClosesAtTheMaximum()
        {
            ThemeManager.DSSystemLeds.ReadXml(Path.Combine(TestHelpers.BinFolder, "Predator", "SystemLeds.xml"), System.Data.XmlReadMode.InferSchema);
            ThemeManager theme = ThemeManager.GetInstance();
            theme.CreateNewTheme(WorkingMode.Advanced);
            // Three zones are left, against a maximum of 5, so two names fill the list.
            theme.CurrentVisualization.ZoneList.Remove("Lid");
            theme.CurrentVisualization.ZoneList.Remove("Logo");
            List<string> added = new List<string>();

            using (AddZoneForm form = new AddZoneForm(theme, AddZoneForm.EditMode.New, 5))
            {
                // The handler adds each accepted zone, so a later duplicate of it is rejected.
                form.ZoneAdd += zone => { added.Add(zone); theme.CurrentVisualization.ZoneList.Add(new Zone(zone, false, false, 0)); };
                form.Show();
                TextBox name = Field<TextBox>(form, "edtName");
                // Rejected: an existing name, an existing name with spaces around it, and a blank.
                // Accepted: "Fans " as "Fans". Then "Fans" is rejected as a duplicate, and " Lid"
                // is accepted as "Lid", reaching the maximum.
                foreach (string text in new[] { "Keyboard", " Speakers ", "   ", "Fans ", "Fans", " Lid" })
                {
                    name.Text = text;
                    Accept(form);
                    // The name box is emptied after every answer, accepted or not.
                    Assert.Equal("", name.Text.Trim());
                }
                Assert.Equal(new[] { "Fans", "Lid" }, added);
                Assert.False(form.Visible);
            }
            // The name is trimmed before the check, so " Fans " matches the existing "Fans".
            // "Logo" is valid again because it was removed.
            Assert.False(theme.CurrentVisualization.ZoneList.ValidateZoneName(" Fans "));
            Assert.True(theme.CurrentVisualization.ZoneList.ValidateZoneName("Logo"));
        }

        #endregion
    }
}
