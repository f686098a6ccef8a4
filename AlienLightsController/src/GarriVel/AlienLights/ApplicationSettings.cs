using System;
using Microsoft.Win32;

namespace GarriVel.AlienLights
{
	/// <summary>
	/// Reads the interface language from the machine-wide registry, creating the key and a default
	/// value when the key is absent.
	/// </summary>
	public class ApplicationSettings
	{
		public static Languages Language
		{
			get 
			{
				// Not cached: every read goes back to the registry.
				return GetDefaultLanguage();
			}
		}

		private static Languages GetDefaultLanguage()
		{
			Languages Language = Languages.English;
			// Any failure, including lack of write access to the machine hive, falls back to
			// English.
			try
			{
				// Opened read-only so any account can read it: a missing or unreadable value is not
				// reset, since the write throws into the outer catch.
				Microsoft.Win32.RegistryKey RegKey = Registry.LocalMachine.OpenSubKey( @"Software\Cyberel\Cyberel AlienFX" );
				if ( RegKey == null )
				{
					//Create Cyberel subkey
					string SubKeyName = @"Cyberel\Cyberel AlienFX";
					RegKey = Registry.LocalMachine.OpenSubKey( @"Software", true );
					RegKey.CreateSubKey( SubKeyName ).Close();
					// Reopened because CreateSubKey's key is closed at once and RegKey, the
					// parent key, is closed here.
					RegKey.Close();
					RegKey = Registry.LocalMachine.OpenSubKey( @"Software\" + SubKeyName, true );
					if ( RegKey == null )
						return Language;
					RegKey.SetValue( "DefaultLanguage", (int)Language );
				}

				Object Value = RegKey.GetValue( "DefaultLanguage" );
				if ( Value == null )
				{
					RegKey.SetValue( "DefaultLanguage", (int)Language );
					return Language;
				}

				try
				{
					// IsDefined is tried on the raw registry object; if that throws, the catch
					// below gives English.
					if ( System.Enum.IsDefined( typeof( Languages ), Value ) )
						Language = (Languages)Convert.ToInt32( Value );
					else
						Language = Languages.English;
				}
				catch
				{
					Language = Languages.English;
					RegKey.SetValue( "DefaultLanguage", (int)Language );
				}
				RegKey.Close();
			}
			catch
			{
				Language = Languages.English;
			}
			return Language;
		}
	}
}
