using System ;
using System.Runtime.Serialization.Formatters.Binary ;
using Valbezo.Utils ;
using UnityEngine ;
using Valbezo.Game ;

namespace Valbezo.Game
{
	/// <summary>
	/// Sets up WhisperSync once GameCircle is ready and pushes progress. Cloud data arrives by
	/// reloading the local file when GameCircle reports new data.
	/// </summary>
	public class UserSettingsSerializationOnGameCircle
	{

		//private constructor
		private UserSettingsSerializationOnGameCircle ()
		{
			
		}

		private bool _isGameCircleCorrectlyInitialized = false;
		
		//singleton instance
		private static UserSettingsSerializationOnGameCircle _instance = null ;
		
		//singleton instance getter
		public static UserSettingsSerializationOnGameCircle Instance 
		{
			get 
			{
				if( _instance == null ) 
				{
					_instance = new UserSettingsSerializationOnGameCircle () ;
				}
				return _instance ;
			}
		}

		private void Init()
		{
			Debug.Log ("[UserSettingsSerializationOnGameCircle] Entering constructor.. is gameCircle initialized=" + _isGameCircleCorrectlyInitialized);
			// If GameCircle is already initialized, no sync handler is registered here.
			_isGameCircleCorrectlyInitialized = GameCircleSingleton.Instance.IsInitialized;
			
			if (_isGameCircleCorrectlyInitialized == false)
			{
				// Initialization completes asynchronously. The flag is read only at the start of
				// each Init call.
				GameCircleSingleton.Instance.Initialize( (EUserGameCenterResult result) => {
				
					if( result == EUserGameCenterResult.Success ) 
					{
						//We link the callback for the sync operation
						Action syncOperation = delegate()
						{
							Debug.Log ("[onNewGameDataEvent] Reloading game save file");
							
							SaveData data = null;
							// A failed load keeps the progress already in memory.
							if (UserSettingsSerialization.Load<SaveData>(ref data) == ESaveValbezoError.NoError)
								UserSettings.Instance.SaveDataObject = data;
						}; 
					
						// With a local file, the default conflict handling is used. Without one,
						// the cloud copy wins, so a fresh install picks up cloud progress.
						GameCircleManager.onNewGameDataEvent += syncOperation;
					
						//We check if there is a new save file on the cloud and sync it if needed
						if (UserSettingsSerialization.DoesFileExist == true)
							GameCircle.whisperSyncSynchronize();
						else
							GameCircle.whisperSyncSynchronize(GameCircleConflictStrategy.AUTO_RESOLVE_TO_CLOUD);		
					}
				});
			}	
		}

		public ESaveValbezoError Load()
		{
			//WhisperSync only use the cloud version of the save-file
			//A cloud load operation is done on size of progress retrieval
			if (_isGameCircleCorrectlyInitialized == false)
				Init ();
			
			// Always UnknowError. This only starts initialization.
			return ESaveValbezoError.UnknowError;
		}


		public ESaveValbezoError Save()
		{
			if (_isGameCircleCorrectlyInitialized == false)
				Init ();
			if (_isGameCircleCorrectlyInitialized == true)
			{
				int level;
				// If no level is stored, level stays 0 and the description reads "Level 0". On
				// conflict, PLAYER_SELECT lets the player choose.
				UserSettings.Instance.GetStoredValue(EEnvDict.Player, "playerLevelIndex", out level) ;

				//Synchronize status to cloud
				GameCircle.whisperSyncSynchronizeProgress("Level "+level, "SaveData.mdo", GameCircleConflictStrategy.PLAYER_SELECT);

				return ESaveValbezoError.NoError;
			}
			else 
			{
				Debug.LogError ("[WhisperRestoreProgress] Not initialized properly");
				return ESaveValbezoError.UnknowError;
			}
		}
	}
}
