/*
 * Reads command-line switches into flags on the main dialog, runs it, then returns 1 if the dialog
 * reports an error, else 0.
 */
using System;
using System.Windows.Forms;
namespace ElroBex
{
	public class ElroBex_MainClass
	{
		[STAThread]
		static int Main(string[] param)
		{
			// Set first, so that strings looked up later use the chosen culture.
			GarriVel.AlienLights.LocalizationManager.SetCulture(GarriVel.AlienLights.ApplicationSettings.Language);
			MainTesterDlg t_MainTesterDlg = new MainTesterDlg();
			foreach(string arg in param)
			{
				// Switches match regardless of case, and unknown arguments are ignored.
				switch(arg.ToLower())
				{
					case "/autoupgrade":
						t_MainTesterDlg.AutoStartUpgrade = true;
						break;
					case "/enableupgrade":
						t_MainTesterDlg.EnableUpgrade = true;
						break;
					case "/?":
						MessageBox.Show("ElroBex [[/enableupgrade] [/autoupgrade|/factory:model] | [/?]]");
						// Shows the usage text and exits with 0 without opening the dialog.
						return 0;
					default:
						if (arg.ToLower().StartsWith("/factory:"))
						{
							t_MainTesterDlg.FactoryInstallation = true;
							// Takes everything after the first colon, so /factory:abc gives the
							// model name abc.
							t_MainTesterDlg.ModelName = arg.Substring(arg.IndexOf(':') + 1);
						}
						break;
				}
			}
			Application.Run(t_MainTesterDlg);
			return t_MainTesterDlg.ThereWasError ? 1 : 0;
		}
	}
}
