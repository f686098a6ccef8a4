/*
 * Drives a USB LED controller from theme data. The visualization manager supplies visualization
 * items, and each item's zones become LED groups with their actions. Those groups are encoded as
 * GroupPacket commands and either sent live or written into EEPROM slots on the controller. Every
 * command sequence starts with a reset that waits for the controller to report ready; a controller
 * that never reports ready is rebooted and reopened. Init must run first, after which the
 * SetLightsEffects loop polls controller status to react to sleep, wake and pending changes. Focus
 * changes are handled on short-lived threads, and communication failures turn monitoring off with
 * a localized message.
 */
using System;
using System.Collections;
using System.Data;
using System.IO;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;


using GarriVel.Reporter;
using GarriVel.Utilities;
using GarriVel.AlienLights.Data;

using System.Windows.Forms;


using AlienLights.FWUpdater;


namespace GarriVel.AlienLights
{
    public class LightsZoneController : IDisposable
    {
        // Recovery mode file name
        string m_sFWFileName = "TUSB3410.BIN";

        #region Cyberel LED Flasher USB constants
        const int m_nLEDFlasherUnit_VendorId = 0x195e;
        const int m_nLEDFlasherUnit_ProductId = 0x3410;
        #endregion

        #region EEPROM Locations
        /// <summary>
        /// Start locations passed to EEpromWrite; SendFWPackages begins writing at
        /// EE_FIRMWARE_START_LOC.
        /// </summary>
        const uint EE_FIRMWARE_START_LOC = 0;
        const uint EE_DEF_SCHEME_START_LOC = 1;
        const uint EE_STNDBY_SCHEME_START_LOC = 2;
        const uint EE_MODEL_NUMBER_LOC = 3;
        const uint EE_SERIAL_NUMBER_LOC = 4;
        #endregion

        /// <summary>
        /// States read by the SetLightsEffects loop. Undefined is the initial value and matches no
        /// branch there, so in that state the loop only polls status and reacts to Sleep and Awake.
        /// </summary>
        private enum ControllerState { VisualizationChanged, SleepMode, SaveInTargetDefaultVis, Undefined };

        #region EventManager

        /// <summary>
        /// Created in Init before the visualization manager, whose constructor receives it; its
        /// email and status events are re-raised through this class's own events.
        /// </summary>
        EventManager m_EventManager;
        VisualizationManager m_VisualizationManager;

        #endregion


        #region Lights information

        /// <summary>
        /// Named LED table filled by LoadLeds and shared by every LedsGroupList built here;
        /// SetVisualization looks LEDs up in it by name.
        /// </summary>
        LedsArray Leds;
        /// <summary>
        /// Groups for the live visualization, rebuilt on each UpdateLightsEffects or
        /// WriteDefaultVisualization and sent by SendCurrentVisualization; EEPROM writes build
        /// their own list instead.
        /// </summary>
        LedsGroupList LedsGroup_List;

        #endregion


        #region Thread to send commands to the controller

        Thread m_SettingLightEffects_Thread;
        /// <summary>
        /// Loop condition for SetLightsEffects; Init sets it true and Dispose sets it false, so the
        /// loop exits at its next check.
        /// </summary>
        bool continueLightEffects;
        /// <summary>
        /// Flag set for the length of UpdateLightsEffects and WriteDefaultVisualization; a call
        /// arriving while it is set returns at once and does nothing.
        /// </summary>
        private bool updatingEffects = false;

        /// <summary>
        /// Used by Delay as a timer that a Set on this event can end early.
        /// </summary>
        private AutoResetEvent m_wait = new AutoResetEvent(false);
        #region mutex variables

        /// <summary>
        /// Held while visualization items are turned into groups in LedsGroup_List.
        /// </summary>
        private Mutex AccesingLedsInfo = new Mutex();
        /// <summary>
        /// Serializes the UpdateActiveApplication threads that ProcessLostGotFocus starts, so two
        /// focus changes never update the visualization list at the same time.
        /// </summary>
        private Mutex MutexUpdatingActiveApp = new Mutex();
        private Mutex MutexApplication = new Mutex();

        #endregion mutex variables

        #endregion


        #region Low level to send commands to the controller

        LEDcontrol LedControl;
        #endregion

        /// <summary>
        /// Reads through the visualization manager, so Init must have run before this is read.
        /// </summary>
        public string ActiveTheme
        {
            get { return this.m_VisualizationManager.m_ThemeManager.m_ActiveTheme; }
        }

        #region Events

        private ControllerState controllerState = ControllerState.Undefined;

        #region NamedEvents

        /// <summary>
        /// Set by StartThread when the effects thread is neither unstarted nor waiting.
        /// </summary>
        private NamedEvent ContinuePlayingEffects_Event = new NamedEvent("ContinuePlayingEffects");


        #endregion

        #endregion Events

        #region App comparison

        /// <summary>
        /// The application that last gained focus is kept so a repeat notification for it can be
        /// ignored and so it becomes the lost-focus name on the next change.
        /// </summary>
        private string m_lostFocusApplicationName = "";
        private string m_gotFocusApplicationName = "";
        #endregion

