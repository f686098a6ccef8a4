/*
 * Keeps the list of currently active visualizations and rebuilds it as events and theme reloads
 * arrive. The constructor subscribes to EventManager, so focus and e-mail signals on its listener
 * thread add or remove theme entries looked up by event type and application name. A configuration
 * signal re-reads the active theme and re-resolves each active entry against it. A Mutex
 * serialises the list changes made here between that thread and UI callers such as
 * UpdateApplicationFromVisList. After a change, RefreshVisualizationHandler is told whether one
 * entry changed or the whole list was re-resolved.
 */
using System;
using System.Windows.Forms;
using System.Xml.Serialization;
using GarriVel.Reporter;
using System.Collections;
using System.Text.RegularExpressions;
using System.Threading;
using System.Data;
using GarriVel.AlienLights.Data;

namespace GarriVel.AlienLights
{
    /// <summary>
    /// Pairs the lookup key (event type and application name) with the theme row that defines its
    /// display; UpdateDataSourceForVisList reuses the key to find a fresh row after a theme reload.
    /// </summary>
    public class VisualizationItem
    {
        public EventType Type;
        public string ApplicationName;
        public ThemeDataset.VisualizationRow Row;

        public VisualizationItem(EventType type, string applicationName, ThemeDataset.VisualizationRow row)
        {
            Type = type;
            ApplicationName = applicationName;
            Row = row;
        }


    }

    public class VisualizationManager
    {

        /// <summary>
        /// Refresh is raised after a single entry is added or removed, and Update after the whole
        /// list is re-resolved against a reloaded theme.
        /// </summary>
        public enum VisEventType : int  {Refresh = 0, Update};
        public delegate void EventVisualizationHandler(object sender, VisEventType eventType);
        public EventVisualizationHandler RefreshVisualizationHandler;
        public event AlienLightsTray_Form.OnThemeChangeEventHandler ThemeChanged = null;

        private EventManager m_EventManager;
        private VisualizationList m_VisualizationList;
        /// <summary>
        /// Guards m_VisualizationList; a Mutex is owned by the thread that took it, so each WaitOne
        /// must be released on that same thread.
        /// </summary>
        private Mutex MutexVisList = new Mutex();

        public ThemeManager m_ThemeManager;

        public VisualizationManager(EventManager eventManager)
        {
            m_ThemeManager = new ThemeManager();
            m_VisualizationList = new VisualizationList();

            m_EventManager = eventManager;
            // Subscribing after the theme manager and list exist matters, because the EventManager
            // thread is already running and may call RefreshVisualization at once.
            m_EventManager.RefreshConfigurationHandler += new EventHandler(RefreshActiveConfiguration);
            m_EventManager.EventDetectionHandler += new EventManager.EventDetection(RefreshVisualization);
            // Adds the theme's default visualization through the normal lookup path, using
            // EventType.Default with an empty name.
            RefreshVisualization(EventType.Default, "", true);
        }

        #region List Management

        public void CleanVisualizations()
        {
            try
            {
                // The default is looked up before the mutex is taken, so only the clear and the
                // add run under the lock.
                VisualizationItem defaultVisualization = m_ThemeManager.GetDefaultVisualization();
                MutexVisList.WaitOne();
                m_VisualizationList.Clear();
                // A theme without a default visualization leaves the list empty.
                if (defaultVisualization != null)
                    EnableVisualization(defaultVisualization);
                MutexVisList.ReleaseMutex();
            }
            catch (Exception ex)
            {
                LogManager.LogException(ex);
            }
        }


        public void ShowVisualizationList()
        {
        }

        #endregion List Management

        public void RefreshActiveConfiguration(bool showBalloon)
        {
            // The theme is reloaded first so that UpdateDataSourceForVisList below resolves
            // entries against the new rows.
            m_ThemeManager.RefreshActiveTheme();
            LogManager.Log(LogLevel.Info, "RefreshActiveConfiguration", "Updating active theme");
            if (showBalloon)
            {
                string message = LocalizationManager.GetString("UpdatingThemeInfo", "Updating info from Active Theme ...");
                AlienLightsTrayMainClass.ShowBalloon(message, false);
            }
            UpdateDataSourceForVisList();
            if (RefreshVisualizationHandler != null)
                RefreshVisualizationHandler(null, VisEventType.Update);
        }

