/*
 * Keeps one static game instance and runs start-up work each time the component is enabled. That
 * work grants a one-time money gift read from a build-configuration variable and starts the
 * game-centre initialisation. onInitializationDone is raised only when both the local flag and the
 * game-centre callback flag are set. Helpers handle terms acceptance, a default music volume, a
 * resolution cap and ad disabling, and OnApplicationQuit flushes user settings.
 */
using System;
using UnityEngine;
using Valbezo;
using Valbezo.Game;

public partial class ValbezoGame : MonoBehaviour {

	private static ValbezoGame _instance;

	public static ValbezoGame Instance
	{
		get
		{
			// The getter logs an error but still returns null when no instance exists.
			if(_instance == null)
			{
				Debug.LogError("[Game] ValbezoGame has not been created yet!");
			}
			return _instance;
		}
	}
	
	public static bool IsInitialized
	{
		get
		{
			return (_instance != null);
		}
	}

	public void Awake()
	{
		if(_instance == null)
		{
			_instance = this;
		}
		else
		{
			// A duplicate logs an error and is not registered, but Init still runs on it.
			Debug.LogError("[HUD] ValbezoGame must be unique and activated!");
		}
		
		Debug.Log("[ValbezoGame] Awake ");

		Init();
	}

	/// <summary>
	/// shouldTriggerEvent needs both flags to be true before it raises onInitializationDone.
	/// </summary>
	private bool isInitializedUserGameCenter;
	private bool isInitializedValbezoGame;

	public static event Action onInitializationDone;

	void CheckTermsCOPPA()
	{
		// Passes one handler that shows the terms and one that receives the user's answer.
		TermsCOPPA.Instance.Initialize(NeedToOpenTermsHandler, CriteriaTermsHandler);
	}

	void NeedToOpenTermsHandler()
	{
		TermsCOPPA.Instance.Show();
	}
	
	void CriteriaTermsHandler(bool termsAccepted)
	{
		// A refusal does nothing: ads and the game centre are not initialised.
		if(termsAccepted)
		{
			Ads.Instance.InitAllAds();
			
			// Each initialisation raises the event once, when both of its sides have finished.
			isInitializedUserGameCenter = false;
			isInitializedValbezoGame = false;
			UserGameCenterBFF.Instance.Initialize(delegate(EUserGameCenterResult gameCenterResult) {
				
				Debug.Log("[ValbezoGame] UserGameCenter initialization done");
				isInitializedUserGameCenter = true;
				shouldTriggerEvent();
			});
			
			isInitializedValbezoGame = true;
			shouldTriggerEvent();
			
			Debug.Log("[ValbezoGame] End of initialization ");
		}
	}

	public static void CheckMusicVolume()
	{
		float musicVolume = 0.0f;
		if(! UserSettings.Instance.GetStoredValue(EEnvDict.UserPreferences, "MusicVolume", out musicVolume))
		{
			// The 0.5 default is written back, so later reads find a stored value.
			musicVolume = 0.5f;
			UserSettings.Instance.SetStoredValue(EEnvDict.UserPreferences, "MusicVolume", musicVolume);
		}

		UICamera navCamera = NavigationManager.Instance.gameObject.GetComponentInChildren<UICamera>();
		if (navCamera)
		{
			AudioSource source = navCamera.GetComponent<AudioSource>();
			if (source)
				source.volume = musicVolume;
		}
	}

	void CheckResolution()
	{
		Debug.Log("[GraphConfig] CheckResolution " + Screen.width + " " + Screen.height);
		// Both dimensions must exceed the limits. 2560x1600 gives aspect 1.6 and becomes 1152x720,
		// while 1920x800 stays unchanged because its height is not above 800.
		if(Screen.width > 1280 && Screen.height > 800)
		{
			float aspectRatio = (float)Screen.width / (float)Screen.height;
			int targetHeight = 720;
			int targetWidth = (int)(aspectRatio * targetHeight);
			
			Debug.Log("[GraphConfig] old res " + Screen.width + " " + Screen.height + " " + aspectRatio);
			
			Screen.SetResolution(targetWidth, targetHeight, true);
			
			Debug.Log("[GraphConfig] new res " + targetWidth + " " + targetHeight);
		}	
		
		// A limit of 0 keeps textures at full resolution.
		QualitySettings.masterTextureLimit = 0;
	}