        /// <summary>
        /// Bundles both application names into the single object that ParameterizedThreadStart
        /// passes to UpdateActiveApplication.
        /// </summary>
        private class UpdateAppParameter
        {
            public string LostFocus = "";
            public string GotFocus = "";
            public UpdateAppParameter(string lostFocus, string gotFocus)
            {
                LostFocus = lostFocus;
                GotFocus = gotFocus;
            }
        }

        #region updateEvents declaration

        public event AlienLightsTray_Form.OnNewEmailEventHandler NewEmail;
        public event AlienLightsTray_Form.OnNoEmailsEventHandler NoEmails;
        public event AlienLightsTray_Form.OnThemeChangeEventHandler ThemeChanged;
        public event EventManager.RefreshControllerStatusHandler RefreshControllerStatus;

        #endregion

               
        /// <summary>
        /// Stops event monitoring and clears the loop flag so SetLightsEffects leaves its loop; the
        /// LEDcontrol reference is dropped and finalization is suppressed.
        /// </summary>
        public void Dispose()
        {
            m_EventManager.StopMonitoring();
            continueLightEffects = false;
            LedControl = null;
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Order matters: the visualization manager needs the event manager, LoadLeds reads the
        /// theme through the visualization manager, and LedControl must exist before
        /// UpdateLightsEffects sends anything. The initial Update pass also writes the default
        /// visualization to EEPROM unless the tray form reports it is still loading.
        /// </summary>
        internal void Init()
        {
            m_EventManager = new EventManager();

            m_EventManager.NewEmail += new AlienLightsTray_Form.OnNewEmailEventHandler(this.m_EventManager_NewEmail);
            m_EventManager.NoEmails += new AlienLightsTray_Form.OnNoEmailsEventHandler(this.m_EventManager_NoEmails);
            m_EventManager.RefreshControllerStatus += new EventManager.RefreshControllerStatusHandler(this.m_EventManager_RefreshControllerStatus);
            
            m_VisualizationManager = new VisualizationManager(m_EventManager);
            this.m_VisualizationManager.RefreshVisualizationHandler += new VisualizationManager.EventVisualizationHandler(UpdateLightsEffects);

            this.LoadLeds();

            this.LedControl = new LEDcontrol();

            this.UpdateLightsEffects(null, VisualizationManager.VisEventType.Update);
            continueLightEffects = true;

        }

        /// <summary>
        /// Does nothing when no thread object exists. An unstarted thread is started, and a thread
        /// blocked in a wait, sleep or join is woken by Interrupt, which raises
        /// ThreadInterruptedException inside it. In any other state the named event is set instead.
        /// </summary>
        public void StartThread()
        {
            Reporter.LogManager.Log(LogLevel.Info, "In Start Thread", "StartThread function");


            if (m_SettingLightEffects_Thread != null)
            {
                if (m_SettingLightEffects_Thread.ThreadState == ThreadState.Unstarted)
                {
                    Reporter.LogManager.Log(LogLevel.Info, "In Start Thread", "Starting Thread");
                    m_SettingLightEffects_Thread.Start();
                }
                else if (m_SettingLightEffects_Thread.ThreadState == ThreadState.WaitSleepJoin)
                {
                    Reporter.LogManager.Log(LogLevel.Info, "In Start Thread", "Resuming suspended Thread");
                    m_SettingLightEffects_Thread.Interrupt();
                }
                else ContinuePlayingEffects_Event.Set(); // All the visualizations are changed and need to be sent again to the controller
            }
        }       

        #region Public functions

        /// <summary>
        /// Uses the active visualization object
        /// meant to be used only on initialization
        /// </summary>
        private void LoadLeds()
        {
            // A null LED table leaves any existing Leds untouched; an existing array is cleared
            // and refilled rather than replaced, so LedsGroupList objects that already reference
            // it still see the current LEDs.
            try
            {
                ThemeDataset.LedDataTable leds = this.m_VisualizationManager.m_ThemeManager.GetLedsInfo();
                if (leds == null)
                    return;

                if (Leds != null)
                    Leds.Clear();
                else
                    Leds = new LedsArray();

                Leds.LoadLedInfo(leds);

            }
            catch (Exception exc)
            {
                LogManager.LogException(exc);
            }
        }
        
        /// <summary>
        /// Rebuilds LedsGroup_List from the visualization list and pushes it to the controller. An
        /// Update event first writes the theme's default visualization to EEPROM, or clears that
        /// slot when the default is undefined; a Refresh only sends the live groups. While the tray
        /// form reports loading, groups are rebuilt but nothing is sent. Any failed send calls
        /// SetDisableStatus, and exceptions are logged rather than thrown.
        /// </summary>
        public void UpdateLightsEffects(Object sender, VisualizationManager.VisEventType eventType)
        {

            if (updatingEffects)
            {
                return;
            }

            try
            {
                updatingEffects = true;
                ArrayList visualizationList;
               
                // Previous per-LED settings are cleared before the groups are rebuilt, and the
                // group list is reused or created over the same Leds array.
                if (Leds != null)
                    Leds.ClearSettings();                

                if (LedsGroup_List != null)
                    LedsGroup_List.Clear();
                else
                    LedsGroup_List = new LedsGroupList(Leds);

                ///Get current List of leds and actions
                visualizationList = m_VisualizationManager.GetVisualizationList();

                LogManager.Log(LogLevel.Info, "Mutex", "about to start AccessingLedsInfo OnWait" + DateTime.Now.ToString());
                // Only the conversion of items into groups is done under the mutex; the USB sends
                // that follow run after it is released.
                AccesingLedsInfo.WaitOne();
                LogManager.Log(LogLevel.Info, "Mutex", "AccessingLedsInfo OnWait" + DateTime.Now.ToString());

                foreach (VisualizationItem curItem in visualizationList)
                {
                    SetVisualization(curItem);
                }

                AccesingLedsInfo.ReleaseMutex();
                LogManager.Log(LogLevel.Info, "Mutex", "AccessingLedsInfo Released" + DateTime.Now.ToString());

                // The EEPROM write must finish before the live send, because each of them starts
                // with its own reset and would otherwise undo the other.
                if (!AlienLightsTray_Form.LoadingApplication)
                {
                    if (eventType == VisualizationManager.VisEventType.Update) //Save in target default visualization
                    {
                        VisualizationItem defaultVisualization = m_VisualizationManager.m_ThemeManager.GetDefaultVisualization();
                        bool setVisualization = false;
                        if (m_VisualizationManager.IsVisualizationDefined(defaultVisualization))
                            setVisualization = SendToEEpromVisualization(defaultVisualization);
                        else
                            setVisualization = ClearEEpromVisualization(defaultVisualization);

                        if (!setVisualization)
                        {
                            SetDisableStatus();
                            updatingEffects = false;
                            return;
                        }
                    }

                    if (!SendCurrentVisualization())
                    {
                        SetDisableStatus();
                        updatingEffects = false;
                        return;
                    }
                }
            }
            catch (Exception exc)    
            {
                LogManager.Log(LogLevel.Fail, "UpdateLightEffects", exc.Message + " " + DateTime.Now);
            }
            finally
            {
                updatingEffects = false;
            }

        }

        /// <summary>
        /// Same group rebuild as UpdateLightsEffects, but it always writes or clears the default
        /// EEPROM visualization, ignores the loading flag and never sends the live visualization or
        /// a start command.
        /// </summary>
        public void WriteDefaultVisualization()
        {

            if (updatingEffects)
            {
                return;
            }

            try
            {
                updatingEffects = true;
                ArrayList visualizationList;

                if (Leds != null)
                    Leds.ClearSettings();

                if (LedsGroup_List != null)
                    LedsGroup_List.Clear();
                else
                    LedsGroup_List = new LedsGroupList(Leds);

                ///Get current List of leds and actions
                visualizationList = m_VisualizationManager.GetVisualizationList();

                LogManager.Log(LogLevel.Info, "Mutex", "about to start AccessingLedsInfo OnWait" + DateTime.Now.ToString());
                AccesingLedsInfo.WaitOne();
                LogManager.Log(LogLevel.Info, "Mutex", "AccessingLedsInfo OnWait" + DateTime.Now.ToString());

                foreach (VisualizationItem curItem in visualizationList)
                {
                    SetVisualization(curItem);
                }

                AccesingLedsInfo.ReleaseMutex();
                LogManager.Log(LogLevel.Info, "Mutex", "AccessingLedsInfo Released" + DateTime.Now.ToString());

                VisualizationItem defaultVisualization = m_VisualizationManager.m_ThemeManager.GetDefaultVisualization();
                bool setVisualization = false;
                if (m_VisualizationManager.IsVisualizationDefined(defaultVisualization))
                    setVisualization = SendToEEpromVisualization(defaultVisualization);
                else
                    setVisualization = ClearEEpromVisualization(defaultVisualization);
                if (!setVisualization)
                {
                    SetDisableStatus();
                    updatingEffects = false;
                    return;
                }
            }
            catch (Exception exc)
            {
                LogManager.Log(LogLevel.Fail, "UpdateLightEffects", exc.Message + " " + DateTime.Now);
            }
            finally
            {
                updatingEffects = false;
            }

        }

        /// <summary>
        /// Adds the item's groups to the shared LedsGroup_List; callers that need a separate list
        /// pass one to the overload.
        /// </summary>
        private bool SetVisualization(VisualizationItem visualization)
        {
            return SetVisualization(visualization, this.LedsGroup_List);
        }
        /// <summary>
        /// Creates one group per zone of the visualization row, named from the visualization id and
        /// zone id (visualization 3 with zone 7 gives "3_7"). Zones lacking either LEDs or actions
        /// are skipped, and LED names not found in Leds are left out of the group. Returns false on
        /// a null item or row, or on any exception, which can leave the groups added so far in the
        /// list.
        /// </summary>
        private bool SetVisualization(VisualizationItem visualization, LedsGroupList ledgroupList)
        {
            if (visualization == null || visualization.Row == null)
                return false;

            try
            {
                LogManager.Log(LogLevel.Info, "SetVisualization", "Setting Leds Info for Type:" + visualization.Type.ToString() + visualization.ApplicationName + DateTime.Now.ToString());

                DataRow[] zoneRows = visualization.Row.GetChildRows("VisualizationZone");

                for (int i = 0; i < zoneRows.Length; i++)
                {
                    ThemeDataset.ZoneRow zoneRow = (ThemeDataset.ZoneRow)zoneRows[i];
                    ThemeDataset.ZoneLedRow[] zoneLedRow = (ThemeDataset.ZoneLedRow[])zoneRow.GetChildRows("ZoneZoneLed");
                    ThemeDataset.ActionRow[] actionRow = (ThemeDataset.ActionRow[])zoneRow.GetChildRows("ZoneAction");

                    if (zoneLedRow.Length == 0 || actionRow.Length == 0)
                        continue;

                    LedsGroup ledsGroup = new LedsGroup(visualization.Row.Id + "_" + zoneRow.Id.ToString());
                    ledgroupList.Add(ledsGroup);

                    ThemeDataset.ZoneLedRow[] zoneLedRows = (ThemeDataset.ZoneLedRow[])zoneRow.GetChildRows("ZoneZoneLed");
                    for (int j = 0; j < zoneLedRows.Length; j++)
                    {
                        ThemeDataset.ZoneLedRow zledrow = zoneLedRows[j];
                        Led led = Leds[zledrow.Led_Name];
                        if (led != null)
                            ledgroupList.AddLedToGroup(led, ledsGroup.GroupName);
                    }
                    ledsGroup.SetActions(actionRow, zoneRow.Loop);
                }
            }
            catch (Exception)
            {
                return false;
            }

            return true;
        }


        /// <summary>
        /// Clears the visualizations before stopping event monitoring; StartMonitoring only
        /// restarts the event side.
        /// </summary>
        public void StopMonitoring()
        {
            m_VisualizationManager.CleanVisualizations();
            m_EventManager.StopMonitoringEvents();
        }

        public void StartMonitoring()
        {
            if (m_EventManager == null)
                return;

            m_EventManager.StartMonitoringEvents();
        }

        /// <summary>
        /// Turning the lights off is just a reset, so it waits for ready like any other reset.
        /// </summary>
        public void ShutdownLights()
        {
            SendResetCommand();
        }
        #endregion Public functions

        #region communication

        #region logging

        /// <summary>
        /// Formats the first nine bytes in hex; an array shorter than nine bytes throws.
        /// </summary>
        protected void LogCommand(string strCommand, byte[] command)
        {
            Reporter.LogManager.Indent();
            Reporter.LogManager.Log(LogLevel.Info, DateTime.Now + " " + strCommand, String.Format("{0:x} {1:x} {2:x} {3:x} {4:x} {5:x} {6:x} {7:x} {8:x} ",
                  command[0], command[1], command[2], command[3], command[4],
                  command[5], command[6], command[7], command[8]));
            Reporter.LogManager.Unindent();
        }
        #endregion logging

        
        /// <summary>
        /// Resets the controller, locates the firmware file and streams it to EEPROM device 0. Each
        /// step returns false on failure, and a missing file stops the upload before any EEPROM
        /// write.
        /// </summary>
        public bool SendLatestFWVersion()
        {
            if (LedControl == null)
                return false;

            bool bWriteResult = SendResetCommand();
            if (!bWriteResult)
                return false;

            String Path = GetFirmwarePath();
            if (Path == String.Empty)
                return false;

            bWriteResult = SendFWPackages(Path);
            if (!bWriteResult)
                return false;

            return true;
        }


        /// <summary>
        /// Pulls packages from the container until it returns null and writes each one's content. A
        /// container that cannot be read, or any failed write, sends a reset and returns false.
        /// Success depends on EEpromWriteFinished after the last package.
        /// </summary>
        private bool SendFWPackages(String path)
        {
            if (path == String.Empty)
                return false;

            byte DeviceNum = 0; // write to firmware
            bool bWriteResult = true;
            global::AlienLights.FWUpdater.FirmwareContainer container;
            global::AlienLights.FWUpdater.FWPackage package;

            try
            {
                container = new global::AlienLights.FWUpdater.FirmwareContainer(path);
            }
            catch
            {
                SendResetCommand();
                return false;
            }

            uint location = EE_FIRMWARE_START_LOC;
            do
            {
                package = container.GetNextPackage();
                if (package != null)
                {
                    bWriteResult = LedControl.EEpromWrite(DeviceNum, location, package.Content.Length, package.Content);
                }
                if (!bWriteResult)
                {
                    SendResetCommand();
                    return false;
                }
            }
            while (package != null);

            if (LedControl.EEpromWriteFinished())
                return true;
            else
                return false;

        }

        /// <summary>
        /// Writes one visualization into its EEPROM slot after a reset; LedControl and both
        /// managers must be present, otherwise it returns false without touching the device.
        /// </summary>
        public bool SendToEEpromVisualization(VisualizationItem visualization)
        {
            if (LedControl == null || m_VisualizationManager == null || m_VisualizationManager.m_ThemeManager == null)
                return false;

            bool bWriteResult = SendResetCommand();            

            if (!bWriteResult)
                return false;

            bWriteResult = SendToEEpromVisualizationPackages(visualization);
            if (!bWriteResult)
                return false;

            return true;
        }

        /// <summary>
        /// Groups come from GetLedsGroupFor, so LedsGroup_List is left alone. Device 1 holds the
        /// Default visualization and device 2 every other type. Each 9-byte command is written
        /// without its first byte, as 8 bytes; any other length or a failed write resets and
        /// returns false. A visualization with no groups returns true without writing.
        /// </summary>
        private bool SendToEEpromVisualizationPackages(VisualizationItem visualizationItem)
        {
            if (LedControl == null || visualizationItem == null)
                return false;

            LedsGroupList ledsGroupList = GetLedsGroupFor(visualizationItem);

            if (ledsGroupList == null || ledsGroupList.Count == 0)
                return true;

            uint location = 0;
            byte DeviceNum = (visualizationItem.Type == EventType.Default) ? (byte)1 : (byte)2; // write to Default eeprom
            bool bWriteResult = true;

            GroupPacket GroupInfoPacket = null;
            foreach (LedsGroup group in ledsGroupList)
            {
                try
                {
                    GroupInfoPacket = new GroupPacket(group);
                }
                catch (GroupPacketException exc)
                {
                    LogManager.Log(LogLevel.Info, "Creating Packet function", "Packet Not Created" + exc.CustomMessage + " -- " + DateTime.Now.ToString());
                    // A group that cannot be encoded ends the loop, but the terminating empty
                    // package below is still written.
                    break;
                }

                foreach (byte[] cmd in GroupInfoPacket.GroupActionsInfoCommands)
                {
                    if (cmd.Length != 9)
                    {
                        SendResetCommand();
                        return false;
                    }
                    byte[] commandEE = CopyingBytes(cmd, 1, 8);
                    bWriteResult = LedControl.EEpromWrite(DeviceNum, location, cmd.Length - 1, commandEE);
                    if (!bWriteResult)
                    {
                        SendResetCommand();
                        return false;
                    }

                }
            }
            // The all-zero package written after the commands marks the end of the data, and its
            // result, including EEpromWriteFinished, becomes the return value.
            bWriteResult = SendToEEpromEmptyVisualizationPackage(visualizationItem); // clear the rest
            return bWriteResult;
        }

        /// <summary>
        /// Empties a visualization slot after a reset by writing only the all-zero package.
        /// </summary>
        public bool ClearEEpromVisualization(VisualizationItem visualization)
        {
            if (LedControl == null)
                return false;

            bool bWriteResult = SendResetCommand();

            if (!bWriteResult)
                return false;

            bWriteResult = SendToEEpromEmptyVisualizationPackage(visualization);
            if (!bWriteResult)
                return false;

            return true;
        }

        /// <summary>
        /// Writes eight zero bytes to device 1 for Default or device 2 otherwise, then reports
        /// EEpromWriteFinished. A failed write sends a reset and returns false.
        /// </summary>
        private bool SendToEEpromEmptyVisualizationPackage(VisualizationItem visualizationItem)
        {
            if (LedControl == null || visualizationItem == null)
                return false;

            uint location = 0;
            byte DeviceNum = (visualizationItem.Type == EventType.Default) ? (byte)1 : (byte)2; // write to Default eeprom
            bool bWriteResult = true;

            int length = 8;
            byte[] commandEE = new byte[length];
            for (int j = 0; j < length; j++)
            {
                commandEE[j] = 0;
            }
            bWriteResult = LedControl.EEpromWrite(DeviceNum, location, length, commandEE);
            if (!bWriteResult)
            {
                SendResetCommand();
                return false;
            }
            else
                return LedControl.EEpromWriteFinished();
        }

        //Copying bytes from one array to another
        private Byte[] CopyingBytes(Byte[] orig, int InitIndex, int length)
        {
            Byte[] copy = new Byte[length];
            int endIndex = orig.Length;

            for (int j = 0, i = InitIndex; i < InitIndex + length && endIndex > i; i++, j++)
            {
                copy[j] = orig[i];
            }
            return copy;
        }

        // wait for ready after issuing a command to the controller
        private bool WaitForReady()
        {
            return WaitForReady(true); //true for delay before beginning
        }

        /// <summary>
        /// Optionally waits first (1500 ms, or 100 ms for product id 0x0511), then polls GetStatus
        /// every 100 ms for up to 50 tries, about five seconds. ErrorReading on the first read
        /// returns false at once. Once the counter reaches 50, the outcome is decided by
        /// RebootEEPROM.
        /// </summary>
        private bool WaitForReady(bool delayBeforeBegin)
        {
            if (delayBeforeBegin)
            {
                int delay = 1500;
                if (LedControl.ProductId == 0x0511)
                    delay = 100;

                Delay(delay);
                LogManager.Log(LogLevel.Info, "WaitForReady function", "Delay: " + delay.ToString());
            }

            LEDcontrol.Status Status = LEDcontrol.Status.Unknown;
            Status = LedControl.GetStatus();
            if (Status == LEDcontrol.Status.ErrorReading)
            {
                return false;
            }

            int i = 0;
            while (Status != LEDcontrol.Status.Ready && i < 50)
            {
                Delay(100);
                i++;
                Status = LedControl.GetStatus();
                LogManager.Log(LogLevel.Info, "WaitForReady function", "LedControl.GetStatus:" + Status.ToString() + " ----- i:" + i.ToString());
            }

            if (i == 50)
            {
                return RebootEEPROM();
            }

            return true; // controller is ready
        }

        /// <summary>
        /// After a successful RebootRom, tries up to five times to reopen the device, waiting 4 s
        /// before each try, so up to about 20 s. A successful open refreshes the active
        /// configuration. If the reboot or every reopen fails, an error message box is shown and
        /// false is returned.
        /// </summary>
        private bool RebootEEPROM()
        {
            bool result = LedControl.RebootRom();

            if (result)
            {
                result = false;

                for (int i = 0; i < 5 && !result; i++)
                {
                    Delay(4000);

                    result = LedControl.OpenDeviceIfNeeded(true);

                    if (result)
                        m_VisualizationManager.RefreshActiveConfiguration(false);
                }
            }

            if (!result)
            {
                String caption = LocalizationManager.GetString("ControllerName", "Cyberel AlienFX Controller");
                String text = LocalizationManager.GetString("RebootingError", "There was an error rebooting the EEPROM.");

                MsgBox.Show(text, caption, MsgBoxButtons.Ok, MsgBoxIcon.Error);

                return false;
            }
            else
                return true;
        }

        /// <summary>
        /// Reset clears any earlier signal so the wait runs its full length unless m_wait is set
        /// during it.
        /// </summary>
        private void Delay(int milliseconds)
        {
            m_wait.Reset();
            m_wait.WaitOne(milliseconds, false);
        }

        /// <summary>
        /// Sends the leds and action information for the current visualization to the Controller
        /// </summary>
        private bool SendCurrentVisualization()
        {
            // Sends the live group list: reset, then every group's packets, then the start
            // command. An empty list returns true right after the reset without sending a start
            // command.
            if (LedControl == null || this.m_VisualizationManager.m_ThemeManager == null
                || m_VisualizationManager == null || this.LedsGroup_List == null)
                return false;

            bool bWriteResult = SendResetCommand();
            if (!bWriteResult)
                return false;

            if (LedsGroup_List.Count == 0)
                return true;

            bWriteResult = SendGroupLedsPackages();
            if (!bWriteResult)
                return false;

            return SendStartCommand();
        }

        private bool SendGroupLedsPackages()
        {
            return SendGroupLedsPackages(this.LedsGroup_List);
        }

        /// <summary>
        /// Returns the result of the last packet sent. An empty list returns false, and so does a
        /// first group that cannot be encoded; with three groups, a failed send on the second stops
        /// the loop and returns false. A group that cannot be encoded after earlier successes ends
        /// the loop with true.
        /// </summary>
        private bool SendGroupLedsPackages(LedsGroupList ledsGroupList)
        {
            if (ledsGroupList == null || ledsGroupList.Count == 0)
                return false;

            bool bWriteResult = false;
            GroupPacket GroupInfoPacket = null;
            foreach (LedsGroup group in ledsGroupList)
            {
                try
                {
                    GroupInfoPacket = new GroupPacket(group);
                }
                catch (GroupPacketException exc)
                {
                    LogManager.Log(LogLevel.Info, "Creating Packet function", "Packet Not Created" + exc.CustomMessage + " -- " + DateTime.Now.ToString());
                    break;
                }

                bWriteResult = SendPacket(GroupInfoPacket);
                if (!bWriteResult)
                    break;
            }

            return bWriteResult;
        }

        /// <summary>
        /// Commands are sent in list order and the first failed send aborts the packet. The log
        /// line reads nine bytes, so each command must be at least that long.
        /// </summary>
        private bool SendPacket(GroupPacket packet)
        {
            if (packet == null || packet.GroupActionsInfoCommands == null || packet.GroupActionsInfoCommands.Count <= 0)
            {
                LogManager.Log(LogLevel.Info, "Sending Packet function", "Packet Not Valid " + DateTime.Now.ToString());
                return false;
            }

            bool bWriteResult;
            foreach (byte[] cmd in packet.GroupActionsInfoCommands)
            {
                bWriteResult = LedControl.SendCommand(cmd);
                LogManager.Log(LogLevel.Info, " Command ", string.Format("{0:x2} {1:x2} {2:x2} {3:x2} {4:x2} {5:x2} {6:x2} {7:x2} {8:x2}", cmd[0], cmd[1], cmd[2], cmd[3], cmd[4], cmd[5], cmd[6], cmd[7], cmd[8]));
                if (!bWriteResult)
                {
                    LogManager.Log(LogLevel.Fail, "Sending Packet function Exception.", DateTime.Now.ToString());
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Every write path here starts with this. Success needs both the reset and WaitForReady
        /// with its initial delay, which may end in an EEPROM reboot.
        /// </summary>
        private bool SendResetCommand()
        {
            LogManager.Log(LogLevel.Info, "Sending Reset Command.", DateTime.Now.ToString());

            bool b = LedControl.SendReset();

            if (b)
                b = WaitForReady();

            return b;
           
        }

        /// <summary>
        /// Polls USB input after the start command; the result reflects only SendStart.
        /// </summary>
        private bool SendStartCommand()
        {
            USBaccess usbAccess = new USBaccess();

            LogManager.Log(LogLevel.Info, "Sending Start Command ", DateTime.Now.ToString());
            bool b = LedControl.SendStart();
            usbAccess.PollInput();
            return b;
        }


        //  Send a command to the firmware to drive the LEDs.
        private bool SendCommand(byte Id, byte[] content)
        {
            int len = content.Length;
            byte[] command = new byte[2 + len];

            command[0] = 0;
            command[1] = Id;

            if (content != null)
            {
                if (content.Length != len - 2)
                    return false;

                for (int i = 2; i < 2 + content.Length; i++)
                {
                    command[i] = content[i - 2];
                }
            }

            return LedControl.SendCommand(command);

        }

        #endregion communication        


        /// <summary>
        /// Optionally resets the controller, then re-enables monitoring when monitoring is true.
        /// </summary>
        private void EndUpdating(bool resetCommand, bool monitoring)
        {
            if (resetCommand)
                SendResetCommand();

            RestoreMonitoring(monitoring);
        }

        private void RestoreMonitoring(bool monitoring)
        {
            if (!monitoring)
                return;

            AlienLightsTrayMainClass.EnableMonitoring();                
        }

        /// <summary>
        /// Callers detect a missing file by comparing the result with String.Empty.
        /// </summary>
        private String GetFirmwarePath()
        {
            String Path = Application.StartupPath + @"\" + m_sFWFileName;

            if (!File.Exists(Path))
                return String.Empty;

            return Path;
        }

        #region Neccesary functions to manage data processed by the visualizations
        /// <summary>
        /// Builds a separate group list over the same Leds so an EEPROM write can encode any
        /// visualization without changing the live LedsGroup_List; returns null when
        /// SetVisualization fails.
        /// </summary>
        private LedsGroupList GetLedsGroupFor(VisualizationItem visualizationItem)
        {
            if (visualizationItem == null)
                return null;

            LedsGroupList ledsgroupList = new LedsGroupList(Leds);
            return SetVisualization(visualizationItem, ledsgroupList) ? ledsgroupList : null;
        }


        #endregion

        /// <summary>
        /// Turns monitoring off through the tray main class, passing a localized message for the
        /// user.
        /// </summary>
        public void SetDisableStatus()
        {
            String text = LocalizationManager.GetString("ControllerCommunicationError", "There was an error while AlienFX Controller was communicating with the computer. This might have been caused due to a problem with the hardware or the software. \r\n\r\nClick here for more information about this error.");
            AlienLightsTrayMainClass.DisableMonitoring(text);

            LogManager.Log(LogLevel.Fail, "SetLightsEffect", "Aborting SettingLights thread, not detecting USB connection");
        }

        /// <summary>
        /// Opens the device if needed, ignoring that result, then resets. A failed reset disables
        /// monitoring; otherwise the active configuration is refreshed so the theme's effects are
        /// rebuilt.
        /// </summary>
        public bool EstablishThemeActive()
        {
            LedControl.OpenDeviceIfNeeded(true);
            
            bool bWriteResult = SendResetCommand();

            if (!bWriteResult)
                this.SetDisableStatus();
            else
                m_VisualizationManager.RefreshActiveConfiguration(false);

            return bWriteResult;
        }

        #region thread function to send commands to the controller
        /// <summary>
        /// Polls controller status for as long as continueLightEffects holds, with no delay of its
        /// own between passes beyond what the called methods wait. In SleepMode it skips the poll
        /// entirely. ErrorReading disables monitoring and the loop keeps going.
        /// </summary>
        public void SetLightsEffects()
        {
            while (continueLightEffects)
            {
                LogManager.Log(LogLevel.Info, "Set LightEffects", "cycling" + DateTime.Now.ToString());

                if (controllerState == ControllerState.SleepMode)
                {
                    continue;
                }

                if (controllerState == ControllerState.VisualizationChanged)
                    LogManager.Log(LogLevel.Info, "Set LightEffects", "Visualization Changed. " + DateTime.Now.ToString());

                if (controllerState == ControllerState.VisualizationChanged)
                    LogManager.Log(LogLevel.Info, "Set LightEffects", "Visualization Changed. " + DateTime.Now.ToString());

                LEDcontrol.Status Status = LedControl.GetStatus();
                LogManager.Log(LogLevel.Info, "Set LightEffects", "GetStatus return" + DateTime.Now.ToString());
                if (Status == LEDcontrol.Status.ErrorReading)
                {
                    this.SetDisableStatus();
                    continue;
                }

                switch (Status)
                {
                    case (LEDcontrol.Status.Ready): // Controller is ready
                        LogManager.Log(LogLevel.Info, "Set LightEffects", "Ready " + DateTime.Now.ToString());

                        // A successful live send moves to SleepMode; a failed one stays in
                        // VisualizationChanged so the next Ready pass retries.
                        if (controllerState == ControllerState.VisualizationChanged)
                        {
                            if (SendCurrentVisualization())
                                controllerState = ControllerState.SleepMode;
                        }
                        else if (controllerState == ControllerState.SaveInTargetDefaultVis)
                        {
                            // The standby visualization is written only if the default write
                            // succeeded. The state becomes VisualizationChanged either way, so the
                            // next Ready pass resends the live groups that the EEPROM resets
                            // cleared.
                            bool b = SendToEEpromVisualization(this.m_VisualizationManager.m_ThemeManager.GetDefaultVisualization());
                            if (b)
                            {
                                b = SendToEEpromVisualization(this.m_VisualizationManager.m_ThemeManager.LookUpVisualization(EventType.StandBy, ""));
                            }
                            controllerState = ControllerState.VisualizationChanged;
                        }
                        break;
                    case (LEDcontrol.Status.Sleep):
                        // Controller Sleep and Awake reports switch the StandBy visualization on
                        // (true) and off (false).
                        m_VisualizationManager.RefreshVisualization(EventType.StandBy, "", true);
                        LogManager.Log(LogLevel.Info, "Set LightEffects", "receiving Sleep " + DateTime.Now.ToString());
                        break;
                    case (LEDcontrol.Status.Awake):
                        m_VisualizationManager.RefreshVisualization(EventType.StandBy, "", false);
                        LogManager.Log(LogLevel.Info, "Set LightEffects", "receiving Awake " + DateTime.Now.ToString());
                        break;
                    case (LEDcontrol.Status.Busy):  
                        LogManager.Log(LogLevel.Info, "Set LightEffects", "Busy " + DateTime.Now.ToString());
                        // While a change is pending, a busy controller gets a reset so a later
                        // pass can find it Ready.
                        if (controllerState == ControllerState.VisualizationChanged)
                        {
                            SendResetCommand();
                            LogManager.Log(LogLevel.Info, "Set LightEffects", "Sent Reset Command while busy " + DateTime.Now.ToString());
                        }
                        break;
                    default:
                        LogManager.Log(LogLevel.Info, "Set LightEffects", "Not receiving ready " + DateTime.Now.ToString());
                        break;
                }
            }

            LogManager.Log(LogLevel.Info, "Set LightEffects", "EXITING THREAD" + DateTime.Now.ToString());
        }


        #endregion
        
        #region Private functions

        //Called when the event launching the according application is sent
        public void ProcessLostGotFocus(string gotFocusApplicationName)
        {
            //Checkout if it is the same app, it won't update twice
            if (m_gotFocusApplicationName.Length > 0 && m_gotFocusApplicationName.CompareTo(gotFocusApplicationName) == 0)
                return;

            m_lostFocusApplicationName = m_gotFocusApplicationName;
            m_gotFocusApplicationName = gotFocusApplicationName;

            UpdateAppParameter updateParam = new UpdateAppParameter(m_lostFocusApplicationName, m_gotFocusApplicationName);
            Thread activeApplicationThread = new Thread(new ParameterizedThreadStart(this.UpdateActiveApplication));
            activeApplicationThread.Start(updateParam);
        }

        /// <summary>
        /// Runs on the thread started by ProcessLostGotFocus. When the visualization manager
        /// reports a change, it rebuilds and resends with Refresh, which skips the EEPROM write.
        /// Exceptions are logged, and the mutex is released after the catch.
        /// </summary>
        private void UpdateActiveApplication(object p)
        {
            try
            {
                LogManager.Log(LogLevel.Info, "UpdateActiveApplication", "Entering MutexUpdatingActiveApp " + DateTime.Now.ToString());
                UpdateAppParameter updateParam = (UpdateAppParameter)p;
                this.MutexUpdatingActiveApp.WaitOne();

                bool update = this.m_VisualizationManager.UpdateApplicationFromVisList(updateParam.LostFocus, updateParam.GotFocus);
               
                if (update)
                    this.UpdateLightsEffects(null, VisualizationManager.VisEventType.Refresh);
            }
            catch (Exception exc)
            {
                LogManager.LogException(exc);
            }
            this.MutexUpdatingActiveApp.ReleaseMutex();
            LogManager.Log(LogLevel.Info, "UpdateActiveApplication", "Releasing MutexUpdatingActiveApp " + DateTime.Now.ToString());
        }

        #endregion Private functions

        #region events management
                

        /// <summary>
        /// Re-raise event manager notifications through this class's own events, skipping any event
        /// that has no subscribers.
        /// </summary>
        private void m_EventManager_NewEmail()
        {
            if (NewEmail != null)
                NewEmail();
        }

        private void m_EventManager_NoEmails()
        {
            if (NoEmails != null)
                NoEmails();
        }

        private void m_EventManager_RefreshControllerStatus(bool enabled)
        {
            if (RefreshControllerStatus != null)
                RefreshControllerStatus(enabled);
        }

        private void m_VisualizationManager_ThemeChange(string activeTheme)
        {
            if (ThemeChanged != null)
                ThemeChanged(activeTheme);
        }

        #endregion      
   
    }
}
