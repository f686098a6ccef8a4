using System;
using Microsoft.Win32;

namespace GarriVel.AlienLights
{
	/// <summary>
	/// Reads the interface language from the machine-wide registry, creating the key and a default
	/// value when they are absent.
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
				// Opened writable so a missing or unreadable value can be reset.
				Microsoft.Win32.RegistryKey RegKey = Registry.LocalMachine.OpenSubKey( @"Software\Cyberel\Cyberel AlienFX", true );
				if ( RegKey == null )
				{
					//Create Cyberel subkey
					string SubKeyName = @"Cyberel\Cyberel AlienFX";
					RegKey = Registry.LocalMachine.OpenSubKey( @"Software", true );
					RegKey.CreateSubKey( SubKeyName );
					// Reopened because CreateSubKey's return value is discarded and RegKey still
					// points at the parent key.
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
					// below rewrites the value as English.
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
			}
			catch
			{
				Language = Languages.English;
			}
			return Language;
		}
	}
}
