extern alias ElroBex;

using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Microsoft.Win32;
using Xunit;
using TesterDlg = ElroBex::ElroBex.MainTesterDlg;

namespace AlienLights.Tests
{
    /// <summary>
    /// The tester against the device stand-in: its Main runs in this process as the program does,
    /// and an Operator plays the user.
    /// </summary>
    public class ElroBexTests : IDisposable
    {
        /// <summary>
        /// Reports as the device log writes them, nine bytes in hex. Loop and Start close every
        /// colour test, and Reboot and Reset close every upgrade.
        /// </summary>
        private const string Loop = "00-04-00-00-00-00-00-00-00", Start = "00-05-00-00-00-00-00-00-00";
        private const string Reboot = "00-0C-00-00-00-00-00-00-00", Reset = "00-07-00-00-00-00-00-00-00";
        /// <summary>
        /// xUnit builds a new instance of the class for every test, so every test shares this one
        /// path.
        /// </summary>
        private readonly string log = Path.Combine(Path.GetTempPath(), "elrobex-usb.log");
        private readonly List<string> roms = new List<string>();

        public ElroBexTests()
        {
            // File.Delete does not throw when the file is missing. Clearing it here means Log()
            // only sees the reports of the current test.
            File.Delete(log);
            Environment.SetEnvironmentVariable("USBDEVICE_LOG", log);
        }

        public void Dispose()
        {
            // Cleared so that later tests in other classes do not append to this log.
            Environment.SetEnvironmentVariable("USBDEVICE_LOG", null);
            // The ROMs lie beside the program, where a later test would pick them as its firmware.
            // A path that a test already deleted is harmless, because File.Delete ignores missing
            // files.
            roms.ForEach(File.Delete);
        }

        /// <summary>
        /// A firmware image beside the program: bytes 1, 2, 3, ...
        /// </summary>
        private string Rom(string name, int length)
        {
            string path = Path.Combine(TestHelpers.BinFolder, name);
            // A 16-byte ROM holds 01 to 10 in hex, which is the data AssertUpgraded looks for.
            // Past 255 the cast wraps, so byte 256 is 0.
            File.WriteAllBytes(path, Enumerable.Range(1, length).Select(i => (byte)i).ToArray());
            roms.Add(path);
            return path;
        }

        /// <summary>
        /// The device log, one report a line ("> " sent, "&lt; " received).
        /// </summary>
        private string Log()
        {
            // No file means nothing was sent. Line ends become "\n" so the assertions can match
            // across several lines.
            return File.Exists(log) ? TestHelpers.ReadLog(log).Replace(Environment.NewLine, "\n") : "";
        }

        private static string L(string key, string neutral)
        {
            return ElroBex::GarriVel.AlienLights.LocalizationManager.GetString(key, neutral);
        }

        private static T Field<T>(object owner, string name)
        {
            // Finds only private instance fields declared on the runtime type itself. If a field
            // is renamed, this fails with a NullReferenceException.
            return (T)owner.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(owner);
        }

        private static Control Control(TesterDlg dlg, string name)
        {
            return Field<Control>(dlg, name);
        }

        private static void Click(TesterDlg dlg, string button)
        {
            // PerformClick does nothing on a disabled or hidden button, so steps must click in the
            // order the dialog enables the buttons.
            Field<Button>(dlg, button).PerformClick();
        }

