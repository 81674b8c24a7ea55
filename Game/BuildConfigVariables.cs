/*
 * Resolves named build-configuration strings, and values set at runtime take precedence over those
 * reported by PlatformBridge. A lazily created singleton holds the override dictionary.
 * GetVariable and ContainsVariable check that dictionary before asking the platform, and the typed
 * getters parse GetVariable's string, falling back to a default.
 */
using System.Globalization;
using System.Collections.Generic;
using UnityEngine;

public class BuildConfigVariables 
{
	
	///////////////////////////////////////////
	/// Singleton Methods
	/// 
	
	private BuildConfigVariables()
	{}
	
	/// <summary>
	/// Created on the first read of Instance and kept afterwards, so Instance does not return null.
	/// </summary>
	private static BuildConfigVariables _instance = null;
	
	public static BuildConfigVariables Instance 
	{
		get {
			if( _instance == null )
			{
				_instance = new BuildConfigVariables();
			}
			
			return _instance;
		}
	}		
	
	/// <summary>
	/// Gets or sets the <see cref="BuildConfigVariables"/> with the specified variableName.
	/// </summary>
	/// <param name='variableName'>
	/// Variable name.
	/// </param>
	public string this[string variableName]
	{
		get
		{
			return GetVariable(variableName);
		}
		set
		{
			SetOverrideVariable(variableName, value);
		}
	}

	/// <summary>
	/// Overrides last for the life of this object; no member removes an entry.
	/// </summary>
	private Dictionary<string, string> _overridedDictionnary = new Dictionary<string, string>();

	public void SetOverrideVariable(string variableName, string variableValue)
	{
		// Adds or replaces, so the latest value set for a name wins.
		if(_overridedDictionnary.ContainsKey(variableName)){
			_overridedDictionnary[variableName] = variableValue;
		}
		else
		{
			_overridedDictionnary.Add(variableName, variableValue);
		}
	}

	public string GetVariable(string variableName)
	{
		if(_overridedDictionnary.ContainsKey(variableName))
		{
			return _overridedDictionnary[variableName];
		}

		// Reached only when no override exists for the name.
		return Valbezo.PlatformBridge.Instance.GetBuildConfigVariable(variableName);
	}

	public bool ContainsVariable(string variableName)
	{
		if (_overridedDictionnary.ContainsKey(variableName)) 
		{
			return true;		
		}

		return Valbezo.PlatformBridge.Instance.ContainsBuildConfigVariable(variableName);
	}

	/// <summary>
	/// Reads through GetVariable, so an override set through SetOverrideVariable is seen here.
	/// </summary>
	public int GetVariableAsInteger(string sVariableName, int iDefault)
	{
		string sValue = GetVariable(sVariableName);
		
		int iValue;
		// TryParse fails on null or non-integer text such as "12.5", which leads to the warning
		// and iDefault.
		if(! int.TryParse(sValue, out iValue) )
		{
			Debug.LogWarning("Could not find build config variable: " + sVariableName + ". Defaulting to " + iDefault);
			iValue = iDefault;
		}

		return iValue;
	}
	
	public float GetVariableAsFloat(string sVariableName, float fDefault)
	{
		string sValue = GetVariable(sVariableName);
		
		float fValue;
		// The invariant culture makes "1.5" parse as 1.5 on any device locale, and
		// NumberStyles.Any also accepts group separators, so "1,500" gives 1500.
		if(! float.TryParse(sValue, NumberStyles.Any, CultureInfo.InvariantCulture, out fValue))
		{
			Debug.LogWarning("Could not find build config variable: " + sVariableName + ". Defaulting to " + fDefault);
			fValue = fDefault;
		}
		
		return fValue;
	}
	
	public bool GetVariableAsBool(string sVariableName)
	{
		string sValue = GetVariable(sVariableName);
		// The comparison is exact and case-sensitive, so "True", "1" or a null value all give
		// false.
		return (sValue == "true");
	}
}
