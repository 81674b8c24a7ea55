/*
 * Bridges the game's game-center interfaces to a Java Google Play Games plugin through Unity's JNI
 * wrappers. On Android the constructor fetches the plugin singleton and creates a persistent
 * manager GameObject, storing this driver, and later the completion callbacks, in static fields of
 * that manager class. Initialize must run before the achievement and leaderboard calls, because
 * they translate the game's numeric IDs into Google Play IDs through the config it stores. Off
 * Android the Java object stays null, so queries return false or an empty name and the other calls
 * do nothing or report an error.
 */
using System;

using UnityEngine;

namespace Valbezo
{
	public class UserGameCenterGooglePlayServiceAndroid : IUserGameCenter, IUserSignIn, IUserSystemUI, IUserAchievementWriter, IUserRankingWriter
	{
		/// <summary>
		/// Plugin singleton; it stays null when not on Android, and every method checks it before
		/// making a JNI call.
		/// </summary>
		AndroidJavaObject _javaInstance;
		GameObject _gameObject;
		
		/// <summary>
		/// Set by Initialize; it is null until then, or when the given config is not a Google Play
		/// config, and that makes every ID lookup fail its guard.
		/// </summary>
		IUserGameCenterGooglePlayConfig _config;

		public UserGameCenterGooglePlayServiceAndroid ()
		{
			if (Application.platform == RuntimePlatform.Android) 
			{
	
				using (AndroidJavaClass pluginClass = new AndroidJavaClass("com.valbezo.googleplaygameservice.GooglePlayGameServicePlugin"))
				{
					_javaInstance = pluginClass.CallStatic<AndroidJavaObject>("instance");
				}
				// DontDestroyOnLoad keeps the manager alive across scene loads, so callbacks
				// stored on its class stay reachable after the scene that started a request is
				// gone.
				_gameObject = new GameObject("ValbezoGooglePlayServiceAndroidManager");
				_gameObject.AddComponent<ValbezoGooglePlayServiceAndroidManager>();
				GameObject.DontDestroyOnLoad(_gameObject);
				ValbezoGooglePlayServiceAndroidManager._driver = this;

		   }
		   else {
		   		Debug.LogError("[UserGameCenterGooglePlayServiceAndroid] Trying to use UserGameCenterGooglePlayServiceAndroid on a non-android platform");
		   }
		}

		#region IUserGameCenter Members


		public void Initialize (IUserGameCenterConfig config, Action<EUserGameCenterResult> completionCallback)
		{
			if (Application.platform != RuntimePlatform.Android) {
				Debug.LogError("[UserGameCenterGooglePlayServiceAndroid] Trying to use UserGameCenterGooglePlayServiceAndroid on a non-android platform");

				
				if(null != completionCallback) 
				{
				completionCallback(EUserGameCenterResult.ErrorAborted);

				}
			} else {
				// The 'as' cast yields null for any other config type, yet Success is still
				// reported below; the mismatch only shows later, as an invalid-ID result.
				_config = config as IUserGameCenterGooglePlayConfig;

				
				if(null != completionCallback) 
				{
					completionCallback(EUserGameCenterResult.Success);
				}

			}
		}
		
		#endregion
		
		#region IUserSignin Members
		
		public bool IsSignedIn ()
		{
			if (_javaInstance != null)
			{
				Debug.Log("[UserGameCenterGooglePlay] JNI call isSignedIn");
				return _javaInstance.Call<bool>("isSignedIn");
				
			}
			
			return false;
		}
		
		public void SignIn (Action<EUserGameCenterResult>completionCallback )
		{
			// The callback is stored before the Java call, even when the Java object is null; each
			// call replaces the previously stored callback.
			ValbezoGooglePlayServiceAndroidManager._callbackOnSignIn = completionCallback;
			Debug.Log("[UserGameCenterGooglePlayServiceAndroid] Calling Java SignIn method ...");
			if (_javaInstance != null)
			{
				Debug.Log("[UserGameCenterGooglePlay] JNI call signIn");
				_javaInstance.Call("signIn");
				
			}
			
		}
		
		public void SignOut ()
		{
			
			
			if (_javaInstance != null)
			{
				
				
				Debug.Log("[UserGameCenterGooglePlay] JNI call signOut");
				_javaInstance.Call("signOut");
				
			}
		}
		
		public string GetPlayerName ()
		{
			
			if (_javaInstance != null)
			{
				Debug.Log("[UserGameCenterGooglePlay] JNI call getPlayerName");
				return _javaInstance.Call<string>("getPlayerName");

			}
			
			return string.Empty;
		}
		