        /// <summary>
        /// Adapter matching EventHandler for EventManager.RefreshConfigurationHandler; it runs on
        /// the listener thread and always shows the balloon.
        /// </summary>
        private void RefreshActiveConfiguration(object o, EventArgs arg)
        {
            RefreshActiveConfiguration(true);
        }

        // Used only when the user manually updates the application list in config Form.
        // Returns true only if there's a visualization for that application 
        // thus we don't update the connection if the file does not comply with the 
        // definition (file is defined but there is no definition in AlienLights)
        public bool UpdateApplicationFromVisList(string ToRemove, string ToAdd)
        {
            VisualizationItem visualization = null;
            bool VisualizationFound = false;
            try
            {
                MutexVisList.WaitOne();

                // Removal runs before adding, so passing the same name as both arguments leaves
                // the entry present.
                if (ToRemove.Length > 0)
                {
                    visualization = m_ThemeManager.LookUpVisualization(EventType.Application, ToRemove);
                    if (visualization != null)
                    {
                        VisualizationFound = true;
                        DisableVisualization(visualization);
                        visualization = null;
                        LogManager.Log(LogLevel.Info, "UpdateApplicationFromVisList" + DateTime.Now.ToString(), "RemovingApplication " + ToRemove);
                    }
                }

                if (ToAdd.Length > 0)
                {
                    visualization = m_ThemeManager.LookUpVisualization(EventType.Application, ToAdd);
                    if (visualization != null)
                    {
                        VisualizationFound = true;
                        EnableVisualization(visualization);
                        LogManager.Log(LogLevel.Info, "UpdateApplicationFromVisList" + DateTime.Now.ToString(), "Adding Application " + ToAdd);
                    }
                }
            }
            catch (Exception ex)
            {
                LogManager.LogException(ex);
            }

            // Released after the try/catch, so a caught exception, for example from a null
            // argument, still frees the mutex, and the method returns whatever was found so far.
            MutexVisList.ReleaseMutex();
            return VisualizationFound;
        }

        internal void RefreshVisualization(EventType eventType, string applicationName, bool stateOn)
        {
            // The lookup happens before the mutex is taken; an event with no matching
            // visualization changes nothing and raises no refresh.
            VisualizationItem visualization = m_ThemeManager.LookUpVisualization(eventType, applicationName);
            try
            {
                if (visualization != null)
                {
                    LogManager.Log(LogLevel.Info, "Refresh Visualization Mutex", "About to start MutexVisList OnWait" + DateTime.Now.ToString());
                    MutexVisList.WaitOne();
                    LogManager.Log(LogLevel.Info, "Refresh Visualization Mutex", "MutexVisList OnWait Set" + DateTime.Now.ToString());
                    if (stateOn)
                        EnableVisualization(visualization);
                    else
                        DisableVisualization(visualization);
                    MutexVisList.ReleaseMutex();
                    LogManager.Log(LogLevel.Info, "Refresh Visualization Mutex", "MutexVisList OnWait Released" + DateTime.Now.ToString());
                    // Raised after the mutex is released, so the list is unlocked while handlers
                    // run on this thread.
                    if (RefreshVisualizationHandler != null)
                        RefreshVisualizationHandler(null, VisEventType.Refresh);
                }
            }
            catch (Exception ex)
            {
                // Logged at Fail level with only the message, unlike the LogException calls
                // elsewhere in this class.
                LogManager.Log(LogLevel.Fail, "Exception", ex.Message + DateTime.Now.ToString());
            }
        }

        private void EnableVisualization(VisualizationItem visualization)
        {
            // Callers must hold MutexVisList; this method and DisableVisualization are called only
            // from locked sections.
            m_VisualizationList.Add(visualization);

            LogManager.Log(LogLevel.Info, "Enable Visualization", "Add Vis:" + visualization.Type.ToString() + visualization.ApplicationName + DateTime.Now.ToString());
        }

