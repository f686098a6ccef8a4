extern alias Controller;

using System;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using GarriVel.AlienLights;
using GarriVel.AlienLights.Data;
using GarriVel.Utilities;
using Microsoft.Win32;
using Xunit;
using AlienLightsHK = Controller::GarriVel.AlienLights.AlienLightsHK;
using EventManager = Controller::GarriVel.AlienLights.EventManager;
using EventType = Controller::GarriVel.AlienLights.EventType;
using LightsZoneController = Controller::GarriVel.AlienLights.LightsZoneController;
using LogManager = Controller::GarriVel.Reporter.LogManager;
using ThemeManager = Controller::GarriVel.AlienLights.ThemeManager;
using TrayForm = Controller::GarriVel.AlienLights.AlienLightsTray_Form;
using TrayMainClass = Controller::GarriVel.AlienLights.AlienLightsTrayMainClass;
using VisualizationItem = Controller::GarriVel.AlienLights.VisualizationItem;
using VisualizationManager = Controller::GarriVel.AlienLights.VisualizationManager;

namespace AlienLights.Tests
{
    /// <summary>
    /// The Controller playing the active theme on the device stand-in. Each test points the
    /// user's active theme at a small theme of its own and logs the device's reports.
    /// </summary>
    public class ControllerTests : IDisposable
    {
        private const string ActiveThemeKey = @"Software\Cyberel\Cyberel AlienFX\ActiveTheme";
        // The command of the Default visualization's first zone (LEDs 01 and 02) in red and in green.
        private const string RedCommand = "00-03-01-00-00-03-F0-00-00";
        private const string GreenCommand = "00-03-01-00-00-03-0F-00-00";
        // The commands of the New Email visualization (LED 03 blue) and of xmessage's (LED 07 green).
        private const string EmailCommand = "00-03-03-00-00-04-00-F0-00";
        private const string XMessageCommand = "00-03-07-00-00-40-0F-00-00";

        private readonly string folder = Path.Combine(Path.GetTempPath(), "ControllerTests");
        private readonly string themeFile;
        private readonly string deviceLog;
        private readonly object savedTheme;

        public ControllerTests()
        {
            // Everything the test writes lives in this folder, which Dispose deletes with its
            // contents.
            Directory.CreateDirectory(folder);
            themeFile = Path.Combine(folder, "test.ath");
            deviceLog = Path.Combine(folder, "device.log");
            // Deleted first, so the reports read later are only this test's.
            File.Delete(deviceLog);
            // Set before the Controller is started, so the reports of this test are written to
            // deviceLog.
            Environment.SetEnvironmentVariable("USBDEVICE_LOG", deviceLog);
            using (RegistryKey key = Registry.CurrentUser.CreateSubKey(ActiveThemeKey))
            {
                // The user's current active theme is saved so that Dispose can put it back after
                // the test points it at themeFile.
                savedTheme = key.GetValue("Theme");
                key.SetValue("Theme", themeFile);
            }
            // Every test starts from the red theme. A test that needs another colour writes the
            // theme again before starting the Controller.
            WriteTheme(Color.Red);
        }

        public void Dispose()
        {
            Environment.SetEnvironmentVariable("USBDEVICE_LOG", null);
            Environment.SetEnvironmentVariable("USBDEVICE_FAIL", null);
            using (RegistryKey key = Registry.CurrentUser.CreateSubKey(ActiveThemeKey))
            {
                // If the value did not exist before, it is removed. False makes a value that is
                // already missing no error.
                if (savedTheme != null)
                    key.SetValue("Theme", savedTheme);
                else
                    key.DeleteValue("Theme", false);
            }
            Directory.Delete(folder, true);
        }

        #region Helpers

