/*
 * Runs debug commands that the console picks from its JSON menu. Each public method takes the
 * object[] of chosen arguments, reads the first one as a sub-command string, and maps it through
 * an if chain to one call on an ad, offer, analytics, notification or terms service, logging what
 * comes back. Plugin wrappers are built lazily into static fields on the first command that needs
 * them, so later commands reuse the same instance. Asynchronous results return through delegates
 * that mostly just log. The interstitial shows also hand back navigation over and then clear it,
 * and the coin check logs each offer and forwards the list for saving. An unmatched sub-command is
 * ignored, except in Flurry, which then logs an empty event.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Valbezo;

/// <summary>
/// The public methods are SendMessage targets. Their names must match the command names in the
/// console JSON, and args holds the chosen arguments in order.
/// </summary>
public class DebugConsoleBusiness : MonoBehaviour
{
	/// <summary>
	/// Holds the last item string passed back by the ShowAndCheckOffer callback. Being static, it
	/// is shared by every instance and is overwritten by each callback.
	/// </summary>
	private static string _bbItem = "";
	/// <summary>
	/// The ad and offer wrappers are created on first use and kept in static fields, shared by
	/// every instance.
	/// </summary>
	private static BrandBoostAndroid _bb;
	private static MoPubAndroid _mopub;
	private static MillenialMediaAndroid _milleniaMedia;
	private static FlurryAppCircleAndroid _flurryAds;
	private Action<int, string> completionActionTest;

	/// <summary>
	/// Methods that read args[0] need an argument list in the JSON. A command without one arrives
	/// with null args, and args[0] then throws. Sub-commands are matched by exact, case-sensitive
	/// string comparison, so "init" does not match "Init".
	/// </summary>
	public void Chartboost(object[] args)
	{
		// args[0] is the first argument picked in the console, compared here by its string form.
		string command = args[0].ToString();

		if (command == "Init")
		{
			Debug.Log("[DebugConsole] Chartboost.Initialize");
			Valbezo.Chartboost.Instance.Initialize();
		}
		else if (command == "Cache")
		{
			// Passes an empty string as the first argument. The callback only logs the bool it
			// receives.
			Valbezo.Chartboost.Instance.CacheInterstitial("", delegate ( bool b ) {
				Debug.Log("[DebugConsole] Chartboost.CacheInterstitial returned: "+b.ToString());
			} );
		}
		else if (command == "Show")
		{
			Debug.Log("[DebugConsole] Chartboost.ShowInterstitial");
			// Back navigation goes to the ads handler while the interstitial is up. The completion
			// callback clears it again.
			NavigationManager.Instance.BackNavigationAndroidHandler = Ads.Instance.BackNavigationAndroidHandler;
			Valbezo.Chartboost.Instance.ShowInterstitial("", delegate ( bool b ) {
				Debug.Log("[DebugConsole] Chartboost.ShowInterstitial returned: "+b.ToString());
				NavigationManager.Instance.BackNavigationAndroidHandler = null;
			} );
		}
	}

	public void Chillingo(object[] args)
	{
		string command = args[0].ToString();

		if (command == "Init")
		{
			Debug.Log("[DebugConsole] Chillingo.Initialize");
			ChillingoOfferSDK.Instance.Initialize();
		}
		else if (command == "Hide")
		{
			Debug.Log("[DebugConsole] Chillingo.HideBubbles");
			ChillingoOfferSDK.Instance.HideBubbles();
		}
		else if (command == "Show")
		{
			Debug.Log("[DebugConsole] Chillingo.ShowBubbles");
			ChillingoOfferSDK.Instance.ShowBubbles();
		}
	}

	/// <summary>
	/// Ignores args, so it runs whether or not the JSON gives this command an argument list.
	/// </summary>
	public void GetMoreGames(object[] args)
	{
		bool result = Valbezo.GetMoreGames.instance.DisplayGMG();
		Debug.Log("GetMoreGames.displayGMG returned: "+result);
	}

	public void Flurry(object[] args)
	{
		string command = args[0].ToString();
		// Built before the branch so both paths share it. The fallback sends it empty under a
		// different event name, so any sub-command other than LogFakeEventParams still logs an
		// event.
		Dictionary<string, string> eventParams = new Dictionary<string, string>();
		if (command == "LogFakeEventParams")
		{
			eventParams.Add("fakeparam1", "42");
			eventParams.Add("fakeparam2", "hello");
			Analytics.instance.LogEvent("fakeEvent", eventParams);
		}
		else
			Analytics.instance.LogEvent("fakeEventEmpty", eventParams);
	}

	public void BrandBoost(object[] args)
	{
		// Does nothing unless this plugin is enabled in the platform bridge.
		if (!PlatformBridge.Instance.IsPluginEnabled("com.valbezo.brandboost")) return;
		// Reached only after the plugin check passes. While the plugin is disabled the wrapper is
		// never built and the method returns at the check.
		if (_bb == null)
			_bb = new BrandBoostAndroid();

		string command = args[0].ToString();

		if (command == "ShowAndCheckOffer")
			_bb.ShowAndCheckOffer(delegate (string item)
			{
				Debug.Log("BrandBoost.CheckCoins: item is '" + item + "'");
				// Runs later, when the offer flow calls back, and replaces whatever item an
				// earlier callback stored.
				_bbItem = item;
			});
		else if (command == "IsOfferAvailable")
			Debug.Log("BrandBoost.IsOfferAvailable: "+_bb.IsOfferAvailable());
	}

	public void MoPubAds(object[] args)
	{
		// Does nothing unless this plugin is enabled in the platform bridge.
		if (!PlatformBridge.Instance.IsPluginEnabled("com.valbezo.mopub")) return;
		if (_mopub == null)
			_mopub = new MoPubAndroid();

		string command = args[0].ToString();

		// Unlike the Show branches in Chartboost and AdsInterstitials, this one leaves back
		// navigation unchanged.
		if (command == "ShowInterstitial")
		{
			_mopub.ShowInterstitial("", delegate (bool b) {
				Debug.Log("[DebugConsole] Valbezo.MoPubAndroid.Instance.ShowInterstitial returned: "+b.ToString());
			} );
		}
		else if (command == "CacheInterstitial")
		{
			_mopub.CacheInterstitial("", delegate (bool b) {
				Debug.Log("[DebugConsole] Valbezo.MoPubAndroid.Instance.CacheInterstitial returned: "+b.ToString());
			} );
		}
		else if (command == "ShowBanner")
		{
			Debug.Log("[DebugConsole] MoPubAds.ShowBanner");
			_mopub.ShowBanner("");
		}
		else if (command == "HideBanner")
		{
			Debug.Log("[DebugConsole] MoPubAds.HideBanner");
			_mopub.HideBanner();
		}
		else if (command == "GetBannerAdsHeightInPixels")
		{
			int pixelsHeight = _mopub.GetBannerAdsHeightInPixels();
			Debug.Log("[DebugConsole] MoPubAds.GetBannerAdsHeightInPixels: "+pixelsHeight);
		}
		else if (command == "GetBannerAdsHeightInRatio")
		{
			float ratioHeight = _mopub.GetBannerAdsHeightInRatio();
			Debug.Log("[DebugConsole] MoPubAds.GetBannerAdsHeightInRatio: "+ratioHeight);
		}
	}

	public void MillenialMediaAds(object[] args)
	{
		// There is no plugin-enabled check here, so the wrapper is built on the first call
		// whatever the platform configuration says.
		if (_milleniaMedia == null)
			_milleniaMedia = new MillenialMediaAndroid();

		string command = args[0].ToString();

		if (command == "ShowInterstitial")
			_milleniaMedia.ShowInterstitial("", delegate (bool b) {
				Debug.Log("[DebugConsole] _milleniaMedia.ShowInterstitial returned: "+b.ToString());
			} );
		else if (command == "CacheInterstitial")
			_milleniaMedia.CacheInterstitial("", delegate (bool b) {
				Debug.Log("[DebugConsole] _milleniaMedia.CacheInterstitial returned: "+b.ToString());
			} );
		else if (command == "IsInterstitialCached")
		{
			bool ready = _milleniaMedia.IsInterstitialCached("");
			Debug.Log("[DebugConsole] MillenialMediaAds.IsInterstitialCached returned: " + ready.ToString());
		}
	}

	public void FlurryAds(object[] args)
	{
		if (_flurryAds == null)
			_flurryAds = new FlurryAppCircleAndroid();

		string command = args[0].ToString();

		// These are two separate ifs rather than an if and else. The strings differ, so at most
		// one of them matches.
		if (command == "ShowOffer")
		{
			Debug.Log("[DebugConsole] FlurryAds.ShowOffer");
			_flurryAds.ShowOffer(null);
		}
		if (command == "CheckOfferwallCoins")
		{
			Debug.Log("[DebugConsole] FlurryAds.CheckOfferwallCoins");
			_flurryAds.CheckOfferwallCoins(null);
		}
	}

	/// <summary>
	/// Joins its values with no space after the label. For example, 5 and "ok" log
	/// "...OnCoinsGetByOfferWall5 ok".
	/// </summary>
	void OnCoinsGetByOfferWall(int n, string str)
	{
		Debug.Log("[DebugConsole] [FlurryAds] OnCoinsGetByOfferWall" + n + " " + str);
	}

	public void PocketChange(object[] args)
	{
		string command = args[0].ToString();

		if (command == "Init")
		{
			Debug.Log("[DebugConsole] PocketChange.Initialize");
			Valbezo.PocketChange.instance.Initialize();
		}
		else if (command == "OpenShop")
		{
			Debug.Log("[DebugConsole] PocketChange.OpenShop");
			Valbezo.PocketChange.instance.OpenShop();
		}
		else if (command == "HasReward")
		{
			bool result = Valbezo.PocketChange.instance.HasReward();
			Debug.Log("[DebugConsole] PocketChange.HasReward: " + result);
		}
		else if (command == "DisplayReward")
		{
			Debug.Log("[DebugConsole] PocketChange.DisplayReward");
			Valbezo.PocketChange.instance.DisplayReward();
		}
		else if (command == "RewardTokens")
		{
			Debug.Log("[DebugConsole] PocketChange.RewardTokens");
			Valbezo.PocketChange.instance.RewardTokens();
		}
	}

	public void AdsBanners(object[] args)
	{
		string command = args[0].ToString();

		if (command == "Show")
		{
			Debug.Log("[DebugConsole] Valbezo.Ads.ShowBanner.");
			// Passes the fixed string "Menu" to ShowBanner. The Hide branch takes no argument.
			Ads.Instance.ShowBanner("Menu");
		}
		else if (command == "Hide")
		{
			Debug.Log("[DebugConsole] Valbezo.Ads.HideBanner.");
			Ads.Instance.HideBanner();
		}
	}

	public void AdsInterstitials(object[] args)
	{
		string command = args[0].ToString();

		if (command == "Cache")
		{
			Ads.Instance.CacheInterstitial("", delegate (bool b) {
				Debug.Log("[DebugConsole] Valbezo.Ads.CacheInterstitia returned: " + b.ToString());
			} );
		}
		else if (command == "Show")
		{
			// Back navigation is handed to the ads handler for as long as the interstitial is
			// shown, then cleared in the callback.
			NavigationManager.Instance.BackNavigationAndroidHandler = Ads.Instance.BackNavigationAndroidHandler;
			Ads.Instance.ShowInterstitial("", delegate ( bool b ) {
				Debug.Log("[DebugConsole] Valbezo.Ads.ShowInterstitial returned: "+b.ToString());
				NavigationManager.Instance.BackNavigationAndroidHandler = null;
			} );
		}
		else if (command == "ShowSplash")
		{
			// Uses the same back-navigation hand-off as Show, here around the splash interstitial,
			// whose call takes only the callback.
			NavigationManager.Instance.BackNavigationAndroidHandler = Ads.Instance.BackNavigationAndroidHandler;
			Ads.Instance.ShowSplashInterstitial(delegate (bool b) {
				Debug.Log("[DebugConsole] Valbezo.Ads.ShowSplashInterstitial returned: " + b.ToString());
				NavigationManager.Instance.BackNavigationAndroidHandler = null;
			});
		}
	}

	void offerwallCompletionHandler(List<OfferData> list)
	{
		Debug.Log("[DebugConsole] offerwallCompletionHandler");
		// Each OfferData can log a reward line, an error line, both or neither. An Amount of zero
		// or less with an empty ErrorString logs nothing. ErrorString must not be null, since its
		// Length is read.
		foreach (OfferData data in list)
		{
			if (data.Amount > 0) {
				Debug.Log("[DebugConsole] AdsOfferwall received "+data.Amount+" from provider "+data.Provider.ToString());
			}
			if (data.ErrorString.Length > 0){
				Debug.Log("[DebugConsole] AdsOfferwall error= "+data.ErrorString+" from provider "+data.Provider.ToString());
			}
		}

		// The offer list is passed on for saving after it has been logged.
		WatchVideo.CallbackToSaveCoins(list);
	}

	/// <summary>
	/// Receives the result of returning from an offer. True starts the same coin check as the
	/// CheckCoins command, and false only logs a warning.
	/// </summary>
	void CallbackToCheckCoins(bool result)
	{
		if (result)
		{
			Debug.LogWarning("[DebugConsole][CallbackToCheckCoins] Returned from offer, will check my coins");
			// Checks both video and offerwall rewards, as the CheckCoins command does.
			Ads.Instance.CheckRewardedCoinsOnAds(ERewardedAdsType.Video | ERewardedAdsType.Offerwall, offerwallCompletionHandler);
		}
		else
			Debug.LogWarning("[DebugConsole][CallbackToCheckCoins] Problem to check coins");
	}

	public void AdsOffer(object[] args)
	{
		string command = args[0].ToString();

		if (command == "Show")
		{
			// Uses the overload with a callback, so the show result is logged. The ShowOfferwall
			// branch below passes only the type and gets no result back here.
			Ads.Instance.ShowRewardedAds(ERewardedAdsType.Video, false, delegate (bool res) {
				Debug.Log("[DebugConsole] Valbezo.Ads.ShowRewardedAds returned: " + res.ToString());
			} );
		}
		else if (command == "ShowOfferwall")
		{
			Debug.Log("[DebugConsole] Valbezo.Ads.ShowRewardedAds");
			Ads.Instance.ShowRewardedAds(ERewardedAdsType.Offerwall);
		}
		else if (command == "CheckCoins")
		{
			Debug.Log("[DebugConsole] Valbezo.Ads.CheckRewardedCoinsOnAds");
			Ads.Instance.CheckRewardedCoinsOnAds(ERewardedAdsType.Video | ERewardedAdsType.Offerwall, offerwallCompletionHandler);		
		}
		else if (command == "IsVideoAvailable")
		{
			bool result = Ads.Instance.IsRewardedAdsAvailable(ERewardedAdsType.Video);
			Debug.Log("[DebugConsole] Valbezo.Ads.IsRewardedAdsAvailable returned: VIDEO=" + result);
		}
		else if (command == "IsWallAvailable")
		{
			bool result = Ads.Instance.IsRewardedAdsAvailable(ERewardedAdsType.Offerwall);
			Debug.Log("[DebugConsole] Valbezo.Ads.IsRewardedAdsAvailable returned: WALL=" + result);
		}
		else if (command == "CacheOffer")
		{
			// Caches only the Video type. No branch caches the offerwall type.
			Ads.Instance.CacheOffer(ERewardedAdsType.Video, delegate(bool res) {
				Debug.Log("[DebugConsole] Valbezo.Ads.CacheOffer(VIDEO) returned: "+res);
			} );
		}
	}

	public void AdsRater(object[] args)
	{
		RateThisApp.Instance.LaunchRateThisApp();
	}

	public void CreateLocalNotifications(object[] args)
	{
		string delay = args[0].ToString();
		// The argument is a delay in seconds. For example, "30" schedules the notification 30
		// seconds from now. Text that is not an integer makes int.Parse throw.
		int delaySeconds = int.Parse(delay);
		// The fire time is local now plus the delay. With "-10" it lies ten seconds in the past,
		// since int.Parse accepts a leading minus sign.
		DateTime fireDate = DateTime.Now;
		fireDate = fireDate.AddSeconds(delaySeconds);
		Debug.Log("[DebugConsole] [CreateLocalNotifications] Expected firedate: " + fireDate.ToString() + ". Current: " + DateTime.Now.ToString() + ". Delay: " + delaySeconds);
		LocalNotification.Instance.CreateNotification("DebugConsoleTitle", "It's a brief test to ensure that everything's working", fireDate, null, null);
	}

	public void DeleteAllLocalNotifications(object[] args)
	{
		// Ignores args, so the JSON need not give this command any choices.
		LocalNotification.Instance.DeleteAllNotifications();
	}

	public void TermsChillingo(object[] args)
	{
		// The sub-command names here carry a Terms prefix, such as "TermsInit", so the JSON
		// choices must include it to match.
		string command = args[0].ToString();

		if (command == "TermsInit")
			TermsCOPPA.Instance.Initialize();
		else if (command == "TermsShow")
			TermsCOPPA.Instance.Show();
		else if (command == "TermsTOS")
			Debug.Log("[DebugConsole] TermsTOS "+TermsCOPPA.Instance.GetUrlTOS());
		else if (command == "TermsEULA")
			Debug.Log("[DebugConsole] TermsEULA "+TermsCOPPA.Instance.GeturlForEULA());
		else if (command == "TermsPrivacyPolicy")
			Debug.Log("[DebugConsole] TermsPrivacyPolicy "+TermsCOPPA.Instance.GeturlForPrivacyPolicy());
	}
}
