/*
 * Holds the saved settings in memory as one string-keyed dictionary per EEnvDict environment,
 * inside a SaveData that UserSettingsSerialization writes and reads. The lazily created Instance
 * restores saved data in its constructor. Each SetStoredValue overload writes into the
 * environment's dictionary, marks the data as changed and raises EventValueHasChanged. Synchronize
 * writes to storage only when something changed since the last write. Each GetStoredValue overload
 * returns false with a zero-like default when the key is missing or the stored object has another
 * runtime type.
 */
using System ;
using System.Collections.Generic ;

using UnityEngine ;

using Valbezo.Game ;

namespace Valbezo.Game
{
	/// <summary>
	/// Serializable because UserSettingsSerialization saves it whole with BinaryFormatter; the
	/// field and Data return the same dictionary, so edits through either are saved.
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

public class UserSettings 
{
	public delegate void EnvValueHasChangedCallBack (string key, object newvalue) ;

	/// <summary>
	/// Static, so listeners subscribe without an instance; it receives the value as stored, which
	/// for a Vector3 is the Vector3Serializable copy.
	/// </summary>
	public static event EnvValueHasChangedCallBack EventValueHasChanged ;

	private static UserSettings _instance = null ;

	private SaveData _saveData ;

	/// <summary>
	/// Set by every setter and cleared by Synchronize; getters never set it, even when they add an
	/// empty environment dictionary.
	/// </summary>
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
	/// A thrown exception is only logged, leaving the empty SaveData in place and resLoadInfo at
	/// its default value.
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

	/// <summary>
	/// The flag is cleared before saving, so a failed write is not retried until another setter
	/// runs; with no change it returns NoError without touching storage.
	/// </summary>
	public ESaveValbezoError Synchronize () 
	{
		if (changeDone) 
		{
			changeDone = false ;

			ESaveValbezoError savestate = UserSettingsSerialization.Save<SaveData> (_saveData) ;

			if (PlatformBridge.Instance.GetBuildConfigVariable("valbezo.gamecircle.whispersync.enable") == "true")
				UserSettingsSerializationOnGameCircle.Instance.Save () ;
			return savestate ;
		}
		return ESaveValbezoError.NoError ;
	}

	/// <summary>
	/// On any local load failure _saveData keeps the object it already held, because Load assigns
	/// through the ref only on success.
	/// </summary>
	public ESaveValbezoError Restore ()
	{
		//On update whisper sync progress
		if (PlatformBridge.Instance.GetBuildConfigVariable("valbezo.gamecircle.whispersync.enable") == "true")
			UserSettingsSerializationOnGameCircle.Instance.Load () ;

		return UserSettingsSerialization.Load<SaveData> (ref _saveData) ;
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
   	/// On a missing environment it adds a new empty dictionary to the save data, so reads also
   	/// create entries; the dictionary handed back is the stored one.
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


	/// <summary>
	/// Replaces a value of any earlier type under the key, so later reads must use the overload for
	/// the new type.
	/// </summary>
	public void SetStoredValue (EEnvDict env, string key, string val)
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

	public void SetStoredValue (EEnvDict env, string key, Vector3 val)
	{
		changeDone = true ;
		// Stored as Vector3Serializable, a type the save binder accepts, and turned back into a
		// Vector3 by the matching getter.
		Vector3Serializable serializedVal = new Vector3Serializable () ;
		serializedVal.x = val.x;
		serializedVal.y = val.y ;
		serializedVal.z = val.z ;

		Dictionary<string, object> dict ;
		
		GetEnvironnementDict (env, out dict) ;

		if( dict.ContainsKey (key) ) 
		{
			dict[key] = serializedVal ;
		}
		else
		{
			dict.Add (key, serializedVal) ;
		}

		if (EventValueHasChanged != null)
			EventValueHasChanged (key, serializedVal) ;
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

		object storedValue ;
		bool found = dict.TryGetValue (key, out storedValue) ;
		// Exact runtime-type match: a key holding an int or float reports false here, with an
		// empty string.
		if (found && storedValue.GetType () == typeof(string))
		{
			val = (string) storedValue ;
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

		object storedValue ;
		bool found = dict.TryGetValue (key, out storedValue) ;
		Vector3Serializable storedVector = found ? storedValue as Vector3Serializable : null ;
		val = (storedVector != null) ? new Vector3 (storedVector.x, storedVector.y, storedVector.z) : Vector3.zero ;
		return storedVector != null ;
	}

	public bool GetStoredValue (EEnvDict env, string key, out float val)
	{
		Dictionary<string, object> dict ;
		GetEnvironnementDict (env, out dict) ;

		object storedValue ;
		bool found = dict.TryGetValue (key, out storedValue) ;
		if (found && storedValue.GetType () == typeof(float))
		{
			val = (float) storedValue ;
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

		object storedValue ;

		bool found = dict.TryGetValue (key, out storedValue) ;

		// Floats are floored, so 2.7 gives 2 and -1.5 gives -2; any other type gives 0 and false.
		if (found)
		{
			if (storedValue.GetType () == typeof (float))
			{
				val = (int) System.Math.Floor ((float) storedValue) ;
				return true ;
			}

			if (storedValue.GetType () == typeof(int))
			{
				val = (int) storedValue ;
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

		object storedValue ;
		bool found = dict.TryGetValue (key, out storedValue) ;
		if (found && storedValue.GetType () == typeof(bool))
		{
			val = (bool) storedValue ;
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
