/*
 * Keeps the editor's settings in the Windows registry and exposes them through static members: two
 * dialog flags and the working mode per user under HKEY_CURRENT_USER, and the model name and
 * language under HKEY_LOCAL_MACHINE. The static constructor runs InitSettings once. InitSettings
 * loads the model name from the registry or, failing that, from the LED controller, and caches it
 * with a model folder path and the working mode. The other properties go back to the registry on
 * every get, creating the key and writing a default when a value is absent. Read failures fall
 * back to defaults, while the dialog-flag and working-mode setters report write failures in a
 * message box.
 */
using System;
using System.Text;
using System.Windows.Forms;

namespace GarriVel.AlienLights
{
    public class ApplicationSettings
    {
        /// <summary>
        /// In-memory working mode, loaded from the registry by InitSettings only when a model name
        /// was found; setting DefaultWorkingMode does not change it.
        /// </summary>
        public static WorkingMode Mode = WorkingMode.Basic;
        private static string _Model = string.Empty;
        private static string _Path = string.Empty;
        /// <summary>
        /// Resolved once, when the type is initialised: the controller executable is expected in
        /// the same folder as the running assembly.
        /// </summary>
        private static string _ControllerFullName = System.IO.Path.Combine(System.IO.Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location), "AlienLightsController.exe");

        /// <summary>
        /// Each get reads the registry anew, and each set writes only the registry, so Mode keeps
        /// its loaded value until InitSettings runs again.
        /// </summary>
        public static WorkingMode DefaultWorkingMode
        {
            get
            {
                return GetDefaultWorkingMode();
            }
            set
            {
                SetDefaultWorkingMode(value);
            }
        }

        public static bool ShowWorkingModeDialog
        {
            get
            {
                return GetShowWorkingModeDialog();
            }
            set
            {
                SetShowWorkingModeDialog(value);
            }
        }

        /// <summary>
        /// The getter returns the cached name; the setter writes the registry, updates the cache
        /// and RootPath, and sends the name to the controller, discarding SetModel's result.
        /// </summary>
        public static string Model
        {
            get
            {
                return _Model;
            }
            set
            {
                SetModel(value);
            }
        }

        /// <summary>
        /// The folder named after the model beside the executable; it stays empty while no model
        /// name has been loaded.
        /// </summary>
        public static string RootPath
        {
            get
            {
                return _Path;
            }
        }

        public static string ControllerFullName
        {
            get
            {
                return _ControllerFullName;
            }
        }
       
        /// <summary>
        /// Read-only: there is no setter, and the value is fetched from the registry on every
        /// access.
        /// </summary>
        public static Languages Language
        {
            get
            {
                return GetDefaultLanguage();
            }
        }

        public static bool ShowGettingStartedDialog
        {
            get
            {
                return GetShowGettingStartedDialog();
            }
            set
            {
                SetShowGettingStartedDialog(value);
            }
        }

        /// <summary>
        /// Field initialisers run before this body, so ControllerFullName is already set when
        /// InitSettings runs.
        /// </summary>
        static ApplicationSettings()
        {
            InitSettings();
        }

        /// <summary>
        /// Public so the settings can be reloaded; on an empty model name only a message is shown,
        /// and _Model, _Path and Mode keep their current values (empty, empty and Basic on first
        /// use).
        /// </summary>
        public static void InitSettings()
        {
            string savedModelName = GetModel();

            if (savedModelName == string.Empty)
            {
                string modelNotFoundErrorText = LocalizationManager.GetString("ModelNotFoundError", "The model name could not be found. Please contact your distributor.");
                MsgBox.Show(modelNotFoundErrorText);
            }
            else
            {
                _Model = savedModelName;
                // For example, with a StartupPath of C:\Tools and a model name of M, RootPath
                // becomes C:\Tools\M.
                _Path = Application.StartupPath + @"\" + _Model;
                Mode = GetDefaultWorkingMode();
            }
        }

