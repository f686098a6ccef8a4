using System;
using Microsoft.Win32;

namespace GarriVel.AlienLights
{
    /// <summary>
    /// Localization
    /// </summary>
    public enum Languages { English, French, German };

    /// <summary>
    /// Manages all the settings for the application
    /// </summary>
    public class ApplicationSettings
    {
        #region ***** STATIC

        #region Fields

        #region Private

        /// <summary>
        /// This stays empty when neither the registry nor the hardware supplies a model.
        /// </summary>
        private static string _Model = string.Empty;

        #endregion

        #endregion

        #region Properties

        /// <summary>
        /// application language
        /// </summary>
        public static Languages Language
        {
            // The registry is read again on every access. Nothing is cached, so a changed
            // DefaultLanguage value takes effect on the next read.
            get { return GetDefaultLanguage(); }
        }

        /// <summary>
        /// get or sets the GarriVel Model of the machine, is static for use in client apps
        /// </summary>
        /// 
        public static string Model
        {
            get { return _Model; }
            set { SetModel(value); }
        }

        #endregion

        /// <summary>
        /// populates static members
        /// </summary>
        static ApplicationSettings()
        {
            // The first touch of any static member runs GetModel. That may construct LEDcontrol
            // and query the hardware.
            InitSettings();
        }
        #region Methods


        public static void InitSettings()
        {
            _Model = GetModel();
        }

        /// <summary>
        /// first checks registry and if empty makes english the default
        /// </summary>
        /// <returns></returns>
        static Languages GetDefaultLanguage()
        {
            Languages lang = Languages.English;

            try
            {
                RegistryKey regKey = Registry.LocalMachine.OpenSubKey("Software\\Cyberel\\Cyberel AlienFX");

                if (regKey == null)
                {
                    string parentKey = "Cyberel\\Cyberel AlienFX";

                    // create parent key
                    regKey = Registry.LocalMachine.OpenSubKey("Software", true);
                    regKey.CreateSubKey(parentKey).Close();
                    regKey.Close();

                    // create settings keys
                    regKey = Registry.LocalMachine.OpenSubKey("Software" + "\\" + parentKey, true);

                    // If the new key cannot be reopened, English is returned without storing
                    // anything.
                    if (regKey == null) return lang;

                    regKey.SetValue("DefaultLanguage", (int)lang);
                }

                object langKeyVal = regKey.GetValue("DefaultLanguage");
                
                // value is missing: use english (an existing key is open read-only, so the write
                // throws into the catch below, which gives english too)
                if (langKeyVal == null)
                {
                    regKey.SetValue("DefaultLanguage", (int)lang);
                    return lang;
                }

                // use the key
                try
                {
                    // When the stored value is a string, IsDefined matches it against the enum
                    // names, and Convert.ToInt32 then throws for a name such as "French". The
                    // catch below then gives English; the key is open read-only, so the value is
                    // not reset.
                    if (Enum.IsDefined(typeof(Languages), langKeyVal)) lang = (Languages)Convert.ToInt32(langKeyVal);
                    else lang = Languages.English;

                }
                catch
                {
                    // garbage in key
                    lang = Languages.English;
                    regKey.SetValue("DefaultLanguage", (int)lang);
                }
                regKey.Close();
            }
            catch
            {
                // Any registry failure yields English.
                lang = Languages.English;
            }

            return lang;
        }

        /// <summary>
        /// queries registry first if it cant determine the model it directly queries the machine hardware
        /// </summary>
        /// <returns>the model name, empty if it could not be determined</returns>
        static string GetModel()
        {
            // This opens the key read-only, so a missing key does not create it here.
            RegistryKey regKey = Registry.LocalMachine.OpenSubKey("Software\\Cyberel\\Cyberel AlienFX", false);

            if (regKey != null)
            {
                object tmpModel = regKey.GetValue("Model");

                // Only a non-empty string value counts as a stored model. Any other type, or an
                // empty string, falls through to the hardware query.
                if (tmpModel != null && (tmpModel is string && (string)tmpModel != ""))
                    return tmpModel.ToString();
            }

            string model = string.Empty;

            LEDcontrol cControl = new LEDcontrol();

            try
            {
                // requests the model from the machine
                model = cControl.GetModel();
                // The hardware result is written to the registry so later lookups can skip the
                // hardware. An exception from GetModel leaves the model empty; one from the
                // registry write keeps it.
                RegistryUpdateModel(model);
            }
            catch
            {
            }

            return model;
        }

        static bool SetModel(string modelName)
        {
            bool setModel = false;
            try
            {
                setModel = RegistryUpdateModel(modelName);
            }
            catch
            {
                // Without the rights to write HKEY_LOCAL_MACHINE the name is still cached and sent.
            }

            // update cache
            _Model = modelName;

            // send keycode to hardware
            LEDcontrol cControl = new LEDcontrol();
            // This overwrites the registry result, so the return value reflects only the hardware
            // send. The cache and registry are updated even when the send fails.
            setModel = cControl.SendModel(modelName);

            return setModel;
        }

        static bool RegistryUpdateModel(string modelName)
        {
            RegistryKey regKey = Registry.LocalMachine.OpenSubKey("Software\\Cyberel\\Cyberel AlienFX", true);

            if (regKey == null)
            {
                string parentKey = "Cyberel\\Cyberel AlienFX";

                // create parent key
                regKey = Registry.LocalMachine.OpenSubKey("Software", true);
                regKey.CreateSubKey(parentKey);

                // create settings keys
                regKey = Registry.LocalMachine.OpenSubKey("Software" + "\\" + parentKey, true);

                if (regKey == null) return false;
            }

            // The value is stored as a string, the only form GetModel accepts when reading Model.
            regKey.SetValue("Model", modelName);

            return true;
        }

        #endregion

        #endregion
    }
    
    /// <summary>
    /// Allows the setting of the overall progress status externally
    /// Parts can update directly using a proportional range, because of 
    /// the variability in the stage percentages such as upload
    /// allows the overall progress bar to set the actual current percent
    /// specified value is read as unit interval ([0,1]),
    /// </summary>
    /// <param name="percent"></param>
    public delegate void SetPercentValueDelegate(decimal percent);
}