        /// <summary>
        /// What the window manager does when the window first gets the focus.
        /// </summary>
        private static void Activate(TesterDlg dlg)
        {
            // Calls the handler directly, with the dialog as sender. The window itself is never
            // activated.
            typeof(TesterDlg).GetMethod("MainTesterDlg_Activated", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(dlg, new object[] { dlg, EventArgs.Empty });
        }

        [Fact]
        public void StartShowsVersionAndSerialNumberAndPicksTheHighestNumberedRom()
        {
            // FW_107 must win over FW_99, so the numbers compare as numbers, not as text.
            // FW_1x.ROM and 3.ROM must never be chosen.
            Rom("FW_99.ROM", 8);
            Rom("FW_107.ROM", 8);
            Rom("FW_1x.ROM", 8);
            Rom("3.ROM", 8);
            Operator user = new Operator();
            string version = null, serial = null, rom = null;
            user.Steps.Enqueue(dlg =>
            {
                version = Control(dlg, "Version_label").Text;
                serial = Control(dlg, "SerialNumber_label").Text;
                rom = Field<string>(dlg, "romFileName");
                Click(dlg, "Close_button");
            });

            // A run without errors exits with 0.
            Assert.Equal(0, user.Run());

            Assert.Equal("000001.05", version);
            Assert.Equal("12 34 56 78 9A BC DE F0", serial);
            Assert.Equal("FW_107.ROM", Path.GetFileName(rom));
            Assert.Empty(user.Messages);
        }

        [Fact]
        public void HelpShowsTheUsageAndExits()
        {
            Operator user = new Operator();
            // Closes the usage message box.
            user.Answers.Enqueue("OK");

            Assert.Equal(0, user.Run("/?"));
            Assert.Equal(new[] { "ElroBex [[/enableupgrade] [/autoupgrade|/factory:model] | [/?]]" }, user.Messages);
        }

        [Fact]
        public void ABoardErrorInAColourTestExitsWithOne()
        {
            string unplugged = Path.Combine(Path.GetTempPath(), "elrobex-unplugged");
            Environment.SetEnvironmentVariable("USBDEVICE_FAIL", unplugged);
            try
            {
                Operator user = new Operator();
                user.Steps.Enqueue(dlg =>
                {
                    // The file exists only during the red test, so closing the window talks to the
                    // device normally. The exit code of 1 comes from the earlier error alone.
                    File.WriteAllText(unplugged, "");
                    Click(dlg, "LedsInRed_button");
                    File.Delete(unplugged);
                    Click(dlg, "Close_button");
                });

                Assert.Equal(1, user.Run());
                Assert.Contains(L("BoardError", "It seems there is some problem with the AlienFX board"), user.Messages);
            }
            finally
            {
                Environment.SetEnvironmentVariable("USBDEVICE_FAIL", null);
                File.Delete(unplugged);
            }
        }

        [Fact]
        public void ColourTestsRunInOrderAndANoGetsOneRetry()
        {
            Operator user = new Operator();
            string red = L("RedQuestion", "Are all the Leds in red?"), green = L("GreenQuestion", "Are all the Leds in Green?");
            string retry = L("TryAgainInfo", "Let's try one more time ...");
            // Red: No, then OK to the retry, then No, which fails it. Second step: red Yes; green
            // No, OK, Yes; then Yes for blue, white and animation. That makes ten answers for ten
            // messages.
            foreach (string answer in new[] { "No", "OK", "No", "Yes", "No", "OK", "Yes", "Yes", "Yes", "Yes" })
                user.Answers.Enqueue(answer);
            string firstRed = null;
            bool greenAfterFailure = true, redAfterFailure = false;
            string[] results = null;
            user.Steps.Enqueue(dlg =>
            {
                Click(dlg, "LedsInRed_button");
                firstRed = Control(dlg, "RedResult_label").Text;
                // After a failure, only the failed test can run again.
                greenAfterFailure = Control(dlg, "LedsInGreen_button").Enabled;
                redAfterFailure = Control(dlg, "LedsInRed_button").Enabled;
            });
            user.Steps.Enqueue(dlg =>
            {
                foreach (string button in new[] { "LedsInRed_button", "LedsInGreen_button", "LedsInBlue_button", "LedsInWhite_button", "LedsAnimation_button" })
                    Click(dlg, button);
                results = new[] { "RedResult_label", "GreenResult_label", "BlueResult_label", "WhiteResult_label", "AnimationResult_label" }.Select(l => Control(dlg, l).Text).ToArray();
                Click(dlg, "Close_button");
            });

            user.Run();

            Assert.Equal(L("Failed", "Failed"), firstRed);
            Assert.False(greenAfterFailure);
            Assert.True(redAfterFailure);
            Assert.All(results, r => Assert.Equal(L("Succesful", "Succesful"), r));
            Assert.Equal(new[] { red, retry, red, red, green, retry, green }, user.Messages.Take(7));
            Assert.Equal(10, user.Messages.Count);
            // Each attempt at a colour sends three reports: the colour, then Loop, then Start.
            Func<string, string[]> colour = rgb => new[] { "00-03-01-0F-FF-FF-" + rgb, Loop, Start };
            // Seven attempts give 21 reports: red three times, green twice, blue and white once
            // each. The animation then adds four reports and one Start, for 26 in all.
            string[] expected = new[] { "F0-00-00", "F0-00-00", "F0-00-00", "08-00-00", "08-00-00", "00-F0-00", "FF-F0-00" }.SelectMany(colour)
                .Concat(new[] { "F0-00-00", "08-00-00", "00-F0-00", "FF-F0-00" }.Select(rgb => "00-02-81-0F-FF-FF-" + rgb)).Concat(new[] { Start }).ToArray();
            // Keeps only sent reports whose second byte is 02 to 05. l[6] is the digit after ">
            // 00-0".
            Assert.Equal(expected, Log().Split('\n').Where(l => l.StartsWith("> 00-0") && "2345".Contains(l[6])).Select(l => l.Substring(2)));
        }

        /// <summary>
        /// The 16-byte image written, read back and compared, then the reboot and the reopened device's reset.
        /// </summary>
        private void AssertUpgraded(string deviceLog)
        {
            // The sixteen ROM bytes go out as two blocks of eight, 01 to 08 and 09 to 10.
            Assert.Contains("> 00-08-00-00-00-00-00-00-00\n> 00-01-02-03-04-05-06-07-08\n> 00-08-00-00-00-00-00-00-00\n> 00-09-0A-0B-0C-0D-0E-0F-10\n> 00-09-00-00-00-00-00-00-00\n", deviceLog);
            // The answer that is read back carries the second block, and only after it come Reboot
            // and then Reset.
            Assert.Contains("> 00-0A-05-00-08-00-00-00-00\n> 00-0A-05-00-08-00-00-00-00\n> 00-06-00-00-00-00-00-00-00\n< 00-09-0A-0B-0C-0D-0E-0F-10\n> " + Reboot + "\n> " + Reset, deviceLog);
        }

        [Fact]
        public void FirmwareUpgradeFromTheButton()
        {
            // FW_106 is newer than the device's 000001.05, so an upgrade takes place.
            Rom("FW_106.ROM", 16);
            Operator user = new Operator();
            bool redBefore = true, redAfter = false;
            string result = null, status = null;
            user.Steps.Enqueue(dlg =>
            {
                // With /enableupgrade, the colour tests stay locked until the firmware is
                // upgraded.
                redBefore = Control(dlg, "LedsInRed_button").Enabled;
                Click(dlg, "FirmwareUpdate_button");
                redAfter = Control(dlg, "LedsInRed_button").Enabled;
                result = Control(dlg, "FirmwareResult_label").Text;
                status = Control(dlg, "statusBar").Text;
                Click(dlg, "Close_button");
            });

            user.Run("/enableupgrade");

            Assert.False(redBefore);
            Assert.True(redAfter);
            Assert.Equal(L("Succesful", "Succesful"), result);
            Assert.Equal(L("RebootSuccesful", "The EEPROM has been rebooted Succesfully"), status);
            AssertUpgraded(Log());
            Assert.Empty(user.Messages);
        }

        [Fact]
        public void AutoUpgradeRunsOnceWhenTheWindowIsFirstActivated()
        {
            Rom("FW_106.ROM", 16);
            Operator user = new Operator();
            string result = null;
            user.Steps.Enqueue(dlg =>
            {
                Activate(dlg);
                // A second activation must not start a second upgrade; the single Reboot below
                // shows it did not.
                Activate(dlg);
                result = Control(dlg, "FirmwareResult_label").Text;
                Click(dlg, "Close_button");
            });

            user.Run("/enableupgrade", "/autoupgrade");

            Assert.Equal(L("Succesful", "Succesful"), result);
            AssertUpgraded(Log());
            Assert.Single(Log().Split('\n'), l => l == "> " + Reboot);
        }

        [Fact]
        public void FactoryInstallationUpgradesStoresTheModelAndCloses()
        {
            Rom("FW_106.ROM", 16);
            // Needs write access to HKEY_LOCAL_MACHINE.
            RegistryKey settings = Registry.LocalMachine.CreateSubKey(@"Software\Cyberel\Cyberel AlienFX");
            // false means a missing value is no error. Removing it first proves that this run
            // stored the model.
            settings.DeleteValue("Model", false);
            Operator user = new Operator();
            // In factory mode the window closes itself, so no step clicks Close.
            user.Steps.Enqueue(Activate);

            user.Run("/enableupgrade", "/factory:Hunter");

            string deviceLog = Log();
            AssertUpgraded(deviceLog);
            // The code of "Hunter" in Models.xml, "HU", written at the model's location after the reboot.
            Assert.Contains("> 00-08-03-00-00-00-00-00-00\n> 00-48-55-00-00-00-00-00-00\n> 00-09-", deviceLog.Substring(deviceLog.IndexOf(Reboot)));
            // Stored where the tester and the Editor read it.
            Assert.Equal("Hunter", settings.GetValue("Model"));
        }

        [Fact]
        public void ResetTesterStartsTheTestsOverAndCloseResetsTheDevice()
        {
            Operator user = new Operator();
            user.Answers.Enqueue("Yes");
            string redResult = null, logBeforeReset = null, logAfterReset = null;
            bool red = false, green = true;
            // A step of its own, so the red test is finished before the log is captured.
            user.Steps.Enqueue(dlg => Click(dlg, "LedsInRed_button"));
            user.Steps.Enqueue(dlg =>
            {
                logBeforeReset = Log();
                Click(dlg, "ResetTester_button");
                logAfterReset = Log();
                redResult = Control(dlg, "RedResult_label").Text;
                red = Control(dlg, "LedsInRed_button").Enabled;
                green = Control(dlg, "LedsInGreen_button").Enabled;
                Click(dlg, "Close_button");
            });

            user.Run();

            // A reset clears the results and brings back the starting state: red enabled, green
            // disabled.
            Assert.Equal("", redResult);
            Assert.True(red);
            Assert.False(green);
            // The reset reads the version and serial number again.
            Assert.Contains("> 00-0B-", logAfterReset.Substring(logBeforeReset.Length));
            // Closing the window sends the reset last, and the log ends with the exchange that
            // follows it.
            Assert.EndsWith("> " + Reset + "\n> 00-06-00-00-00-00-00-00-00\n< 00-10-00-00-00-00-00-00-00\n", Log().Substring(logAfterReset.Length));
        }

        [Fact]
        public void UpgradeComparesTheRomNumberWithTheDeviceVersion()
        {
            Rom("FW_105.ROM", 16);
            Operator user = new Operator();
            // OK closes the "already has" notice. No declines the older ROM.
            user.Answers.Enqueue("OK");
            user.Answers.Enqueue("No");
            bool red = false;
            user.Steps.Enqueue(dlg =>
            {
                Click(dlg, "FirmwareUpdate_button");
                red = Control(dlg, "LedsInRed_button").Enabled;
                // Replaces the ROM with an older one. The reset makes the dialog look for a ROM
                // again.
                roms.ForEach(File.Delete);
                Rom("FW_104.ROM", 16);
                Click(dlg, "ResetTester_button");
                Click(dlg, "FirmwareUpdate_button");
                Click(dlg, "Close_button");
            });

            user.Run("/enableupgrade");

            Assert.Equal(2, user.Messages.Count);
            Assert.Contains("already has the firmware version", user.Messages[0]);
            Assert.Contains("is older than", user.Messages[1]);
            // Nothing to upgrade: the colour tests can go on.
            Assert.True(red);
            // Neither answer may start a write.
            Assert.DoesNotContain("> 00-08-", Log());
        }

        [Fact]
        public void AReadBackMismatchFailsTheUpgrade()
        {
            string rom = Rom("FW_106.ROM", 16);
            Operator user = new Operator();
            // Zeroes the file during the write, so what is read back no longer matches it.
            user.DuringUpgrade = () => File.WriteAllBytes(rom, new byte[16]);
            string result = null, status = null;
            user.Steps.Enqueue(dlg =>
            {
                Click(dlg, "FirmwareUpdate_button");
                result = Control(dlg, "FirmwareResult_label").Text;
                status = Control(dlg, "statusBar").Text;
                dlg.Close();
            });

            user.Run("/enableupgrade");

            // Null shows that the hook ran, so the mismatch was caused during the write.
            Assert.Null(user.DuringUpgrade);
            Assert.Equal(L("Failed", "Failed"), result);
            Assert.Equal(L("UpgradeFailed", "The EEPROM upgrade has failed"), status);
            Assert.DoesNotContain("> " + Reboot, Log());
        }
    }