        /// <summary>
        /// Defaults to true: a missing key or value is seeded with 1, a stored 0 gives false, any
        /// other stored int gives true, and any exception gives true.
        /// </summary>
        private static bool GetShowWorkingModeDialog()
        {
            bool Value = false;
            try
            {

                Microsoft.Win32.RegistryKey rKey;
                // Opened writable because a missing value is seeded through this same key below.
                rKey = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(@"Software\Cyberel\Cyberel AlienFX", true);
                if (rKey == null)
                {
                    string regName = @"Cyberel\Cyberel AlienFX";
                    rKey = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(@"Software", true);
                    // The subkey name holds a backslash, so both levels are created if absent; the
                    // key is then reopened writable, since only the opened key is kept.
                    rKey.CreateSubKey(regName);
                    rKey = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(@"Software\" + regName, true);
                    if (rKey == null)
                        return true;
                    // Seeded so the read below finds 1 and returns true.
                    rKey.SetValue("ShowWorkingModeDialog", 1);
                }
                object tempObj = rKey.GetValue("ShowWorkingModeDialog");



                if (tempObj == null)
                {
                    rKey.SetValue("ShowWorkingModeDialog", 1);
                    return true;
                }

                // A value stored as a DWORD comes back as an int; a value of another type fails
                // the unboxing and ends in the catch, which gives true.
                Value = ((int)tempObj == 0 ? false : true);
            }
            catch
            {
                Value = true;
            }

            return Value;
        }

        /// <summary>
        /// Stores 1 or 0 as a DWORD, so GetShowWorkingModeDialog reads the same value back; a
        /// failed write is shown to the user rather than thrown.
        /// </summary>
        private static void SetShowWorkingModeDialog(bool show)
        {
            try
            {


                Microsoft.Win32.RegistryKey rKey;
                rKey = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(@"Software\Cyberel\Cyberel AlienFX", true);
                if (rKey == null)
                {
                    string regName = @"Cyberel\Cyberel AlienFX";
                    rKey = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(@"Software", true);
                    rKey.CreateSubKey(regName);
                    rKey = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(@"Software\" + regName, true);
                    if (rKey == null)
                        return;
                }
                rKey.SetValue("ShowWorkingModeDialog", (show == true ? 1 : 0));
            }
            catch (Exception ex)
            {
                string setValueError = LocalizationManager.GetString("SettingValueError", "There was an error setting the value.");
                MsgBox.Show(setValueError + Environment.NewLine + ex.Message);
            }
        }

        /// <summary>
        /// Same scheme as GetShowWorkingModeDialog, but for the value named
        /// ShowGettingStartedAtStart; it defaults to true and any exception also gives true.
        /// </summary>
        private static bool GetShowGettingStartedDialog()
        {
            bool Value = false;
            try
            {

                Microsoft.Win32.RegistryKey rKey;
                rKey = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(@"Software\Cyberel\Cyberel AlienFX", true);
                if (rKey == null)
                {
                    string regName = @"Cyberel\Cyberel AlienFX";
                    rKey = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(@"Software", true);
                    rKey.CreateSubKey(regName);
                    rKey = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(@"Software\" + regName, true);
                    if (rKey == null)
                        return true;
                    rKey.SetValue("ShowGettingStartedAtStart", 1);
                }
                object tempObj = rKey.GetValue("ShowGettingStartedAtStart");



                if (tempObj == null)
                {
                    rKey.SetValue("ShowGettingStartedAtStart", 1);
                    return true;
                }

                Value = ((int)tempObj == 0 ? false : true);
            }
            catch
            {
                Value = true;
            }

            return Value;
        }

        /// <summary>
        /// Writes the ShowGettingStartedAtStart value read by GetShowGettingStartedDialog, as 1 or
        /// 0.
        /// </summary>
        private static void SetShowGettingStartedDialog(bool show)
        {
            try
            {


                Microsoft.Win32.RegistryKey rKey;
                rKey = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(@"Software\Cyberel\Cyberel AlienFX", true);
                if (rKey == null)
                {
                    string regName = @"Cyberel\Cyberel AlienFX";
                    rKey = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(@"Software", true);
                    rKey.CreateSubKey(regName);
                    rKey = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(@"Software\" + regName, true);
                    if (rKey == null)
                        return;
                }
                rKey.SetValue("ShowGettingStartedAtStart", (show == true ? 1 : 0));
            }
            catch (Exception ex)
            {
                string setValueError = LocalizationManager.GetString("SettingValueError", "There was an error setting the value.");
                MsgBox.Show(setValueError + Environment.NewLine + ex.Message);
            }
        }

        /// <summary>
        /// Opened read-only, so the lookup needs no write access to HKEY_LOCAL_MACHINE.
        /// </summary>
        private static string GetModel()
        {
            Microsoft.Win32.RegistryKey rKey;
            rKey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(@"Software\Cyberel\Cyberel AlienFX", false);


            if (rKey != null)
            {
                // Only a non-empty string is accepted; a value of another type or an empty string
                // falls through to the controller query below.
                object tempObj = rKey.GetValue("Model");
                if (tempObj != null)
                    if (tempObj is string)
                        if (tempObj.ToString() != "")
                            return tempObj.ToString();
            }

            string modelName = string.Empty;
            // When the registry has no usable name the controller is asked, and its answer is
            // written back so later starts skip the query; a failed query yields an empty name.
            LEDcontrol ledController = new LEDcontrol();
            try
            {
                modelName = ledController.GetModel();
                // Writing to HKEY_LOCAL_MACHINE may need elevation; a failure here throws into the
                // catch, which keeps the name the controller has just returned.
                RegistryUpdateModel(modelName);
            }
            catch
            {
            }

            return modelName;
        }

        /// <summary>
        /// Only the send's result is returned: the registry result assigned first is replaced by
        /// the value from SendModel.
        /// </summary>
        private static bool SetModel(string modelName)
        {
            bool succeeded = false;
            try
            {
                succeeded = RegistryUpdateModel(modelName);
            }
            catch
            {
                // Without the rights to write HKEY_LOCAL_MACHINE the name is still cached and sent.
            }

            // The cached name and RootPath change even if the registry write or the send fails.
            _Model = modelName;
            _Path = Application.StartupPath + @"\" + _Model;

            LEDcontrol ledController = new LEDcontrol();
            succeeded = ledController.SendModel(modelName);

            return succeeded;
        }

        /// <summary>
        /// Exceptions are not caught here, so callers handle failed HKEY_LOCAL_MACHINE writes;
        /// false comes back only when the key cannot be reopened after being created.
        /// </summary>
        private static bool RegistryUpdateModel(string modelName)
        {
            Microsoft.Win32.RegistryKey rKey;
            rKey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(@"Software\Cyberel\Cyberel AlienFX", true);
            if (rKey == null)
            {
                string regName = @"Cyberel\Cyberel AlienFX";
                rKey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(@"Software", true);
                rKey.CreateSubKey(regName);
                rKey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(@"Software\" + regName, true);
                if (rKey == null)
                    return false;
            }
            // Stored as a string value, the only kind GetModel accepts.
            rKey.SetValue("Model", modelName); //Model
            return true;
        }

        /// <summary>
        /// Defaults to Basic: a missing key or value is seeded with Basic's int, and any exception
        /// also yields Basic.
        /// </summary>
        private static WorkingMode GetDefaultWorkingMode()
        {
            WorkingMode mode = WorkingMode.Basic;
            try
            {
                Microsoft.Win32.RegistryKey rKey;
                rKey = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(@"Software\Cyberel\Cyberel AlienFX", true);
                if (rKey == null)
                {
                    string regName = @"Cyberel\Cyberel AlienFX";
                    rKey = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(@"Software", true);
                    rKey.CreateSubKey(regName);
                    rKey = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(@"Software\" + regName, true);
                    if (rKey == null)
                        return WorkingMode.Basic;
                    rKey.SetValue("WorkingMode", (int)WorkingMode.Basic);
                }
                object tempObj = rKey.GetValue("WorkingMode");



                if (tempObj == null)
                {
                    rKey.SetValue("WorkingMode", (int)WorkingMode.Basic);
                    return WorkingMode.Basic;
                }

                // The stored int is unboxed straight to the enum with no range check, so an int
                // outside the members is returned as it is; a value that cannot be unboxed ends in
                // the catch, giving Basic.
                mode = (WorkingMode)tempObj;
            }
            catch
            {
                mode = WorkingMode.Basic;
            }

            return mode;
        }

        /// <summary>
        /// Stores the mode as its int value, the form GetDefaultWorkingMode unboxes; Mode is left
        /// unchanged.
        /// </summary>
        private static void SetDefaultWorkingMode(WorkingMode mode)
        {
            try
            {


                Microsoft.Win32.RegistryKey rKey;
                rKey = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(@"Software\Cyberel\Cyberel AlienFX", true);
                if (rKey == null)
                {
                    string regName = @"Cyberel\Cyberel AlienFX";
                    rKey = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(@"Software", true);
                    rKey.CreateSubKey(regName);
                    rKey = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(@"Software\" + regName, true);
                    if (rKey == null)
                        return;
                }
                rKey.SetValue("WorkingMode", (int)mode);
            }
            catch (Exception ex)
            {
                string setValueError = LocalizationManager.GetString("SettingValueError", "There was an error setting the value.");
                MsgBox.Show(setValueError + Environment.NewLine + ex.Message);
            }
        }

        /// <summary>
        /// The language lives under HKEY_LOCAL_MACHINE and is opened read-only, so any account can
        /// read it; a missing or unreadable value is then not rewritten, and English is returned.
        /// </summary>
        private static Languages GetDefaultLanguage()
        {
            // Starting value, returned by every failure path below.
            Languages language = Languages.English;
            try
            {

                Microsoft.Win32.RegistryKey rKey;
                rKey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(@"Software\Cyberel\Cyberel AlienFX");
                if (rKey == null)
                {
                    string regName = @"Cyberel\Cyberel AlienFX";
                    // Creating the key under HKEY_LOCAL_MACHINE needs write access there; if that
                    // is refused, the exception reaches the outer catch and English is returned.
                    rKey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(@"Software", true);
                    rKey.CreateSubKey(regName);
                    rKey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(@"Software\" + regName, true);
                    if (rKey == null)
                        return language;
                    // Seeded with English, so the read below returns that value.
                    rKey.SetValue("DefaultLanguage", (int)language);
                }


                // If the key was opened read-only, writing a missing value throws into the outer
                // catch, which still gives English.
                object tempObj = rKey.GetValue("DefaultLanguage");
                if (tempObj == null)
                {
                    rKey.SetValue("DefaultLanguage",(int)language);
                    return language;
                }


                try
                {
                    // Enum.IsDefined with a boxed value requires the value's type to match the
                    // enum's underlying type, so a value of another type throws and yields English
                    // in the catch below; an int not among the members also yields English.
                    if (Enum.IsDefined(typeof(GarriVel.AlienLights.Languages), tempObj))
                        language = (GarriVel.AlienLights.Languages)Convert.ToInt32(tempObj);
                    else
                        language = GarriVel.AlienLights.Languages.English;
                }
                catch
                {
                    // The key is open read-only, so an unreadable value is not overwritten: the write
                    // throws into the outer catch, which also gives English.
                    language = GarriVel.AlienLights.Languages.English;
                    rKey.SetValue("DefaultLanguage",(int) language);
                }
            }
            catch
            {
                // Any failure not handled earlier, including a failed write, leaves English as the
                // result.
                language = Languages.English;
            }




            return language;
        }


    }
}