        /// <summary>
        /// A theme with LEDs 01..10: a Default visualization (LEDs 01 and 02 in the given colour,
        /// LED 10 pulsing in a loop), a New Email visualization, a StandBy visualization and three
        /// applications.
        /// </summary>
        private void WriteTheme(Color color)
        {
            ThemeDataset theme = new ThemeDataset();
            // The values follow the column order Name, Model, Mode.
            theme.Theme.Rows.Add("Test", "Predator", "Basic");
            for (int id = 1; id <= 10; id++)
                theme.Led.Rows.Add(id, id.ToString("00"));
            // Visualization types used here: 0 Default, 1 New_Email, 2 StandBy, 3 an application
            // whose FileName is its program.
            int visualization = AddVisualization(theme, "Default", 0, "");
            AddZone(theme, visualization, false, "SetColor", color, "01", "02");
            AddZone(theme, visualization, true, "Pulse", Color.Blue, "10");
            AddZone(theme, AddVisualization(theme, "New_Email", 1, ""), false, "SetColor", Color.Blue, "03");
            AddZone(theme, AddVisualization(theme, "StandBy", 2, ""), false, "SetColor", Color.White, "04");
            AddZone(theme, AddVisualization(theme, "Notepad", 3, "notepad.exe"), false, "SetColor", Color.Green, "05");
            AddZone(theme, AddVisualization(theme, "Calculator", 3, "calc.exe"), false, "SetColor", Color.Green, "06");
            AddZone(theme, AddVisualization(theme, "XMessage", 3, "xmessage"), false, "SetColor", Color.Lime, "07");
            theme.WriteXml(themeFile);
        }

        private static int AddVisualization(ThemeDataset theme, string name, int type, string fileName)
        {
            // A null Id lets the auto-increment choose it, and the added row gives it back: the
            // first visualization gets 1.
            return (int)theme.Visualization.Rows.Add(null, name, type, fileName)["Id"];
        }

        private static void AddZone(ThemeDataset theme, int visualization, bool loop, string action, Color color, params string[] leds)
        {
            // The values follow the column order Id, Visualization_Id, Name, Defined, Loop,
            // Position.
            int zone = (int)theme.Zone.Rows.Add(null, visualization, "Zone", true, loop, 0)["Id"];
            foreach (string led in leds)
                theme.ZoneLed.Rows.Add(zone, led);
            theme.Action.Rows.Add(null, zone, action, "NoMotion", color.ToArgb(), Color.Black.ToArgb());
        }

        /// <summary>
        /// Starts the Controller as its Main does: the tray form, loaded by showing it.
        /// </summary>
        private static TrayForm StartController(bool writeDefault)
        {
            TrayForm form = new TrayForm();
            // Set before Show, because the form loads only when it is shown.
            form.StartWritingDefaultVisualization = writeDefault;
            // Exit reaches the form through MainForm, so it must be set before Exit is called.
            TrayMainClass.MainForm = form;
            form.Show();
            return form;
        }

        private static void ExitController()
        {
            TrayMainClass.Exit();
            // Cleared so the next test does not find this test's disposed form.
            TrayMainClass.MainForm = null;
        }

        /// <summary>
        /// The reports sent to the device since the log was started.
        /// </summary>
        private string[] SentReports()
        {
            if (!File.Exists(deviceLog))
                return new string[0];
            // Only lines beginning "> " count as sent reports, and that prefix is removed.
            return TestHelpers.ReadLog(deviceLog).Split(new[] { Environment.NewLine }, StringSplitOptions.None).Where(l => l.StartsWith("> ")).Select(l => l.Substring(2)).ToArray();
        }

        /// <summary>
        /// The action commands of the last effect started on the device.
        /// </summary>
        private string[] LastEffect()
        {
            string[] sent = SentReports();
            // Finds the last start report and the last reset before it, then keeps the reports in
            // between except those beginning 00-06. For [reset, A, B, start], reset is 0 and start
            // is 3, so Skip(1).Take(2) gives A, B. With no start, both indexes are -1 and Take(-1)
            // returns nothing. With no reset, the effect runs from the first report.
            int start = Array.LastIndexOf(sent, "00-05-00-00-00-00-00-00-00");
            int reset = start < 0 ? -1 : Array.LastIndexOf(sent, "00-07-00-00-00-00-00-00-00", start);
            return sent.Skip(reset + 1).Take(start - reset - 1).Where(r => !r.StartsWith("00-06")).ToArray();
        }

