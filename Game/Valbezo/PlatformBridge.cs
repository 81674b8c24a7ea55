/*
 * Picks a graphics ConfigList for the running device. The constructor loads an XML table mapping
 * device models and graphics processor names to configs, and the first read of GraphConfigUsed
 * looks the device up there, otherwise estimating from fill rate, shader level, core count and
 * memory against screen size. Build config and plugin queries go to the driver, backed by the
 * Android GameConfig Java class or a parsed Win32BuildConfigVariables file. A config set through
 * GraphConfigUsed or SetCurrentGraphicConfig marks the lookup as done, so the automatic lookup no
 * longer runs.
 */
using System;
using System.Collections.Generic ;
using System.Diagnostics;
using UnityEngine ;
using Valbezo.Utils ;
using Debug = UnityEngine.Debug ;

namespace Valbezo
{
/// <summary>
/// Singleton over an IPlatformBridge driver for build config lookups, plugin flags and picking a
/// graphics ConfigList. The driver is PlatformBridgeAndroid on Android and PlatformBrigeWin, which
/// reads Resources Win32BuildConfigVariables, elsewhere.
/// </summary>
public class PlatformBridge
{
	/// <summary>
	/// The driver is built before the XML load because GetGraphicConfigXml asks the driver for the
	/// config path.
	/// </summary>
	public PlatformBridge ()
	{
		if (Application.platform == RuntimePlatform.Android)
			_driver = new PlatformBridgeAndroid() ;
		else
			_driver = new PlatformBrigeWin() ;

		LoadGraphicConfigXml () ;
  	}

	private IPlatformBridge _driver ;

	private static PlatformBridge _instance = null ;

	public ConfigList GraphConfigUsed 
	{
		get 
		{ 
			// The lookup runs on the first read only; afterwards its result, or a value forced
			// through the setter, is returned.
			if( !_bConfigGotForCurrentSystem )
			{
				GetGraphicConfig() ;
			}
			return _CurrentGraphConfigUsed ;
		}
		
		set 
		{ 
			UnityEngine.Debug.LogWarning("[GraphConfig] we force config change from " + _CurrentGraphConfigUsed + " to " + value) ;
			_CurrentGraphConfigUsed = value ;
			_bConfigGotForCurrentSystem = true ;
		}
	}

	/// <summary>
	/// The options screen's choice: the config in use and the engine's quality level follow it.
	/// </summary>
	public void SetCurrentGraphicConfig(ConfigList config)
	{
		GraphConfigUsed = config ;
		// The config's numeric value is passed as the engine quality level index.
		QualitySettings.SetQualityLevel((int)config) ;
	}
	
	public static PlatformBridge Instance 
	{
		get 
		{
      		if( _instance == null ) 
			{
        		_instance = new PlatformBridge () ;
      		}
      		return _instance ;
    	}
  	}

  	public bool IsPluginEnabled (string sPluginName )
	{
    	return _driver != null && _driver.IsPluginEnabled (sPluginName) ;
  	}
	
	public string GetBuildConfigVariable( string variableName )
	{
		if (_driver != null)
		{
			return _driver.GetBuildConfigVariable(variableName) ;
		}
		
		return null ;
	}

	public bool ContainsBuildConfigVariable( string variableName )
	{
		return _driver != null && _driver.ContainsBuildConfigVariable(variableName) ;
	}

	private void GetGraphicConfig() 
	{
		if (_driver != null && !_bConfigGotForCurrentSystem) 
		{
			bool configfounded = GetGraphicConfigCommon() ;

			// The estimate still runs after a table match, but its result replaces the config only
			// when neither table matched.
			ComputeConfigGraphAuto (!configfounded) ;

			_bConfigGotForCurrentSystem = true ;	
		}
	}

