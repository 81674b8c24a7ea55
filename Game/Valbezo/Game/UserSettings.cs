using System ;
using System.Collections.Generic ;

using UnityEngine ;

using Valbezo.Game ;

namespace Valbezo.Game
{
	/// <summary>
	/// Whole save file: one key/value dictionary per EEnvDict area. Values must be types
	/// VersionDeserializationBinder allows.
	/// </summary>
	[Serializable]
public class SaveData 
{
	public Dictionary<EEnvDict, Dictionary<string, object>> _userData = new Dictionary<EEnvDict, Dictionary<string, object>>();

public Dictionary<EEnvDict, Dictionary<string, object>> Data 
{
	get 
	{
    	return _userData ;
	}
}
}

/// <summary>
/// Singleton holding settings in memory. Changes reach storage only when Synchronize is called.
/// </summary>
public class UserSettings 
{
	/// <summary>
	/// Raised after every SetStoredValue with the stored value. For vectors this is a
	/// Vector3Serializable.
	/// </summary>
	public delegate void EnvValueHasChangedCallBack (string key, object newvalue) ;

	public static event EnvValueHasChangedCallBack EventValueHasChanged ;

	private static UserSettings _instance = null ;

	private SaveData _saveData ;

	private bool changeDone = false ;

	private ESaveValbezoError resLoadInfo ;

	public ESaveValbezoError ResLoadInfo 
	{
		get 
		{
    		return resLoadInfo ;
		}
	}

	/// <summary>
	/// Loading happens here. Exceptions are logged and not rethrown, so Instance always yields an
	/// object, with empty data if loading failed.
	/// </summary>
	public UserSettings ()
	{
		_saveData = new SaveData () ;
		try
		{
			resLoadInfo = Restore () ;
			if (resLoadInfo != ESaveValbezoError.NoError)
				Debug.Log ("[Save] Could not load saved data. Returned error is: " + resLoadInfo.ToString()) ;
		}
		catch (Exception e)
		{
			Debug.LogError ("[Save] Load failed : " + e.Message) ;
		}
	}

	public static UserSettings Instance 
	{
		get 
		{
	      	if( _instance == null ) 
			{
        		_instance = new UserSettings () ;
      		}
      		return _instance ;
    	}
  	}

	public ESaveValbezoError Synchronize () 
	{
		// The flag is cleared before saving, so a failed save is not retried until another value
		// changes.
		if (changeDone) 
		{
			changeDone = false ;

			ESaveValbezoError savestate = UserSettingsSerialization.Save<SaveData> (_saveData) ;

			// The cloud sync names the local save file, so it runs after that file is written.
			if (PlatformBridge.Instance.GetBuildConfigVariable("valbezo.gamecircle.whispersync.enable") == "true")
				UserSettingsSerializationOnGameCircle.Instance.Save () ;
			return savestate ;
		}
		return ESaveValbezoError.NoError ;
	}

	/// <summary>
	/// The GameCircle Load only starts initialization and its result is ignored. The local load
	/// below always runs.
	/// </summary>
	public ESaveValbezoError Restore ()
	{
		//On update whisper sync progress
		if (PlatformBridge.Instance.GetBuildConfigVariable("valbezo.gamecircle.whispersync.enable") == "true")
			UserSettingsSerializationOnGameCircle.Instance.Load () ;

		// On failure _saveData keeps its current contents, because Load assigns only on success.
		ESaveValbezoError errorState = UserSettingsSerialization.Load<SaveData> (ref _saveData);
		return errorState ;
	}


	public SaveData SaveDataObject
	{
		get
		{
			return _saveData ;
		}
		set
		{
			_saveData = value ;
		}
	}

   	/// <summary>
   	/// A missing area is created and stored, so getters add empty areas too. This does not mark a
   	/// change.
   	/// </summary>
   	public void GetEnvironnementDict (EEnvDict env, out Dictionary<string, object> dict) 
		{
		  if( SaveDataObject.Data.ContainsKey( env ) ) 
			{
		      dict = SaveDataObject.Data[ env ] ;
		      return ;
		  }
		  else 
		  {
		      dict = new Dictionary<string, object> () ;
		      SaveDataObject.Data[ env ] = dict ;
		  }
		}


	public void SetStoredValue (EEnvDict env, string key, string val)
	{
		// Marked dirty even when the value is unchanged.
		changeDone = true ;
		Dictionary<string, object> dict ;
		
		GetEnvironnementDict (env, out dict) ;

		if( dict.ContainsKey (key) ) 
		{
			dict[key] = val ;
		}
		else
		{
			dict.Add (key, val) ;
		}

		if (EventValueHasChanged != null)
			EventValueHasChanged (key, val) ;
	}