        private static string[] Eeprom(byte token, int length)
        {
            byte[] data = new byte[length];
            Assert.True(new LEDcontrol().EEpromRead(token, token, (uint)length, data));
            // Each 8 bytes read become one record, prefixed with "00-" to match the report format.
            // A length of 32 gives 4 records, and a remainder under 8 bytes is dropped.
            return Enumerable.Range(0, length / 8).Select(i => "00-" + BitConverter.ToString(data, i * 8, 8)).ToArray();
        }

        private static string EnableLog()
        {
            LogManager.Initialize("ControllerTests");
            LogManager.EnableLog();
            return Path.Combine(Path.GetTempPath(), "ControllerTests.log");
        }

        /// <summary>
        /// Lets the form's thread run (calls from the listener thread arrive through BeginInvoke)
        /// until the condition holds.
        /// </summary>
        private static void WaitFor(Func<bool> condition)
        {
            // The condition is checked once more after the 15 s deadline, so a timeout fails the
            // test instead of passing silently.
            DateTime end = DateTime.Now.AddSeconds(15);
            while (!condition() && DateTime.Now < end)
            {
                Application.DoEvents();
                Thread.Sleep(20);
            }
            Assert.True(condition());
        }

        #endregion

        [Fact]
        public void StartPlaysTheDefaultVisualizationAndStoresIt()
        {
            StartController(false);
            try
            {
                string[] sent = SentReports();
                // Only the reports after the last reset count, because earlier ones come from
                // opening the device.
                int start = Array.LastIndexOf(sent, "00-07-00-00-00-00-00-00-00");
                Assert.Equal(new[] { RedCommand, "00-02-02-00-02-00-00-F0-00", "00-04-00-00-00-00-00-00-00", "00-05-00-00-00-00-00-00-00" },
                    sent.Skip(start + 1).Where(r => !r.StartsWith("00-06")));
                Assert.Equal(RedCommand, Eeprom(1, 8)[0]);
            }
            finally
            {
                ExitController();
            }
        }

        [Fact]
        public void WriteDefaultStoresTheSchemeWithoutPlayingIt()
        {
            WriteTheme(Color.Lime);
            StartController(true);
            try
            {
                Assert.Equal(GreenCommand, Eeprom(1, 8)[0]);
                // Storing the scheme must not start the effect, so no start report may appear
                // anywhere.
                Assert.DoesNotContain("00-05-00-00-00-00-00-00-00", SentReports());
            }
            finally
            {
                ExitController();
            }
        }

        [Fact]
        public void LoggingWritesToTheApplicationsLogFile()
        {
            string logFile = EnableLog();
            new ThemeManager();
            Assert.Contains("Active theme " + themeFile, TestHelpers.ReadLog(logFile));
        }

        [Fact]
        public void ConfigurationUpdatedByAnotherProcessSendsTheThemeAgain()
        {
            string logFile = EnableLog();
            StartController(false);
            try
            {
                WriteTheme(Color.Lime);
                // Cleared after start-up, so only the reports caused by the event are counted.
                File.Delete(deviceLog);
                // The event is set from a separate process, so the Controller is reached through
                // the named event, not a direct call.
                TestHelpers.Run("AlienLights.Tests.exe", "set CONFIGURATION_UPDATED");

                WaitFor(() => SentReports().Contains("00-05-00-00-00-00-00-00-00"));
                Assert.Equal(2, SentReports().Count(r => r == GreenCommand));
                Assert.Equal(GreenCommand, Eeprom(1, 8)[0]);
                WaitFor(() => TestHelpers.ReadLog(logFile).Contains("Balloon: Updating info from Active Theme"));
            }
            finally
            {
                ExitController();
            }
        }

