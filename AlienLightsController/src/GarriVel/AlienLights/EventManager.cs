/*
 * Turns six named events into in-process callbacks for the tray application. Construction creates
 * the events, stores their handles in one array ordered by EventHandlerPosition, and starts a
 * background thread that waits on all of them and dispatches whichever fires. Focus, e-mail and
 * configuration signals are dispatched only while monitoring is enabled, but the enable and
 * disable controller signals always reach RefreshControllerStatus. StopMonitoring ends the loop
 * and closes the handles. The static e-mail methods separately create and shut down one shared
 * notifier.
 */
using System;
using System.Threading;
using GarriVel.Reporter;
using GarriVel.AlienLights;
using GarriVel.Utilities;
using GarriVel.EmailNotifier;
using Outlook = Microsoft.Office.Interop.Outlook;
using Microsoft.Win32;
using System.Text;

namespace GarriVel.AlienLights
{
    public class EventManager
    {
        #region Local variables


        /// <summary>
        /// Each event field is created once in SetupListenersForEvents, and its handle is copied
        /// into m_EventsHnd at the matching EventHandlerPosition slot.
        /// </summary>
        private GarriVel.Utilities.NamedEvent m_ApplicationFocusOn_Event = null;
        private GarriVel.Utilities.NamedEvent m_EmailPendingOn_Event = null;
        private GarriVel.Utilities.NamedEvent m_EmailPendingOff_Event = null;
#pragma warning disable 0414
        /// <summary>
        /// Static, so one notifier is shared by all instances; the field keeps it reachable until
        /// StopMonitoringEMail drops the reference.
        /// </summary>
        private static GarriVel.EmailNotifier.NewEmailNotifier m_EmailNotifier = null;
#pragma warning restore 0414

        private GarriVel.Utilities.NamedEvent m_ConfigurationUpdated_Event = null;
        private GarriVel.Utilities.NamedEvent m_EnableController_Event = null;
        private GarriVel.Utilities.NamedEvent m_DisableController_Event = null;
        /// <summary>
        /// Gates only focus, e-mail and configuration dispatch; the listener thread keeps running
        /// while this is false.
        /// </summary>
        private bool m_bMonitoringEvents = false; // able/disabled
        /// <summary>
        /// Keeps the listener loop running; TurnOffListeners clears it.
        /// </summary>
        private bool m_bListening = false; // off, on
        /// <summary>
        /// Slot i must hold the handle for enum value i, because the wait result is matched against
        /// those values.
        /// </summary>
        private IntPtr[] m_EventsHnd = null;
        #endregion Local variables


        #region Members variables
        /// <summary>
        /// Invoked on the listener thread with the event kind, an application name (empty for
        /// e-mail) and whether the state turned on or off.
        /// </summary>
        public delegate void EventDetection(EventType eventType, string optionalName, bool stateOn);
        public EventDetection EventDetectionHandler;

        public delegate void RefreshControllerStatusHandler(bool enabled);
        public event RefreshControllerStatusHandler RefreshControllerStatus = null;
        
        public EventHandler RefreshConfigurationHandler;
        
        public event AlienLightsTray_Form.OnNewEmailEventHandler NewEmail = null;
        public event AlienLightsTray_Form.OnNoEmailsEventHandler NoEmails = null;
        
        Thread m_EventsListener_Thread = null;

        /// <summary>
        /// Values 0 to 5 serve both as slots in m_EventsHnd and as the wait results in the
        /// switches, so reordering the members remaps every signal.
        /// </summary>
        enum EventHandlerPosition : uint { ApplicationOn=0, EmailPendingOff, EmailPendingOn, ConfigurationUpdated, EnableController, DisableController};
        #endregion Members variables

        #region Event Handling


        /// <summary>
        /// Constructor
        /// </summary>
        public EventManager()
        {
            // The listener thread starts at once, and any signal handled before handlers are
            // attached reaches no subscriber, because every dispatch first checks for null.
            StartMonitoring();
        }


        void SetupListenersForEvents()
        {
            // Six slots, one for each EventHandlerPosition member.
            m_EventsHnd = new IntPtr[6];
            if (m_ApplicationFocusOn_Event == null)
            {
                m_ApplicationFocusOn_Event = new NamedEvent("APPLICATION_FOCUS_ON", false, true);
                m_EventsHnd[(uint)EventHandlerPosition.ApplicationOn] = m_ApplicationFocusOn_Event.EventHnd;
            }

            if (m_EmailPendingOff_Event == null)
            {
                m_EmailPendingOff_Event = new NamedEvent("EMAIL_PENDING_OFF", false, true);
                m_EventsHnd[(uint)EventHandlerPosition.EmailPendingOff] = m_EmailPendingOff_Event.EventHnd;
            }

            if (m_EmailPendingOn_Event == null)
            {
                m_EmailPendingOn_Event = new NamedEvent("EMAIL_PENDING_ON", false, true);
                m_EventsHnd[(uint)EventHandlerPosition.EmailPendingOn] = m_EmailPendingOn_Event.EventHnd;
            }

            if (m_ConfigurationUpdated_Event == null)
            {
                m_ConfigurationUpdated_Event = new NamedEvent("CONFIGURATION_UPDATED", false, true);
                m_EventsHnd[(uint)EventHandlerPosition.ConfigurationUpdated] = m_ConfigurationUpdated_Event.EventHnd;
            }

            if (m_EnableController_Event == null)
            {
                m_EnableController_Event = new NamedEvent("ENABLE_CONTROLLER", false, true);
                m_EventsHnd[(uint)EventHandlerPosition.EnableController] = m_EnableController_Event.EventHnd;
            }

            if (m_DisableController_Event == null)
            {
                m_DisableController_Event = new NamedEvent("DISABLE_CONTROLLER", false, true);
                m_EventsHnd[(uint)EventHandlerPosition.DisableController] = m_DisableController_Event.EventHnd;
            }

            // The thread starts only after all six slots are filled, so its first wait sees every
            // handle.
            m_EventsListener_Thread = new Thread(new ThreadStart(StartListeningForEvents));
            m_EventsListener_Thread.Start();
        }