	public string ComputeConfigGraphAuto (bool bChangeconfig)
	{
		int iglShader = SystemInfo.graphicsShaderLevel ;
		int iglFillRate = SystemInfo.graphicsPixelFillrate ;
		int iMemory = SystemInfo.graphicsMemorySize ;
		int iThread = SystemInfo.processorCount ;

		// A negative fill rate means the device reported none, so one is estimated: a base from
		// shader level, doubled or tripled by core count, then doubled at 512 MB or more of
		// graphics memory or halved at 128 MB or less. Example: shader level 35, 4 cores and 1024
		// MB give 3000, then 6000, then 12000.
		if (iglFillRate < 0)
		{ //fillrate non fourni par le device on reconstruit un estimation de puissance
			if (iglShader < 10)		//different shader 2.0/3.0 on AdrenoXX
				iglFillRate = 1000 ;
			else if (iglShader < 20)
				iglFillRate = 1300 ;
			else if (iglShader < 30)
				iglFillRate = 2000 ;
			else
				iglFillRate = 3000 ;
			if (iThread >= 6)
				iglFillRate = iglFillRate * 3 ;
			else if (iThread >= 3)
				iglFillRate = iglFillRate * 2 ;
			if (iMemory >= 512)
				iglFillRate = iglFillRate * 2 ;
			else if (iMemory <= 128)
				iglFillRate = iglFillRate / 2 ;
		}

		//calcul de l'amount a partir du fillrate disponible
		int width = Screen.width ;
		int height = Screen.height ;
		// A 1280 by 720 screen gives (921600 + 120000) * 0.00003 = 31.248, so the thresholds 30,
		// 80, 130, 200 and 320 scale to about 937, 2500, 4062, 6250 and 9999.
		double screenScale = (width * height + 120000) * 0.00003;
		float[] thresholds = {5.0f,30.0f,80.0f,130.0f,200.0f,320.0f} ;
		int j = 0 ;
		// Stops at the first scaled threshold the fill rate does not exceed; at 1280 by 720 a fill
		// rate of 2000 stops at j = 1 because 2000 <= 2500. With no stop j ends at 5.
		for (; j < thresholds.Length - 1 ; j++)
		{
			if (iglFillRate <= screenScale * thresholds[j + 1])		//calcul du niveau de config le plus adapté en fonction des filrate
				break ;
		}

		// Adds one unless that reaches the last index, so a stop at 0, 1, 2, 3 or 4 gives 1, 2, 3,
		// 4 or 4, and no stop gives 5; the 2000 example ends at j = 2.
		if (j + 1 < thresholds.Length - 1)
			j++ ;
		if (bChangeconfig)
			_CurrentGraphConfigUsed = (ConfigList)System.Enum.GetValues(typeof(ConfigList)).GetValue(j);

		// The name is returned even when bChangeconfig is false, so callers can read the estimate
		// without applying it.
		return ((ConfigList)System.Enum.GetValues(typeof(ConfigList)).GetValue(j)).ToString() ;
	}

	// -------------------------------------- Private methods and data -----------

	//dictionnary for specific devices graphics setting
	private Dictionary<string, ConfigList> _settingsGraphConfigByDevice = new Dictionary<string, ConfigList>();

	//dictionnary for specific devices graphics setting A PATIR DU 4.09
	private Dictionary<string, ConfigList> _settingsGraphConfigByGraphicProc = new Dictionary<string, ConfigList>() ;

	//sytem config
	private ConfigList _CurrentGraphConfigUsed = ConfigList.UltraHighConfig ;

	private bool _bConfigGotForCurrentSystem = false;
	
	/// <summary>
	/// Only root child elements named devices and graphicprocessor are read, filling the model and
	/// processor tables; an empty or missing XML leaves both empty, so the estimate decides.
	/// </summary>
	private void LoadGraphicConfigXml()
	{
		//we take time to load xml
		Stopwatch stopWatch = Stopwatch.StartNew () ;

		string sXml = GetGraphicConfigXml() ;
		
		if (string.IsNullOrEmpty (sXml))
		{
			Debug.LogError("[GraphConfig] Could not load graph config.");
			return ;
		}
		
		XMLParser parser = new XMLParser(sXml) ;
		XMLElement xmlStorage = parser.Parse () ;

		XMLElement xmlSettings = null ;
		foreach (IXMLNode childNode in xmlStorage.Children)
		{
			if (childNode.type != XMLNodeType.Element)
				continue ;

			xmlSettings = childNode as XMLElement ;

			if (childNode.value == "devices")
			{
				LoadEntries(xmlSettings, _settingsGraphConfigByDevice);
			} 
			else if (childNode.value == "graphicprocessor")
			{
				LoadEntries(xmlSettings, _settingsGraphConfigByGraphicProc);
			} 

		}
	
		stopWatch.Stop () ;
	
		Debug.Log ("[GraphConfig] load time xml " + stopWatch.ElapsedMilliseconds) ;

	}