    /// <summary>
    /// Plays ElroBex's user: runs its Main in this process, and a timer on the window's message loop answers
    /// each message box with the next answer (a button's text) and otherwise takes the next step.
    /// </summary>
    class Operator
    {
        public readonly Queue<string> Answers = new Queue<string>();
        public readonly List<string> Messages = new List<string>();
        public readonly Queue<Action<TesterDlg>> Steps = new Queue<Action<TesterDlg>>();
        /// <summary>
        /// Taken once while the firmware is being written.
        /// </summary>
        public Action DuringUpgrade;
        /// <summary>
        /// True from the moment a step is queued until it returns. Meanwhile, ticks only answer
        /// message boxes and run the upgrade hook.
        /// </summary>
        private bool busy;
        /// <summary>
        /// Never reset. 400 ticks of 50 ms each give about 20 s after the last step.
        /// </summary>
        private int idleTicks;
        private Exception failure;

        public int Run(params string[] switches)
        {
            MethodInfo main = typeof(ElroBex::ElroBex.ElroBex_MainClass).GetMethod("Main", BindingFlags.NonPublic | BindingFlags.Static);
            // A Windows Forms timer ticks on this thread's message loop, so ticks only come while
            // Main or a modal box pumps messages.
            using (Timer timer = new Timer { Interval = 50 })
            {
                timer.Tick += Tick;
                timer.Start();
                // Failures of steps are kept rather than thrown inside the loop, and are thrown
                // here once Main has returned.
                int exitCode = (int)main.Invoke(null, new object[] { switches });
                if (failure != null)
                    throw new Exception("A step failed", failure);
                return exitCode;
            }
        }

