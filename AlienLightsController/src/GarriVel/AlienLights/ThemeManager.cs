using System;
using System.IO;
using System.Windows.Forms;
using Microsoft.Win32;
using GarriVel.Reporter;
using GarriVel.AlienLights.Data;

namespace GarriVel.AlienLights
{
    /// <summary>
    /// The Controller's view of the active theme: the theme file that the Editor applied for the
    /// user, read into a ThemeDataset, where the visualizations are looked up by event.
    /// </summary>
    public class ThemeManager
    {
        private const string ACTIVE_THEME_KEY = @"Software\Cyberel\Cyberel AlienFX\ActiveTheme";
        private const string ACTIVE_THEME_VALUE = "Theme";

        /// <summary>
        /// Full name of the active theme file.
        /// </summary>
        public string m_ActiveTheme = "";

        /// <summary>
        /// Replaced as a whole by RefreshActiveTheme, so a lookup running on another thread keeps
        /// reading the theme it started with.
        /// </summary>
        private ThemeDataset m_Theme = new ThemeDataset();

        public ThemeManager()
        {
            RefreshActiveTheme();
        }

        /// <summary>
        /// Reads the active-theme setting again and loads that file. A missing or unreadable file
        /// leaves an empty theme, where no visualization is found.
        /// </summary>
        public void RefreshActiveTheme()
        {
            m_ActiveTheme = GetActiveTheme();
            ThemeDataset theme = new ThemeDataset();
            try
            {
                if (File.Exists(m_ActiveTheme))
                    theme.ReadXml(m_ActiveTheme);
                LogManager.Log(LogLevel.Info, "RefreshActiveTheme", "Active theme " + m_ActiveTheme);
            }
            catch (Exception ex)
            {
                LogManager.LogException(ex);
            }
            m_Theme = theme;
        }

        /// <summary>
        /// The user's active theme (HKCU), else the machine default (HKLM), else the default theme
        /// shipped beside the program.
        /// </summary>
        private static string GetActiveTheme()
        {
            string themeFileName = ReadActiveTheme(Registry.CurrentUser);
            if (string.IsNullOrEmpty(themeFileName))
                themeFileName = ReadActiveTheme(Registry.LocalMachine);
            if (string.IsNullOrEmpty(themeFileName))
                themeFileName = Path.Combine(Application.StartupPath, "Themes", "Cyberel.ath");
            return themeFileName;
        }

        private static string ReadActiveTheme(RegistryKey root)
        {
            try
            {
                using (RegistryKey key = root.OpenSubKey(ACTIVE_THEME_KEY, false))
                    return key == null ? null : key.GetValue(ACTIVE_THEME_VALUE) as string;
            }
            catch (Exception ex)
            {
                LogManager.LogException(ex);
                return null;
            }
        }

        /// <summary>
        /// The LEDs of the theme's model: name and register of each.
        /// </summary>
        public ThemeDataset.LedDataTable GetLedsInfo()
        {
            return m_Theme.Led;
        }

        public VisualizationItem GetDefaultVisualization()
        {
            return LookUpVisualization(EventType.Default, "");
        }

        /// <summary>
        /// Finds the visualization of an event: the first row of that type and, for an
        /// application, with that executable file name (case ignored).
        /// </summary>
        /// <returns>The visualization, named as the theme names the application; null when the
        /// theme defines none.</returns>
        public VisualizationItem LookUpVisualization(EventType type, string applicationName)
        {
            foreach (ThemeDataset.VisualizationRow row in m_Theme.Visualization.Rows)
            {
                if (row.Type != (int)type)
                    continue;

                if (type != EventType.Application)
                    return new VisualizationItem(type, applicationName, row);

                if (string.Compare(row.FileName, applicationName, StringComparison.OrdinalIgnoreCase) == 0)
                    return new VisualizationItem(type, row.FileName, row);
            }
            return null;
        }
    }
}
