/*
 * Starts the editor. It applies the configured language, refuses a second instance and screens
 * smaller than 1024 by 768, builds the main form, and handles command-line theme arguments. It
 * then offers to launch the controller process if that process is not running, and finally runs
 * the form's message loop. Most failure paths show a message box and return before
 * Application.Run.
 */
using System;
using System.Windows.Forms;
using System.Threading;
using System.Reflection;
using System.Diagnostics;
using System.IO;

namespace GarriVel.AlienLights
{
	/// <summary>
	/// Summary description for MainClass.
	/// </summary>
	public class AlienLightsMainClass
	{
		[STAThread]
		static void Main(string[] args)
		{
			// The result is ignored; without the resource assembly the default en culture stays
			// and the built-in texts are shown.
			LocalizationManager.SetCulture(ApplicationSettings.Language);


			bool createdNew = false;
			string mutexName = @"Local\"+Assembly.GetExecutingAssembly().GetName().Name;
			// The Local\ prefix scopes the mutex, named after the assembly, to the current
			// session; createdNew is false when that name already exists there.
			Mutex m = new Mutex(false, mutexName, out createdNew);
			
			//Only one instance of the Editor can run
			if(createdNew != true)
			{
				string msg = LocalizationManager.GetString("EditorAlreadyRunningError", "Cyberel AlienFX Editor is already running.");
				MsgBox.Show(msg);
				return;
			}

			//validate screen resolution
			int width  = System.Windows.Forms.Screen.PrimaryScreen.Bounds.Width;
			int height = System.Windows.Forms.Screen.PrimaryScreen.Bounds.Height;

			if(width < 1024 || height < 768)
			{
				string msg = LocalizationManager.GetString("EditorResolutionError", "Cyberel AlienFX Editor was designed for a minimum resolution of 1024 x 768.");
				MsgBox.Show(msg);
				return;
			}

			MainForm mainForm  = null;
			
			try
			{
				//If the main configuration values were not found Editor shoudln't run
				if(ApplicationSettings.Model == string.Empty)
					return;

				//Create main form
				mainForm = new MainForm();
			}
			catch(Exception ex)
			{ 
				string msg = LocalizationManager.GetString("RunApplicationError", "There was a problem running the application.") + Environment.NewLine + ex.Message;
				MsgBox.Show(msg);
				return;
			}

			//Validate possible arguments
			string themeFullName = "";

			foreach(string arg in args)
			{				
				if(arg.ToLower().StartsWith("/theme:"))
				{
					// Drops the seven-character prefix, so /THEME:Night gives Night; the prefix
					// match ignores case.
					themeFullName = arg.Substring(7);
					mainForm.SetThemeToOpen(themeFullName);
				}
				
				// /open uses the theme named by an earlier /theme: argument, or an empty name if
				// none came first, and exits without showing the main form whatever the answer.
				if(arg.ToLower() == "/open")
				{       
					string msg = LocalizationManager.GetString("ApplyThemeQuestion", "Do you want to apply this Theme?.");
					DialogResult rst = MsgBox.Show(msg, MsgBoxButtons.YesNo, MsgBoxIcon.Question);

					if(rst == DialogResult.Yes)
						mainForm.SetThemeAsActive(themeFullName);

					return;
				}
			}
			
			//verify if Controller is running
			bool result = IsControllerRunning();
			
			//if the controller is not running, inform user
			if(result != true)
			{
				string msg = LocalizationManager.GetString("RunControllerQuestion", "Cyberel AlienFX has determined that the Cyberel AlienFX Controller is not running. You can still use Cyberel AlienFX Editor to edit, preview, and save changes to themes, but changes to your system’s lighting will not take effect until the Cyberel AlienFX Controller is running. \r\n\r\n If you click NO, you may start the Cyberel AlienFX Controller at any time by clicking Start | All Programs | Cyberel AlienFX | Cyberel AlienFX Controller.\r\n\r\n Would you like to start the Cyberel AlienFX Controller now?");
				DialogResult rst = MsgBox.Show(msg, MsgBoxButtons.YesNo, MsgBoxIcon.Question);

				if(rst == DialogResult.Yes)
				{		
					try
					{
						// A failure in Process.Start jumps to the catch before the success message
						// is shown.
						msg = LocalizationManager.GetString("ControllerRunningInfo", "The Cyberel AlienFX Controller has been started and is now running in the System Notification Area.");
						Process.Start(ApplicationSettings.ControllerFullName);
						MsgBox.Show(msg, MsgBoxButtons.Ok, MsgBoxIcon.Information);
					}
					catch
					{	
						msg = LocalizationManager.GetString("LaunchingControllerError", "There was an error launching the Cyberel AlienFX Controller.");
						MsgBox.Show(msg);
					}
				}
			}

			Application.Run(mainForm);
		}

		public static bool IsControllerRunning()
		{
			// Matches by process name without extension, so a controller path ending in
			// Controller.exe is found as any running process named Controller.
			string fileName		= Path.GetFileNameWithoutExtension(ApplicationSettings.ControllerFullName);
			Process[] processCol= Process.GetProcessesByName(fileName);

			return processCol.Length == 0 ? false : true;
		}

	}
}