        private void Tick(object sender, EventArgs e)
        {
            // Matches the box by type name and reads its private fields msgbox_text and buttons.
            Form box = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.GetType().Name == "MessageBoxForm");
            TesterDlg dlg = Application.OpenForms.OfType<TesterDlg>().FirstOrDefault();
            if (box != null)
            {
                Messages.Add((string)box.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(box));
                Button[] buttons = (Button[])box.GetType().GetField("buttons", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(box);
                // With no answers left, or no button with that text, the first button is clicked.
                string answer = Answers.Count > 0 ? Answers.Dequeue() : null;
                (buttons.FirstOrDefault(b => b != null && b.Text == answer) ?? buttons.First(b => b != null)).PerformClick();
            }
            else if (dlg == null)
                return;
            else if (busy)
            {
                // The hook runs on the first tick that finds the firmware flag set, and is then
                // cleared so it runs only once.
                if (DuringUpgrade != null && (bool)typeof(TesterDlg).GetField("_workingOnFirmware", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(dlg))
                {
                    DuringUpgrade();
                    DuringUpgrade = null;
                }
            }
            else if (Steps.Count > 0)
            {
                // Set before BeginInvoke, so the next tick cannot start a second step.
                busy = true;
                Action<TesterDlg> step = Steps.Dequeue();
                // Run from the message loop, not inside the tick, so that ticks go on during the step.
                dlg.BeginInvoke((MethodInvoker)delegate
                {
                    try { step(dlg); }
                    catch (Exception ex) { failure = ex; dlg.Close(); }
                    // Cleared even after a failure.
                    busy = false;
                });
            }
            else if (++idleTicks > 400)
            {
                failure = new TimeoutException("The window stayed open after the last step");
                dlg.Close();
            }
        }
    }
}