	/// <summary>
	/// Each entry element needs a key attribute and a text child; the text gets "Config" appended
	/// and is matched against ConfigList names, so "Low" maps to LowConfig and text matching no
	/// member is dropped without a warning. For a repeated key the first value stays.
	/// </summary>
	private void LoadEntries( XMLElement xmlEntries, Dictionary<string, ConfigList> dict )
	{
		if (xmlEntries == null)
		{
			Debug.LogError("[GraphConfig] Unable to find the \"Settings\" tag in the buildConfigSettings xml file!");
			return;
		}
		
		foreach (IXMLNode childNode in xmlEntries.Children)
		{
			if( ! childNode.value.Equals ("entry" ) )
				continue ;

			if (childNode.type != XMLNodeType.Element)
			{
				Debug.LogWarning("[GraphConfig] Unexpected NodeType for Entry : " + childNode.type);
				continue ;
			}

			string sEntryKey = null;
			string sEntryValue = null ;

			//retrieving the key from the xml
			foreach (XMLAttribute attr in childNode.Attributes)
			{
				if (attr.name.Equals("key"))
				{
					sEntryKey = attr.value;
					break;
				}
			}
		
			foreach (IXMLNode grandchildNode in childNode.Children)
			{
				if (grandchildNode.type == XMLNodeType.Text)
				{
					sEntryValue = grandchildNode.value ;
					break;
				}
			}
	
			if (sEntryKey == null)
			{
				Debug.LogWarning("[GraphConfig] Unable to retrieve the name attribute of an entry." );
				continue ;

			}
		
			if (sEntryValue == null)
			{
				Debug.LogWarning("[GraphConfig] Unable to retrieve the configuration for device " +sEntryKey) ;
				continue ;
			}
		
			if( !dict.ContainsKey(sEntryKey) )
			{
				//using reflexion of enum to get type
				foreach (ConfigList iConf in System.Enum.GetValues(typeof(ConfigList)))
				{
					if (iConf.ToString ().Equals(sEntryValue + "Config"))
					{
						dict.Add (sEntryKey, iConf) ;
						break ;	
					}
				}
			}
			else
			{
				Debug.LogWarning("[GraphConfig] There is already a settings entry with the name \"" 
				                 + sEntryKey + "\" and value \"" 
				                 + dict[sEntryKey] + "\". Replacing the value by \"" + sEntryValue + "\".");
			}
		}
	}

	/// <summary>
	/// Reads the driver's path through a WWW request waited on until done, then falls back to the
	/// graphic_config_properties text asset in Resources when that gave nothing; both failing gives
	/// an empty string.
	/// </summary>
	private string GetGraphicConfigXml()
	{
		string sXml = string.Empty ;
		
		//retrieving the xml from the data folder or on jar
		string configPath = _driver.GetGraphicConfigPath() ;
		if (configPath != null)
		{
			try
			{
				WWW www = new WWW(configPath );
				while( !www.isDone ) {}
				
				sXml = www.text;
			}
			catch(Exception)
			{
				Debug.LogError("[GraphConfig] Could not load graphic configuration file: " + configPath);
			}
		}
		
		//retrieving the xml from the ressources folder
		if (string.IsNullOrEmpty (sXml))
		{
			TextAsset textAsset = (TextAsset)Resources.Load("graphic_config_properties");
			if( textAsset != null )
			{
				return textAsset.text;
			}
			else
			{
				Debug.LogError("[GraphConfig] Can't load build config file"); 
			}
		}
		
		return sXml;
	}
	
	/// <summary>
	/// The device model is tried before the trimmed processor name, so a model entry overrides a
	/// processor entry; with no match the current config stays.
	/// </summary>
	private bool GetGraphicConfigCommon()
	{
		ConfigList graphicConfig ;
		
		string deviceName = SystemInfo.deviceModel;

		string graphicproc = SystemInfo.graphicsDeviceName ;

		graphicproc = graphicproc.Trim () ;
		
		bool bFound =_settingsGraphConfigByDevice.TryGetValue (deviceName, out graphicConfig);

		if (!bFound)
		{
			bFound = _settingsGraphConfigByGraphicProc.TryGetValue(graphicproc, out graphicConfig) ;
		}

		if (bFound)
			_CurrentGraphConfigUsed = graphicConfig ;		
		
		Debug.Log ("[GraphConfig] GetGraphicConfigCommon Model " + deviceName + " graphicproc : " + graphicproc + " found : " + bFound + "  CurrentConfig " + _CurrentGraphConfigUsed) ;

		return bFound ;
	}

