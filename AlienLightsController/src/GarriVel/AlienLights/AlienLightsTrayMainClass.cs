/*
 * Starts a Windows Forms tray application, allows only one running instance per session, and gives
 * other code static access to its single form. Main sets the culture, claims a named mutex, builds
 * the form, applies command-line switches and then runs the message loop until the form closes,
 * releasing the mutex afterwards. The static helpers work on the shared MainForm field, so they
 * only reach a form once Main has assigned it.
 */
using System;
using System.Windows.Forms;
using System.Reflection;
using System.Threading;

using GarriVel.Reporter;

namespace GarriVel.AlienLights
{
    public class AlienLightsTrayMainClass
    {
        public static AlienLightsTray_Form MainForm=null;

        public static bool IsMonitoringEnabled 
        {
            get 
            {
                // Yields false while no form has been created yet.
                return MainForm?.IsMonitoringEnable ?? false;
            }
        }
        [STAThread]
        static void Main(string[] args)
        {
            LocalizationManager.SetCulture(ApplicationSettings.Language);

            //if already running, exit the application.
            bool onlyOneInstance = false;
            Mutex _mutex = null;

            try
            {
                // The "Local\" prefix scopes the mutex to the current session, and the name comes
                // from the assembly, so two copies of the same executable share one mutex.
                var appName = "Local\\" + Assembly.GetExecutingAssembly().GetName().Name;
                // onlyOneInstance comes back true only when this call created the mutex; false
                // means another process already holds the name.
                _mutex = new Mutex(false, appName, out onlyOneInstance);
                if (!onlyOneInstance)
                {
                    string msg = LocalizationManager.GetString("ControllerRunningError", "Cyberel AlienFX Controller is already running.");
                    string title = LocalizationManager.GetString("ControllerName", "Cyberel AlienFX Controller");
                    MsgBox.Show(msg, title, MsgBoxButtons.Ok, MsgBoxIcon.Error);
                    return;
                }

                MainForm = new AlienLightsTray_Form();
                //check arguments
                foreach (string argument in args)
                {
                    // Switches are matched case-insensitively, and unknown arguments are ignored.
                    switch (argument.ToLower())
                    {
                        case "/logging":
                            LogManager.Initialize("Cyberel AlienFX Controller");
                            LogManager.EnableLog();
                            break;
                        case "/writedefault":
                            // Set before Application.Run, so the flag is in place before the form
                            // is shown.
                            MainForm.StartWritingDefaultVisualization = true;
                            break;
                    }
                }
                // Blocks until the main form closes.
                Application.Run(MainForm);
			}
			catch (Exception ex)
			{
				// Errors from startup or from the message loop are logged rather than rethrown, so
				// the mutex below is still closed.
				LogManager.LogException(ex);
			}

			if (_mutex != null)
                _mutex.Close();
        }
        
        internal static void ShowBalloon(string Mssg, bool error)
        {
            if (MainForm != null)
                MainForm.ShowBalloon(Mssg, error);
        }

        internal static void DisableMonitoring(string Mssg)
        {
            // An empty message skips the balloon, but monitoring is still disabled.
            if (Mssg != string.Empty)
                MainForm.ShowBalloon(Mssg,true);
            MainForm.DisableMonitoring();
            MainForm.UpdateEnableMenuItem();
        }

        internal static void EnableMonitoring()
        {
            if (MainForm == null) return;
            MainForm.EnableMonitoring();
            MainForm.UpdateEnableMenuItem();
        }

        internal static void Exit()
        {
            if (MainForm != null)
            {
                // ClosingApplication runs before Close, while the form is still open.
                MainForm.ClosingApplication();
                MainForm.Close();
            }
        }
    }
}
