/*
 * Looks up localized strings and images in a satellite resource assembly in the application's
 * startup folder, using one culture shared by the whole process. The static constructor loads that
 * assembly only if the file exists. Without it, every lookup returns an empty string or null,
 * SetCulture returns false, and the neutral-text GetString overloads fall back to their given
 * text.
 */
using System.IO;
using System.Drawing;
using System.Reflection;
using System.Resources;
using System.Windows.Forms;
using System.Globalization;

namespace GarriVel.AlienLights
{
	public class LocalizationManager
	{		
		#region Members
		private static string m_resourceFileName	= Application.StartupPath + @"\CyberelAlienFXResources.dll";
		private static string m_resourceName		= @"CyberelAlienFXResources.Text";
		private static ResourceManager m_resourceMgr;
		private static CultureInfo m_ci;
		#endregion

		#region Constructors
		static LocalizationManager()
		{
			m_resourceMgr	= null;
			m_ci			= new CultureInfo("en"); 

			if(!File.Exists(m_resourceFileName))
				return;

			m_resourceMgr	= new ResourceManager(m_resourceName, Assembly.LoadFrom(m_resourceFileName));
		}
		#endregion

		#region Methods
		public static bool SetCulture(Languages lang)
		{	
			if(m_resourceMgr == null)
				return false;

			string culture = "en";
		
			// French maps to fr, German to de, and any other value to en.
			switch(lang)
			{	
				case Languages.French:
					culture = @"fr";
					break;

				case Languages.German:
					culture = @"de";
					break;
			}

			m_ci = new CultureInfo(culture); 
					
			return true;	
		}

		public static string GetString(string name)
		{
			string s = "";

			if(m_resourceMgr != null)
			{
				try
				{
					s = m_resourceMgr.GetString(name, m_ci);
				}
				catch
				{
					s =  "";
				}
			}

			// Missing keys and lookup exceptions both end as an empty string, which the
			// neutral-text overload treats as not found.
			return s == null ? "" : s;
		}

		public static string GetString(string name, string neutralText)
		{
			string txt = GetString(name);

			return txt == "" ? neutralText : txt;
		}

		/// <summary>
		/// The Languages overloads change the shared culture, so later lookups that name no
		/// language keep using it.
		/// </summary>
		public static string GetString(Languages lang, string name)
		{
			return SetCulture(lang)?GetString(name):"";
		}	
		
		public static string GetString(Languages lang, string name, string neutralText)
		{	
			return SetCulture(lang)?GetString(name, neutralText):neutralText;
		}	

		public static Image GetImage(string name)
		{
			Image image = null;

			if(m_resourceMgr != null)
			{
				try
				{
					image = (Image)m_resourceMgr.GetObject(name, m_ci);
				}
				catch
				{
					image =  null;
				}
			}

			return image;
		}

		public static Image GetImage(Languages lang, string name)
		{
			return SetCulture(lang)?GetImage(name):null;
		}
		#endregion
	}
}