	private bool GetGraphicConfigiOS() 
	{
		string deviceModel = SystemInfo.deviceModel ;

		if (deviceModel.Contains ("iPhone3") || deviceModel.Contains ("iPod4"))
		{
			_CurrentGraphConfigUsed = ConfigList.UltraLowConfig ;
		}
		else if (deviceModel.Contains ("iPhone4"))
		{
			_CurrentGraphConfigUsed = ConfigList.LowConfig ;
		}
		else _CurrentGraphConfigUsed = ConfigList.NormalConfig ;

		return true ;
	}
	
} // class PlatformBridge

public class PlatformBridgeAndroid : IPlatformBridge
{
	private UnityEngine.AndroidJavaClass _javaClass ;
	private UnityEngine.AndroidJavaObject _javaInstance ;

	/// <summary>
	/// The Java class is created only on Android, so elsewhere GetBuildConfigVariable returns null.
	/// </summary>
	public PlatformBridgeAndroid ()
	{
		if (UnityEngine.Application.platform == RuntimePlatform.Android)
			_javaClass = new UnityEngine.AndroidJavaClass( "com.valbezo.game.GameConfig" );
	}

	public string GetBuildConfigVariable (string sVariableName)
	{
		if( _javaClass != null )
		{
        	// A null result from the static getString also makes ContainsBuildConfigVariable
        	// false.
        	return _javaClass.CallStatic<string>( "getString", sVariableName ) ;
		}
      	return null;
	}

	public bool ContainsBuildConfigVariable (string sVariableName)
	{
		return GetBuildConfigVariable (sVariableName) != null ;
	}

	public bool IsPluginEnabled (string sPluginName)
	{
		bool result = false ;
		if (UnityEngine.Application.platform == RuntimePlatform.Android)
			result = _javaClass.CallStatic<bool>( "isPluginEnabled", sPluginName);
		return result ;
	}


	public bool GetGraphicConfig (ref ConfigList ResConf)
	{
		return true ;
	}
	
	/// <summary>
	/// Path inside the APK's assets, read through the jar:file URL form.
	/// </summary>
	public string GetGraphicConfigPath()
	{
		return "jar:file://"+ Application.dataPath + "!/assets/config/graphic_config_properties.xml" ;
	}

} // class PlatformBridgeAndroid

public class PlatformBrigeWin : IPlatformBridge
{
	private SimpleBuildConfigXmlParser buildConfigParser = new SimpleBuildConfigXmlParser();

	public PlatformBrigeWin()
	{
		buildConfigParser.Parse ("Win32BuildConfigVariables");
	}

	public bool GetGraphicConfig (ref ConfigList ResConf)
	{
		// Defaults to UltraHighConfig; the variable must hold the full member name, such as
		// LowConfig, since no suffix is appended here as in the XML table.
		ResConf = ConfigList.UltraHighConfig ;
		string value = GetBuildConfigVariable("com.valbezo.game.graphconfig");
		foreach (ConfigList iConf in System.Enum.GetValues(typeof(ConfigList)))
		{
			if (value == iConf.ToString())
			{
				ResConf = iConf ;
				return true ;
			}
		}
		return false ;		//use value in script
	}
	
	public string GetBuildConfigVariable (string variableName)
	{
		return buildConfigParser.GetBuildConfigVariable(variableName);
	}
	
	public bool ContainsBuildConfigVariable (string variableName)
	{
		return buildConfigParser.ContainsBuildConfigVariable(variableName);
	}
	
	public bool IsPluginEnabled (string sPluginName)
	{
		// For plugin foo, either foo.enabled or foo itself being the string true counts as
		// enabled.
		string sEnabledVariableString = GetBuildConfigVariable(sPluginName + ".enabled");
		string sTrueString = GetBuildConfigVariable(sPluginName);
		return ( sEnabledVariableString == "true" || sTrueString == "true" ) ;

	}
	
	public string GetGraphicConfigPath()
	{
		// No external file, so GetGraphicConfigXml falls back to the Resources asset.
		return null ;
	}
}

} // namespace Valbezo
