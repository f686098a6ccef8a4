using System;
using System.Text;
using System.Windows.Forms;
using System.IO;
using System.Resources;
using System.Globalization;
using System.Reflection;
using System.Drawing;

namespace GarriVel.AlienLights
{
	/// <description>
	/// Returns localized resource for the selected language.
	/// </description>
	public class LocalizationManager
	{
		static private string				m_resourceFileName;
		static private string				m_resourceName;

		static private ResourceManager		m_resourceMgr;
		static private CultureInfo			m_ci;

		/// <summary>
		/// When the resource DLL is missing, the manager stays null. Every lookup then returns an
		/// empty string, the neutral text or null, and the culture stays "en".
		/// </summary>
		static LocalizationManager()
		{
			m_resourceFileName = Application.StartupPath + "\\" + "CyberelAlienFXResources.dll";
			m_resourceName     = "CyberelAlienFXResources.Text";
			m_resourceMgr	   = null;
			m_ci			   = new CultureInfo("en");

			if (!File.Exists(m_resourceFileName))
			{
				return;
			}

			// The resource assembly is loaded from the startup folder, not from the process's
			// probing path.
			m_resourceMgr = new ResourceManager(m_resourceName, Assembly.LoadFrom(m_resourceFileName));
		}


		/// <description>
		/// Sets the user UI language.
		/// </description>
		/// <param name="lang">Enum for each language</param>
		/// <returns>True if the resources file is loaded.</returns>
		static public bool SetCulture(Languages lang)
		{
			// With no resources, the current culture is left unchanged.
			if(m_resourceMgr == null)
				return false;

			string culture = "en";
			// Any language other than French or German falls back to English.
			switch(lang)
			{
				case Languages.French:
					culture = "fr";
					break;
				case Languages.German:
					culture = "de";
					break;
			}
			m_ci = new CultureInfo(culture);
			return true;
		}


		/// <description>
		/// Returns a String
		/// </description>
		/// <param name="name">Name of the resource</param>
		/// <returns>String resource</returns>
		static public string GetString(string name)
		{
			string str = "";
			if(m_resourceMgr != null)
			{
				try
				{
					// A failed lookup or a missing key always gives "" and never null or an
					// exception.
					str = m_resourceMgr.GetString(name, m_ci);
				}
				catch
				{
					str = "";
				}
			}
			return (str == null) ? "" : str;
		}


		/// <description>
		/// Returns a String
		/// </description>
		/// <param name="name">Name of the resource</param>
		/// <param name="neutralText">Text to return if the resource is not available.</param>
		/// <returns>String resource</returns>
		static public string GetString(string name, string neutralText)
		{
			string str = GetString(name);
			// An empty resource string counts as missing and is replaced by the neutral text.
			return (str == "") ? neutralText : str;
		}
		
		
		/// <description>
		/// Returns a String
		/// </description>
		/// <param name="lang">Languages</param>
		/// <param name="name">Name of the resource</param>
		/// <returns>String resource</returns>
		static public string GetString(Languages lang, string name)
		{
			// Passing a language changes the shared culture for all later calls, not just for this
			// one.
			if(SetCulture(lang))
				return GetString(name);
			return "";
		}

		/// <description>
		/// Returns a String
		/// </description>
		/// <param name="lang">Languages</param>
		/// <param name="name">Name of the resource</param>
		/// <param name="neutralText">Text to return if the resource is not available.</param>
		/// <returns>String resource</returns>
		static public string GetString(Languages lang, string name, string neutralText)
		{
			if(SetCulture(lang))
				return GetString(name, neutralText);
			return neutralText;
		}


		/// <description>
		/// Returns a Image
		/// </description>
		/// <param name="name">Name of the resource</param>
		/// <returns>Image resource</returns>
		static public Image GetImage(string name)
		{
			Image image = null;
			if(m_resourceMgr != null)
			{
				try
				{
					// A missing resource, or a resource that is not an Image, gives null.
					image = (Image) m_resourceMgr.GetObject(name, m_ci);
				}
				catch
				{
					image = null;
				}
			}
			return image;
		}
		
		/// <description>
		/// Returns a Image
		/// </description>
		/// <param name="lang">Languages</param>
		/// <param name="name">Name of the resource</param>
		/// <returns>Image resource</returns>
		static public Image GetImage(Languages lang, string name)
		{
			if(SetCulture(lang))
				return GetImage(name);
			return null;
		}

	}
}