        [Fact]
        public void MonitoringFollowsTheControllerEventsAndStopsOnADeviceFailure()
        {
            string logFile = EnableLog();
            TrayForm form = StartController(false);
            try
            {
                new NamedEvent("DISABLE_CONTROLLER", true, false);
                WaitFor(() => !form.IsMonitoringEnable);
                File.Delete(deviceLog);
                new NamedEvent("CONFIGURATION_UPDATED", true, false);
                // The test has to show that nothing is sent, which no condition can wait for, so
                // it waits a fixed time instead.
                Thread.Sleep(300);
                Assert.Empty(SentReports());

                new NamedEvent("ENABLE_CONTROLLER", true, false);
                WaitFor(() => form.IsMonitoringEnable);

                string failFile = Path.Combine(folder, "unplugged");
                // The file must exist while the event is handled; it is deleted once the failure
                // has been seen.
                File.WriteAllText(failFile, "");
                Environment.SetEnvironmentVariable("USBDEVICE_FAIL", failFile);
                new NamedEvent("CONFIGURATION_UPDATED", true, false);
                WaitFor(() => !form.IsMonitoringEnable);
                Assert.Contains("Fail Balloon: There was an error while AlienFX Controller was communicating", TestHelpers.ReadLog(logFile));
                File.Delete(failFile);
            }
            finally
            {
                ExitController();
            }
        }

        [Fact]
        public void UpdateFirmwareWritesTheFileOfTheProgramFolder()
        {
            string firmwareFile = Path.Combine(Application.StartupPath, "TUSB3410.BIN");
            // The bytes wrap at 256: i = 37 gives 259, stored as 3.
            byte[] firmware = Enumerable.Range(0, 150).Select(i => (byte)(i * 7)).ToArray();
            File.WriteAllBytes(firmwareFile, firmware);
            LightsZoneController controller = new LightsZoneController();
            try
            {
                controller.Init();
                Assert.True(controller.SendLatestFWVersion());

                // The test token reads the firmware area back from its first address.
                byte[] written = new byte[firmware.Length];
                Assert.True(new LEDcontrol().EEpromRead(5, 0, (uint)written.Length, written));
                Assert.Equal(firmware, written);
            }
            finally
            {
                controller.Dispose();
                File.Delete(firmwareFile);
            }
        }

        [Fact]
        public void ExitResetsTheLightsAndStopsListening()
        {
            TrayForm form = StartController(false);
            // Cleared so that the first report after Exit is the first line of the log.
            File.Delete(deviceLog);
            ExitController();

            Assert.True(form.IsDisposed);
            Assert.Equal("00-07-00-00-00-00-00-00-00", SentReports().First());
            // Once the listener's last wait is over, nobody waits on the controller's events: a
            // signal stays unconsumed.
            Thread.Sleep(100);
            NamedEvent disable = new NamedEvent("DISABLE_CONTROLLER", true, true);
            Thread.Sleep(200);
            Assert.Equal(0u, NamedEvent.WaitForMultipleObjects(new[] { disable.EventHnd }, 0, false));
        }

        [Fact]
        public void FocusedApplicationIsLitUntilItLosesTheFocus()
        {
            LightsZoneController controller = new LightsZoneController();
            Process windowManager = null;
            try
            {
                controller.Init();
                string[] defaultEffect = LastEffect();
                Assert.Equal(1, AlienLightsHK.StartHooking());
                // The window manager gives the focus to xmessage, which closes itself after 3 s.
                windowManager = Process.Start(new ProcessStartInfo("openbox", "--startup \"xmessage -timeout 3 focus\"") { UseShellExecute = false });

                WaitFor(() => LastEffect().Contains(XMessageCommand));
                WaitFor(() => LastEffect().SequenceEqual(defaultEffect));
            }
            finally
            {
                AlienLightsHK.StopHooking();
                // The process may never have started if an earlier step failed, hence the null
                // check.
                windowManager?.Kill();
                controller.Dispose();
            }
        }

        [Fact]
        public void UnreadMailIsLitUntilItIsRead()
        {
            string inbox = Directory.CreateDirectory(Path.Combine(folder, "inbox")).FullName;
            File.WriteAllText(Path.Combine(inbox, "1.eml"), "Subject: hello\n\nhi\n");
            Environment.SetEnvironmentVariable("OUTLOOK_INBOX", inbox);
            LightsZoneController controller = new LightsZoneController();
            try
            {
                controller.Init();
                string[] defaultEffect = LastEffect();
                EventManager.StartMonitoringEMail();

                WaitFor(() => LastEffect().Contains(EmailCommand));
                // Under the Maildir convention, the ":2,S" suffix marks the message as seen.
                File.Move(Path.Combine(inbox, "1.eml"), Path.Combine(inbox, "1.eml:2,S"));
                WaitFor(() => LastEffect().SequenceEqual(defaultEffect));
            }
            finally
            {
                EventManager.StopMonitoringEMail();
                controller.Dispose();
                // Cleared so that later tests do not watch this inbox.
                Environment.SetEnvironmentVariable("OUTLOOK_INBOX", null);
            }
        }