        void StartListeningForEvents()
        {
            while (m_bListening)
            {
                uint eventTriggered;
                // A result outside 0 to 5 matches no case below, so the loop rechecks m_bListening
                // and waits again.
                eventTriggered = NamedEvent.WaitForMultipleObjects(m_EventsHnd, 10, false);
                if (m_bMonitoringEvents)
                {
                    switch (eventTriggered)
                    {
                        case (uint)EventHandlerPosition.ApplicationOn:
                            ProcessLostGotFocus();
                            break;
                        case (uint)EventHandlerPosition.EmailPendingOff:
                            // NoEmails is raised only inside this null check, so it fires only
                            // while an EventDetectionHandler is attached; the same holds for
                            // NewEmail below.
                            if (EventDetectionHandler != null)
                            {
                                EventDetectionHandler((EventType.NewEmail),"", false);
                                if (NoEmails != null) NoEmails();
                            }
                            break;
                        case (uint)EventHandlerPosition.EmailPendingOn:
                            if (EventDetectionHandler != null)
                            {
                                EventDetectionHandler((EventType.NewEmail), "", true);
                                if (NewEmail != null) NewEmail();
                            }
                            break;
                        case (uint)EventHandlerPosition.ConfigurationUpdated:
                            if (RefreshConfigurationHandler != null)
                                RefreshConfigurationHandler(null, null);
                            break;
                    }
                }

                // This switch sits outside the m_bMonitoringEvents check, so a controller whose
                // dispatch is paused can still be re-enabled by a signal.
                switch (eventTriggered)
                {
                    case (uint)EventHandlerPosition.EnableController:
                        if (RefreshControllerStatus != null) RefreshControllerStatus(true);
                        break;
                    case (uint)EventHandlerPosition.DisableController:
                        if (RefreshControllerStatus != null) RefreshControllerStatus(false);
                        break;
                }
            }

            // Reached only after TurnOffListeners clears m_bListening and the current wait
            // returns.
            LogManager.Log(LogLevel.Info, "Event ListenerThread", "EXITING " + DateTime.Now.ToString());
        }


        public void StopMonitoringEvents()
        {
            // Pauses dispatch without stopping the thread, so StartMonitoringEvents resumes at the
            // next wait.
            m_bMonitoringEvents = false;
        }

        public void StartMonitoringEvents()
        {
            m_bMonitoringEvents = true;
        }

        /// <summary>
        /// StartMonitoring is private and called only by the constructor, so listening cannot be
        /// restarted on this instance.
        /// </summary>
        public void StopMonitoring()
        {
            TurnOffListeners();

        }

        private void StartMonitoring()
        {
            // A second call does nothing, so there is at most one listener thread.
            if (m_bListening == true)
                return;

            m_bListening = true;
            m_bMonitoringEvents = true;
            SetupListenersForEvents();
        }

        private void TurnOffListeners()
        {
            if (m_bListening == false)
                return;

            // The flag is cleared before the handles are closed, so the loop exits after its
            // current wait and does not start another one.
            m_bListening = false;

            if (m_ApplicationFocusOn_Event != null) m_ApplicationFocusOn_Event.CloseHandle();
            if (m_EmailPendingOff_Event != null) m_EmailPendingOff_Event.CloseHandle();
            if (m_EmailPendingOn_Event != null) m_EmailPendingOn_Event.CloseHandle();
            if (m_ConfigurationUpdated_Event != null) m_ConfigurationUpdated_Event.CloseHandle();
            if (m_EnableController_Event != null) m_EnableController_Event.CloseHandle();
            if (m_DisableController_Event != null) m_DisableController_Event.CloseHandle();
        }


        private void ProcessLostGotFocus()
        {
            if (EventDetectionHandler != null)
            {
                // AlienLightsHK fills buffers with a capacity of 700; an empty result means there
                // is no module for that side.
                StringBuilder lostFocusModule = new StringBuilder(700);
                StringBuilder gotFocusModule = new StringBuilder(700);

                AlienLightsHK.GetFocusOffModuleName(lostFocusModule);
                AlienLightsHK.GetFocusOnModuleName(gotFocusModule);

                // Lost focus is reported before gained focus, so the previous application's
                // visualization is removed before the new one is added.
                if (lostFocusModule.Length > 0)
                {
                    LogManager.Log(LogLevel.Info, "Event Focus", string.Format("{0} {1} {2}", "Focus Off", lostFocusModule, DateTime.Now.ToString()));
                    EventDetectionHandler(EventType.Application, lostFocusModule.ToString(), false);
                }

                if (gotFocusModule.Length > 0)
                {
                    LogManager.Log(LogLevel.Info, "Event Focus", string.Format("{0} {1} {2}", "Focus On", gotFocusModule, DateTime.Now.ToString()));
                    EventDetectionHandler(EventType.Application, gotFocusModule.ToString(), true);
                }
            }
        }

        public static void StartMonitoringEMail()
        {
            m_EmailNotifier = new NewEmailNotifier(true, 5000);
        }

        public static void StopMonitoringEMail()
        {
            if (m_EmailNotifier == null)
                return;

            // The notifier is shut down before the reference is dropped; a second call returns
            // early.
            m_EmailNotifier.ShutdownOutlook();
            m_EmailNotifier = null;
        }

        #endregion
    }
}