		#endregion
		
		#region IUserAchievementWriter Members
		
		/// <summary>
		/// Maps the game's index through the config array. With a three-entry array, ID 2 sends
		/// element 2 to Java and returns Success, while ID 3 logs an error and returns
		/// ErrorUnknown. A valid ID with no Java object returns ErrorAborted.
		/// </summary>
		public EUserGameCenterResult UnlockAchievement (int achievementId)
		{
			if(_config != null && achievementId < _config.AchievementsGooglePlayCorrespondance.Length)
			{
			
				if (_javaInstance != null)
				{
					Debug.Log("[UserGameCenterGooglePlay] JNI call unlockAchievement");
					_javaInstance.Call("unlockAchievement", _config.AchievementsGooglePlayCorrespondance[achievementId]);
					return EUserGameCenterResult.Success;
					
				}
				return EUserGameCenterResult.ErrorAborted;
			}
			else
			{
				Debug.LogError("[UserGameCenterGooglePlayServiceAndroid] Incorrect Achievements Id");
			}
			
			return EUserGameCenterResult.ErrorUnknown;
		}
		
		#endregion
		
 	   #region IUserRankingWriter Members
		
		/// <summary>
		/// The return value and the callback value differ. A valid ID with the plugin returns
		/// Success at once and leaves the callback stored for later. A valid ID without the plugin
		/// calls back None and returns ErrorAborted. An unknown ID or a missing config calls back
		/// ErrorAborted and returns ErrorUnknown.
		/// </summary>
		public EUserGameCenterResult SubmitRanking(uint leaderboardId,long score,ERankingAggregation rankingAggregation, Action<EUserGameCenterResult> completionCallback)
		{
			if (_config != null && leaderboardId < _config.LeaderboardsGooglePlayCorrespondance.Length) 
			{
				if (_javaInstance != null)
				{

					Debug.Log("[UserGameCenterGooglePlay] JNI call submitRanking");
					// Stored before calling Java; a second submission overwrites the callback of
					// one still pending.
					ValbezoGooglePlayServiceAndroidManager._callbackOnSubmitRanking = completionCallback;
					_javaInstance.Call("submitRanking",_config.LeaderboardsGooglePlayCorrespondance[leaderboardId],score );

					
					
					return EUserGameCenterResult.Success;
				}
				else 
				{
					if(null != completionCallback) {
						completionCallback(EUserGameCenterResult.None);
					}

				}
				return EUserGameCenterResult.ErrorAborted;
			} 
			else {

				Debug.LogWarning("[UserGameCenterGooglePlayServiceAndroid] SubmitRanking: Invalid leaderboard ID");

				if(null != completionCallback)
					completionCallback(EUserGameCenterResult.ErrorAborted);
			}

			return EUserGameCenterResult.ErrorUnknown;
		}
		
	#endregion

	#region IUserSystemUI implementation
		
		public void ShowGameCenterUI()
		{
			Debug.LogWarning("[UserGameCenterGooglePlayServiceAndroid] ShowGameCenterUI not supported");			
		}

		public void ShowAchievementsUI()
		{
			if( _javaInstance != null)
			{
				Debug.Log("[UserGameCenterGooglePlay] JNI call showAchievementsUI");
				_javaInstance.Call("showAchievementsUI");
			}
		}

		public void ShowAllLeaderboardsUI()
		{
			if( _javaInstance != null)
			{
				Debug.Log("[UserGameCenterGooglePlay] JNI call showAllLeaderboardsUI");
				_javaInstance.Call("showAllLeaderboardsUI");
			}
		}
		
		/// <summary>
		/// Any failed check, including an out-of-range ID, returns silently without logging.
		/// </summary>
		public void ShowLeaderboardsUI(uint leaderboardId)
		{
				if(_javaInstance != null && _config != null && leaderboardId < _config.LeaderboardsGooglePlayCorrespondance.Length)
				{
					Debug.Log("[UserGameCenterGooglePlay] JNI call showLeaderboardsUI");
					_javaInstance.Call("showLeaderboardsUI",_config.LeaderboardsGooglePlayCorrespondance[leaderboardId]);
				}
		}
		
		/// <summary>
		/// Only achievements and leaderboards have a native screen here; ShowGameCenterUI only logs
		/// a warning.
		/// </summary>
		public bool HasExternalSystemUI(EUserGameCenterSytemUI ui)
		{
			return ((ui == EUserGameCenterSytemUI.Achievements) ||
					  (ui == EUserGameCenterSytemUI.Leaderboards));
		}

	#endregion
	}
}
