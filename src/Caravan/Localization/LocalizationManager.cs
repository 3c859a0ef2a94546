/*
 * Loads a language's XML string table from Unity Resources into a key-to-text dictionary and
 * answers lookups through one lazily created instance, whose first access loads the system
 * language.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using UnityEngine;

namespace Caravan.Localization
{
	public class LocalizationManager
	{
		Dictionary<string, string> mStrings;

		public LocalizationManager()
		{
		}

		private static LocalizationManager instance = null;
		
		public static LocalizationManager Instance
		{
			get
			{
				if (instance == null)
				{
					instance = new LocalizationManager();
					instance.LoadLanguage(Application.systemLanguage);
				}
				
				return instance;
			}
		}
		
		public void LoadLanguage(SystemLanguage language)
		{
			TextAsset  pFile = (TextAsset)Resources.Load("Localization/" + language.ToString(), typeof(TextAsset));
			// Missing language files fall back to the English table under the same Localization
			// folder.
			if (pFile == null)
				pFile = Resources.Load<TextAsset>("Localization/" + SystemLanguage.English.ToString());

			XElement doc = XElement.Load(XmlReader.Create(new MemoryStream(pFile.bytes)));
			
			// Each String element's key attribute becomes a key; a repeated key makes ToDictionary
			// throw.
			mStrings = doc.Descendants("String").ToDictionary (x => (string) x.Attribute("key"), x => x.Value);
		}
		
		public static string GetString(string key)
		{
			string value;
			if (LocalizationManager.Instance.mStrings.TryGetValue(key, out value))
				return value;
			else
			{
				Debug.LogWarning("Translation key '" + key + "' does not exist.");
				return null;
			}
		}
	}
}
