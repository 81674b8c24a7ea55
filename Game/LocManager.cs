/*
 * Gives static access to translated strings loaded from the Resources text asset Loc/TextData_
 * plus a three-letter language suffix. The language is the system language, with English used for
 * unsupported ones, unless ForceCurrentLanguage overrides it. LoadXml runs on the first lookup or
 * AddEntry and again on each ForceCurrentLanguage call, rebuilding the map and raising the
 * preloading event before the GUI event.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using UnityEngine;
using Valbezo.Utils;

public class LocManager
{
	/// <summary>
	/// Handlers take no arguments; they read the new text again through GetLocalisation.
	/// </summary>
	public delegate void LanguageHasChanged();
	
    public enum AvailableLanguages
    {
        /// <summary>
        /// Each value equals its SystemLanguage value, so the two enums can be cast to each other
        /// directly.
        /// </summary>
        French=SystemLanguage.French,
        English=SystemLanguage.English,
        Portuguese=SystemLanguage.Portuguese,
        German=SystemLanguage.German,
        Italian=SystemLanguage.Italian,
        Spanish=SystemLanguage.Spanish,
        Russian=SystemLanguage.Russian
    }
    
    private static bool							bForceLanguage = false;
	private static AvailableLanguages			curForcedLanguage = 0;
    private static Dictionary<string, string>	_locMap;
    
	// Use this event for Game specific loc needs : subtitles update frequently
    public static event LanguageHasChanged EventLanguageHasChangedForGUI;
    
	// Use this event ONLY for loading specific loc needs : ie. preloading in PictoSplashScreen
	public static event LanguageHasChanged EventLanguageHasChangedForPreloading;
	
    private LocManager(){}
    
    /// <summary>
    /// Used to access translated text.
    /// sKey should be written this way: INITIAL_NAME_OF_COMPONENT_TEXT 
    /// Example: DATE_MONTH_JAN
    /// </summary>
    public static string GetLocalisation(string sKey)
    {
        if (_locMap == null)
            LoadXml();
            
        if (sKey == string.Empty)
        {
            UnityEngine.Debug.LogError("[Loc] Key is empty !");
            return String.Empty;
        }
        
        string locValue;

        if (_locMap.TryGetValue(sKey, out locValue))
            return locValue;

        UnityEngine.Debug.LogWarning("[Loc] " + sKey + " NOT FOUND ");
        // A missing key is returned unchanged, so the key itself shows on screen in place of the
        // text.
        return sKey;
    }
	
	/// <summary>
    /// Use to force a certain language
    /// </summary>
	public static void ForceCurrentLanguage(AvailableLanguages forceLanguage, bool activate)
	{
		curForcedLanguage = forceLanguage;
		bForceLanguage = activate;
		
		// Reloads even if the language did not change, so both change events fire on every call.
		LoadXml();
	}
    
    private static void LoadXml()
    {
        var stopwatch = Stopwatch.StartNew();
        
        string langSuffix = GetCurrentLanguageSuffix();

        // If the asset is missing the method returns early, leaving any earlier map and raising no
        // events.
        TextAsset file = (TextAsset)Resources.Load("Loc/TextData_" + langSuffix);

        if (file == null)
        {
            UnityEngine.Debug.LogError("Could not parse localization!");
            return;
        }

        String fileData = file.text;
        // All curly braces are stripped from the whole file before parsing, so they never appear
        // in any translated text.
        fileData = fileData.Replace("{", string.Empty);
        fileData = fileData.Replace("}", string.Empty);

        XMLElement xmlData = new XMLParser(fileData).Parse();

        // A fresh map replaces the old one, so entries added through AddEntry are lost on each
        // reload.
        _locMap = new Dictionary<string, string>();

        foreach (IXMLNode child in xmlData.Children)
        {
            string key = null;
            string text = null;

            // Only children named TextEntry are read; each needs both a key and a text attribute,
            // and on duplicate keys the first entry wins.
            if (!child.value.Equals("TextEntry"))
				continue;
			
			foreach (XMLAttribute attribut in child.Attributes) {
           		if (attribut.name.Equals("key"))
            		key = attribut.value;
            	else if (attribut.name.Equals("text")) 
            		text = attribut.value;
			}
			
			if (key == null || text == null) {
                UnityEngine.Debug.LogError("[Loc] Could not find required attributes 'key' and 'text' in TextEntry.");
                continue;
            }

            if (!_locMap.ContainsKey(key)) {
                _locMap.Add(key, text);
            } else {
                UnityEngine.Debug.LogError("[Loc] Duplicate text entry key in Loc Kit: " + key);
            }
        }
        
        stopwatch.Stop();
        
        UnityEngine.Debug.Log("[Loc] load time xml " + stopwatch.ElapsedMilliseconds + " ms");
        
		
		if (EventLanguageHasChangedForPreloading != null)
			EventLanguageHasChangedForPreloading();
		
        if (EventLanguageHasChangedForGUI != null)
            EventLanguageHasChangedForGUI();
    }
	
	/// <summary>
	/// /!\ must not be used for loc, use only for context (ie. soom/utomik /ios /android)
	/// </summary>
	public static AvailableLanguages GetCurrentLanguage()
	{
		SystemLanguage systemLanguage = Application.systemLanguage;
		
		// Support is checked by the enum member name, not by its numeric value.
		if (!Enum.IsDefined(typeof(AvailableLanguages), systemLanguage.ToString())) {
			systemLanguage = SystemLanguage.English;
			UnityEngine.Debug.LogWarning("[LocManager] System language '" + Application.systemLanguage.ToString() + "' unsupported, defaulting to English");
		}
		
		AvailableLanguages curLang = (AvailableLanguages)Enum.Parse(typeof(AvailableLanguages), systemLanguage.ToString());
		
		
		// A forced language overrides the system language even when the system language is
		// supported.
		if (bForceLanguage)
			curLang = curForcedLanguage;
			
		return curLang;
		 
	}
	
    public static String GetCurrentLanguageSuffix()
    {
		String strSuffix;

		AvailableLanguages curLang = GetCurrentLanguage();

        switch (curLang)
        {
            case AvailableLanguages.French:
                strSuffix = "fre";
                break;
            case AvailableLanguages.Spanish:
                strSuffix = "spa";
                break;
            case AvailableLanguages.Italian:
                strSuffix = "ita";
                break;
            case AvailableLanguages.Portuguese:
                // Support for bresilian portuguese 
                strSuffix = "bre";
                break;
            case AvailableLanguages.German:
                strSuffix = "ger";
                break;
            case AvailableLanguages.English:
                strSuffix = "eng";
                break;
            case AvailableLanguages.Russian:
                strSuffix = "rus";
                break;
            // Any value that is not one of the seven languages falls back to the English file.
            default:
                UnityEngine.Debug.LogError("[Loc] we shouldn't be here !!");
                strSuffix = "eng";
                break;
        }

        return strSuffix;
    }
    
    public static void AddEntry(string key, string val)
    {
        if (_locMap == null)
            LoadXml();
        
        // An existing key is overwritten after the warning; a new key is simply added.
        if (_locMap.ContainsKey(key))
            UnityEngine.Debug.LogWarning("[Loc] " + key + " already exist, is that normal ?");
        
        _locMap[key] = val;
    }
}
