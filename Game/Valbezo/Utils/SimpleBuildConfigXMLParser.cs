using System.Collections.Generic;
using UnityEngine;
using System.Diagnostics;
using Debug = UnityEngine.Debug;

namespace Valbezo.Utils
{
	public class SimpleBuildConfigXmlParser 
	{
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
			// Missing names return null. Stored values are never null, because entries without a
			// value are skipped.
			return null;
		}
		
		public bool ContainsBuildConfigVariable(string variableName)
		{
			return _settingsDict.ContainsKey(variableName);
		}

		/// <summary>
		/// Only direct children of the root named "Entry" are read, and each needs both "name" and
		/// "value" attributes. Other attributes are ignored, and a repeated attribute takes its
		/// last occurrence.
		/// </summary>
		public void Parse(string sXmlResourceName)
		{
		
			// The timing covers both the resource load and the parse.
			Stopwatch xmlWatch = Stopwatch.StartNew();
			
			// since our xml file is in the Resource/ folder, it will be included in the game build and we can use Resources.Load
			TextAsset b = (TextAsset)Resources.Load(sXmlResourceName);
			XMLParser p = new XMLParser(b.text);
			XMLElement settings = p.Parse();
			if (settings == null)
			{
				Debug.LogError("Unable to find the \"Settings\" tag in the buildConfigSettings xml file!");
				return;
			}
			foreach(IXMLNode n in settings.Children)
			{
				if ((n.type != XMLNodeType.Element) || (!n.value.Equals("Entry")))
				{
					Debug.LogWarning("[BuildConfig] Unexpected NodeType for Entry: " + n);
					continue;
				}
		
				string entryName = null, entryValue = null;
				foreach(XMLAttribute a in n.Attributes)
				{
					if (a.name.Equals("name"))
					{
						entryName = a.value;
					}
					else if (a.name.Equals("value"))
					{
						entryValue = a.value;
					}
					
				}
				if (entryName == null || entryValue == null)
				{
					Debug.LogWarning("[BuildConfig] Invalid entry. Could not find 'name' or 'value' attributes for entry: " + n.value);
					continue;
				}
				// For a duplicate name the first value is kept and later ones are only logged.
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