        private void DisableVisualization(VisualizationItem visualization)
        {
            LogManager.Log(LogLevel.Info, "Disable Visualization", "Remove Vis:" + visualization.Type.ToString() + visualization.ApplicationName + DateTime.Now.ToString());
            m_VisualizationList.Remove(visualization);
        }


        private void UpdateDataSourceForVisList()
        {
            // An empty list returns before locking, since there is nothing to re-resolve.
            if (m_VisualizationList == null || m_VisualizationList.Count <= 0)
                return;

            // Each active entry is looked up again by type and name, and entries the reloaded
            // theme no longer defines are dropped; e.g. three active entries, one of whose
            // applications was removed from the theme, give a new list of two.
            VisualizationList tmpList = new VisualizationList();
            LogManager.Log(LogLevel.Info, "updateRowList", "MutexVisList on wait " + DateTime.Now.ToString());
            MutexVisList.WaitOne();
            try
            {
                foreach (VisualizationItem visualization in m_VisualizationList)
                {
                    VisualizationItem visItem = m_ThemeManager.LookUpVisualization(visualization.Type, visualization.ApplicationName);
                    if (visItem != null)
                        tmpList.Add(visItem);
                }
                m_VisualizationList.Clear();
                // The old list is cleared before the swap, so a caller that kept its reference
                // from GetVisualizationList now holds an empty list.
                m_VisualizationList = tmpList;
            }
            catch (Exception ex)
            {
                LogManager.LogException(ex);
            }
            finally
            {
                MutexVisList.ReleaseMutex();
                LogManager.Log(LogLevel.Info, "updateRowList", "MutexVisList released " + DateTime.Now.ToString());
            }

        }

        /// <summary>
        /// Matches by application name and event type rather than by reference, so an item with a
        /// different Row still matches; a null list gives false.
        /// </summary>
        private bool VisListContains(ArrayList VisList, VisualizationItem visualization)
        {
            bool Match = false;
            if (VisList == null)
                return Match;
            foreach (VisualizationItem visItem in VisList)
            {
                if (visItem.ApplicationName == visualization.ApplicationName && visItem.Type == visualization.Type)
                {
                    Match = true;
                    break;
                }
            }
            return Match;
        }


        /// <summary>
        /// Obsolete method but kept for Active Configuration computation
        /// </summary>
        /// <returns></returns>
        internal ArrayList GetVisualizationList()
        {
            // Returns the live list rather than a copy, so the reader sees later changes and the
            // swap in UpdateDataSourceForVisList.
            return m_VisualizationList;
        }


        public bool IsVisualizationDefined(VisualizationItem visualization)
        {
            bool bHasAllVizDefinition = false;

            // A visualization counts as defined once one of its zones has both a ZoneLed child and
            // an Action child; e.g. with zones of (2 leds, 0 actions) and (1 led, 3 actions), the
            // first is skipped and the second returns true.
            ThemeDataset.ZoneRow[] zoneRowArray = (ThemeDataset.ZoneRow[])visualization.Row.GetChildRows("VisualizationZone");
            for (int zoneRowIndex = 0; zoneRowIndex < zoneRowArray.Length; zoneRowIndex++)
            {
                ThemeDataset.ZoneRow zoneRow = zoneRowArray[zoneRowIndex];

                ThemeDataset.ZoneLedRow[] zoneLedRowArray = (ThemeDataset.ZoneLedRow[])zoneRow.GetChildRows("ZoneZoneLed");
                ThemeDataset.ActionRow[] actionRowArray = (ThemeDataset.ActionRow[])zoneRow.GetChildRows("ZoneAction");
                if (zoneLedRowArray.Length == 0 || actionRowArray.Length == 0)
                {
                    continue;
                }
                else // Found one Zone::Led::Action definition
                {
                    bHasAllVizDefinition = true;
                    break;
                }
            }
            return bHasAllVizDefinition;
        }

        /// <summary>
        /// Relays the active theme name to any ThemeChanged subscribers.
        /// </summary>
        private void m_ThemeManager_ThemeChange(string activeTheme)
        {
            if (ThemeChanged != null)
                ThemeChanged(activeTheme);
        }

    }
}