        [Fact]
        public void LookUpFindsTheVisualizationByTypeAndApplicationFile()
        {
            ThemeManager themeManager = new ThemeManager();

            Assert.Equal(themeFile, themeManager.m_ActiveTheme);
            Assert.Equal("Default", themeManager.GetDefaultVisualization().Row.Name);
            Assert.Equal("New_Email", themeManager.LookUpVisualization(EventType.NewEmail, "").Row.Name);
            // The file name is matched without regard to case, while ApplicationName keeps the
            // theme's spelling.
            VisualizationItem notepad = themeManager.LookUpVisualization(EventType.Application, "NOTEPAD.EXE");
            Assert.Equal("Notepad", notepad.Row.Name);
            Assert.Equal("notepad.exe", notepad.ApplicationName);
            Assert.Null(themeManager.LookUpVisualization(EventType.Application, "other.exe"));
            // Ten rows, one for each of LEDs 01 to 10 written by WriteTheme.
            Assert.Equal(10, themeManager.GetLedsInfo().Rows.Count);
        }

        [Fact]
        public void FocusOffRemovesThatApplicationsVisualization()
        {
            EventManager eventManager = new EventManager();
            try
            {
                VisualizationManager manager = new VisualizationManager(eventManager);
                manager.RefreshVisualization(EventType.Application, "notepad.exe", true);
                manager.RefreshVisualization(EventType.Application, "calc.exe", true);
                // The focus-off call uses a different case from the focus-on call and still
                // removes Notepad; Default stays first in the list.
                manager.RefreshVisualization(EventType.Application, "Notepad.exe", false);

                Assert.Equal(new[] { "Default", "Calculator" },
                    manager.GetVisualizationList().Cast<VisualizationItem>().Select(v => v.Row.Name));
            }
            finally
            {
                eventManager.StopMonitoring();
            }
        }

        [Fact]
        public void CleaningAThemeWithoutADefaultVisualizationEmptiesTheList()
        {
            // This overwrites themeFile with a theme that has no Default visualization.
            ThemeDataset theme = new ThemeDataset();
            theme.Theme.Rows.Add("Test", "Predator", "Basic");
            AddZone(theme, AddVisualization(theme, "New_Email", 1, ""), false, "SetColor", Color.Blue, "03");
            theme.WriteXml(themeFile);
            EventManager eventManager = new EventManager();
            try
            {
                VisualizationManager manager = new VisualizationManager(eventManager);
                manager.RefreshVisualization(EventType.NewEmail, "", true);
                manager.CleanVisualizations();

                Assert.Empty(manager.GetVisualizationList());
            }
            finally
            {
                eventManager.StopMonitoring();
            }
        }

        [Fact]
        public void EEpromSchemeIsTheCommandsWithoutReportIdEndedByAnEmptyRecord()
        {
            LightsZoneController controller = new LightsZoneController();
            try
            {
                controller.Init();
                ThemeManager themeManager = new ThemeManager();
                Assert.True(controller.SendToEEpromVisualization(themeManager.GetDefaultVisualization()));
                Assert.True(controller.SendToEEpromVisualization(themeManager.LookUpVisualization(EventType.StandBy, "")));

                // Token 1 holds the Default scheme: its commands, then a record of zeros that ends
                // it. 32 bytes are read as 4 records.
                Assert.Equal(new[] { RedCommand, "00-02-02-00-02-00-00-F0-00", "00-04-00-00-00-00-00-00-00", "00-00-00-00-00-00-00-00-00" }, Eeprom(1, 32));
                // Token 2 holds the StandBy scheme: one command and its closing empty record.
                Assert.Equal(new[] { "00-03-04-00-00-08-FF-F0-00", "00-00-00-00-00-00-00-00-00" }, Eeprom(2, 16));
            }
            finally
            {
                controller.Dispose();
            }
        }
    }
}
