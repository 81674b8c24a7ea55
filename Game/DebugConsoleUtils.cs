/*
 * Console command handlers: each public method reads its arguments, usually a command string in
 * args[0], and forwards the request to a game singleton or static manager, logging what comes
 * back. SetRandomValues writes the Misc entries "Vect" and "booltest" that DisplayValues later
 * reads, so DisplayValues shows them only once they have been stored. ShowGraphicInfo flips a
 * private flag that OnGUI checks on every GUI pass to draw a device and graphics overlay in the
 * top-right corner.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;
using Valbezo;
using Valbezo.Utils;

using UnityEngine;

using Valbezo.Game;

// DebugConsole for handling main events
public class DebugConsoleUtils : MonoBehaviour
{
	/// <summary>
	/// Serialized popup sources; each is asked for its AbstractValbezoPopup component only when its
	/// command runs.
	/// </summary>
	public MonoBehaviour Popup1;
	public MonoBehaviour Popup2;
	public MonoBehaviour PopupParent;
	public MonoBehaviour PopupMoney;
	
   	/// <summary>
   	/// Accepts three-letter codes; any other code leaves the language unchanged.
   	/// </summary>
   	public void SwitchLang(object[] args)
    {
		// An empty args array throws here before any code is compared; matching is exact and
		// case-sensitive, so "ENG" changes nothing.
		string command = args[ 0 ].ToString();
		
		if ( command == "eng" )
		{
			LocManager.ForceCurrentLanguage( LocManager.AvailableLanguages.English, true );
		}
		else if ( command == "fre" )
		{
			LocManager.ForceCurrentLanguage( LocManager.AvailableLanguages.French, true );
		}
		else if ( command == "ger" )
		{
			LocManager.ForceCurrentLanguage( LocManager.AvailableLanguages.German, true );
		}
		else if ( command == "ita" )
		{
			LocManager.ForceCurrentLanguage( LocManager.AvailableLanguages.Italian, true );
		}
		else if ( command == "por" )
		{
			LocManager.ForceCurrentLanguage( LocManager.AvailableLanguages.Portuguese, true );
		}
		else if ( command == "rus" )
		{
			LocManager.ForceCurrentLanguage( LocManager.AvailableLanguages.Russian, true );
		}
		else if ( command == "spa" )
		{
			LocManager.ForceCurrentLanguage( LocManager.AvailableLanguages.Spanish, true );
		}
    }

    public void SaveGame(object[] args)
    {
		UserSettings.Instance.Synchronize();
    }

    public void LoadGame(object[] args)
    {
		UserSettings.Instance.Restore();
    }

    public void DeleteSaveFile(object[] args)
    {
		UserSettingsSerialization.CleanSave();
    }

    public void SetRandomValues(object[] args)
    {
		// Stores a Vector3 and a bool, then reads the vector straight back, e.g. logging "vec
		// (10.0, 15.0, 20.0)".
		UserSettings.Instance.SetStoredValue(EEnvDict.Misc, "Vect", new Vector3( 10, 15, 20 ));
		UserSettings.Instance.SetStoredValue(EEnvDict.Misc, "booltest", true );
		
		Vector3 v;
		UserSettings.Instance.GetStoredValue( EEnvDict.Misc, "Vect", out v );
		Debug.Log( "vec " + v );
    }

	public void DisplayValues( object[] args )
    {
		Vector3 v;
		// Reads the same keys with the same types that SetRandomValues writes: Vector3 for "Vect"
		// and bool for "booltest".
		UserSettings.Instance.GetStoredValue( EEnvDict.Misc, "Vect", out v );
		Debug.Log( "vec " + v );

		bool b;
		UserSettings.Instance.GetStoredValue( EEnvDict.Misc, "booltest", out b );
		Debug.Log( "booltest " + b );
    }
	
	public void AskForPopup( object[] args )
	{
		string command = args[ 0 ].ToString();
		
		// Only Popup1 is checked for null before use.
		if ( command == "Popup1" && Popup1 != null )
		{
			// The popup is given the transform of the AnchorCenter found among the children of the
			// main UI camera's object.
			NotificationsManager.AskForPopup( Popup1.GetComponent<AbstractValbezoPopup>(), UICamera.mainCamera.gameObject.GetComponentInChildren<AnchorCenter>().transform );
		}
		else if ( command == "Popup2" )
		{
			// Popup2 receives this one argument array as its event arguments.
			object [] eventArguments = { "testarguments" };
			NotificationsManager.AskForPopup( Popup2.GetComponent<AbstractValbezoPopup>(), UICamera.mainCamera.gameObject.GetComponentInChildren<AnchorCenter>().transform, eventArguments );
		}
		else if ( command == "PopupMoney" )
		{
			// PopupMoney passes null event arguments and a final true flag, unlike the other two
			// popups.
			NotificationsManager.AskForPopup( PopupMoney.GetComponent<AbstractValbezoPopup>(), UICamera.mainCamera.gameObject.GetComponentInChildren<AnchorCenter>().transform, null, true );
		}
	}
	
	public void SetResolution( object[] args )
	{
		string arg = args[ 0 ].ToString();
		
		// Accepts only digits, then "x", then digits, e.g. "1280x720"; both groups may be empty,
		// and an empty group then fails TryParse.
		Regex expressionResChecker = new Regex( @"^(?<x>[0-9]*)x(?<y>[0-9]*)$" );
		
		Match resolutionMatch = expressionResChecker.Match( arg );
		int x = 0;
		int y = 0;
		bool bResolutionIsOk = true;
		// For "1280x720" both groups match and the parses below give x=1280 and y=720; for "x720"
		// the x group is empty, TryParse fails and the error is logged.
		bResolutionIsOk = bResolutionIsOk && resolutionMatch.Success && resolutionMatch.Groups[ "x" ].Success && resolutionMatch.Groups[ "y" ].Success;

		// TryParse also rejects digit strings too large for int, so overflowing sizes are reported
		// as unparsable.
		bResolutionIsOk = bResolutionIsOk && int.TryParse( resolutionMatch.Groups[ "x" ].Value, out x);
		// The && chain stops at the first failure, so a later TryParse does not run and x and y
		// stay 0 in that case.
		bResolutionIsOk = bResolutionIsOk && int.TryParse( resolutionMatch.Groups[ "y" ].Value, out y);

		// The resolution is always applied in full-screen mode.
		if (bResolutionIsOk)
			Screen.SetResolution( x, y, true );
		else
			Debug.LogError( "Could not parse resolution from argument: " + arg );
	}
	
	public void RemoveUIPanel( object[] args )
	{
		string panelnameToFind = args[ 0 ].ToString();
		
		// FindObjectsOfType returns only active loaded objects, so panels that are already
		// inactive cannot be matched.
		UnityEngine.Object[] panelset = FindObjectsOfType(typeof(UIPanel));
		
		// Every panel with a matching name is disabled, not only the first; nothing happens if
		// none match.
		foreach( UIPanel panel in panelset )
		{
			if ( panel.name == panelnameToFind )
			{
				panel.enabled = false;
			}
		}
	}

	public void ToggleBorderIcons()
	{
		// Each call inverts the current value of the flag on the HUDInGameOnScreenIcons component
		// on the HUDInGameBFFControl instance's object.
		HUDInGameOnScreenIcons borderIcons = HUDInGameBFFControl.Instance.GetComponent<HUDInGameOnScreenIcons>();
		borderIcons.DisplayBorderIcons = !borderIcons.DisplayBorderIcons;
	}

	public GameObject PrefabYetiForTestPerf;
	private GameObject _Montain;
	
	public void TestClouds( object[] args )
	{
		// Each known name makes one DistantSaveCloud call; an unknown name does nothing, and an
		// empty args array throws here.
		string command = args[ 0 ].ToString();
		
		if ( command == "Init" )
		{
			DistantSaveCloud.Instance.Initialize();
		}
		else if ( command == "CheckAccess" )
		{
			DistantSaveCloud.Instance.CheckAccess();
		}
		else if ( command == "SendSave" )
		{
			DistantSaveCloud.Instance.SendDistantSave();
		}
		else if ( command == "GetSave" )
		{
			DistantSaveCloud.Instance.GetDistantSave();
		}
	}

	
	
	/// <summary>
	/// Starts false, so the overlay stays hidden until ShowGraphicInfo is first called.
	/// </summary>
	private bool _bShowGraphInfo = false;
	
	/// <summary>
	/// Toggles the overlay drawn by OnGUI on and off.
	/// </summary>
	public void ShowGraphicInfo()
	{
		_bShowGraphInfo = !_bShowGraphInfo;
	
	}
	
	void OnGUI()
	{
		if( _bShowGraphInfo)
		{
			// These values are read again on every OnGUI call, and Unity can call OnGUI several
			// times per frame.
			int iShaderLevel = SystemInfo.graphicsShaderLevel;
			int iFillrate = SystemInfo.graphicsPixelFillrate;
			int iVideoMemory = SystemInfo.graphicsMemorySize;
			int iCpuCount = SystemInfo.processorCount;
			
			GUI.color = Color.red;
			GUI.backgroundColor = Color.black;
			GUI.contentColor = Color.red;
			// A dark box spans the full screen width from y=40 to y=135 behind the red text.
			GUI.Box( new Rect( 0, 40, Screen.width, 95), string.Empty);

			// The style is rebuilt on each pass rather than cached.
			GUIStyle guiStyle = new GUIStyle();
			guiStyle.normal.textColor = Color.red;
			guiStyle.fontSize = 15;
			guiStyle.alignment = TextAnchor.MiddleRight;
			guiStyle.fontStyle = FontStyle.Bold;
			// Each label is right-aligned in an 80-pixel box ending 10 pixels from the right edge,
			// with rows 15 pixels apart from y=10.
			Rect infoScreenRectSetting = new Rect( Screen.width - 90, 10, 80, 80);
				
			GUI.Label( infoScreenRectSetting, "Model : " + SystemInfo.deviceModel + " GraphProc : " + SystemInfo.graphicsDeviceName, guiStyle );

			infoScreenRectSetting = new Rect( Screen.width - 90, 25, 80, 80);
			GUI.Label( infoScreenRectSetting, "Current GraphConfig : " + PlatformBridge.Instance.GraphConfigUsed, guiStyle );
			
			infoScreenRectSetting = new Rect( Screen.width - 90, 40, 80, 80);
			// ComputeConfigGraphAuto is called on every pass while the overlay is shown.
			GUI.Label( infoScreenRectSetting, "Config Auto : " + PlatformBridge.Instance.ComputeConfigGraphAuto( false ), guiStyle );

			infoScreenRectSetting = new Rect( Screen.width - 90, 55, 80, 80);
			GUI.Label( infoScreenRectSetting, "shaderlevel: " + iShaderLevel + " fillrate " + iFillrate + " vram " + iVideoMemory + " cpus " + iCpuCount, guiStyle );
			
			infoScreenRectSetting = new Rect( Screen.width - 90, 70, 80, 80);
			GUI.Label( infoScreenRectSetting, "ScreenRes: " + Screen.width + " X " + Screen.height, guiStyle );
			
			infoScreenRectSetting = new Rect( Screen.width - 90, 85, 80, 80);
			// masterTextureLimit 0 means full-size textures, 1 means half size, and so on.
			GUI.Label( infoScreenRectSetting, "QualityTexture : " + QualitySettings.masterTextureLimit, guiStyle );
		}
	}

#region CultureInfo
	private void GetLocaleCountry()
	{
	}
#endregion CultureInfo
}
