/*
 * Loads a name/value table from an XML text asset in a Resources folder and answers lookups on it.
 * Parse reads each Entry element under the root and copies its name and value attributes into one
 * dictionary, which the two query methods read. Before Parse, or for an unknown name, lookups give
 * null or false.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Diagnostics;
using Debug = UnityEngine.Debug;

namespace Valbezo.Utils
{
	public class SimpleBuildConfigXmlParser 
	{
		/// <summary>
		/// Shared by all Parse calls, so parsing a second file adds to the entries already loaded.
		/// </summary>
		Dictionary<string, string> _settingsDict = new Dictionary<string, string>();
		
		public SimpleBuildConfigXmlParser()
		{
		}
		
		public string GetBuildConfigVariable(string variableName)
		{
			if (_settingsDict.ContainsKey(variableName))
			{
				return _settingsDict[variableName];
			}
			return null;
		}
		
		public bool ContainsBuildConfigVariable(string variableName)
		{
			return _settingsDict.ContainsKey(variableName);
		}

		public void Parse(string sXmlResourceName)
		{
		
			Stopwatch xmlWatch = Stopwatch.StartNew();
			
			// since our xml file is in the Resource/ folder, it will be included in the game build and we can use Resources.Load
			TextAsset configAsset = (TextAsset)Resources.Load(sXmlResourceName);
			XMLParser parser = new XMLParser(configAsset.text);
			XMLElement settings = parser.Parse();
			if (settings == null)
			{
				Debug.LogError("Unable to find the \"Settings\" tag in the buildConfigSettings xml file!");
				return;
			}
			// Only direct children of the root are read; nested elements are never visited.
			foreach(IXMLNode node in settings.Children)
			{
				if ((node.type != XMLNodeType.Element) || (!node.value.Equals("Entry")))
				{
					Debug.LogWarning("[BuildConfig] Unexpected NodeType for Entry: " + node);
					continue;
				}
		
				string entryName = null, entryValue = null;
				// If an attribute appears twice, the later one wins; attributes with any other
				// name are ignored.
				foreach(XMLAttribute attribute in node.Attributes)
				{
					if (attribute.name.Equals("name"))
					{
						entryName = attribute.value;
					}
					else if (attribute.name.Equals("value"))
					{
						entryValue = attribute.value;
					}
					
				}
				if (entryName == null || entryValue == null)
				{
					Debug.LogWarning("[BuildConfig] Invalid entry. Could not find 'name' or 'value' attributes for entry: " + node.value);
					continue;
				}
				// On a duplicate name the first value stays. For two entries named a with values 1
				// then 2, a maps to 1 and the second value is only logged.
				if (!_settingsDict.ContainsKey(entryName))
				{
					_settingsDict.Add(entryName, entryValue);
				}
				else
				{
					Debug.LogWarning("There is already a settings entry with the name \"" + entryName + "\" and value \"" + _settingsDict[entryName] + "\". Replacing the value by \"" + entryValue + "\".");
					
				}
			}
			
			Debug.Log("[BuildConfig] load time xml " + xmlWatch.ElapsedMilliseconds + " ms");
			
		}
	}

   
}
