/*
 * Declares the interfaces through which the game reaches ad providers, analytics, local
 * notifications, offer services, cloud saves and build settings. It also declares the rewarded ad
 * flags and the graphics levels. Most asynchronous calls report through an Action callback: a bool
 * for success, or OfferData for offerwall coins. Callers hold these interfaces, never a provider
 * class.
 */
using System;
using System.Collections.Generic;

namespace Valbezo
{
	// Interfaces of the ad providers and platform drivers, with the members their callers use.

	public interface IAdsInterstialProvider
	{
		/// <summary>
		/// Interstitials are keyed by a location string; IsInterstitialCached reports whether one
		/// can be shown there at once, and CacheInterstitial loads it.
		/// </summary>
		void CacheInterstitial(string sLocation, Action<bool> completionAction);
		bool IsInterstitialCached(string sLocation);
		void ShowInterstitial(string sLocation, Action<bool> completionAction);
	}

	public interface IAdsBannerProvider
	{
		void ShowBanner(string sLocation);
		void HideBanner();
		/// <summary>
		/// The banner height is given both in pixels and as a ratio, for callers that lay out in
		/// either unit.
		/// </summary>
		int GetBannerAdsHeightInPixels();
		float GetBannerAdsHeightInRatio();
	}

	public interface IAdsOfferProvider
	{
		bool IsOfferAvailable();
		void CacheOffer(Action<bool> completionAction);
		/// <summary>
		/// Returns the rewarded kinds supported, as ERewardedAdsType flags.
		/// </summary>
		ERewardedAdsType GetFeatures();
		void ShowOfferwall(Action<bool> completionAction);
		void ShowOffer(Action<bool> completionAction);
		void CheckOfferwallCoins(Action<OfferData> completionAction);
		void SpendCoins(string context, int amount);
	}

	/// <summary>
	/// An offer provider that also shows interstitials (TapjoyAndroid).
	/// </summary>
	public interface IRewardedAdProvider : IAdsOfferProvider, IAdsInterstialProvider
	{
	}

	public interface IAdsBubbleProvider
	{
		void ShowBubbles();
		void HideBubbles();
	}

	/// <summary>
	/// Rewarded ad kinds as bit flags; 0 means none. The game's names share the library's values.
	/// </summary>
	[Flags]
	public enum ERewardedAdsType
	{
		/// <summary>
		/// With the flags 1 and 2, ANY is 3; a support test masks with the flag, for example
		/// (features &amp; E_REWARDED_ADS_TYPE_WALL) != 0.
		/// </summary>
		E_REWARDED_ADS_TYPE_WALL = 1,
		E_REWARDED_ADS_TYPE_OFFER_VIDEO = 2,
		E_REWARDED_ADS_TYPE_ANY = E_REWARDED_ADS_TYPE_WALL | E_REWARDED_ADS_TYPE_OFFER_VIDEO,

		/// <summary>
		/// These aliases share values with the three names above, so Enum.ToString on such a value
		/// may print any one of the names that share it.
		/// </summary>
		E_REWARDED_ADS_TYPE_OFFERWALL = E_REWARDED_ADS_TYPE_WALL,
		E_REWARDED_ADS_TYPE_OFFER_WALL = E_REWARDED_ADS_TYPE_WALL,
		E_OFFERWALL_ADS = E_REWARDED_ADS_TYPE_WALL,
		Offerwall = E_REWARDED_ADS_TYPE_WALL,
		E_FREE_ADS = E_REWARDED_ADS_TYPE_OFFER_VIDEO,
		Video = E_REWARDED_ADS_TYPE_OFFER_VIDEO,
		E_XSTORE_ADS = E_REWARDED_ADS_TYPE_ANY,
		InRewardPanel = E_REWARDED_ADS_TYPE_ANY
	}

	/// <summary>
	/// These repeat the interstitial members of IAdsInterstialProvider without deriving from it, so
	/// an implementation can only be used as that interface if it also declares it.
	/// </summary>
	public interface ChartboostDriver
	{
		void Initialize();
		void OnBackPressed();
		void ShowInterstitial(string sLocation, Action<bool> completionAction);
		bool IsInterstitialCached(string sLocation);
		void CacheInterstitial(string sLocation, Action<bool> completionAction);
	}

	public interface AnalyticsDriver
	{
		void LogEvent(string sEventName, Dictionary<string, string> oDict);
	}

	public interface LocalNotificationDriver
	{
		/// <summary>
		/// Each notification is scheduled for the time given by fireDate; DeleteAllNotifications
		/// removes every scheduled one.
		/// </summary>
		void CreateNotification(string name, string description, DateTime fireDate, string iconResName, string soundResName);
		void DeleteAllNotifications();
	}

	public interface PocketChangeDriver
	{
		void Initialize();
		void OpenShop();
		bool HasReward();
		void DisplayReward();
		void RewardTokens(int amount);
	}

	public interface ChillingoOfferSDKDriver
	{
		void Initialize();
		void ShowBubbles();
		void HideBubbles();
	}

	public interface DistantSaveCloudDriver
	{
		void Initialize();
		void CheckAccess();
		void GetDistantSave();
		void SendDistantSave();
	}

	public interface IPlatformBridge
	{
		bool IsPluginEnabled(string sPluginName);
		string GetBuildConfigVariable(string variableName);
		bool ContainsBuildConfigVariable(string variableName);
		string GetGraphicConfigPath();
	}

	/// <summary>
	/// Graphics levels from low to high; PlatformBridge indexes them 0 to 5 in this order.
	/// </summary>
	public enum ConfigList
	{
		/// <summary>
		/// The values run from 0 to 5 in this order, so comparing them as ints compares graphics
		/// levels.
		/// </summary>
		UltraLowConfig,
		LowConfig,
		NormalConfig,
		HighConfig,
		VeryHighConfig,
		UltraHighConfig
	}
}