	void CheckAds()
	{
		Debug.Log(" [Ads]  checkAds");
		ShopItem noAdsItem = Shop.Instance.GetShopItem("NoAdvertisementItem");
		
		if (noAdsItem != null)
		{
			// Ads are disabled at once if the item is owned or the plugin is enabled; otherwise a
			// later purchase disables them through OnDisableAdsBought.
			if (noAdsItem.IsOwned || (PlatformBridge.Instance.IsPluginEnabled("com.valbezo.brandboost")))
			{
				Ads.DisableAds();
			}
			else
			{
				noAdsItem.OwnedCountHasChanged += OnDisableAdsBought;
			}
		}
	}

	void OnDisableAdsBought(ShopItem item, int ownedCount)
	{
		Ads.DisableAds();
	}

	public static bool CanDisplayBubble
	{
		get
		{
			return true;
		}
	}


	private void shouldTriggerEvent()
	{
		if(isInitializedValbezoGame && isInitializedUserGameCenter)
		{
			Debug.Log("[ValbezoGame] Triggering onInitializationDone");
			if(onInitializationDone != null){
				onInitializationDone();
			}
		}
		else if(!isInitializedUserGameCenter)
		{
			Debug.Log("[ValbezoGame] Still waiting for usergame center initialization done");
		}
		else if(!isInitializedValbezoGame)
		{
			Debug.Log("[ValbezoGame] Still waiting for valbezoGame initialization done");
		}
	}
	private static bool _isFirstLaunch = true;

	private void giveMoneyOnStart()
	{
		if (BuildConfigVariables.Instance != null && BuildConfigVariables.Instance.ContainsVariable ("com.valbezo.game.debug.moneyOnStart")) {
			
			int iMoney = 100;
			// TryParse overwrites the 100 in both outcomes, so the amount given is always the
			// parsed value.
			bool bParsed = int.TryParse(BuildConfigVariables.Instance["com.valbezo.game.debug.moneyOnStart"], out iMoney);
			if(!bParsed)
			{
				Debug.Log("[Shop] Can't parse value of \"com.valbezo.game.debug.moneyOnStart\" build config variable, can't give money");
				return; // the one-time gift stays for a valid value
			}
			
			bool bAlreadyHadFreeCoins = false;
			
			// True only when a flag was stored and that flag is true.
			bAlreadyHadFreeCoins = (UserSettings.Instance.GetStoredValue(EEnvDict.Progress, "alreadyHadFreeFirstTimeCoins", out bAlreadyHadFreeCoins)) && bAlreadyHadFreeCoins;
			
			if(Shop.Instance != null && !bAlreadyHadFreeCoins)
			{
				Shop.Instance.GetShopItem(Shop.Instance.MoneyName).Give(iMoney, false);
				
				// The flag is saved after the gift, so later enables skip the gift.
				UserSettings.Instance.SetStoredValue(EEnvDict.Progress, "alreadyHadFreeFirstTimeCoins", true);
			}
			else if(Shop.Instance == null)
			{
				Debug.Log("[Shop] No shop Instance, can't give money.");
			}
			else
			{
				Debug.Log("[Shop] Has already got free coins.");
			}
			
		}
		else
		{
			Debug.LogWarning("[Shop]There is no \"com.valbezo.game.debug.moneyOnStart\" in the BuildConfigVariables. Not giving any money.");
		}
	}

	void OnEnable()
	{
		giveMoneyOnStart();

		// Every OnEnable starts another game-centre initialisation, so onInitializationDone fires
		// again, once both of its sides have finished.
		isInitializedUserGameCenter = false;
		isInitializedValbezoGame = false;
		UserGameCenterBFF.Instance.Initialize(delegate(EUserGameCenterResult gameCenterResult) {
			
			Debug.Log("[ValbezoGame] UserGameCenter initialization done");
			isInitializedUserGameCenter = true;
			shouldTriggerEvent();
		});
		
		isInitializedValbezoGame = true;
		shouldTriggerEvent();
		
		Debug.Log("[ValbezoGame] End of initialization ");
	}

	void OnApplicationQuit()
	{
		Debug.Log("[Save] Auto save on quit");
		
		// Flushes stored settings so values changed during the session are kept.
		UserSettings.Instance.Synchronize();
	}

	public static bool IsInGame()
	{
		return InGameScene.IsInGame;
	}
	
}