	public void SetStoredValue (EEnvDict env, string key, Vector3 val)
	{
		changeDone = true ;
		// Replaces any existing value under the key, whatever its type.
		Vector3Serializable vs = new Vector3Serializable () ;
		vs.x = val.x;
		vs.y = val.y ;
		vs.z = val.z ;

		Dictionary<string, object> dict ;
		
		GetEnvironnementDict (env, out dict) ;

		if( dict.ContainsKey (key) ) 
		{
			dict[key] = vs ;
		}
		else
		{
			dict.Add (key, vs) ;
		}

		if (EventValueHasChanged != null)
			EventValueHasChanged (key, vs) ;
	}

	public void SetStoredValue (EEnvDict env, string key, float val)
	{
		changeDone = true ;
		Dictionary<string, object> dict ;
		
		GetEnvironnementDict (env, out dict) ;

		if( dict.ContainsKey (key) ) 
		{
			dict[key] = val ;
		}
		else
		{
			dict.Add (key, val) ;
		}

		if (EventValueHasChanged != null)
			EventValueHasChanged (key, val) ;
	}


	public void SetStoredValue (EEnvDict env, string key, int val)
	{
		changeDone = true ;
		Dictionary<string, object> dict ;
		
		GetEnvironnementDict (env, out dict) ;

		if( dict.ContainsKey (key) ) 
		{
			dict[key] = val ;
		}
		else
		{
			dict.Add (key, val) ;
		}

		if (EventValueHasChanged != null)
			EventValueHasChanged (key, val) ;
	}


	public void SetStoredValue (EEnvDict env, string key, bool val)
	{
		changeDone = true ;
		Dictionary<string, object> dict ;
		
		GetEnvironnementDict (env, out dict) ;

		if( dict.ContainsKey (key) ) 
		{
			dict[key] = val ;
		}
		else
		{
			dict.Add (key, val) ;
		}

		if (EventValueHasChanged != null)
			EventValueHasChanged (key, val) ;
	}


	public bool GetStoredValue (EEnvDict env, string key, out string val)
	{
		Dictionary<string, object> dict ;
		GetEnvironnementDict (env, out dict) ;

		object obj ;
		bool ok = dict.TryGetValue (key, out obj) ;
		// Type must match exactly. Otherwise this returns false with string.Empty.
		if (ok && obj.GetType () == typeof(string))
		{
			val = (string) obj ;
			return true ;
		}
		else
		{
			val = string.Empty ;
			return false ;
		}
	}

	public bool GetStoredValue (EEnvDict env, string key, out Vector3 val)
	{
		Dictionary<string, object> dict ;
		GetEnvironnementDict (env, out dict) ;

		object obj ;
		bool ok = dict.TryGetValue (key, out obj) ;
		Vector3Serializable vs = ok ? obj as Vector3Serializable : null ;
		val = (vs != null) ? new Vector3 (vs.x, vs.y, vs.z) : Vector3.zero ;
		return vs != null ;
	}

	public bool GetStoredValue (EEnvDict env, string key, out float val)
	{
		Dictionary<string, object> dict ;
		GetEnvironnementDict (env, out dict) ;

		object obj ;
		bool ok = dict.TryGetValue (key, out obj) ;
		if (ok && obj.GetType () == typeof(float))
		{
			val = (float) obj ;
			return true ;
		}
		else
		{
			val = 0 ;
			return false ;
		}
	}

	public bool GetStoredValue (EEnvDict env, string key, out int val)
	{
		Dictionary<string, object> dict ;
		GetEnvironnementDict (env, out dict) ;

		object obj ;

		bool ok = dict.TryGetValue (key, out obj) ;

		if (ok)
		{
			// Floats are floored: 2.7f gives 2, and -2.3f gives -3.
			if (obj.GetType () == typeof (float))
			{
				val = (int) System.Math.Floor ((float) obj) ;
				return true ;
			}

			if (obj.GetType () == typeof(int))
			{
				val = (int) obj ;
				return true ;
			}
			val = 0 ;
			return false ;
		}
		else
		{
			val = 0 ;
			return false ;
		}
	}

	public bool GetStoredValue (EEnvDict env, string key, out bool val)
	{
		Dictionary<string, object> dict ;
		GetEnvironnementDict (env, out dict) ;

		object obj ;
		bool ok = dict.TryGetValue (key, out obj) ;
		if (ok && obj.GetType () == typeof(bool))
		{
			val = (bool) obj ;
			return true ;
		}
		else
		{
			val = false ;
			return false ;
		}
	}

}

}
